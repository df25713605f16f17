/*
 * Restores a saved radio-button choice at startup: it reads the string stored under PlayerPrefCode
 * and clicks, through the RadioButtonManager, each button whose object name ends with that string.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetButtonByPlayerPref : MonoBehaviour {

    public string PlayerPrefCode;
    public RadioButtonManager RBM;

	// Use this for initialization
	void Start () {
		// Falls back to a RadioButtonManager on the same object when none was assigned in the
		// Inspector.
		if (RBM == null)
        {
            RBM = gameObject.GetComponent<RadioButtonManager>();
        }
        SortRadioButtons();
	}
	
	public void SortRadioButtons()
    {
        if (PlayerPrefs.HasKey(PlayerPrefCode))
        {
            foreach (Button button in RBM.MyRadioButtons)
            {
                if (button.gameObject.name.EndsWith(PlayerPrefs.GetString(PlayerPrefCode)))
                {
                    RBM.ButtonClicked(button);
                }
            }
        }
    }
}
