/*
 * Shows a standby timer as hh:mm:ss. The elapsed time is static and shared: only an instance
 * marked main advances it, and the others display the same value. Enable restarts it from zero for
 * all of them.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class Standbytime : MonoBehaviour
{
    private static double standByTime = 0;
    Text text;
    TextMeshProUGUI altText;

    [SerializeField] private bool isEnabled;
    [SerializeField] private bool b_isMain;
    [SerializeField] private bool b_hasInitialized;

    void Start()
    {
        text = GetComponent<Text>();
        if (!text) altText = GetComponent<TextMeshProUGUI>();
        if(!b_hasInitialized) b_hasInitialized = true;
    }

    public void Enable() {
        standByTime = 0;
        // Takes effect only once b_hasInitialized is set, which Start does if the Inspector has
        // not already set it.
        if(b_hasInitialized) isEnabled = true;
    }

    public void Disable() {
        isEnabled = false;
    }
    // Update is called once per frame
    void Update()
    {
        if (isEnabled)
        {
            if (b_isMain)
            {
                standByTime += Time.deltaTime;
            }
            int seconds = Mathf.RoundToInt((float)standByTime);
            // Adding 100 and then dropping the first digit pads each part to two digits, so 3725 s
            // gives "01:02:05".
            int num = seconds % 60 + 100;
            int num2 = Mathf.FloorToInt(seconds / 60) % 60 + 100;
            int num3 = Mathf.FloorToInt(seconds / 3600) % 60 + 100;
            if (text) text.text = (num3.ToString()).Substring(1) + ":" + (num2.ToString()).Substring(1) + ":" + (num.ToString()).Substring(1);
            else if(altText) altText.text = (num3.ToString()).Substring(1) + ":" + (num2.ToString()).Substring(1) + ":" + (num.ToString()).Substring(1);
        }
        else
        {
            if(text)text.text = "";
            else if (altText) altText.text = "";
        }

    }
}
