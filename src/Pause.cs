using System;
using UnityEngine;
using UnityEngine.UI;

public class Pause : MonoBehaviour
{
    // Array of all Toggles (Buttons) that are to have their opacities modified when the paused switch is modified
    [SerializeField] private Toggle[] ref_timeToggles = new Toggle[0];

    //Current toggle reference
    private Toggle tog_myToggle;
    //Last known timescale for when we resume
    private float f_previousTimeScale;


    // Start is called before the first frame update
    void Start()
    {
        tog_myToggle = GetComponent<Toggle>();
        EventSystemExtension.ChangeTimeScale.AddListener(OnTimeScaleChange);//When its time to change the timescale, run the OnTimeScaleChange function
    }

    //Only modifies the Pause Switch...not the other Toggles, to avoid data conflicts
    void OnTimeScaleChange(float newTimeScale)
    {
        if (!Mathf.Approximately(newTimeScale, 0f)) //If we are resuming the timescale
        {
            f_previousTimeScale = newTimeScale; //record it as last known timescale
            tog_myToggle.isOn = false; //Only toggle off the pause, and not the other elements, as this could create conflicts
        }
    }

    //Called when you want to change the timescale
    public void OnClick()
    {
            if (Time.timeScale > 0)
            {//We are now pausing
                EventSystemExtension.TriggerChangeTimeScale(0); //Change the timescale and pause
            }
            else
            {//We are unpausing
                EventSystemExtension.TriggerChangeTimeScale(f_previousTimeScale > 0 ? f_previousTimeScale : 1f);
            }
    }

    void OnDestroy()
    {
        EventSystemExtension.ChangeTimeScale.RemoveListener(OnTimeScaleChange);
    }

}
