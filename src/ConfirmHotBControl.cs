/*
 * Polls each frame and keeps this confirm button non-interactable while the HotButtonControl (by
 * default the parent's) reports that its slider is finalizing, and interactable otherwise.
 * interactable is written only when it differs from the wanted value.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConfirmHotBControl : MonoBehaviour
{
    public HotButtonControl myHBC;
    Button myButton;

    void Start()
    {
        if (myHBC == null)
            myHBC = transform.parent.gameObject.GetComponent<HotButtonControl>();

        if (myButton == null)
            myButton = gameObject.GetComponent<Button>();
    }
    
    void Update()
    {
        if (myHBC != null && myButton != null) {
            if (myHBC.SliderFinalizing() && myButton.interactable == true)
                myButton.interactable = false;
            else if (!myHBC.SliderFinalizing() && myButton.interactable == false)
                myButton.interactable = true;
        }
    }
}
