/*
 * Applies a requested change to the patient model's frc_mod setting in fixed increments while
 * keeping an item slider and a scene slider in step. StartUpdating records the target and starts
 * LaunchUpdateCoroutine. That coroutine waits two real seconds and then until the ventilator runs,
 * and starts UpdateComplianceCoroutine with whatever target was stored last. Each step writes the
 * model, pushes the value to both ModifyCustomModeParamDirect references, moves the ghost handles
 * and refreshes the Cstat readout. SetValues then restores normal slider visuals, recomputes the
 * limits and clears the blockers. The static b_isUpdatingCompliance flag, shared by all instances,
 * blocks keyboard shortcuts during a run.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/*!
 * @file ComplianceUpdater.cs
 * @brief Functions relative to the Compliance field of CustomModeEditor
 * @detailed Handles the step by step adjustments to the patient model so that no drastic changes are
 * made. Handles also the Virtual.
 */
public class ComplianceUpdater : MonoBehaviour
{
    /// <summary>
    /// Static, so one running update blocks shortcuts on every ComplianceUpdater. It is set when an
    /// update starts and cleared by SetValues and Interrupt.
    /// </summary>
    public static bool b_isUpdatingCompliance = false;

    #region FIELDS
    // Must get
    [SerializeField]
    private GameObject go_initial_loadingBlocker;
    [SerializeField]
    private GameObject go_scene_loadingBlocker;
    [SerializeField]
    private Slider sli_initial_slider;
    [SerializeField]
    private Slider sli_scene_slider;
    [SerializeField]
    private Text txt_initial_valText;
    [SerializeField]
    private Text txt_initial_minValText;
    [SerializeField]
    private Text txt_initial_maxValText;
    [SerializeField]
    private Text txt_scene_valText;
    [SerializeField]
    private Text txt_scene_minValText;
    [SerializeField]
    private Text txt_scene_maxValText;
    [SerializeField]
    private Text txt_initial_loadingMsg;
    [SerializeField]
    private ModifyCustomModeParamDirect ref_initial;
    [SerializeField]
    private ModifyCustomModeParamDirect ref_scene;
    [SerializeField]
    private GameObject go_sliderHandle;
    [SerializeField]
    private GameObject go_sceneSliderHandle;
    [SerializeField]
    private GameObject go_sliderGhostHandle;
    [SerializeField]
    private GameObject go_sceneSliderGhostHandle;
    [SerializeField]
    private Image img_sliderFill;
    [SerializeField]
    private Image img_sceneSliderFill;

    public SliderVirtualValue ref_sliderVirtValue;
    public SliderVirtualValue ref_sceneSliderVirtValue;
    #endregion FIELDS

    private Coroutine cor_updateCompliance;
    private Coroutine cor_waitForVentilationStart;
    private Coroutine cor_launchCoroutine;
    /// <summary>
    /// Latest requested target. It is read only when the update starts, so calls made during the
    /// launch delay overwrite it.
    /// </summary>
    private float f_incrementedTargetValue = 0f;
    /// <summary>
    /// True from launching until UpdateComplianceCoroutine starts; while it is set, StartUpdating
    /// only replaces the target.
    /// </summary>
    private bool b_isLaunchingCoroutine = false;
    private string ParamToMod = "";

    [Space]
    [SerializeField]
    private KeyCode key_base;
    [SerializeField]
    private KeyCode key_increase;
    [SerializeField]
    private KeyCode key_decrease;

    /*!
     * Unity function doing the initialization
     */
    private void Start()
    {
        // Model key for every read and write, taken from the enum member's name; it is only set
        // once Start has run.
        ParamToMod = ModifyCustomModeParamDirect.CustomModifiableParams.frc_mod.ToString();
    }

    private void Update()
    {
        bool isEnabled = true;
        isEnabled = !b_isUpdatingCompliance;

        // Shortcuts need key_base held plus a press of key_increase or key_decrease, and are
        // ignored while any instance is updating.
        if (Input.GetKey(key_base) && (isEnabled))
        {
            if (Input.GetKeyDown(key_increase))
            {
                ref_initial.Increase();
            }

            else if (Input.GetKeyDown(key_decrease))
            {
                ref_initial.Decrease();
            }
        }
    }

    /*!
     * Starts the coroutine updating the compliance of the patient.
     * @param[in] targetCompliance: goal value. Serves as a refence for the virtual values
     * @param[in] increment: Increment value of the real param. Page scope specific
     * @param[in] format: Format to use when dispalying the virtual value
     */
    public void StartUpdating(float targetCompliance, float increment, string format)
    {
        Debug.Log("targetCompliance: " + targetCompliance);

        // Only the first request starts a launch; later ones within the launch delay just
        // retarget. For example, two quick presses give one update toward the second target.
        if (!b_isLaunchingCoroutine)
        {
            DisplayGhost();
            f_incrementedTargetValue = targetCompliance;

            cor_launchCoroutine = StartCoroutine(LaunchUpdateCoroutine(increment, format));
            b_isLaunchingCoroutine = true;
        }
        else
        {
            f_incrementedTargetValue = targetCompliance;
        }
    }

    /*!
     * Interrupts a running compliance update
     */
    public void Interrupt()
    {
        // Stops every stage of a run and clears both flags, then SetValues restores the limits and
        // visuals; steps already written to the model remain.
        if (cor_updateCompliance != null)
        {
            StopCoroutine(cor_updateCompliance);
        }

        if (cor_waitForVentilationStart != null)
        {
            StopCoroutine(cor_waitForVentilationStart);
        }

        if (cor_launchCoroutine != null)
        {
            StopCoroutine(cor_launchCoroutine);
        }

        b_isLaunchingCoroutine = false;
        b_isUpdatingCompliance = false;

        SetValues();
    }


    /*!
     * Coroutine that elaborates the wait for ventilation start
     * @param[in] increment: Increment value of the real param. Page scope specific
     * @param[in] format: Format to use when dispalying the virtual value
     * 
     * @returns IENumerator to use as a callable coroutine
     */
    private IEnumerator LaunchUpdateCoroutine(float increment, string format)
    {
        // A real-time delay, so it runs out even while the game is paused; requests made meanwhile
        // only change the target.
        yield return new WaitForSecondsRealtime(2.0f);

        cor_waitForVentilationStart = StartCoroutine(WaitForVentilationStart());
        yield return cor_waitForVentilationStart;

        // A request made while an update runs starts a new launch, and that launch's update
        // replaces the running one here.
        if (cor_updateCompliance != null)
        {
            StopCoroutine(cor_updateCompliance);
        }

        // Start the cor updating compliance
        cor_updateCompliance = StartCoroutine(UpdateComplianceCoroutine(f_incrementedTargetValue, increment, format));
        b_isLaunchingCoroutine = false;

        yield return null;
    }


    /*!
    * Coroutine waiting for the patient to breath
    * @returns IENumerator to use as a callable coroutine
    */
    private IEnumerator WaitForVentilationStart()
    {
        // Only the run mode is checked here. Shows the standby message, or "---" when there is no
        // translation table.
        while (!VentilatorLogic.Instance.RunModeActive.Equals(RunMode.Running))
        {
            go_initial_loadingBlocker.SetActive(true);
            go_scene_loadingBlocker.SetActive(true);
            if (GUITranslationTable.Instance != null)
            {
                txt_initial_loadingMsg.text = GUITranslationTable.Instance.GetTextByID("custom_param_update_standby");
            }
            else
            {
                txt_initial_loadingMsg.text = "---";
            }
            yield return new WaitForSecondsRealtime(1.0f);
        }


        yield return null;
    }

    /*!
     * Coroutine updating the compliance param
     * 
     * @param[in] currentTargetCompliance: The final target value of compliance
     * @param[in] fIncrement: the increment value desired for one step
     * @param[in] currentValFormat: the format to use when displaying a string
     * 
     * @returns IENumerator to use as a callable coroutine
     * 
     * @detailed This function computes the number of iterations required beforethe required 
     * switch and sets the sliders values in adequacy.
     */
    private IEnumerator UpdateComplianceCoroutine(float currentTargetCompliance, float fIncrement, string currentValFormat)
    {
        b_isUpdatingCompliance = true;

        #region VISUAL SETUP
        go_initial_loadingBlocker.SetActive(true);
        go_scene_loadingBlocker.SetActive(true);
        if (GUITranslationTable.Instance != null)
        {
            txt_initial_loadingMsg.text = GUITranslationTable.Instance.GetTextByID("custom_param_updating");
        }
        else
        {
            txt_initial_loadingMsg.text = "---";
        }

        // Get compliance initial value
        float startCompliance = VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat(ParamToMod);

        // Hide all the virtual values
        ref_sliderVirtValue.HideText();
        ref_sceneSliderVirtValue.HideText();

        // Display ghosts
        DisplayGhost();

        // Set sliders to 0 virtual position
        float sliderVal = ((currentTargetCompliance - startCompliance) / startCompliance) * 100f;
        Debug.Log("SLIDER value: " + sliderVal);

        // The real handle is set to the target first. With the fill detached, the ghost then
        // becomes the handle and is moved to 0, so the real handle stays parked on the target
        // while the ghost shows progress.
        sli_initial_slider.value = sliderVal;
        sli_initial_slider.fillRect = null;
        sli_initial_slider.handleRect = go_sliderGhostHandle.transform as RectTransform;
        sli_initial_slider.value = 0f;

        sli_scene_slider.value = sliderVal;
        sli_scene_slider.fillRect = null;
        sli_scene_slider.handleRect = go_sceneSliderGhostHandle.transform as RectTransform;
        sli_scene_slider.value = 0f;
        #endregion VISUAL SETUP

        // Configure loop
        float timePerStep = 12f;
        // Step count in units of fIncrement: 0.5 to 0.6 with 0.05 gives 2. The loop runs while
        // more than 0.1 remains, so 2.5 runs three full steps.
        float stepsRequired = Mathf.Abs((startCompliance - currentTargetCompliance) / fIncrement);
        // VALUES ARE FROZEN, DON'T USE IN LOOP
        while (stepsRequired > 0.1f)
        {
            yield return new WaitForSecondsRealtime(2.0f);

            stepsRequired--;

            // Each step starts from the model's current value, not the start. The direction is
            // decided by start versus target, and equal values end the loop at once.
            float val = VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat(ParamToMod);
            if (currentTargetCompliance > startCompliance)
            {
                float newVal = val + fIncrement;
                VentilatorLogic.Instance.patientModel.CustomModeSettingsFloat(ParamToMod, newVal);
                ref_initial.UpdateCurrentVal(newVal);
                ref_scene.UpdateCurrentVal(newVal);

                // Progress relative to the start: one 0.05 step from 0.5 gives +10.
                sliderVal = ((newVal - startCompliance) / startCompliance) * 100f;
                sli_initial_slider.value = sliderVal;
                sli_scene_slider.value = sliderVal;

                Debug.Log("UP: SLIDER value = " + sliderVal);
            }
            else if (currentTargetCompliance < startCompliance)
            {
                float newVal = val - fIncrement;
                VentilatorLogic.Instance.patientModel.CustomModeSettingsFloat(ParamToMod, val - fIncrement);
                ref_initial.UpdateCurrentVal(newVal);
                ref_scene.UpdateCurrentVal(newVal);

                sliderVal = ((newVal - startCompliance) / startCompliance) * 100f;
                sli_initial_slider.value = sliderVal;
                sli_scene_slider.value = sliderVal;

                Debug.Log("DOWN: SLIDER value = "+sliderVal);
            }
            else
            {
                break;
            }

            // Cstat below -1000 is treated as no reading and shown as "---"; otherwise it is
            // rounded to a whole number.
            float monitoredParam = VentilatorLogic.Instance.monitorLogic.GetMonitoredParam("Cstat").GetValue();

            if (monitoredParam < -1000f)
            {
                txt_initial_valText.text = "---";
                txt_scene_valText.text = "---";
            }
            else
            {
                txt_initial_valText.text = monitoredParam.ToString("0");
                txt_scene_valText.text = monitoredParam.ToString("0");
            }
            // Each step takes 2 + 12 = 14 real seconds.
            yield return new WaitForSecondsRealtime(timePerStep);
        }

        SetValues();

        yield return null;
    }

    /// <summary>
    /// Restores the idle state after a run or interrupt.
    /// </summary>
    private void SetValues()
    {
        float min = CalculateMinComplianceValue();
        float max = CalculateMaxComplianceValue();
        // min is a magnitude, so the slider range is [-min, max]. The value is set to the
        // midpoint: min 40 and max 50 give 5.
        float avg = (-min + max) * 0.5f;

        sli_initial_slider.minValue = -min;
        sli_initial_slider.maxValue = max;
        sli_scene_slider.minValue = -min;
        sli_scene_slider.maxValue = max;

        sli_initial_slider.value = avg;
        sli_scene_slider.value = avg;

        float monitoredParam = VentilatorLogic.Instance.monitorLogic.GetMonitoredParam("Cstat").GetValue();

        if (monitoredParam < -1000f)
        {
            txt_initial_valText.text = "---";
            txt_scene_valText.text = "---";
        }
        else
        {
            txt_initial_valText.text = monitoredParam.ToString("0");
            txt_scene_valText.text = monitoredParam.ToString("0");
        }
        txt_initial_minValText.text = (-min).ToString("0") + "%";
        txt_initial_maxValText.text = "+" + max.ToString("0") + "%";

        txt_scene_minValText.text = (-min).ToString("0") + "%";
        txt_scene_maxValText.text = "+" + max.ToString("0") + "%";

        #region VISUAL SETUP
        go_initial_loadingBlocker.SetActive(false);
        go_scene_loadingBlocker.SetActive(false);
        b_isUpdatingCompliance = false;

        // Clears the multiple-increment state on both ModifyCustomModeParamDirect references.
        ref_initial.ResetMultipleIncrement();
        ref_scene.ResetMultipleIncrement();

        ref_sliderVirtValue.HideText();
        ref_sceneSliderVirtValue.HideText();
        sli_initial_slider.fillRect = img_sliderFill.transform as RectTransform;
        sli_initial_slider.handleRect = go_sliderHandle.transform as RectTransform;
        go_sliderGhostHandle.SetActive(false);

        sli_scene_slider.fillRect = img_sceneSliderFill.transform as RectTransform;
        sli_scene_slider.handleRect = go_sceneSliderHandle.transform as RectTransform;
        go_sceneSliderGhostHandle.SetActive(false);
        #endregion VISUAL SETUP
    }

    /// <summary>
    /// Percentage decrease that would bring the setting to 0.3, capped at 50: 0.5 gives 40, and 1.0
    /// gives 70, capped to 50.
    /// </summary>
    private float CalculateMinComplianceValue()
    {
        float val = 0f;
        float current = VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat(ParamToMod);
        val = ((current - 0.3f) / current) * 100f;
        if (val > 50f)
        {
            val = 50f;
        } // To stay within user limits

        return val;
    }

    /// <summary>
    /// Percentage increase that would bring the setting to 2.0, capped at 50: 1.5 gives 33.3, and
    /// 1.0 gives 100, capped to 50.
    /// </summary>
    private float CalculateMaxComplianceValue()
    {
        float val = 0f;
        float current = VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat(ParamToMod);
        val = ((2f - current) / current) * 100f;
        if (val > 50f)
        {
            val = 50f;
        } // To stay within user limits

        return val;
    }

    /// <summary>
    /// Does nothing unless the ventilator runs. Otherwise, an inactive ghost is shown and parked at
    /// the slider's current value by briefly making it the handle, then the real handle is
    /// restored.
    /// </summary>
    public void DisplayGhost()
    {
        if (!VentilatorLogic.Instance.RunModeActive.Equals(RunMode.Running))
        {
            return;
        }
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

    /// <summary>
    /// Shows val as the preview on both tabs and moves both sliders to it; a ghost already shown is
    /// not moved.
    /// </summary>
    public void SetVirtualText(float val)
    {
        DisplayGhost();

        ref_sliderVirtValue.DisplayText(true);
        ref_sliderVirtValue.SetValue(val);

        ref_sceneSliderVirtValue.DisplayText(true);
        ref_sceneSliderVirtValue.SetValue(val);

        sli_initial_slider.value = val;
        sli_scene_slider.value = val;
    }
}
