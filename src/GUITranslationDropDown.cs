/*
 * The language choice of the start menu: a dropdown whose options are language codes (enGB,
 * deDE, ...), the form the player setting "langCode" keeps. Choosing one stores it and translates
 * the labels of the screen again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GUITranslationDropDown : MonoBehaviour
{
    private const string STR_LANG_KEY = "langCode";
    private const string STR_DEFAULT_LANG = "enGB";

    [SerializeField] private Dropdown dd_languages;
    [SerializeField] private List<string> list_langCodes = new List<string> { "enGB", "deDE" };

    private void Start()
    {
        if (dd_languages == null)
        {
            return;
        }

        if (dd_languages.options.Count == 0)
        {
            dd_languages.AddOptions(list_langCodes);
        }

        // Show the language that is kept, without raising a change.
        string langCode = PlayerPrefs.GetString(STR_LANG_KEY, STR_DEFAULT_LANG);
        for (int i = 0; i < dd_languages.options.Count; i++)
        {
            if (dd_languages.options[i].text == langCode)
            {
                dd_languages.SetValueWithoutNotify(i);
                break;
            }
        }
    }

    public void ChangeLanguage()
    {
        if (dd_languages == null || dd_languages.value < 0 || dd_languages.value >= dd_languages.options.Count)
        {
            return;
        }

        string langCode = dd_languages.options[dd_languages.value].text;
        if (string.IsNullOrEmpty(langCode))
        {
            return;
        }

        PlayerPrefs.SetString(STR_LANG_KEY, langCode);
        PlayerPrefs.Save();
        Debug.Log("Set Lang " + langCode);

        if (GUITranslationTable.Instance != null)
        {
            GUITranslationTable.Instance.TranslateAllLabels();
        }
    }
}
