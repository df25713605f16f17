/*
 * The language choice of the start menu: a dropdown whose options are language codes (enGB,
 * deDE, ...), the form the player setting "langCode" keeps. Choosing one stores it and translates
 * the labels of the screen again.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUITranslationDropDown : MonoBehaviour
{
    private const string STR_LANG_KEY = "langCode";

    [SerializeField] private Dropdown dd_languages;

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
