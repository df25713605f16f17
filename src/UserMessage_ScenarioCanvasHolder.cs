/*
 * Works the same way as the scenario message: it shows a translated text on child 0 and hides that
 * child once the scaled display time has passed.
 */
using UnityEngine;
using UnityEngine.UI;

public class UserMessage_ScenarioCanvasHolder : MonoBehaviour {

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
        // Because Time.time runs at timeScale, DisplayMessageTime 2 at timeScale 0.5 waits 1 game
        // second, which is still 2 real seconds.
        adjustedTimeWait = DisplayMessageTime * Time.timeScale;

        float refTime = this.enableTime + adjustedTimeWait;

        if (Time.time > refTime)
        {
            this.transform.GetChild(0).gameObject.SetActive(false);
        }
    }
}
