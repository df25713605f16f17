/*
 * The expiry check of the program, run by Startup once the splash screen has grown. The last day
 * the program runs is the inspector value str_expiryDate (yyyy-MM-dd), compared with today's local
 * date. Until that day has passed, onDateChecked is raised and the start goes on; afterwards, or
 * when the value is missing or not a date, the expiry menu is shown and the start stops there.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public class ExpiryMenu : MonoBehaviour
{
    private const string STR_DATE_FORMAT = "yyyy-MM-dd";

    public static event Action onDateChecked;

    [SerializeField] private string str_expiryDate = "";
    [SerializeField] private GameObject go_expiryMenu;
    [SerializeField] private Text txt_expiryMessage;

    private void Awake()
    {
        if (go_expiryMenu)
        {
            go_expiryMenu.SetActive(false);
        }
    }

    public void CheckDate()
    {
        DateTime expiryDate;
        bool b_validDate = DateTime.TryParseExact(str_expiryDate, STR_DATE_FORMAT, CultureInfo.InvariantCulture,
            DateTimeStyles.None, out expiryDate);

        if (b_validDate && DateTime.Today <= expiryDate.Date)
        {
            if (onDateChecked != null)
            {
                onDateChecked();
            }
            return;
        }

        if (!b_validDate)
        {
            Debug.LogError("ExpiryMenu: no valid expiry date set (" + str_expiryDate + "), the program counts as expired");
        }
        else
        {
            Debug.Log("ExpiryMenu: the program expired on " + expiryDate.ToString(STR_DATE_FORMAT, CultureInfo.InvariantCulture));
        }
        DisplayExpiryMenu(b_validDate ? expiryDate.ToString(STR_DATE_FORMAT, CultureInfo.InvariantCulture) : "-");
    }

    private void DisplayExpiryMenu(string dateText)
    {
        if (txt_expiryMessage && GUITranslationTable.Instance != null)
        {
            txt_expiryMessage.text = Utils.ReplaceTagsWith(GUITranslationTable.Instance.GetTextByID("startup_expired_h"), new string[] { dateText });
        }
        if (go_expiryMenu)
        {
            go_expiryMenu.SetActive(true);
        }
    }
}
