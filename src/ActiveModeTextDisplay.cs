/*
 * Shows the translated name of the ventilator's active mode on this object's label and refreshes
 * it each time the ModeChange event fires; the listener added in Start is removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using Interface.Enums;

using TMPro;

public class ActiveModeTextDisplay : MonoBehaviour 
{
	private Text myText;
	private TextMeshProUGUI myAltText;
	private LangScript ref_lang;

	void Start () 
	{
		myText = gameObject.GetComponent<Text>();
        // The TextMeshPro label is looked up only when no legacy Text exists, and the update
        // writes to whichever one was found.
        if(!myText) myAltText = gameObject.GetComponent<TextMeshProUGUI>();

		EventSystemExtension.ModeChange.AddListener(ChangeTextOnParamChange);
		
		ref_lang = FindObjectOfType<LangScript>();
	}

	void OnDestroy()
	{
		EventSystemExtension.ModeChange.RemoveListener(ChangeTextOnParamChange);
	}
	
	public void ChangeTextOnParamChange()
	{
        if (myText != null) myText.text = ref_lang.GetModeNameTranslation( VentilatorLogic.Instance.activeModeName );
        else myAltText.text = ref_lang.GetModeNameTranslation( VentilatorLogic.Instance.activeModeName );
	}
}
