/*
 * Stores the privacy-policy consent checkbox in PlayerPrefs as 1 or 0 and mirrors it on screen
 * with the box fill and outline colour. Awake restores the saved state, and each click saves the
 * opposite state and rewires the button for the next click. IsPolicyConfirmed reads the saved
 * value rather than the UI. OpenPolicy checks the network and then opens either the online policy
 * page or a PDF shipped with the application.
 */
using UnityEngine;
using UnityEngine.UI;

public class PolicyAgreement : MonoBehaviour
{
    [SerializeField] Color col_selected = Color.white;
    Color col_outlineOG = Color.white;
    [SerializeField] Button btn_checkBox;
    [SerializeField] Image img_checkBox;
    [SerializeField] Outline ref_outline;
    public static string str_keyName = "PolicyAgreement";
    void Awake()
    {
        // Must run before Checked, because the unchecked state sets the outline to red and would
        // otherwise be captured as the original colour.
        col_outlineOG = ref_outline.effectColor;
        if (PlayerPrefs.HasKey(str_keyName))
        {
            Checked(PlayerPrefs.GetInt(str_keyName).Equals(1) ? true : false);
        }
        else
        {
           Checked(false);
            Debug.Log("SET TO false BY DEFAULT");
        }
    }

    /// <summary>
    /// Saves immediately, then swaps in a single listener that calls the opposite state, so each
    /// click toggles exactly once instead of stacking handlers.
    /// </summary>
    public void Checked(bool toggle)
    {
        PlayerPrefs.SetInt(str_keyName, toggle ? 1 : 0);
        btn_checkBox.onClick.RemoveAllListeners();
        if (toggle)
        {
            btn_checkBox.onClick.AddListener(() =>
            {
                Checked(false);
            });
            img_checkBox.color = col_selected;
            ref_outline.effectColor = col_outlineOG;
        }
        else
        {
            btn_checkBox.onClick.AddListener(() =>
            {
                Checked(true);
            });
            img_checkBox.color = Color.white;
            ref_outline.effectColor = Color.red;
        }
    }

    /// <summary>
    /// A missing key counts as not confirmed, the same as a stored 0.
    /// </summary>
    public bool IsPolicyConfirmed()
    {
        if (PlayerPrefs.HasKey(str_keyName))
        {
            if (!PlayerPrefs.GetInt(str_keyName).Equals(1))
            {
                return false;
            }
            return true;
        }
        else return false;
    }

    public void OpenPolicy()
    {
        // A product name containing "C6" selects the C6 path; any other name selects C3.
        string sProductName = Application.productName.Contains("C6") ? "C6" : "C3";
        string sCurrentTrackedVersion = $"https://www.vendor.example/.rest/nodes/v1/dam/Static/sim/{sProductName}/versioning-file.json";

        StartCoroutine(Utils.TestNetworkReachability((value =>
        {
            Debug.Log("value: " + value);
            // A result of 0 opens the online page; 1 or 2 open the PDF under StreamingAssets;
            // anything else is only logged.
            switch (value)
            {
                case 0:
                    Application.OpenURL("https://www.vendor.example/Privacy-and-cookie-policy.html");
                    break;
                case 1:
                case 2:
                    Application.OpenURL(Application.streamingAssetsPath + "/Privacy and cookie policy.pdf");
                    break;
                default:
                    Debug.LogWarning("value not recognized: " + value);
                    break;
            }
        }),
        sCurrentTrackedVersion)
        );
    }
}
