/*
 * Keeps the startup preferences in PlayerPrefs: the language, height, breath timing, pressure and
 * CO2 unit codes, and the high-graphics choice. Awake fills any missing code with its default and
 * shows the stored graphics choice in a two-option dropdown. Start and any language change put
 * translated labels on that dropdown. UI callbacks write single values, and the confirm action
 * refills defaults and loads scene 2.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetStartupCodes : MonoBehaviour {

    [SerializeField] private Dropdown dd_allowHighQuality;

    [SerializeField] private Button btn_confirm;
	[SerializeField] private GameObject go_loading;
	
	private void Awake()
    {

        // Runs first so the codes exist before the rest of this method reads preferences.
        ConfirmCodes();

        if (PlayerPrefs.HasKey("AllowHighGraphics")) {
            // The stored value becomes the dropdown index, so only 0 or 1 match an option.
            dd_allowHighQuality.value = PlayerPrefs.GetInt("AllowHighGraphics");
        }
        else
        {
            dd_allowHighQuality.value = 0;
        }

        // GetInt returns 0 when the key is absent, so a missing choice shows "No"; Start later
        // replaces this caption with translated text.
        dd_allowHighQuality.captionText.text = (PlayerPrefs.GetInt("AllowHighGraphics").Equals(0)) ? "No" : "Yes";

        Debug.Log("AllowHighGraphics: " + PlayerPrefs.GetInt("AllowHighGraphics"));
    }
    private void Start() {
        dd_allowHighQuality.options[0].text = GUITranslationTable.Instance.GetTextByID("breath_no_h");
        dd_allowHighQuality.options[1].text = GUITranslationTable.Instance.GetTextByID("breath_yes_h");
        // The caption is set from the selected option so that it shows the translated text too.
        dd_allowHighQuality.captionText.text = dd_allowHighQuality.options[dd_allowHighQuality.value].text;
    }

    public void SetAllowGraphics(int value) {
        PlayerPrefs.SetInt("AllowHighGraphics", value);
    }
    
    /// <summary>
    /// Unlike ConfirmCodes, this overwrites values that are already stored.
    /// </summary>
    public void SetDefaults() {
        PlayerPrefs.SetString("cmCode", "cm"); 
        PlayerPrefs.SetString("TICode", "TI"); 
        PlayerPrefs.SetString("pressure", "cmH2O");
        PlayerPrefs.SetString("CO2", "mmHg");
    }

    public void SetDefaultLang()
    {
        Debug.Log("Setting Default Lang Code enGB.");
        PlayerPrefs.SetString("langCode", "enGB");
    }

    private void ConfirmCodes()
    {
        // Only absent keys are written, so choices already saved are kept.
        if (!PlayerPrefs.HasKey("langCode"))
        {
            Debug.Log("Setting lang back to DEFAULT!");
            PlayerPrefs.SetString("langCode", "enGB");
        }

        if(!PlayerPrefs.HasKey("cmCode")) {
            PlayerPrefs.SetString("cmCode", "cm");
            Debug.Log("Setting cmCode!");
        }

        if(!PlayerPrefs.HasKey("TICode")) {
            PlayerPrefs.SetString("TICode", "TI"); 
            Debug.Log("Setting TICode!");
        } 

        if(!PlayerPrefs.HasKey("pressure")) {
            PlayerPrefs.SetString("pressure", "cmH2O");
            Debug.Log("Setting pressure!");
        } 

        if(!PlayerPrefs.HasKey("CO2")) {
            PlayerPrefs.SetString("CO2", "mmHg");
            Debug.Log("Setting CO2!");
        }
    }

    public void SetLanguageCodeWithText(Text langText)
    {
        SetLang(langText.text);
        // Labels are retranslated after the new code is stored, and the dropdown texts are then
        // reset the same way as in Start.
        FindObjectOfType<GUITranslationTable>().TranslateAllLabels();
        dd_allowHighQuality.options[0].text = GUITranslationTable.Instance.GetTextByID("breath_no_h");
        dd_allowHighQuality.options[1].text = GUITranslationTable.Instance.GetTextByID("breath_yes_h");
        dd_allowHighQuality.captionText.text = dd_allowHighQuality.options[dd_allowHighQuality.value].text;
    }
    
    public void SetLang(string langCode)
    {
        PlayerPrefs.SetString("langCode", langCode);
        Debug.Log("Set Lang " + PlayerPrefs.GetString("langCode"));
    }

    public void SetBreathTimingString(string TI) {
        PlayerPrefs.SetString("TICode", TI);
        Debug.Log("Setting Breath Timing to: " + TI);
    }

    public void SetHeightCode(string heightCode) {
        PlayerPrefs.SetString("cmCode", heightCode);
    }

    public void SetPressureCode(string pressureCode) {
        PlayerPrefs.SetString("pressure", pressureCode);
    }

    public void SetCO2Code(string CO2Code) {
        PlayerPrefs.SetString("CO2", CO2Code);
    }
    
    public void ConfirmCodesForNextScene()
    {
        // The button is disabled first so a second press cannot start another scene load while
        // this one runs.
        btn_confirm.interactable = false;

		go_loading.SetActive(true);
        ConfirmCodes();
        // Scene index 2 is loaded through the Startup object found in the scene, which runs the
        // loading coroutine.
        FindObjectOfType<Startup>().LoadSceneAsyncCoroutine(2);
        
    }


}
