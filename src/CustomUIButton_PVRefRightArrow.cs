using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// Class for the CustomUIBUtton of PVRefArrows 
/// </summary>
public class CustomUIButton_PVRefRightArrow : CustomUIButton
{
    /// <summary>
    /// UnityEvent for when the class is clicked
    /// </summary>
    public UnityEvent ToExecuteOnClick;

    /// <summary>
    /// onClick-call
    /// </summary>
    public override void OnClick()
    {
        //Arrows do not have to differentiate which state the instance has.
        ToExecuteOnClick.Invoke();
    }

    /// <summary>
    /// Changes the state to DISABLED
    /// </summary>
    public override void ChangeStatus_Disabled()
    {
        curButtonState = ButtonState.Disabled;
        btn_mainButton.interactable = false;
        img_disabled.enabled = true;
    }

    /// <summary>
    /// Changes the state to REGULAR
    /// </summary>
    public override void ChangeStatus_Regular()
    {
        curButtonState = ButtonState.Regular;
        btn_mainButton.interactable = true;
        img_disabled.enabled = false;
    }

    /// <summary>
    /// Changes the state to RESTORE_AFTER_DISABLED
    /// </summary>
    public override void RestoreAfterDisabled()
    {
        ChangeStatus_Regular();
    }
}
