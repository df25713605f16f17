/*
 * Shows the patient activity switch speed multiplier scaled by 45. A confirmed entry is divided by
 * 45 before being stored, so unparsable input sets the multiplier to 0.
 */
using UnityEngine;

public class CustomDebugParam_PatientActivity : CustomDebugParam
{
    public PatientActivitySwitch ref_patientActivitySwitch;

    public override void GetInitialValue()
    {
        txt_value.text = (ref_patientActivitySwitch.SwitchSpeedMultiplier * 45f).ToString("F1");
    }

    public override void ConfirmValue()
    {
        float value = 0f;
        float.TryParse(if_value.text, out value);

        ref_patientActivitySwitch.SwitchSpeedMultiplier = value / 45f;
        txt_value.text = (ref_patientActivitySwitch.SwitchSpeedMultiplier * 45f).ToString("F1");
    }
}
