/*
 * Forwards ChangeLanguage to the first GUITranslationDropDown found in the scene.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class LanguageChanger : MonoBehaviour
{
    public void ChangeLanguage()
    {
        FindObjectOfType<GUITranslationDropDown>().ChangeLanguage();
    }
}
