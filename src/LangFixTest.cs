/*
 * Holds inspector lists of button and translation reference holders and a LangScript field; Start
 * does nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LangFixTest : MonoBehaviour
{
    public List<TranslateRefHolder> trs = new List<TranslateRefHolder>();
    public List<ButtonRefHolder> brs = new List<ButtonRefHolder>();

    private LangScript sceneLangScript;
    private void Start()
    {
    }
}
