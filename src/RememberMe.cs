/*
 * Drives the remember-me checkbox: it starts ticked when the user manager returns saved
 * credentials, and each click flips it and rewires the button for the next click.
 */
using UnityEngine;
using UnityEngine.UI;

public class RememberMe : MonoBehaviour
{
    [SerializeField] Color col_selected = Color.white;
    [SerializeField] Button btn_checkBox;
    [SerializeField] Image img_checkBox;

    /// <summary>
    /// Static, so every instance shares it and the value survives scene loads; it is not saved to
    /// PlayerPrefs.
    /// </summary>
    static bool isChecked;

    void Awake()
    {
        if (MANAGER_UserManagement.Instance.GetCredentials() != null)
        {
            Checked(true);
        }
        else
        {
            Checked(false);
        }

    }

    public void Checked(bool toggle)
    {
        btn_checkBox.onClick.RemoveAllListeners();
        if (toggle)
        {
            btn_checkBox.onClick.AddListener(() =>
            {
                Checked(false);
            });
            img_checkBox.color = col_selected;

        }
        else
        {
            btn_checkBox.onClick.AddListener(() =>
            {
                Checked(true);
            });
            img_checkBox.color = Color.white;
        }
        // Set last, so IsRememberMeActive always reports the state the checkbox currently shows.
        isChecked = toggle;
    }

    public static bool IsRememberMeActive()
    {
        return isChecked;
    }
}
