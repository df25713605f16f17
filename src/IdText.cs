using TMPro;
using UnityEngine;
using UnityEngine.UI;

/*
 * One translated label of a ButtonRefHolder: the text id and the text that shows it,
 * a UI Text or, when T is not set, a TextMesh Pro text.
 */
[System.Serializable]
public class IdText
{
    public string id;
    public Text T;
    public TextMeshProUGUI altT;
}
