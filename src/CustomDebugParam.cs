/*
 * Base for debug parameter rows: enabling a row calls GetInitialValue, and subclasses override it
 * and ConfirmValue to read and apply their value.
 */
using UnityEngine;
using UnityEngine.UI;

public class CustomDebugParam : MonoBehaviour
{
    public Text txt_value;
    public InputField if_value;
    
    public void OnEnable()
    {
        GetInitialValue();
    }

    public virtual void GetInitialValue()
    {
        Debug.LogWarning("GetInitialValue");
    }

    public virtual void ConfirmValue()
    {
        Debug.LogWarning("CALLING CONFIRM VALUE ON BASE");
    }
}
