using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// Class for the CustomUIBUtton of PVManeuver
/// </summary>
public class CustomUIButton_PVManeuver : CustomUIButton
{
    /// <summary>
    /// UnityEvent for when the class changes to state ACTIVE
    /// </summary>
    public UnityEvent ToExecuteOnSetActive;

    /// <summary>
    /// UnityEvent for when the class changes to state REGULAR
    /// </summary>
    public UnityEvent ToExecuteOnSetRegular;

    void OnEnable()
    {
        EventSystemExtension.EndPVTool.AddListener(OnManeuverEnded);
        EventSystemExtension.CancelPVTool.AddListener(OnManeuverEnded);
    }

    void OnDisable()
    {
        EventSystemExtension.EndPVTool.RemoveListener(OnManeuverEnded);
        EventSystemExtension.CancelPVTool.RemoveListener(OnManeuverEnded);
    }

    /// <summary>
    /// The maneuver has ended or was cancelled: back to REGULAR, so the next click starts a new one
    /// </summary>
    private void OnManeuverEnded()
    {
        if (curButtonState.Equals(ButtonState.Active))
        {
            ChangeStatus_Regular();
        }
    }

    /// <summary>
    /// onClick-call
    /// </summary>
    public override void OnClick()
    {
        if (curButtonState.Equals(ButtonState.Regular))
        {
            ChangeStatus_Active();
        }
        else if (curButtonState.Equals(ButtonState.Active))
        {
            ChangeStatus_Regular();
        }
    }

    /// <summary>
    /// Changes the state to ACTIVE
    /// </summary>
    public override void ChangeStatus_Active()
    {
        curButtonState = ButtonState.Active;
        btn_mainButton.interactable = true;
        img_disabled.enabled = false;
        img_main.color = col_active_img;
        if (txt_btn)
        {
            txt_btn.color = col_active_txt;
        }
        ToExecuteOnSetActive.Invoke();
    }

    /// <summary>
    /// Changes the state to DISABLED
    /// </summary>
    public override void ChangeStatus_Disabled()
    {
        if (!curButtonState.Equals(ButtonState.Disabled))
        {
            restoreButtonState = curButtonState;
        }
        curButtonState = ButtonState.Disabled;
        btn_mainButton.interactable = false;
        img_disabled.enabled = true;
        if (txt_btn)
        {
            txt_btn.color = col_disabled_txt;
        }
    }

    /// <summary>
    /// Changes the state to REGULAR
    /// </summary>
    public override void ChangeStatus_Regular()
    {
        curButtonState = ButtonState.Regular;
        btn_mainButton.interactable = true;
        img_disabled.enabled = false;
        img_main.color = col_regular_img;
        if (txt_btn)
        {
            txt_btn.color = col_regular_txt;
        }
        ToExecuteOnSetRegular.Invoke();
    }

    /// <summary>
    /// Changes the state to RESTORE_AFTER_DISABLED
    /// </summary>
    public override void RestoreAfterDisabled()
    {
        if (restoreButtonState.Equals(ButtonState.Active))
        {
            ChangeStatus_Active();
        }
        else if (restoreButtonState.Equals(ButtonState.Regular))
        {
            ChangeStatus_Regular();
        }
    }
}
