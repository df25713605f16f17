/*
 * The texts of the simulator's own screens (start menu, messages, patient panel) in each language.
 * They come from Resources/GUITranslationTable.txt, a tab-separated table: a header line
 * "id <TAB> enGB <TAB> deDE ...", then one line per text id. The language is the one kept in the
 * player setting "langCode" (enGB by default); a missing language or an empty cell falls back to
 * English. The ventilator's own labels (LM_LanguageID_*) are LangScript's and are not touched here.
 */
using System.Collections.Generic;
using UnityEngine;

public class GUITranslationTable : MonoBehaviour
{
    private const string STR_TABLE_RESOURCE = "GUITranslationTable";
    private const string STR_LANG_KEY = "langCode";
    private const string STR_DEFAULT_LANG = "enGB";

    private static GUITranslationTable _instance;

    public static GUITranslationTable Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<GUITranslationTable>();
            }
            return _instance;
        }
    }

    // language code -> (text id -> text)
    private Dictionary<string, Dictionary<string, string>> dict_languages;

    private void Awake()
    {
        _instance = this;
        LoadTable();
    }

    private void Start()
    {
        TranslateAllLabels();
    }

    private void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }

    /*
     * The text of id in the current language. An id that is not in the table comes back as it is,
     * so a caller that passes a ready text (ChapterChangeMessage) shows that text.
     */
    public string GetTextByID(string id)
    {
        if (id == null)
        {
            return "";
        }
        if (dict_languages == null)
        {
            LoadTable();
        }

        string text;
        if (TryGetText(PlayerPrefs.GetString(STR_LANG_KEY, STR_DEFAULT_LANG), id, out text)
            || TryGetText(STR_DEFAULT_LANG, id, out text))
        {
            return text;
        }

        Debug.LogWarning("GUITranslationTable: no text for id " + id);
        return id;
    }

    /*
     * Writes the current language's texts into every TranslateRefHolder (active or not) whose id
     * is in this table: LangScript's FillText writes them, once they are in its dictionary.
     */
    public void TranslateAllLabels()
    {
        if (dict_languages == null)
        {
            LoadTable();
        }

        LangScript lang = FindObjectOfType<LangScript>();
        foreach (string id in dict_languages[STR_DEFAULT_LANG].Keys)
        {
            lang.finalLangDict[id] = GetTextByID(id);
        }
        lang.FillText();
    }

    private bool TryGetText(string langCode, string id, out string text)
    {
        text = null;
        Dictionary<string, string> dict_texts;
        return langCode != null
            && dict_languages.TryGetValue(langCode, out dict_texts)
            && dict_texts.TryGetValue(id, out text)
            && !string.IsNullOrEmpty(text);
    }

    private void LoadTable()
    {
        dict_languages = new Dictionary<string, Dictionary<string, string>>();
        dict_languages[STR_DEFAULT_LANG] = new Dictionary<string, string>();

        TextAsset txa_table = Resources.Load<TextAsset>(STR_TABLE_RESOURCE);
        if (txa_table == null)
        {
            Debug.LogError("GUITranslationTable: Resources/" + STR_TABLE_RESOURCE + " not found");
            return;
        }

        string[] arr_langCodes = null;
        foreach (string rawLine in txa_table.text.Split('\n'))
        {
            string line = rawLine.TrimEnd('\r');
            if (line.Trim().Length == 0 || line.StartsWith("#"))
            {
                continue;
            }

            string[] cells = line.Split('\t');
            if (arr_langCodes == null)
            {
                // Header: "id", then one language code per column.
                arr_langCodes = cells;
                for (int i = 1; i < arr_langCodes.Length; i++)
                {
                    arr_langCodes[i] = arr_langCodes[i].Trim();
                    if (!dict_languages.ContainsKey(arr_langCodes[i]))
                    {
                        dict_languages[arr_langCodes[i]] = new Dictionary<string, string>();
                    }
                }
                continue;
            }

            string id = cells[0].Trim();
            for (int i = 1; i < cells.Length && i < arr_langCodes.Length; i++)
            {
                dict_languages[arr_langCodes[i]][id] = cells[i].Replace("\\n", "\n");
            }
        }
    }
}
