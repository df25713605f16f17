/*
 * Shows a translated message on the first child object and hides it once the display time has
 * passed, with Update checking the deadline every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class UserMessage : MonoBehaviour {

    public float DisplayMessageTime = 2;

    float adjustedTimeWait, enableTime;


    public Text myText;
    
    public void SetActiveAndSetText(string nMessage)
    {
        enableTime = Time.time;
        adjustedTimeWait = DisplayMessageTime * Time.timeScale;

        if (myText != null && GUITranslationTable.Instance != null)
        {
            myText.text = GUITranslationTable.Instance.GetTextByID(nMessage);
        }

        this.transform.GetChild(0).gameObject.SetActive(true);
    }

    private void Update()
    {
        // Recomputed every frame, so a change to timeScale moves the deadline; at timeScale 0,
        // Time.time stops and the message stays shown.
        adjustedTimeWait = DisplayMessageTime * Time.timeScale;

        float refTime = this.enableTime + adjustedTimeWait;

        if (Time.time > refTime)
        {
            this.transform.GetChild(0).gameObject.SetActive(false);
        }
    }
}
