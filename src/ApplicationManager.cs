/*
 * Scene-level manager reached through a lazily created singleton. It loads translation tables,
 * drives the trial and login screens, toggles debug objects with a key chord, switches monitoring
 * windows and applies time-scale changes. Translations use line numbers as shared keys: the keys
 * asset maps each line index to a key string, and each language asset maps the same index to its
 * text. The login and trial flow works with MANAGER_UserManagement. It freezes or resumes the game
 * by raising EventSystemExtension's time-scale event, which ExecuteTimeScaleChange, subscribed in
 * Awake, turns into Time.timeScale.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ApplicationManager : MonoBehaviour
{
    /// <summary>
    /// Objects shown or hidden together by DisplayDebugConsole.
    /// </summary>
    public List<GameObject> list_debugObjects = new List<GameObject>();

    /// <summary>
    /// Every key in this list must be held while key_finalKey is pressed for Update to toggle debug
    /// mode.
    /// </summary>
    [SerializeField]
    private List<KeyCode> list_debugModeKeys = new List<KeyCode>();
    [SerializeField]
    private KeyCode key_finalKey = KeyCode.D;

    private static ApplicationManager _appManagerInstance;

    public bool isC6;

    public bool b_debug;

    /// <summary>
    /// Lookup chain for translations: key string to line index, line index back to key string,
    /// English text by index, and one index-to-text table per language code.
    /// </summary>
    private Dictionary<string, int> stringKeysToIntKeyDict = new Dictionary<string, int>();
    private Dictionary<int, string> intKeyToKeysDict = new Dictionary<int, string>();
    private Dictionary<int, string> englishDefaultDict = new Dictionary<int, string>();
    private Dictionary<string, Dictionary<int, string>> languages = new Dictionary<string, Dictionary<int, string>>();

    public string Lang = "en";
    public LangScript SceneLangScript;

    public ModeManager mainModeManager;

    /// <summary>
    /// True only once the static field is set, which happens when Instance is first read; reading
    /// appIsActive alone never locates or creates the manager.
    /// </summary>
    public static bool appIsActive
    {
        get { return _appManagerInstance != null; }
    }

    public static ApplicationManager Instance
    {
        // Returns the cached instance, otherwise the first one found in the scene, otherwise a new
        // one on a GameObject kept across scene loads.
        get
        {
            if (_appManagerInstance == null)
            {
                _appManagerInstance = FindObjectOfType(typeof (ApplicationManager)) as ApplicationManager;

                if (_appManagerInstance == null)
                {
                    var appManager = new GameObject("_appManager");
                    DontDestroyOnLoad(appManager);
                    _appManagerInstance = appManager.AddComponent<ApplicationManager>();
                }
            }

            return _appManagerInstance;
        }
    }

    public TextAsset keys;
    public TextAsset enDefault;

    [SerializeField]
    public List<TextAsset> LanguagesNonMachine;

    [SerializeField] private GameObject go_trialCanvas;
    [SerializeField]
    private GameObject go_loginLoading;

    [SerializeField]
    private GameObject go_monitoringWindow;
    [SerializeField]
    private GameObject go_monitoringWindow1;
    [SerializeField]
    private GameObject go_monitoringWindow2;
    [SerializeField]
    private GameObject go_monitoringWindow3;
    [SerializeField]
    private GameObject go_monitoringWindow4;

    [SerializeField] private CanvasGroup cgr_trialExpiredMenu;
    [SerializeField] private CanvasGroup cgr_miniLoginMenu;
    
    
    [SerializeField]
    private Button btn_redirectionToQuasavel;
    [SerializeField]
    private Button btn_login;

    [SerializeField]
    private Text txt_trialVersion;
    [SerializeField]
    private InputField if_credentials;
    [SerializeField]
    private InputField if_password;

    private Coroutine cor_LoginCoroutine;

    private void Awake()
    {
        if(GoogleAnalyticsV4.instance)
        {
            GoogleAnalyticsV4.instance.LogScreen(isC6? "C6 Ventilator" : "C3 Ventilator");        
        }   
        EventSystemExtension.ChangeTimeScale.AddListener(ExecuteTimeScaleChange);

        SceneLangScript = FindObjectOfType<LangScript>();

        // Saved language code, defaulting to enGB, which is mapped to the English table below.
        Lang = PlayerPrefs.GetString("langCode", "enGB");

        // Tables are built only when all three assets are assigned; otherwise every lookup falls
        // through to the missing-key branch of ReturnTranslationWithKey.
        if (keys != null && enDefault != null && LanguagesNonMachine != null)
        {
            intKeyToKeysDict = fillIntDictWithTextAsset(keys);

            // Inverse map; if a key string appears on two lines, only one index is kept for it.
            foreach (var intKey in intKeyToKeysDict.Keys)
            {
                stringKeysToIntKeyDict [intKeyToKeysDict [intKey]] = intKey;
            }

            englishDefaultDict = fillIntDictWithTextAsset(enDefault);
            languages ["en"] = englishDefaultDict;
            languages ["enGB"] = englishDefaultDict;

            for (int i = 0; i < LanguagesNonMachine.Count;i++                         )
            {
				// Other languages are keyed by the asset name with any .txt removed, so a saved
				// language code finds its table only if it matches that name.
				var Filename = LanguagesNonMachine [i].name.Replace(".txt","");
                languages [Filename] = fillIntDictWithTextAsset(LanguagesNonMachine [i]);
            }
        }
        
        // Applies the serialized b_debug state to the debug objects at startup.
        DisplayDebugConsole(b_debug);
    }

    public void DisplayDebugConsole(bool display)
    {
        foreach(GameObject go in list_debugObjects)
        {
            go.SetActive(display);
        }
    }

    /// <summary>
    /// Showing turns on the container and exactly one of the four sub-windows; a number outside 1
    /// to 4 leaves all four off. Hiding turns window 1 back on inside the hidden container.
    /// </summary>
    public void DisplayMonitoringWindow(bool display, int window)
    {
        if(display)
        {
            go_monitoringWindow.SetActive(true);
            go_monitoringWindow1.SetActive(false);
            go_monitoringWindow2.SetActive(false);
            go_monitoringWindow3.SetActive(false);
            go_monitoringWindow4.SetActive(false);

            switch(window)
            {
                case 1:
                    go_monitoringWindow1.SetActive(true);
                    break;
                case 2:
                    go_monitoringWindow2.SetActive(true);
                    break;
                case 3:
                    go_monitoringWindow3.SetActive(true);
                    break;
                case 4:
                    go_monitoringWindow4.SetActive(true);
                    break;
            }
        }
        else
        {
            go_monitoringWindow1.SetActive(true);
            go_monitoringWindow.SetActive(false);
        }
    }

    void Start()
    {
        // If there is no user manager, or the version is not a trial, the trial canvas is
        // destroyed; a trial starts the corner text updates and the trial count.
        if(MANAGER_UserManagement.Instance!=null)
        {
            if(MANAGER_UserManagement.Instance.b_isTrialVersion)
            {
                txt_trialVersion.gameObject.SetActive(true);
                StartCoroutine(UpdateTrialTextCoroutine());
                MANAGER_UserManagement.Instance.StartTrialCount();
            }
            else
            {
                Destroy(go_trialCanvas);
            }
        }
        else
        {
            Destroy(go_trialCanvas);
        }

    }

    /// <summary>
    /// Refreshes the corner text once per second of real time, so it keeps running while
    /// Time.timeScale is 0; the loop ends as soon as b_isTrialVersion becomes false, as OnLogin and
    /// OnRegistrationSuccessful set it.
    /// </summary>
    private IEnumerator UpdateTrialTextCoroutine()
    {
        if(MANAGER_UserManagement.Instance)
        {
            while(MANAGER_UserManagement.Instance.b_isTrialVersion)
            {
                JSONNode trialDays = MANAGER_UserManagement.Instance.GetTrialPeriod();
                if(trialDays!=null)
                {
                    // The translated template gets its tags replaced with the trial field of the
                    // JSON from the user manager.
                    txt_trialVersion.text = Utils.ReplaceTagsWith( GUITranslationTable.Instance.GetTextByID("startup_trialcornermessage_h"), new string[] { (string)trialDays["trial"] });
                }
                else
                {
                    Debug.LogError("Couldn't update trial version text");
                }
                yield return new WaitForSecondsRealtime(1);
            }
            yield return null;
        }
        yield return null;
    }

    public void TrialHasExpired()
    {
        // Fades the expired menu in and stops the game clock by broadcasting a time scale of 0.
        Utils.FadeTargetCanvasGroup_SmootherStep(cgr_trialExpiredMenu, 0.35f, 1.0f, true, true, true);
        EventSystemExtension.TriggerChangeTimeScale(0);
    }

    public void OnRedirectionToQuasavel()
    {
        // Swaps the expired menu for the small login menu, then notifies the user manager.
        Utils.FadeTargetCanvasGroup_SmootherStep(cgr_miniLoginMenu, 0.55f, 1.0f, true, true, true);
        Utils.FadeTargetCanvasGroup_SmootherStep(cgr_trialExpiredMenu, 0.15f, 0.0f, false, false, true);

        MANAGER_UserManagement.Instance.OnQuasavelWebsiteOpen();
    }

    public void OnReadManual()
    {
        Application.OpenURL("https://www.simulator-vendor.example/Landingpages/Simulation-manual");
    }

    public void OnQuit()
    {
        Application.Quit();
    }

    public void OnLogin()
    {
        // The button stays disabled and the spinner visible until the callback reports a result.
        btn_login.interactable = false;
        go_loginLoading.SetActive(true);

        string credentials = if_credentials.text;
        string password = if_password.text;

        // Only one login attempt runs at a time; a pending one is stopped before the next starts.
        if (cor_LoginCoroutine != null) StopCoroutine(cor_LoginCoroutine);
        
        // Clearing the trial flag before the attempt also ends the loop in
        // UpdateTrialTextCoroutine.
        MANAGER_UserManagement.Instance.b_isTrialVersion = false;
        cor_LoginCoroutine = StartCoroutine(MANAGER_UserManagement.Instance.OnLoginCoroutine((value) =>
        {
            // The callback gets a pair: Key tells success, and Value is either the literal
            // Returning, for a user restored from stored credentials, or the user JSON text to
            // parse.
            if(value.Key)
            {
                if(value.Value.Equals("Returning"))
                {
                    MANAGER_UserManagement.Instance.CurrentUser = new Object_User();
                    JSONNode returningUserJson = MANAGER_UserManagement.Instance.GetCredentials();
                    if(returningUserJson != null)
                    {
                        MANAGER_UserManagement.Instance.CurrentUser.Name = (string)returningUserJson["Name"];
                        MANAGER_UserManagement.Instance.CurrentUser.FirstName = (string)returningUserJson["FirstName"];
                        MANAGER_UserManagement.Instance.CurrentUser.LastName = (string)returningUserJson["LastName"];
                        MANAGER_UserManagement.Instance.CurrentUser.UserName = (string)returningUserJson["UserName"];
                        MANAGER_UserManagement.Instance.CurrentUser.Gender = (string)returningUserJson["Gender"];
                        MANAGER_UserManagement.Instance.CurrentUser.Title = (string)returningUserJson["Title"];
                        MANAGER_UserManagement.Instance.CurrentUser.Country = (string)returningUserJson["Country"];
                        MANAGER_UserManagement.Instance.CurrentUser.State = (string)returningUserJson["State"];
                        MANAGER_UserManagement.Instance.CurrentUser.City = (string)returningUserJson["City"];
                        MANAGER_UserManagement.Instance.CurrentUser.ZipCode = (string)returningUserJson["ZipCode"];
                        MANAGER_UserManagement.Instance.CurrentUser.Language = (string)returningUserJson["Language"];
                        MANAGER_UserManagement.Instance.CurrentUser.Company = (string)returningUserJson["Company"];
                        MANAGER_UserManagement.Instance.CurrentUser.Department = (string)returningUserJson["Department"];
                        MANAGER_UserManagement.Instance.CurrentUser.Position = (string)returningUserJson["Position"];
                        MANAGER_UserManagement.Instance.CurrentUser.Email = (string)returningUserJson["Email"];
                        MANAGER_UserManagement.Instance.CurrentUser.Profession = (string)returningUserJson["Profession"];
                        MANAGER_UserManagement.Instance.CurrentUser.Address = (string)returningUserJson["Address"];
                        MANAGER_UserManagement.Instance.CurrentUser.Phone = (string)returningUserJson["Phone"];
                        MANAGER_UserManagement.Instance.CurrentUser.Mobile = (string)returningUserJson["Mobile"];
                        // Groups are stored as one string joined by ||; empty entries are dropped,
                        // so A||B|| gives A and B.
                        string[] tempGroup =  ((string)returningUserJson["Groups"]).Split(new string[] { "||" }, StringSplitOptions.RemoveEmptyEntries);
                        MANAGER_UserManagement.Instance.CurrentUser.Groups = new List<string>(tempGroup);
                    }
                }
                else
                {
                    JSONNode userJson = JSON.Parse(value.Value);
                    MANAGER_UserManagement.Instance.CurrentUser = new Object_User(userJson);
                }
               
                Utils.FadeTargetCanvasGroup_SmootherStep(cgr_trialExpiredMenu, 0.35f, 0.0f, false, false, true);
                Utils.FadeTargetCanvasGroup_SmootherStep(cgr_miniLoginMenu, 0.35f, 0.0f, false, false, true);
                // A successful login closes both menus and resumes the clock at a time scale of 1.
                EventSystemExtension.TriggerChangeTimeScale(1);

                btn_login.interactable = true;
                go_loginLoading.SetActive(false);
                // Group setup is told whether the active scene is named C6.
                MANAGER_UserManagement.Instance.CurrentUser.InitializeUserGroups(SceneManager.GetActiveScene().name.Equals("C6"));
                txt_trialVersion.gameObject.SetActive(false);
            }
            else
            {
                // On failure the inputs are cleared and the button re-enabled so the user can try
                // again.
                btn_login.interactable = true;
                go_loginLoading.SetActive(false);
                if_credentials.text = "";
                if_password.text = "";
            }
        },
        credentials,
        password));
    }

    public void OnRegistrationSuccessful()
    {
        Utils.FadeTargetCanvasGroup_SmootherStep(cgr_miniLoginMenu, 0.15f, 0.0f, false, false, false);
        txt_trialVersion.gameObject.SetActive(false);
        MANAGER_UserManagement.Instance.b_isTrialVersion = false;
        EventSystemExtension.TriggerChangeTimeScale(1);

        Destroy(go_trialCanvas, 2.0f);
    }

    void Update()
    {
        // Counts the held chord keys; when all are held and key_finalKey goes down this frame,
        // debug mode flips. With an empty list the count 0 matches, so the final key alone toggles
        // it.
        int count = 0;
        foreach(KeyCode key in list_debugModeKeys)
        {
            if(Input.GetKey(key))
            {
                count++;
            }
        }

        if(count.Equals(list_debugModeKeys.Count) && Input.GetKeyDown(key_finalKey))
        {
            b_debug = !b_debug;
            DisplayDebugConsole(b_debug);
        }
    }

    private Dictionary<int, string> fillIntDictWithTextAsset(TextAsset langTxt)
    {
        Dictionary<int, string> returnDict = new Dictionary<int, string>();

        // Splits on newline only and uses the line index as the key. Empty lines are skipped but
        // still use up an index, so a, blank, b gives a at 0 and b at 2, keeping indices aligned
        // with the keys asset.
        string[] lines = Regex.Split(langTxt.text, "\n");
        for (int i = 0; i < lines.Length; i++)
        {
            if (lines[i] != null && lines[i] != "")
            {
                returnDict.Add(i, lines[i]);
            }
        }

        return returnDict;
    }

    /// <summary>
    /// Resolves the key to its line index, then takes the text at that index in the current
    /// language. It falls back to English when the language, the index or its text is missing or
    /// empty. A known key with no text anywhere returns an empty string; an unknown key is logged
    /// with a stack trace and returned unchanged.
    /// </summary>
    public string ReturnTranslationWithKey(string key)
    {
        if (stringKeysToIntKeyDict.ContainsKey(key))
        {
            int keyAsInt = stringKeysToIntKeyDict[key];
            string resultString = "";

            if (languages.ContainsKey(Lang) && languages[Lang].ContainsKey(keyAsInt))
            {
                resultString = languages[Lang][keyAsInt];
            }

            if (resultString == "" && englishDefaultDict.ContainsKey(keyAsInt))
            {
                resultString = englishDefaultDict[keyAsInt];
            }

            return resultString;
        }

        Debug.LogError("Language key not present: " + key + ": " + Environment.StackTrace);
        return key;
    }


    void OnApplicationQuit()
    {
        if(GoogleAnalyticsV4.instance)
        {
            GoogleAnalyticsV4.instance.LogEvent("Application", "Quit", " ", 0);
        }
    }

    /// <summary>
    /// The new scale goes out on the shared event, and ExecuteTimeScaleChange, subscribed in Awake,
    /// applies it to Time.timeScale along with any other listener.
    /// </summary>
    public void EditTimeScale(float newTimeScale)
    {
        EventSystemExtension.TriggerChangeTimeScale(newTimeScale);
    }

    private void ExecuteTimeScaleChange(float newTimeScale)
    {
        Time.timeScale = newTimeScale;
    }
    
}
