/*
 * Disables a button while the ventilator runs and both an active control and a hot parameter
 * control are set, and enables it again once both are cleared.
 */
using UnityEngine;
using UnityEngine.UI;

public class InactiveButtonWhenHotControl : MonoBehaviour
{
    public Button buttonToDeactivate;

    // Update is called once per frame
    void Update()
    {
        if (buttonToDeactivate != null && VentilatorLogic.Instance.RunModeActive == RunMode.Running)
        {
            // If only one of the two is set, the button keeps its current state; when the run mode
            // is not Running, nothing changes.
            if (buttonToDeactivate.interactable && GlobalVariables.activeControl != null && GlobalVariables.hotParamControl != null ) {
                buttonToDeactivate.interactable = false;
            } else if(!buttonToDeactivate.interactable && GlobalVariables.activeControl == null && GlobalVariables.hotParamControl == null) {
                buttonToDeactivate.interactable = true;
            }
        }
    }
}
