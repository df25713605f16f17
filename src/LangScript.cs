/*
 * Loads a translation table for the chosen language and pushes its strings into the scene's UI
 * text components. A mapping file declares an enum of named ids with numeric values, and those
 * numbers become line indexes into a per-language text file, so finalLangDict ends up keyed by id
 * name. CallLangStart must build the number-to-name map before it reads the language lines. A
 * finished load enables enableOnReady, refreshes the ButtonRefHolder cache and fills every
 * holder's text. The language code is kept in PlayerPrefs under langCode, and other code reads
 * strings through GetTranslatedText and the curve and mode helpers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;
using TMPro;
using System;
using UnityEngine.SceneManagement;

public class LangScript : MonoBehaviour {

    /// <summary>
    /// Objects switched on each time MatchKeysMakeNewDict finishes matching a language.
    /// </summary>
    public GameObject[] enableOnReady;

    /// <summary>
    /// Mapping file with the id enum; when null, the mapping is read from the Android package
    /// instead.
    /// </summary>
    public TextAsset LangMapping;
    public TextAsset LangMapping_C3;
    public TextAsset LangMapping_C6;

    /// <summary>
    /// Per-language files, matched by asset name against the language code; when this list is null
    /// or empty, files are read from the Android package.
    /// </summary>
    [SerializeField]
    public List<TextAsset> languageTexts;

    /// <summary>
    /// Enum value to id name, e.g. 12 to the name declared as = 12 in the mapping; entries are
    /// overwritten on each load but never cleared.
    /// </summary>
    private Dictionary<int, string> iToSLangKeys = new Dictionary<int, string>();
    public string langFileName = "enGB";

    ButtonRefHolder[] _AllButtonRefs;
    public List<TranslateRefHolder> _AllTranslationRefs = new List<TranslateRefHolder>();

    /// <summary>
    /// Id name to translated line, rebuilt on each load; after scene 2 loads, another LangScript
    /// may hold this same dictionary object.
    /// </summary>
    public Dictionary<string, string> finalLangDict = new Dictionary<string, string>();
    
    // Use this for initialization
    void Awake () {
        // On a first run, the inspector default langFileName is saved so that later reads and
        // LangChanged find a stored code.
        if (PlayerPrefs.HasKey("langCode"))
        {
            string langCode = PlayerPrefs.GetString("langCode");
            CallLangStart(langCode);
        }
        else
        {
            PlayerPrefs.SetString("langCode", langFileName);
            string langCode = PlayerPrefs.GetString("langCode", langFileName);
            CallLangStart(langCode);
        }
        // Subscribed after the first load; OnDestroy removes the handler so that later scene loads
        // do not call a destroyed instance.
        SceneManager.sceneLoaded += SceneManager_sceneLoaded;
    }

    private void OnDestroy()
    {
        SceneManager.sceneLoaded -= SceneManager_sceneLoaded;
    }

    private void SceneManager_sceneLoaded(Scene arg0, LoadSceneMode arg1)
    {
        // When the scene with build index 2 loads, this instance takes the dictionary of the first
        // other LangScript found; it is the same object, not a copy, so a later load by either
        // instance shows in both.
        if (arg0.buildIndex.Equals(2))
        {
            List<LangScript> langInstances = new List<LangScript>(FindObjectsOfType<LangScript>());
            langInstances.Remove(this);
            if (langInstances.Count > 0)
            {
                finalLangDict = langInstances[0].finalLangDict;
            }
        }
    }

    private void Instance_OnLanguageChanged(string obj)
    {
        LangChanged();
    }

    /// <summary>
    /// Iterator that yields null and then a TimeSpan of 2000 ticks; each pass of the download loops
    /// below creates a new one and advances it only to the first yield.
    /// </summary>
    private IEnumerable Thread()
    {
        yield return null;
        yield return new TimeSpan(2000);
    }

    /// <summary>
    /// Reloads using the code currently saved in PlayerPrefs, so a new code must be stored under
    /// langCode before this is called.
    /// </summary>
    public void LangChanged() {
        string langCode = PlayerPrefs.GetString("langCode");
        CallLangStart(langCode);
    }

    /// <summary>
    /// Order matters: the string pass indexes lines by the numbers the key pass collects, and with
    /// an empty key map nothing is matched.
    /// </summary>
    public void CallLangStart(string langCode) {
        MakeIntToLangKeysDict(langCode);
        MakeLangStringsFromFile(langCode);
    }

    public void FindButtonRefs()
    {
        _AllButtonRefs = FindObjectsOfType(typeof(ButtonRefHolder)) as ButtonRefHolder[];
    }

    /// <summary>
    /// Fills one holder's texts from the current dictionary, using T and falling back to altT;
    /// AddRange throws if _AllButtonRefs is still null, so a language load, which calls
    /// FindButtonRefs, must have finished first.
    /// </summary>
    public void AddAndFillButtonRef(ButtonRefHolder br)
    {
        List<ButtonRefHolder> buttonList = new List<ButtonRefHolder>();
        buttonList.AddRange(_AllButtonRefs);
        if (!buttonList.Contains(br))
        {
            buttonList.Add(br);
        }

        foreach (IdText i in br.idTexts)
        {
            if (finalLangDict.ContainsKey(i.id))
            {
                if (i.T)
                {
                    i.T.text = finalLangDict[i.id];
                }
                else if (i.altT)
                {
                    i.altT.text = finalLangDict[i.id];
                }
            }
        }
    }

    /// <summary>
    /// An unknown id logs an error and returns a visible MISSING ID marker instead of throwing, so
    /// the UI shows which id is absent.
    /// </summary>
    public string GetTranslatedText(string id)
    {
        if (finalLangDict.ContainsKey(id))
        {
            return finalLangDict[id];
        }
        else
        {
            Debug.LogError("MISSING ID " + id);
            return "MISSING ID " + id;
        }
    }

    /// <summary>
    /// Refreshes every ButtonRefHolder in the scene and every TranslateRefHolder that Unity holds
    /// in memory.
    /// </summary>
    public void FillText()
    {
        _AllButtonRefs = FindObjectsOfType(typeof(ButtonRefHolder)) as ButtonRefHolder[];

        foreach (ButtonRefHolder br in _AllButtonRefs)
        {
            foreach (IdText i in br.idTexts)
            {
                if (finalLangDict.ContainsKey(i.id))
                {
                    if (i.T)
                    {
                        i.T.text = finalLangDict[i.id];
                        // Best fit may shrink the text but caps it at the size set in the editor,
                        // e.g. a 24 pt label can drop below 24 for a long translation but never
                        // exceeds 24.
                        int size = i.T.fontSize;
                        i.T.resizeTextForBestFit = true;
                        i.T.resizeTextMaxSize = size;
                    }
                    else if (i.altT)
                    {
                        i.altT.text = finalLangDict[i.id];
                    }
                }
            }
        }

        _AllTranslationRefs.Clear();
        // FindObjectsOfTypeAll also returns inactive objects, so hidden panels are translated
        // before they are shown.
        _AllTranslationRefs.AddRange(Resources.FindObjectsOfTypeAll<TranslateRefHolder>());

        foreach (TranslateRefHolder i in _AllTranslationRefs)
        {
            if (i == null)
            {
                Debug.LogWarning("TRH should not be null");
                continue;
            }

            if (finalLangDict.ContainsKey(i.id))
            {
                if (i.T != null)
                {
                    i.T.text = finalLangDict[i.id];

                    int size = i.T.fontSize;
                    // Here the holder decides whether best fit is used, unlike for button texts
                    // above.
                    i.T.resizeTextForBestFit = i.b_enableBestFit;
                    i.T.resizeTextMaxSize = size;
                }
                else if (i.TP)
                {
                    i.TP.text = finalLangDict[i.id];
                }
            }
        }
    }

    /// <summary>
    /// Translates only the given holders, for example ones created after the last full fill; either
    /// array may be null. Best fit is switched on for every legacy Text here, whatever
    /// b_enableBestFit says.
    /// </summary>
    public void FillNewText(ButtonRefHolder[] brholders, TranslateRefHolder[] trholders)
    {
        if(brholders != null)
        {
            foreach (ButtonRefHolder br in brholders)
            {
                foreach (IdText i in br.idTexts)
                {
                    if (finalLangDict.ContainsKey(i.id))
                    {
                        if (i.T)
                        {
                            i.T.text = finalLangDict[i.id];
                            int size = i.T.fontSize;
                            i.T.resizeTextForBestFit = true;
                            i.T.resizeTextMaxSize = size;
                        }
                        else
                        {
                            i.altT.text = finalLangDict[i.id];
                        }
                    }
                }
            }
        }
        if(trholders != null)
        {
            foreach (TranslateRefHolder i in trholders)
            {
                if (finalLangDict.ContainsKey(i.id))
                {
                    if (i.T)
                    {
                        i.T.text = finalLangDict[i.id];
                        int size = i.T.fontSize;
                        i.T.resizeTextForBestFit = true;
                        i.T.resizeTextMaxSize = size;
                    }
                    else
                    {
                        i.TP.text = finalLangDict[i.id];
                    }
                }
            }
        }
    }

    private void MakeIntToLangKeysDict(string langCode = "")
    {
        string text = "";

        if (LangMapping == null)
        {
            string androidStreamingAssetsPath = "file:///" + Application.streamingAssetsPath + "/Languages/" + "Software Language Packet" + "/" + "LanguageMapping" + ".txt";
            // Without a mapping asset, the file is read from inside the Android package through a
            // jar:file URL, and the loop polls isDone until the request ends, blocking the caller.
            WWW www = new WWW("jar:file://" + Application.dataPath + "!/assets/" + "Languages/" + "Software Language Packet" + "/" + "LanguageMapping" + ".txt");
            while (!www.isDone)
            {
                var result = Thread().GetEnumerator();
                result.MoveNext();
            }
            if (www.isDone)
            {
                // Errors are only logged; parsing goes on with whatever text arrived, and an empty
                // result stops at the enumParts check below.
                if (www.error != null)
                {
                    Debug.Log("vn.error " + www.error);
                }
                text = www.text;
            }
        }
        else
        {
            text = LangMapping.text;
        }
        
        // The enum header must be followed by a carriage return, so the mapping needs CRLF line
        // ends; the block ends at the first line that starts with };.
        string[] enumParts = Regex.Split(text, "enum TLanguageID {\\r");
        if (enumParts.Length < 2)
        {
            Debug.LogError("Language mapping could not be read");
            return;
        }
        string textEnum = enumParts[1];
        textEnum = Regex.Split(textEnum, "\n};")[0];

        // Solve all \r\n issues
        string[] data = Regex.Split(textEnum, "\n");

        // Each NAME = number line adds one entry: for "  LM_LanguageID_Label_X = 12, // 3" the
        // name is trimmed, the right side splits on non-digits into "", "12", "3", and only the
        // first parsed number, 12, is stored. Lines without = or without digits add nothing, and a
        // later line with the same number replaces the earlier name.
        for (int i = 0; i < data.Length; i++)
        {
            if (data[i] != null && data[i] != "")
            {
                string[] helprow = data[i].Split('=');
                int intres = -1;
                if (helprow[0] != null && helprow[0] != "")
                {
                    helprow[0] = helprow[0].Trim();
                    if (helprow.Length > 1 && helprow[1] != null && helprow[1] != "")
                    {
                        bool breakCase = false;
                        foreach (string s in Regex.Split(helprow[1], "\\D+"))
                        {
                            if (int.TryParse(s, out intres))
                            {
                                if (breakCase == false)
                                {
                                    iToSLangKeys[intres] = helprow[0];
                                    breakCase = true;
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    private void MakeLangStringsFromFile(string langFileCode)
    {
        string text = "";

        // If several assets share the name, the last one wins; if none match, text stays empty,
        // finalLangDict ends up empty and every id is logged as missed.
        if (languageTexts!=null && languageTexts.Count > 0)
        {
            foreach (TextAsset v in languageTexts)
            {
                if(v.name == langFileCode)
                {
                    text = v.text;
                }
            }
        }
        else
        {
            string androidStreamingAssetsPath = "file:///" + Application.streamingAssetsPath + "/Languages/" + "Software Language Packet" + "/" + "languages" + "/" + langFileCode + ".txt";
            WWW www = new WWW("jar:file://" + Application.dataPath + "!/assets/"
                + "Languages/" + "Software Language Packet" + "/" + "languages" + "/" + langFileCode + ".txt");
            while (!www.isDone)
            {
                var result = Thread().GetEnumerator();
                result.MoveNext();
            }
            if (www.isDone)
            {
                if (www.error != null)
                {
                    Debug.Log("vn.error " + www.error);
                }
                text = www.text;
            }
        }
        
        // Square brackets are removed from the whole text, including any inside translated
        // strings.
        text = text.Replace("[", "");
        text = text.Replace("]", "");

        // Solve all \r\n issues
        String[] data = text.Split(new[] { "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries);

        // The split above dropped blank lines, so a line's index counts only non-empty lines; the
        // two characters backslash and n in a translation become a real line break.
        for (int i = 0; i < data.Length; i++)
        {
            data[i] = data[i].Replace("\\n","\n");
        }
        
        // Cleared before matching so that keys from the previous language do not linger when the
        // new file is shorter.
        finalLangDict.Clear();
        MatchKeysMakeNewDict(data);

    }

    private void MatchKeysMakeNewDict(string[] lines)
    {
        // insert an empty placeholder where the symbol was deleted for translation.
        List<string> allLines = new List<string>();
        allLines.AddRange(lines);
        // Every line from index 1670 on moves down by one, so the line that was at 1670 is read
        // for key 1671; this happens only when the mapping has the SymbolBlank id and the file is
        // long enough.
        if (iToSLangKeys.ContainsValue("LM_LanguageID_Label_SymbolBlank") && allLines.Count >= 1670)
        {
            allLines.Insert(1670, "");
        }

        lines = allLines.ToArray();

        foreach (int k in iToSLangKeys.Keys)
        {
            // Keys at or beyond the line count are logged and left out, so GetTranslatedText
            // reports them as missing.
            if (k < lines.Length)
            {                
                // Stores cmH2O with the letter O in place of the digit zero in cmH20.
                if (lines[k].Contains("cmH20"))
                {
                    lines[k] = lines[k].Replace("cmH20", "cmH2" +'O');
                   
                }
                finalLangDict[iToSLangKeys[k]] = lines[k];
            }
            else
            {
                Debug.Log("Missed translation value " + iToSLangKeys[k] + " for line " + +k);
            }
        }

        // Runs after matching, so the objects enabled here and the fill below see the new
        // dictionary.
        if (enableOnReady != null)
        {
            foreach (GameObject go in enableOnReady)
            {
                go.SetActive(true);
            }
        }
        FindButtonRefs();
        FillText();
    }

    /// <summary>
    /// Maps a curve display name to its id and translates it; an unrecognised name skips the
    /// mapping, and the empty id is passed on to GetTranslatedText.
    /// </summary>
    public string GetCurveNameTranslation(string curveDisplayName)
    {
        string translationLangEnum = "";
        switch (curveDisplayName)
        {
            case "Paw":
                translationLangEnum = "LM_LanguageID_Label_CurveCaptionPressure";
                break;
            case "Flow":
                translationLangEnum = "LM_LanguageID_Label_CurveCaptionFlow";
                break;
            case "Volume":
                translationLangEnum = "LM_LanguageID_Label_CurveCaptionVolume";
                break;
            case "PCO2":
                translationLangEnum = "LM_LanguageID_Label_CurveCaptionPCO2";
                break;
            case "FCO2":
                translationLangEnum = "LM_LanguageID_Label_CurveCaptionFCO2";
                break;
            case "Pes":
                translationLangEnum = "LM_LanguageID_Label_Paux";
                break;
            case "Ptranspulm":
                translationLangEnum = "LM_LanguageID_Label_Ptranspulm";
                break;
            case "dV":
                translationLangEnum = "LM_LanguageID_Label_deltaV";
                break;
            default:
                break;
        }
        return GetTranslatedText(translationLangEnum);
    }

    /// <summary>
    /// Same scheme for ventilation mode names; some names map to ids spelled differently, e.g.
    /// PSIMV+ uses the ModeFSIMPV id and SPONT the ModePSVSpont id.
    /// </summary>
    public string GetModeNameTranslation(string modeName)
    {
        string translationLangEnum = "";
        switch (modeName)
        {
            case "APVcmv":
                translationLangEnum = "LM_LanguageID_Label_ModeAPVCMV";
                break;
            case "APVsimv":
                translationLangEnum = "LM_LanguageID_Label_ModeAPVSIMV";
                break;
            case "(S)CMV":
                translationLangEnum = "LM_LanguageID_Label_ModeSCMV";
                break;
            case "SIMV":
                translationLangEnum = "LM_LanguageID_Label_ModeSIMV";
                break;
            case "PCV+":
                translationLangEnum = "LM_LanguageID_Label_ModePCV";
                break;
            case "PSIMV+":
                translationLangEnum = "LM_LanguageID_Label_ModeFSIMPV";
                break;
            case "SPONT":
                translationLangEnum = "LM_LanguageID_Label_ModePSVSpont";
                break;
            case "DuoPAP":
                translationLangEnum = "LM_LanguageID_Label_ModeDuoPAP";
                break;
            case "APRV":
                translationLangEnum = "LM_LanguageID_Label_ModeAPRV";
                break;
            case "ASV":
                translationLangEnum = "LM_LanguageID_Label_ModeASV";
                break;
            case "NIV":
                translationLangEnum = "LM_LanguageID_Label_ModeNIV";
                break;
            case "NIV-ST":
                translationLangEnum = "LM_LanguageID_Label_ModeNIVST";
                break;
            case "HiFlowO2":
                translationLangEnum = "LM_LanguageID_Label_ModeHighFlowO2";
                break;
            case "INTELLiVENT - ASV":
                translationLangEnum = "LM_LanguageID_Label_INTELLiVENT_ASV";
                break;
            default:
                break;
        }
        return GetTranslatedText(translationLangEnum);
    }

}
