/*
 * Lets the user request a percentage change to the patient model's frc_mod setting from two
 * mirrored sliders (an item tab and a scene tab) or from keyboard shortcuts, then applies it
 * gradually. The plus, minus and drag handlers keep f_curIncrement and a signed preview label in
 * step. Releasing the slider starts ApplyChangesDelayCoroutine, which waits f_delayBeforeApply,
 * then waits for the ventilator to run, then runs UpdateComplianceCoroutine to step the setting
 * toward the target. OnReset ends every run by recomputing slider limits from the new value and
 * unlocking the controls, and OnInterrupt cancels a run and resets. b_isSliderUsable and
 * b_isUpdatingCompliance gate input while a change is in progress.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class ComplianceEditor : MonoBehaviour
{
	/// <summary>
	/// Numeric format string passed to ToString for every percentage shown, including the preview
	/// and limit labels.
	/// </summary>
	[SerializeField]
	private string str_virtValueFormat = "";
	[Header("CUSTOM ELEMENTS")]
	// Item tab elements references
    [SerializeField]
    private Text txt_curValue;
    [SerializeField]
    private Text txt_curVirtualValue;
    [SerializeField]
    private Text txt_curPercentValue;
    [SerializeField]
    private Text txt_minSliderValue;
    [SerializeField]
    private Text txt_maxSliderValue;
    [SerializeField]
    private Slider sli_mySlider;
    [SerializeField]
    private GameObject go_sliHandle;
    [SerializeField]
    private GameObject go_sliGhostHandle;
    [SerializeField]
    private GameObject go_blocker;
    [SerializeField]
    private GameObject go_blockerWait;



	[Space]
	[Header("SCENE ELEMENTS MENU")]
	// Scene tab elements
	[SerializeField]
	private Text txt_scene_curValue;
	[SerializeField]
	private Text txt_scene_curVirtualValue;
	[SerializeField]
	private Text txt_scene_curPercentValue;
	[SerializeField]
	private Text txt_scene_minSliderValue;
	[SerializeField]
	private Text txt_scene_maxSliderValue;
	[SerializeField]
	private Slider sli_scene_mySlider;
	[SerializeField]
	private GameObject go_scene_sliHandle;
	[SerializeField]
	private GameObject go_scene_sliGhostHandle;
	[SerializeField]
	private GameObject go_scene_blocker;
	[SerializeField]
	private GameObject go_scene_blockerWait;
    

	[Space]
	[Header("Tweakable values")]
	[SerializeField]
	private float f_increaseIncrement;
	[SerializeField]
	private float f_decreaseIncrement;
    [SerializeField]
    private float f_delayBeforeApply;
    [SerializeField]
    private float f_stepTime;

    /// <summary>
    /// Requested change in percent. The plus and minus handlers accumulate it, a slider release
    /// copies it from the slider, and OnReset sets it back to 0.
    /// </summary>
    private float f_curIncrement;
    private float f_currentdelayTimer = 0f;
    private Coroutine cor_waitForVentilationStart;
    private Coroutine cor_applyChanges;
    private Coroutine cor_updateCompliance;
    /// <summary>
    /// Patient model key that every read and write of the edited setting goes through.
    /// </summary>
    private string str_modToChange = "frc_mod";
    /// <summary>
    /// Cleared while a change is being applied and during programmatic slider moves, so the slider
    /// callbacks do nothing at those times.
    /// </summary>
    private bool b_isSliderUsable = true;
    /// <summary>
    /// True from the end of the apply delay until OnReset; keyboard shortcuts are ignored while it
    /// is set.
    /// </summary>
    private bool b_isUpdatingCompliance = false;

    [Space]
    [SerializeField]
    private KeyCode key_base;
    [SerializeField]
    private KeyCode key_increase;
    [SerializeField]
    private KeyCode key_decrease;

    [Space]
    [SerializeField]
    private BugReport ref_bugReport;


	private void OnEnable()
	{
		if (!ref_bugReport)
		{
			ref_bugReport = FindObjectOfType<BugReport>();
		}
	}


	private void Update()
	{
        bool isEnabled = true;
        isEnabled = !b_isUpdatingCompliance;

        // Shortcuts need key_base held plus a press of key_increase or key_decrease. The scene-tab
        // slider is driven when the ventilator is running, the item-tab slider otherwise.
        if (Input.GetKey(key_base) && (isEnabled))
        {
            if (Input.GetKeyDown(key_increase))
            {
                OnClick_Plus(VentilatorLogic.Instance.RunModeActive.Equals(RunMode.Running));
            }

            else if (Input.GetKeyDown(key_decrease))
            {
                OnClick_Minus(VentilatorLogic.Instance.RunModeActive.Equals(RunMode.Running));
            }
        }
		
	}


	public void OnClick_Plus(bool isScene)
	{
		// Each press adds one increment to the request, e.g. two presses with f_increaseIncrement
		// 5 request +10%.
		f_curIncrement = f_curIncrement + f_increaseIncrement;
		if (!isScene)
		{
			sli_mySlider.value = f_curIncrement;
		}
		else
		{
			sli_scene_mySlider.value = f_curIncrement;
		}
		// OnSlider_Changed reads the slider back, so f_curIncrement becomes the slider's clamped
		// value and the apply delay restarts.
		OnSlider_Changed(isScene);
		DisplayVirtualValue(f_curIncrement);
	}

	public void OnClick_Minus(bool isScene)
	{
		// The decrease increment is added, not subtracted, so it lowers the request only when it
		// is configured as a negative number.
		f_curIncrement = f_curIncrement + f_decreaseIncrement;
		if (!isScene)
		{
			sli_mySlider.value = f_curIncrement;
		}
		else
		{
			sli_scene_mySlider.value = f_curIncrement;
		}
		OnSlider_Changed(isScene);
		DisplayVirtualValue(f_curIncrement);
	}

    public void OnSlider_Changing(float value)
    {
        if (b_isSliderUsable)
        {
            // On the first drag the ghost handle is shown and parked. With the value at 0 the
            // ghost is made the handleRect, so the slider places it on the zero mark, and then the
            // real handle is restored. The flag is cleared around these assignments so any
            // value-change callbacks they raise return at once.
            if (!go_sliGhostHandle.activeInHierarchy)
            {
                b_isSliderUsable = false;
                go_sliGhostHandle.SetActive(true);
                sli_mySlider.value = 0f;
                sli_mySlider.handleRect = go_sliGhostHandle.transform as RectTransform;
                sli_mySlider.handleRect = go_sliHandle.transform as RectTransform;

                // Puts the real handle back on the accumulated request after the zeroing above.
                if (!Mathf.Approximately(sli_mySlider.value, f_curIncrement))
                {
                    sli_mySlider.value = f_curIncrement;
                }
                b_isSliderUsable = true;
            }
            // Dragging cancels a pending apply, so the delay only starts again on release.
            if (cor_applyChanges != null)
            {
                StopCoroutine(cor_applyChanges);
            }
            DisplayVirtualValue(value);
        }
    }

	/// <summary>
	/// Same as OnSlider_Changing, for the scene-tab slider and its ghost handle.
	/// </summary>
	public void OnSlider_Changing_Scene(float value)
	{
		if (b_isSliderUsable)
		{
			if (!go_scene_sliGhostHandle.activeInHierarchy)
			{
				b_isSliderUsable = false;
				go_scene_sliGhostHandle.SetActive(true);
				sli_scene_mySlider.value = 0f;
				sli_scene_mySlider.handleRect = go_scene_sliGhostHandle.transform as RectTransform;
				sli_scene_mySlider.handleRect = go_scene_sliHandle.transform as RectTransform;

				if (!Mathf.Approximately(sli_scene_mySlider.value, f_curIncrement))
				{
					sli_scene_mySlider.value = f_curIncrement;
				}
				b_isSliderUsable = true;
			}
			if (cor_applyChanges != null)
			{
				StopCoroutine(cor_applyChanges);
			}
			DisplayVirtualValue(value);
		}
	}

	public void OnSlider_Changed(bool isScene)
	{
		if (b_isSliderUsable)
		{
			// Takes the chosen slider's value as the new request and restarts the apply coroutine,
			// so releases or key presses within f_delayBeforeApply collapse into one change.
			f_curIncrement = (isScene) ? sli_scene_mySlider.value : sli_mySlider.value;

			if (cor_applyChanges != null)
			{
				StopCoroutine(cor_applyChanges);
			}

			cor_applyChanges = StartCoroutine(ApplyChangesDelayCoroutine(isScene));
		}
	}

    public void DisplayVirtualValue(float value)
    {
        if (!txt_curVirtualValue.gameObject.activeInHierarchy)
        {
            txt_curVirtualValue.gameObject.SetActive(true);
            txt_curValue.gameObject.SetActive(false);
        }
		if (!txt_scene_curVirtualValue.gameObject.activeInHierarchy)
		{
			txt_scene_curVirtualValue.gameObject.SetActive(true);
			txt_scene_curValue.gameObject.SetActive(false);
		}
        // Non-negative values get a leading plus sign: with format "0", 5 shows "+5%" and -10
        // shows "-10%". Both tabs get the same text.
        txt_curVirtualValue.text = ((value < 0f) ? "" : "+") + (value).ToString(str_virtValueFormat) + "%";
		txt_scene_curVirtualValue.text = ((value < 0f) ? "" : "+") + (value).ToString(str_virtValueFormat) + "%";
    }


    public void HideVirtualValue()
    {
        txt_curVirtualValue.gameObject.SetActive(false);
		txt_scene_curVirtualValue.gameObject.SetActive(false);
        txt_curValue.gameObject.SetActive(true);
		txt_scene_curValue.gameObject.SetActive(true);
    }

    /// <summary>
    /// Sets both sliders' range and limit labels and resets their values to 0; only the upper limit
    /// gets a forced plus sign.
    /// </summary>
    public void SetSliderValues(float min, float max)
    {
        sli_mySlider.minValue = min;
		sli_scene_mySlider.minValue = min;
        txt_minSliderValue.text = min.ToString(str_virtValueFormat) + "%";
		txt_scene_minSliderValue.text = min.ToString(str_virtValueFormat) + "%";
        sli_mySlider.maxValue = max;
		sli_scene_mySlider.maxValue = max;
        txt_maxSliderValue.text = "+" + max.ToString(str_virtValueFormat) + "%";
		txt_scene_maxSliderValue.text = "+" + max.ToString(str_virtValueFormat) + "%";
        sli_mySlider.value = 0f;
		sli_scene_mySlider.value = 0f;

        float val = VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat(str_modToChange);
    }


    public IEnumerator ApplyChangesDelayCoroutine(bool isScene)
    {
        f_currentdelayTimer = f_delayBeforeApply;

        while (f_currentdelayTimer > 0f)
        {
            // Uses unscaled time, so the delay also elapses while the game is paused.
            f_currentdelayTimer -= Time.unscaledDeltaTime;
            yield return null;
        }
        // From here on, keyboard shortcuts are ignored until OnReset.
        b_isUpdatingCompliance = true;
		// Wait for ventilation to begin
		yield return cor_waitForVentilationStart = StartCoroutine(WaitForVentilationCoroutine());

        // locks sliders
        b_isSliderUsable = false;

        // Display current value in the text label and not as a virtual value
        HideVirtualValue();

        // get desired compliance
        float initialComp = VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat(str_modToChange);
        // The slider value is a percentage of the current setting: 1.0 with the slider at +20
        // gives a target of 1.2.
        float finalComp = initialComp + (initialComp * 0.01f * ((isScene) ? sli_scene_mySlider.value : sli_mySlider.value));


        // Stops any earlier stepping, so two updates never write the setting at once.
        if (cor_updateCompliance != null)
        {
            StopCoroutine(cor_updateCompliance);
        }

		yield return cor_updateCompliance = StartCoroutine(UpdateComplianceCoroutine(finalComp, (isScene) ? sli_scene_mySlider.value : sli_mySlider.value));

        yield return null;
    }

	private IEnumerator WaitForVentilationCoroutine()
	{
		// Polls once per real second while the ventilator is not running or time is paused,
		// showing the wait blockers on both tabs; UpdateComplianceCoroutine hides them when it
		// starts.
		while(!VentilatorLogic.Instance.RunModeActive.Equals(RunMode.Running) || Time.timeScale <= 0f)
		{
			go_blockerWait.SetActive(true);
			go_scene_blockerWait.SetActive(true);

			yield return new WaitForSecondsRealtime(1.0f);
		}

		yield return null;
	}

    /// <summary>
    /// Steps the setting toward targetCompliance and then calls OnReset. Each step is
    /// f_increaseIncrement percent of the starting value, and the step count covers
    /// percentageIncrement: from 1.0 with f_increaseIncrement 5 and a +20% request, that is four
    /// steps of 0.05.
    /// </summary>
    private IEnumerator UpdateComplianceCoroutine(float targetCompliance, float percentageIncrement)
    {
        // block all sliders
        go_blockerWait.SetActive(false);
        // Swaps the waiting overlay for the blocking overlay on both tabs.
        go_blocker.SetActive(true);
		go_scene_blockerWait.SetActive(false);
		go_scene_blocker.SetActive(true);

        // retrieve value of param and calculate step
		float currComp = VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat(str_modToChange);
        float initialComp = currComp;
        float value = initialComp * 0.01f * f_increaseIncrement;

        // The direction is fixed once. Each step re-reads the model and moves by at most one step
        // size, so the last step stops on the target: at 1.18 toward 1.2 it moves only 0.02.
        bool b_increasing = (targetCompliance > currComp) ? true : false;
        float required = Mathf.CeilToInt(Mathf.Abs(percentageIncrement / f_increaseIncrement));

        // ghost sliders initial position
        sli_mySlider.value = 0f;
		sli_scene_mySlider.value = 0f;
        go_sliGhostHandle.SetActive(true);
		go_scene_sliGhostHandle.SetActive(true);
        sli_mySlider.handleRect = go_sliGhostHandle.transform as RectTransform;
		sli_scene_mySlider.handleRect = go_scene_sliGhostHandle.transform as RectTransform;

        sli_mySlider.handleRect = go_sliHandle.transform as RectTransform;
		sli_scene_mySlider.handleRect = go_scene_sliHandle.transform as RectTransform;

        sli_mySlider.value = percentageIncrement;
		sli_scene_mySlider.value = percentageIncrement;

        // Scaled time: the steps below pause whenever Time.timeScale is 0.
        yield return new WaitForSeconds(2.0f);

        while (required > 0)
        {
            required--;
			currComp = VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat(str_modToChange);
            float diff = Mathf.Clamp(Mathf.Abs(targetCompliance - currComp), 0, value);
            float newVal = currComp + ((b_increasing)? diff : -diff);

            ref_bugReport.LogPatientEvent("Compliance from: " + currComp + " to: " + targetCompliance);
			VentilatorLogic.Instance.patientModel.CustomModeSettingsFloat(str_modToChange, newVal);

            // Progress as a percentage of the starting value, signed by direction: from 1.0 to 1.1
            // shows +10. The same handleRect swap moves the ghost there, and the real handle is
            // then returned to the target percentage.
            float per = ((Mathf.Abs(initialComp - newVal) / initialComp) * 100f);
            
            sli_mySlider.value =  (b_increasing) ? per : -per;
			sli_scene_mySlider.value = (b_increasing) ? per : -per;
            sli_mySlider.handleRect = go_sliGhostHandle.transform as RectTransform;
			sli_scene_mySlider.handleRect = go_scene_sliGhostHandle.transform as RectTransform;

            sli_mySlider.handleRect = go_sliHandle.transform as RectTransform;
			sli_scene_mySlider.handleRect = go_scene_sliHandle.transform as RectTransform;

            sli_mySlider.value = percentageIncrement;
			sli_scene_mySlider.value = percentageIncrement;

            yield return new WaitForSeconds(f_stepTime);
        }
        
        yield return null;

        // reset
        OnReset();

    }

    public void OnReset()
    {
		if (!ref_bugReport)
		{
			ref_bugReport = FindObjectOfType<BugReport>();
		}
        // reactivates sliders
        go_blocker.SetActive(false);
		go_scene_blocker.SetActive(false);
        go_blockerWait.SetActive(false);
		go_scene_blockerWait.SetActive(false);

        float min = -50f;
        float max = 50f;
        float comp = VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat(str_modToChange);
        ref_bugReport.LogPatientEvent("Compliance is done changing to: " + comp + ".");
        // The limits keep the setting between 0.3 and 2.0 and within ±50%. At 0.5 the lower limit
        // is ((0.5-0.3)/0.5)×-100 = -40, and the upper is (1.5/0.5)×100 = 300, clamped to 50.
        min = ((comp - 0.3f) / comp) * -100f;
        min = Mathf.Clamp(min, -50f, 0f);
        max = ((2f - comp) / comp) * 100f;
        max = Mathf.Clamp(max, 0f, 50f);

        // renew limitations
        SetSliderValues(min, max);

        // reactive slider usage
        b_isSliderUsable = true;

        // empty virtual params
        go_sliGhostHandle.SetActive(false);
		go_scene_sliGhostHandle.SetActive(false);
        // The request starts from zero again, matching the sliders that SetSliderValues reset to
        // 0.
        f_curIncrement = 0f;
        txt_curPercentValue.gameObject.SetActive(false);
		txt_scene_curPercentValue.gameObject.SetActive(false);

        b_isUpdatingCompliance = false;
    }

	/// <summary>
	/// Stops the stepping and waiting coroutines, then resets the limits and labels; any steps
	/// already written to the model remain.
	/// </summary>
	public void OnInterrupt()
	{
		if (cor_applyChanges != null)
		{
			StopCoroutine(cor_applyChanges);
		}

		if (cor_updateCompliance != null)
		{
			StopCoroutine(cor_updateCompliance);
		}

		if (cor_waitForVentilationStart != null)
		{
			StopCoroutine(cor_waitForVentilationStart);
		}

        OnReset();
        HideVirtualValue();
	}
}
