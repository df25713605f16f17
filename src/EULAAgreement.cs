/*
 * Shows and stores the player's licence consent in PlayerPrefs and restores it on Awake; each
 * click calls Checked with the opposite state, which saves it, rewires the button and recolours
 * the box and outline.
 */
using UnityEngine;
using UnityEngine.UI;

public class EULAAgreement : MonoBehaviour
{
    [SerializeField]
    private Color col_selected = Color.white;
    /// <summary>
    /// Taken from the outline in Awake and put back whenever consent is checked.
    /// </summary>
    private Color col_outlineOG = Color.white;

    public static string str_keyName = "EULAAgreement";

    [SerializeField]
    private Button btn_checkBox;
    [SerializeField]
    private Image img_checkBox;
    [SerializeField]
    private Outline ref_outline;

    void Awake()
    {
        col_outlineOG = ref_outline.effectColor;

        if (PlayerPrefs.HasKey(str_keyName))
        {
            Checked(PlayerPrefs.GetInt(str_keyName).Equals(1) ? true : false);
            return;
        }

        Checked(false);
    }

    public void Checked(bool toggle)
    {
        PlayerPrefs.SetInt(str_keyName, toggle ? 1 : 0);

        // Only one listener may remain, so the next click always flips the state just set.
        btn_checkBox.onClick.RemoveAllListeners();
        if (toggle)
        {
            btn_checkBox.onClick.AddListener(() => Checked(false));
            img_checkBox.color = col_selected;
            ref_outline.effectColor = col_outlineOG;
        }
        else
        {
            btn_checkBox.onClick.AddListener(() => Checked(true));
            img_checkBox.color = Color.white;
            // A red outline marks consent as still missing.
            ref_outline.effectColor = Color.red;
        }
    }

    public bool IsEULAConfirmed()
    {
        if (PlayerPrefs.HasKey(str_keyName))
        {
            if (PlayerPrefs.GetInt(str_keyName).Equals(1) == false)
                return false;
            else
                return true;
        }
        // A missing key counts as not confirmed.
        return false;
    }
}
