/*
 * Shows a monitored parameter's current value string in the Text on the same object. On enable it
 * looks the parameter up by the id in param, subscribes to its change events and draws the value
 * at once. On disable it unsubscribes.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Writes the current value of a monitored parameter into the Text of its object.
/// </summary>
public class GetParamValueForText : MonoBehaviour
{
    public string param = "";
    private Text txt_myText;
    private MonitoredParameter m_Parameter;

    void OnEnable()
    {
        if (!txt_myText)
        {
            txt_myText = GetComponent<Text>();
        }
        // Drops any subscription kept from an earlier enable before the parameter is looked up
        // again.
        if (m_Parameter != null)
        {
            m_Parameter.removeEventHandler(OnParamChange);
        }
        m_Parameter = VentilatorLogic.Instance.monitorLogic.MonitorHashContainsID(param) ? VentilatorLogic.Instance.monitorLogic.GetMonitoredParam(param) : null;
        if (m_Parameter != null)
        {
            m_Parameter.registerEventHandler(OnParamChange);
            OnParamChange(m_Parameter, ParameterEvents._ANY);
        }
        else
        {
            Debug.LogError("GetParamValueForText.cs : Missing parameter id " + param, gameObject);
        }
    }

    void OnDisable()
    {
        if (m_Parameter != null)
        {
            m_Parameter.removeEventHandler(OnParamChange);
        }
    }

    private void OnParamChange(Parameter sender, ParameterEvents events)
    {
        // Events other than a value change leave the text as it is.
        if (events.contains(ParameterEvents.VALUE))
        {
            txt_myText.text = m_Parameter.GetCurrentValueString();
        }
    }
}
