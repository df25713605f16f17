/*
 * Drives one patient-model parameter control, made up of a slider, a value text and plus and minus
 * buttons, that reads and writes a custom-mode setting in VentilatorLogic.Instance.patientModel,
 * keyed by the name of myModifiableParam. The b_is flags choose the behaviour: compliance, patient
 * effort and resistance hand their targets to updater components, while an instance with none of
 * these flags clamps the value to min..max and writes the setting directly. Outside Running mode,
 * changes apply at once. In Running mode, Increase and Decrease add up their steps in
 * f_multipleIncrement, show a ghost preview and start the updater toward the summed target.
 * RefreshView re-reads the model on scenario-change and parameter-refresh events.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ModifyCustomModeParamDirect : MonoBehaviour
{
    [SerializeField]
    private bool b_isPatientEffort;
    [SerializeField]
    private bool b_isPatientRate;
    [SerializeField]
    private bool b_isResistance;
    [SerializeField]
    private bool b_isCompliance;
    [SerializeField]
    private bool b_isSceneSetting;

    [SerializeField]
    private ComplianceUpdater ref_complianceUpdater;

    [SerializeField]
    private PatientEffortUpdater ref_effortUpdater;

    [SerializeField]
    private ResistanceUpdater ref_resistanceUpdater;

    /// <summary>
    /// Static, so it is shared by every instance. Increase and Decrease clamp it to 0.3..2.0.
    /// </summary>
    private static float currentTargetCompliance = 1.15f;

    private static List<Action> actionQueue = new List<Action>();

    /// <summary>
    /// Step for Increase and Decrease. min and max bound the direct write path and the guards used
    /// outside Running mode.
    /// </summary>
    public float fIncrement = 0.1f;
    public float min;
    public float max = 1.0f;
    public string currentValFormat = "0.0";
    /// <summary>
    /// Empty until Start runs; Increase and Decrease set it again before use.
    /// </summary>
    private string ParamToMod = "";

    public enum CustomModifiableParams { r_mech, frc_mod, pt_motiv, otis_mod }
    public CustomModifiableParams myModifiableParam;

    public float currentVal;

    public Slider mySlider;
    public Text currentValText;
    public Text minValText;
    public Text maxValText;

    [SerializeField]
    private GameObject go_patientRate;

    /// <summary>
    /// Running total of pending steps in Running mode. Only ResetMultipleIncrement clears it.
    /// </summary>
    private float f_multipleIncrement;

    /// <summary>
    /// Makes the slider handlers ignore events raised while ForceUpdateValues writes the slider.
    /// </summary>
    private bool b_forceSetValue = false;

    /// <summary>
    /// Marks slider writes made by RefreshView, so OnValueChanged does not write the same value
    /// back to the model.
    /// </summary>
    private bool internalRefreshChange = false;

    /// <summary>
    /// Listeners are added only when a patient model exists; OnDestroy removes them under the same
    /// condition.
    /// </summary>
    void Start()
    {
        ParamToMod = myModifiableParam.ToString();
        if (VentilatorLogic.Instance.patientModel != null && ParamToMod != "")
        {
            EventSystemExtension.ChangeScenario.AddListener(RefreshView);
            EventSystemExtension.ParamRefresh.AddListener(RefreshView);
            RefreshView();
        }
    }

    void OnDestroy()
    {
        if (VentilatorLogic.Instance != null)
            if (VentilatorLogic.Instance.patientModel != null && ParamToMod != "")
            {
                EventSystemExtension.ChangeScenario.RemoveListener(RefreshView);
                EventSystemExtension.ParamRefresh.RemoveListener(RefreshView);
            }
    }

    /// <summary>
    /// Unity calls OnEnable before Start, so on the first enable ParamToMod is still empty and
    /// RefreshView skips the model read.
    /// </summary>
    void OnEnable()
    {
        RefreshView();
    }


    /// <summary>
    /// Skipped in Running mode so that a pending target shown on the slider is not overwritten.
    /// Compliance is skipped because its slider holds a percent offset, not the absolute value.
    /// </summary>
    private void RefreshView()
    {
        if (VentilatorLogic.Instance.RunModeActive.Equals(RunMode.Running))
            return;

        if (b_isCompliance)
            return;

        if (VentilatorLogic.Instance.patientModel != null && ParamToMod != "")
        {
            currentVal = VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat(ParamToMod);

            if (mySlider != null)
            {
                // Slider raises onValueChanged synchronously when its value changes, so
                // OnValueChanged sees the flag set. The flag is cleared again even if the value
                // did not change and no event fired.
                internalRefreshChange = true;
                if (!b_isCompliance)
                    mySlider.value = currentVal;
                internalRefreshChange = false;
            }
            if (currentValText != null)
            {
                // Patient effort shows text only for 0; any other value gives an empty string and
                // shows the patient-rate object.
                currentValText.text = b_isPatientEffort ? PatientEffortAsString((int)currentVal) : currentVal.ToString(currentValFormat);

                if (b_isPatientRate)
                {
                    mySlider.value = VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat(ParamToMod);
                }
            }
        }
    }

    /// <summary>
    /// The compliance slider is a percent change. For example, with current 1.0 the bounds are
    /// -50..50, and a slider value of 20 gives the target 1.0 + 1.0 × 0.2 = 1.2.
    /// </summary>
    public void OnValueChangeEnded()
    {
        if(b_forceSetValue)
            return;

        if (b_isCompliance)
        {
            mySlider.minValue = -CalculateMinComplianceValue();
            mySlider.maxValue = CalculateMaxComplianceValue();

            float current = VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat(ParamToMod);

            currentTargetCompliance = current + current * (mySlider.value * 0.01f);

            ref_complianceUpdater.StartUpdating(currentTargetCompliance, fIncrement, currentValFormat);
        }
        else if (b_isPatientEffort)
        {
            ref_effortUpdater.StartUpdating(mySlider.value, fIncrement, currentValFormat);
        }
        else if (b_isResistance)
        {
            ref_resistanceUpdater.StartUpdating(mySlider.value, fIncrement, currentValFormat);
        }
    }

    /// <summary>
    /// For compliance only the label changes here, clamped to the same percent bounds; the model
    /// changes in OnValueChangeEnded. For example, 73 with a maximum of 50 shows "+50%".
    /// </summary>
    public void OnValueChanged(float value)
    {
        if (b_forceSetValue)
            return;

        if (b_isCompliance)
        {
            if (ComplianceUpdater.b_isUpdatingCompliance)//if compliance is actually being updated - we don't want to interrupt
                return;

            float current = VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat(ParamToMod);

            float maxPercentage = CalculateMaxComplianceValue();
            float minPercentage = CalculateMinComplianceValue();

            if (value > 0)
            {
                float actual = value;
                    if(actual > maxPercentage)
                        actual = maxPercentage;
                currentValText.text = "+" + actual.ToString() + "%";
            }
            else if (value < 0)
            {
                float actual = value;
                    if (actual < -minPercentage)
                        actual = -minPercentage;
                currentValText.text = actual.ToString() + "%";
            }
            else
                currentValText.text = "+0%";
        }
        else if (b_isPatientEffort)
        {
            // Effort and resistance apply live only outside Running mode; in Running mode the
            // slider takes effect through OnValueChangeEnded.
            if (!VentilatorLogic.Instance.RunModeActive.Equals(RunMode.Running))
            {
                ref_effortUpdater.UpdateImmediate(value);
            }
        }
        else if (b_isResistance)
        {
            if (!VentilatorLogic.Instance.RunModeActive.Equals(RunMode.Running))
            {
                ref_resistanceUpdater.UpdateImmediate(value);
            }
        }
        else
        {
            // The direct path clamps to min..max and writes only on a real change. For example,
            // with min 0, max 1 and value 1.3, 1 is written, and currentVal takes the value
            // returned by the model.
            if (!internalRefreshChange)
            {
                float checkedNewValue = value;
                if (checkedNewValue < min)
                    checkedNewValue = min;
                else if (checkedNewValue > max)
                    checkedNewValue = max;

                if (!Mathf.Approximately(currentVal, checkedNewValue))
                {
                    if (VentilatorLogic.Instance.patientModel != null && ParamToMod != "")
                    {
                        currentVal = VentilatorLogic.Instance.patientModel.CustomModeSettingsFloat(ParamToMod, checkedNewValue);
                    }

                    if (currentValText != null && !b_isPatientEffort)
                    {
                        currentValText.text = currentVal.ToString(currentValFormat);
                    }
                }
            }
            else
                internalRefreshChange = false;
        }
    }

    void Update()
    {

    }

    /// <summary>
    /// Outside Running mode, a step that would pass max is refused, and only resistance and effort
    /// act; compliance and direct instances do nothing in that branch. In Running mode the step
    /// goes toward a pending target.
    /// </summary>
    public void Increase()
    {
        if (!VentilatorLogic.Instance.RunModeActive.Equals(RunMode.Running))
        {
            ParamToMod = myModifiableParam.ToString();
            if (VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat(ParamToMod) + fIncrement > max)
                return;

            if (b_isResistance)
            {
                ref_resistanceUpdater.UpdateImmediate(VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat(ParamToMod) + fIncrement);
            }
            if (b_isPatientEffort)
            {
                ref_effortUpdater.UpdateImmediate(VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat(ParamToMod) + fIncrement);
            }
        }
        else
        {
            float targetValue = 0;

            if (b_isResistance || b_isPatientEffort)
            {
                // For example, with a model value of 5 and fIncrement 1, two presses make
                // f_multipleIncrement 2, so the target shown on the slider is 7.
                f_multipleIncrement += fIncrement;

                targetValue = VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat(ParamToMod) + f_multipleIncrement;

                if (b_isResistance)
                    ref_resistanceUpdater.DisplayGhost();
                else
                    ref_effortUpdater.DisplayGhost();

                // The slider event this raises does nothing for effort or resistance in Running
                // mode, so it only moves the display.
                mySlider.value = targetValue;
            }
            else
                targetValue = VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat(ParamToMod) + fIncrement;

                    // For example, with current 1.0 and fIncrement 0.1, three presses give a
                    // target of 1.3, and the ghost text shows ((1.3 − 1.0) / 1.0) × 100 = 30
                    // percent.
                    if (b_isCompliance)
                    {
                        float current = VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat(ParamToMod);

                        f_multipleIncrement += fIncrement;

                        currentTargetCompliance = current + f_multipleIncrement;

                        if (currentTargetCompliance >= 2.0f)
                            currentTargetCompliance = 2.0f;
                        else if (currentTargetCompliance <= 0.3f)
                            currentTargetCompliance = 0.3f;

                        ref_complianceUpdater.DisplayGhost();

                        float newCompliance = ((currentTargetCompliance - current) / current) * 100.0f;
                        ref_complianceUpdater.SetVirtualText(newCompliance);
                    }

            // For compliance this clamped targetValue goes unused, because the check below always
            // passes for it and the updater gets currentTargetCompliance.
            if (targetValue < min)
                targetValue = min;
            else if (targetValue > max)
                targetValue = max;

            // Compliance restarts its updater on every press, even when nothing changed.
            if(!Mathf.Approximately(currentVal, targetValue) || b_isCompliance)
            {
                if (VentilatorLogic.Instance.patientModel != null && ParamToMod != "")
                {
                    if (b_isCompliance)
                    {
                        ref_complianceUpdater.StartUpdating(currentTargetCompliance, fIncrement, currentValFormat);
                        currentVal = currentTargetCompliance;
                    }
                    else if (b_isPatientEffort)
                    {
                        ref_effortUpdater.StartUpdating(targetValue, fIncrement, currentValFormat);
                        currentVal = targetValue;
                    }     
                    else if (b_isResistance)
                    {
                        ref_resistanceUpdater.StartUpdating(targetValue, fIncrement, currentValFormat);
                        currentVal = targetValue;
                    }                       
                        else
                        {
                            // The slider write that follows raises OnValueChanged, which finds
                            // currentVal already equal and writes nothing.
                            currentVal = VentilatorLogic.Instance.patientModel.CustomModeSettingsFloat(ParamToMod, targetValue);
                            if (mySlider != null)
                                mySlider.value = currentVal;
                        }
                    // The three updater-driven kinds leave the value text untouched here.
                    if (currentValText != null && !b_isCompliance && !b_isPatientEffort && !b_isResistance)
                    {
                        currentValText.text = currentVal.ToString(currentValFormat);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Mirrors Increase: a step below min is refused outside Running mode, and in Running mode the
    /// pending total moves down by fIncrement.
    /// </summary>
    public void Decrease()
    {        
        if (!VentilatorLogic.Instance.RunModeActive.Equals(RunMode.Running))
        {
            ParamToMod = myModifiableParam.ToString();
            if (VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat(ParamToMod) - fIncrement < min)
                return;

            if (b_isResistance)
            {
                ref_resistanceUpdater.UpdateImmediate(VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat(ParamToMod) - fIncrement);
            }
            if (b_isPatientEffort)
            {
                ref_effortUpdater.UpdateImmediate(VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat(ParamToMod) - fIncrement);
            }
        }
        else
        {
            float targetValue = 0;

            if (b_isResistance || b_isPatientEffort)
            {
                f_multipleIncrement -= fIncrement;

                if (b_isResistance)
                    ref_resistanceUpdater.DisplayGhost();
                if (b_isPatientEffort)
                    ref_effortUpdater.DisplayGhost();

                targetValue = VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat(ParamToMod) + f_multipleIncrement;

                mySlider.value = targetValue;
            }
            else
                targetValue = VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat(ParamToMod) - fIncrement;

            if (b_isCompliance)
            {
                float current = VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat(ParamToMod);

                f_multipleIncrement -= fIncrement;

                currentTargetCompliance = current + f_multipleIncrement;
                if (currentTargetCompliance <= 0.3f)
                    currentTargetCompliance = 0.3f;
                else if (currentTargetCompliance >= 2.0f)
                    currentTargetCompliance = 2.0f;

                ref_complianceUpdater.DisplayGhost();

                float newCompliance = ((currentTargetCompliance - current) / current) * 100.0f;
                ref_complianceUpdater.SetVirtualText(newCompliance);
            }

            if (targetValue < min)
                targetValue = min;
            else if (targetValue > max)
                targetValue = max;

            if (!Mathf.Approximately(currentVal, targetValue) || b_isCompliance)
            {
                if (VentilatorLogic.Instance.patientModel != null && ParamToMod != "")
                {
                    if (b_isCompliance)
                    {
                        ref_complianceUpdater.StartUpdating(currentTargetCompliance, fIncrement, currentValFormat);
                        currentVal = currentTargetCompliance;
                    }
                    else if (b_isPatientEffort)
                    {
                        ref_effortUpdater.StartUpdating(targetValue, fIncrement, currentValFormat);
                        currentVal = targetValue;
                    }
                    else if (b_isResistance)
                    {
                        ref_resistanceUpdater.StartUpdating(targetValue, fIncrement, currentValFormat);
                        currentVal = targetValue;
                    }
                        else
                        {
                            currentVal = VentilatorLogic.Instance.patientModel.CustomModeSettingsFloat(ParamToMod, targetValue);
                            if (mySlider != null)
                                mySlider.value = currentVal;
                        }
                    if (currentValText != null && !b_isCompliance && !b_isPatientEffort && !b_isResistance)
                    {
                        currentValText.text = currentVal.ToString(currentValFormat);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Only 0 yields text: the passive label, or "---" when there is no translation table. It also
    /// shows or hides the patient-rate object as a side effect.
    /// </summary>
    private string PatientEffortAsString(int effort)
    {        
        if (effort.Equals(0))
        {
            if (go_patientRate)
                go_patientRate.SetActive(false);

            if (GUITranslationTable.Instance != null)
                return GUITranslationTable.Instance.GetTextByID("patient_effort_passive");
            else
                return "---";
        }
        else
        {
            if (go_patientRate)
                go_patientRate.SetActive(true);

            return "";
        }
    }

    /// <summary>
    /// Percent drop that would bring the current value to 0.3, capped at 50. For example, current
    /// 0.5 gives (0.2 / 0.5) × 100 = 40.
    /// </summary>
    private float CalculateMinComplianceValue()
    {
        float result = 0;

        float current = VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat(ParamToMod);

        result = ((current - 0.3f) / current) * 100;

        if(result > 50)
            result = 50;

        return result;
    }

    /// <summary>
    /// Percent rise that would bring the current value to 2.0, capped at 50. For example, current
    /// 1.5 gives (0.5 / 1.5) × 100 ≈ 33.3.
    /// </summary>
    private float CalculateMaxComplianceValue()
    {
        float result = 0;

        float current = VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat(ParamToMod);

        result = ((2.0f - current) / current) * 100;

        if (result > 50)
            result = 50;

        return result;
    }

    public void UpdateCurrentVal(float newCurVal)
    {
        currentVal = newCurVal;
    }

    /// <summary>
    /// Clears the pending total so that the next press in Running mode starts again from the model
    /// value.
    /// </summary>
    public void ResetMultipleIncrement()
    {
        f_multipleIncrement = 0;
    }

    /// <summary>
    /// Acts only for resistance: the slider, the cached value and the text are set from the model
    /// while b_forceSetValue blocks the slider handlers.
    /// </summary>
    public void ForceUpdateValues()
    {
        b_forceSetValue = true;

        float newVal = 0;
        if (b_isResistance)
        {
            newVal = VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat(ParamToMod);
            mySlider.value = newVal;
            currentVal = newVal;
            currentValText.text = currentVal.ToString(currentValFormat);
        }

        b_forceSetValue = false;
    }
}
