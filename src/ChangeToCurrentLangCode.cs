/*
 * Restores the saved language code into a Text and its Dropdown, then tells every LangScript to
 * refresh. The dropdown listener is added first, so it also broadcasts LangChanged when Start
 * selects the option whose text matches the saved code (default enGB).
 */
using UnityEngine;
using UnityEngine.UI;

public class ChangeToCurrentLangCode : MonoBehaviour
{
	Text myText;
    public Dropdown d;

    // Start is called before the first frame update
    void Start()
    {
        d.onValueChanged.AddListener(delegate {
            foreach (LangScript ls in FindObjectsOfType<LangScript>())
            {
                ls.LangChanged();
            }
        });

        myText = gameObject.GetComponent<Text>();
		if (myText != null)
		{
			myText.text = PlayerPrefs.GetString("langCode", "enGB");
            for (int i=0; i<d.options.Count; i++)
            {
                if (d.options[i].text == myText.text)
                {
                    d.value = i;
                }
            }

            foreach (LangScript cl in FindObjectsOfType<LangScript>())
            {
                cl.LangChanged();
            }
        }
	}
}
