using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// Class of the Button for navigating to the PvSettings-GameObject
/// </summary>
public class CustomUIButton_PVSettings : CustomUIButton
{
    /// <summary>
    /// UnityEvent for onClick
    /// </summary>
    public UnityEvent ToExecuteOnClick;

    /// <summary>
    /// onClick-call
    /// </summary>
    public override void OnClick()
    {
        //This button does not have to differentiate which state the instance has.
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
        txt_btn.color = col_disabled_txt;
        
    }

    /// <summary>
    /// Changes the state to REGULAR
    /// </summary>
    public override void ChangeStatus_Regular()
    {
        curButtonState = ButtonState.Regular;
        btn_mainButton.interactable = true;
        img_disabled.enabled = false;
        txt_btn.color = col_regular_txt;
    }

    /// <summary>
    /// Changes the state to RESTORE_AFTER_DISABLED
    /// </summary>
    public override void RestoreAfterDisabled()
    {
        ChangeStatus_Regular();
    }
}
