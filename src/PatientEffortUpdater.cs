/*
 * Ramps the patient model's pt_motiv value toward a requested effort in fixed steps while the
 * ventilator is running. It keeps two sliders and two passive labels, an initial copy and a scene
 * copy, in step with the value. StartUpdating folds rapid requests into one: the first shows ghost
 * handles and schedules a launch two real seconds later, and further calls before then only
 * replace the target. The launch stops any ramp in progress and starts UpdateEffortCoroutine with
 * the latest target; that coroutine raises the static flag and the blockers until the ramp
 * finishes. UpdateImmediate writes a value directly, without ramping.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PatientEffortUpdater : MonoBehaviour
{
    /// <summary>
    /// Static, so any script can read it. It is set at the start of UpdateEffortCoroutine and
    /// cleared when the ramp completes.
    /// </summary>
    public static bool b_isUpdatingEffort = false;

    [SerializeField] private GameObject go_initial_loadingBlocker;
    [SerializeField] private GameObject go_scene_loadingBlocker;

    [SerializeField] private GameObject go_initial_patientRate;
    [SerializeField] private GameObject go_scene_patientRate;

    [SerializeField] private Slider sli_initial_slider;
    [SerializeField] private Slider sli_scene_slider;

    [SerializeField] private Text txt_initial_passive;
    [SerializeField] private Text txt_scene_passive;

    [SerializeField] private ModifyCustomModeParamDirect ref_initial;
    [SerializeField] private ModifyCustomModeParamDirect ref_scene;

    [SerializeField] private GameObject go_sliderHandle;
    [SerializeField] private GameObject go_sceneSliderHandle;
    [SerializeField] private GameObject go_sliderGhostHandle;
    [SerializeField] private GameObject go_sceneSliderGhostHandle;

    [SerializeField] private Image img_sliderFill;
    [SerializeField] private Image img_sceneSliderFill;

    /// <summary>
    /// Set in Start to the pt_motiv parameter name, so the methods below read and write that
    /// parameter once Start has run.
    /// </summary>
    private string ParamToMod = "";

    private Coroutine cor_updateEffort;
    /// <summary>
    /// Latest target requested. The launch coroutine reads it only after its delay, so only the
    /// final request within those two seconds is used.
    /// </summary>
    private float f_incrementedTargetValue;

    /// <summary>
    /// True between scheduling a launch and the launch starting the ramp; while it is set,
    /// StartUpdating only replaces the target.
    /// </summary>
    private bool b_isLaunchingCoroutine = false;

    void Start()
    {
        ParamToMod = ModifyCustomModeParamDirect.CustomModifiableParams.pt_motiv.ToString();
    }

    public void StartUpdating(float targetEffort, float increment, string format)
    {
        // Outside a run, requests are ignored entirely.
        if(VentilatorLogic.Instance.RunModeActive.Equals(RunMode.Running))
        {
            Debug.Log("targetEffort: " + targetEffort);
            if (!b_isLaunchingCoroutine)
            {
                DisplayGhost();
                f_incrementedTargetValue = targetEffort;
                StartCoroutine(LaunchUpdateCoroutine(increment, format));
                b_isLaunchingCoroutine = true;
            }
            else
            {
                // Replacing the target without scheduling another launch folds rapid slider
                // changes into one ramp.
                f_incrementedTargetValue = targetEffort;
            }
        }
    }

    public void UpdateImmediate(float newVal)
    {
        // The model gets the value truncated to an integer, while the sliders get it unchanged:
        // 2.7 stores 2 but shows 2.7.
        VentilatorLogic.Instance.patientModel.CustomModeSettingsFloat(ParamToMod, (int)newVal);
        sli_initial_slider.value = newVal;
        sli_scene_slider.value = newVal;

        // Zero or below shows the patient rate objects and the passive text; any positive value
        // hides them and clears the text.
        if (newVal <= 0)
        {
            go_initial_patientRate.SetActive(true);
            go_scene_patientRate.SetActive(true);
            if (GUITranslationTable.Instance != null)
            {
                txt_initial_passive.text = GUITranslationTable.Instance.GetTextByID("patient_effort_passive");
                txt_scene_passive.text = GUITranslationTable.Instance.GetTextByID("patient_effort_passive");
            }
            else
            {
                //Just default to ---
                txt_initial_passive.text = "---";
                txt_scene_passive.text = "---";
            }
        }
        else
        {
            go_initial_patientRate.SetActive(false);
            go_scene_patientRate.SetActive(false);
            txt_initial_passive.text = "";
            txt_scene_passive.text = "";
        }
    }

    private IEnumerator LaunchUpdateCoroutine(float increment, string format)
    {
        // A realtime wait, so the delay does not depend on the time scale.
        yield return new WaitForSecondsRealtime(2.0f);
        // Replaces a ramp in progress rather than running two coroutines on the same parameter.
        if(cor_updateEffort != null)
        {
            StopCoroutine(cor_updateEffort);
        }
        cor_updateEffort = StartCoroutine(UpdateEffortCoroutine(f_incrementedTargetValue, increment, format));
        b_isLaunchingCoroutine = false;
        yield return null;
    }

    private IEnumerator UpdateEffortCoroutine(float currentTargetEffort, float fIncrement, string currentValFormat)
    {
        b_isUpdatingEffort = true;
        go_initial_loadingBlocker.SetActive(true);
        go_scene_loadingBlocker.SetActive(true);

        // The ramp starts from the model's current value, not from where an earlier ramp was
        // heading.
        float startEffort = VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat(ParamToMod);

        // Setting the target first moves the real handle and the fill to it. Detaching the fill
        // and switching to the ghost handle then lets the ghost follow the live value, while the
        // real handle stays at the target.
        sli_initial_slider.value = currentTargetEffort;
        sli_initial_slider.fillRect = null;
        sli_initial_slider.handleRect = go_sliderGhostHandle.transform as RectTransform;
        sli_initial_slider.value = startEffort;
        sli_scene_slider.value = currentTargetEffort;
        sli_scene_slider.fillRect = null;
        sli_scene_slider.handleRect = go_sceneSliderGhostHandle.transform as RectTransform;
        sli_scene_slider.value = startEffort;

        float timePerStep = 3.0f;
        // Steps are counted as distance divided by increment, fractions included. Start 0, target
        // 5 and increment 2 give 2.5, so the loop runs at 2.5, 1.5 and 0.5, setting 2, then 4,
        // then 5 through the clamp: nine seconds in all.
        float stepsRequired = Mathf.Abs((startEffort - currentTargetEffort) / fIncrement);
        // remaining steps to reach target at current ParamToMod value

        while (stepsRequired > 0.1f) // while updating
        {
            yield return new WaitForSecondsRealtime(timePerStep);
            float currentValue, previousValue;
            stepsRequired--;
            previousValue = VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat(ParamToMod);

            // The direction comes from the start value. Each step adds to the model's current
            // value and is clamped at the target, so the last step never overshoots.
            if (currentTargetEffort > startEffort)
            { 
                currentValue = Mathf.Min(previousValue + fIncrement, currentTargetEffort);
                VentilatorLogic.Instance.patientModel.CustomModeSettingsFloat(ParamToMod, currentValue);
                ref_initial.UpdateCurrentVal(currentValue);
                ref_scene.UpdateCurrentVal(currentValue);
                sli_initial_slider.value = currentValue;
                sli_scene_slider.value = currentValue;
            }
            else if(currentTargetEffort < startEffort)
            {
                currentValue = Mathf.Max(previousValue - fIncrement, currentTargetEffort);
                VentilatorLogic.Instance.patientModel.CustomModeSettingsFloat(ParamToMod, currentValue);
                ref_initial.UpdateCurrentVal(currentValue);
                ref_scene.UpdateCurrentVal(currentValue);
                sli_initial_slider.value = currentValue;
                sli_scene_slider.value = currentValue;
            }
            else
            {
                break;
            }

            // Same passive-label rule as UpdateImmediate, checked after every step.
            if (VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat(ParamToMod) <= 0)
            {
                go_initial_patientRate.SetActive(true);
                go_scene_patientRate.SetActive(true);
                if (GUITranslationTable.Instance != null)
                {
                    txt_initial_passive.text = GUITranslationTable.Instance.GetTextByID("patient_effort_passive");
                    txt_scene_passive.text = GUITranslationTable.Instance.GetTextByID("patient_effort_passive");
                }
                else
                {
                    //Just default to ---
                    txt_initial_passive.text = "---";
                    txt_scene_passive.text = "---";
                }
            }
            else
            {
                go_initial_patientRate.SetActive(false);
                go_scene_patientRate.SetActive(false);
                txt_initial_passive.text = "";
                txt_scene_passive.text = "";
            }
            yield return null;
        }

        yield return null;

        // Teardown: the blockers close, the flag drops, both parameter widgets reset their
        // increment, and each slider gets its own fill and handle back with its ghost hidden.
        go_initial_loadingBlocker.SetActive(false);
        go_scene_loadingBlocker.SetActive(false);

        b_isUpdatingEffort = false;
        ref_initial.ResetMultipleIncrement();
        ref_scene.ResetMultipleIncrement();
        
        //Return UI references
        sli_initial_slider.fillRect = img_sliderFill.transform as RectTransform;
        sli_initial_slider.handleRect = go_sliderHandle.transform as RectTransform;
        go_sliderGhostHandle.SetActive(false);
        sli_scene_slider.fillRect = img_sceneSliderFill.transform as RectTransform;
        sli_scene_slider.handleRect = go_sceneSliderHandle.transform as RectTransform;
        go_sceneSliderGhostHandle.SetActive(false);
        yield return null;
    }

    public void DisplayGhost()
    {
        if (VentilatorLogic.Instance.RunModeActive.Equals(RunMode.Running))
        {
            // Activates each ghost once, assigning it as the handle and then assigning the real
            // handle again. Each assignment refreshes the slider's visuals, which leaves the ghost
            // positioned at the current value while the real handle stays attached.
            if (!go_sliderGhostHandle.activeInHierarchy)
            {
                go_sliderGhostHandle.SetActive(true);
                sli_initial_slider.handleRect = go_sliderGhostHandle.transform as RectTransform;
                sli_initial_slider.handleRect = go_sliderHandle.transform as RectTransform;
            }
            if (!go_sceneSliderGhostHandle.activeInHierarchy)
            {
                go_sceneSliderGhostHandle.SetActive(true);
                sli_scene_slider.handleRect = go_sceneSliderGhostHandle.transform as RectTransform;
                sli_scene_slider.handleRect = go_sceneSliderHandle.transform as RectTransform;
            }
        }
    }
}
