using UnityEngine;
using UnityEngine.UI;

public class PlayerSettingsString : MonoBehaviour
{
    public string playerSettingsString;

    public Text TranslateText;

    // Use this for initialization
    void Start()
    {
        if (TranslateText != null && playerSettingsString != null && playerSettingsString != "" && PlayerPrefs.HasKey(playerSettingsString))
        {
            TranslateText.text = PlayerPrefs.GetString(playerSettingsString);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
