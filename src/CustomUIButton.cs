using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base class for all buttons that need to represent status and change their colors and events depending on that status.
/// </summary>
public class CustomUIButton : MonoBehaviour
{
    /// <summary>
    /// The possible states of the button
    /// </summary>
    public enum ButtonState { Regular, Disabled, Active, NONE = 999};

    /// <summary>
    /// The current state of the button
    /// </summary>
    protected ButtonState curButtonState;

    /// <summary>
    /// The state to restore from DISABLED
    /// </summary>
    protected ButtonState restoreButtonState;

    /// <summary>
    /// The Button-component
    /// </summary>
    [SerializeField] protected Button btn_mainButton;
    /// <summary>
    /// The Image-component for the Button with its main color images (Regular and ACTIVE)
    /// </summary>
    [SerializeField] protected Image img_main;
    /// <summary>
    /// Image for DISABLED state, it always covers the "main-color"-image and stays enabled until the state is returned to something else.
    /// In this state, the Button-component of the object is also in interactable = false.
    /// </summary>
    [SerializeField] protected Image img_disabled;
    /// <summary>
    /// Optional text embedded into the button which can change its color upon state-change
    /// </summary>
    [SerializeField] protected Text txt_btn;

    /// <summary>
    /// the color of the main image when in REGULAR state
    /// </summary>
    [SerializeField]
    protected Color col_regular_img = Color.white;
    /// <summary>
    /// the color of the main image when in ACTIVE state
    /// </summary>
    [SerializeField] protected Color col_active_img = Color.white;
    /// <summary>
    /// the color of the text (if used) when in REGULAR state
    /// </summary>
    [SerializeField] protected Color col_regular_txt = Color.white;
    /// <summary>
    /// the color of the text (if used) when in ACTIVE state
    /// </summary>
    [SerializeField] protected Color col_active_txt = Color.white;
    /// <summary>
    /// the color of the text (if used) when in DISABLED state
    /// </summary>
    [SerializeField] protected Color col_disabled_txt = Color.white;
    
    /// <summary>
    /// The virtual onClick-Method
    /// </summary>
    public virtual void OnClick()
    {
    }

    /// <summary>
    /// The virtual method to change the status to REGULAR
    /// </summary>
    public virtual void ChangeStatus_Regular()
    {

    }

    /// <summary>
    /// The virtual method to change the status to DISABLED
    /// </summary>
    public virtual void ChangeStatus_Disabled()
    {

    }

    /// <summary>
    /// The virtual method to change the status to ACTIVE
    /// </summary>
    public virtual void ChangeStatus_Active()
    {

    }

    /// <summary>
    /// The virtual method to change the status to RESTORE_AFTER_DISABLED
    /// </summary>
    public virtual void RestoreAfterDisabled()
    {

    }

    /// <summary>
    /// The Method to get the status of the CustomUIButton
    /// </summary>
    /// <returns>the button state as specified in enum ButtonState</returns>
    public virtual ButtonState GetStatusOfUIElement()
    {
        return curButtonState;
    }
}
