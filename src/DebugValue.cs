/*
 * Shows and edits one named float setting of the patient model. Start puts the setting key in the
 * title. Update rewrites this object's Text with the live value every frame, and AdjustValue
 * writes a typed number back.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugValue : MonoBehaviour
{

    [SerializeField]
    private InputField txt_input;
    [SerializeField]
    private Text txt_titleText;

    [SerializeField]
    private string str_modToDebug = "";
    private Text txt_myText;

	// Use this for initialization
	void Start () {
        txt_myText = GetComponent<Text>();
        txt_titleText.text = str_modToDebug;
	}
	
	// Update is called once per frame
	void Update () {
		
        txt_myText.text = VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat(str_modToDebug).ToString();
    }

    public void AdjustValue(string newValue)
    {
        float dVal = 0;
    
        // A non-empty argument takes priority, and an empty one falls back to the input field's
        // text. The field is cleared either way, so a failed parse such as "abc" discards the
        // entry without writing anything.
        if (!string.IsNullOrEmpty(newValue))
        {
            if (float.TryParse(newValue, out dVal))
            {
                VentilatorLogic.Instance.patientModel.CustomModeSettingsFloat(str_modToDebug, dVal);
            }
            txt_input.text = "";
        }
        else {

            if (float.TryParse(txt_input.text, out dVal))
            {
                VentilatorLogic.Instance.patientModel.CustomModeSettingsFloat(str_modToDebug, dVal);
            }
            txt_input.text = "";
        }
    }
    
}
