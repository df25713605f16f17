/*
 * Trims a zero fraction from the attached Text label on every GUI pass, so a value such as "12.00"
 * shows as "12".
 */
using UnityEngine;
using UnityEngine.UI;

public class DeleteDecimal : MonoBehaviour
{
    private Text myText;
    // Start is called before the first frame update
    void Start()
    {
        myText = GetComponent<Text>();
    }

    private void OnGUI()
    {
        if (myText.text.Contains("."))
        {
            if (myText.text.EndsWith(".0") || myText.text.EndsWith(".00"))
            {
                string[] numberSplit = myText.text.Split('.');
                // Keeps only the text before the first dot, so "12.0" becomes "12".
                myText.text = numberSplit[0];
            }
        }
    }
}
