using TMPro;
using UnityEngine;
using UnityEngine.UI;

/*
 * Marks a label for translation: the text id, the UI Text or TextMesh Pro text that shows it, and
 * whether the UI Text may shrink its font to fit the translated text.
 */
public class TranslateRefHolder : MonoBehaviour
{
    public string id;
    public Text T;
    public TextMeshProUGUI TP;
    public bool b_enableBestFit;
}
