using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

public class ResistanceUpdater : MonoBehaviour {
    public static bool b_isUpdatingResistance = false;

    [SerializeField]
    private GameObject go_initial_loadingBlocker;
    [SerializeField]
    private GameObject go_scene_loadingBlocker;

    [SerializeField]
    private Slider sli_initial_slider;
    [SerializeField]
    private Slider sli_scene_slider;

    [SerializeField]
    private Text txt_initial_value;
    [SerializeField]
    private Text txt_scene_value;

    [SerializeField]
    private ModifyCustomModeParamDirect ref_initial;
    [SerializeField]
    private ModifyCustomModeParamDirect ref_scene;

    [SerializeField]
    private SliderVirtualValue ref_sliderVirtValue; //references the slider's virtual value to hide and display it
    [SerializeField]
    private SliderVirtualValue ref_sceneSliderVirtValue; //references the slider's virtual value to hide and display it

    //handles for the moving illusion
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

    Coroutine cor_updateResistance; //coroutine slowly updating patient resistance
    Coroutine cor_launchCoroutine; //coroutine launching the moving parameter, reinitialized until the actual moving parameter cor is launched

    float f_incrementedTargetValue;
    bool b_isLaunchingCoroutine = false;
    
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

    // Start is called before the first frame update
    void Start() {
        ParamToMod = ModifyCustomModeParamDirect.CustomModifiableParams.r_mech.ToString();

        if(!ref_bugReport) ref_bugReport = UnityEngine.Object.FindObjectOfType<BugReport>();
    }

    // Update is called once per frame
    void Update() {
        //if the key combination is detected, increment/decrement values
        bool b_canIncrement = true;
        
        b_canIncrement = !b_isUpdatingResistance;
        

        if (Input.GetKey(key_base) && b_canIncrement) {
            if (Input.GetKeyDown(key_increase))
                ref_initial.Increase();
            else if (Input.GetKeyDown(key_decrease))
                ref_initial.Decrease();
        }
    }

    /// <summary>
    /// launch the slow updating of the current patient resistance value
    /// </summary>
    /// <param name="targetResistance">the value we want to update to</param>
    /// <param name="increment">the increment value to use</param>
    /// <param name="format">the format to multiply the parameter by before loading into the patient</param>
    public void StartUpdating(float targetResistance, float increment, string format) {
        if (!VentilatorLogic.Instance.RunModeActive.Equals(RunMode.Running))
            return;
        ref_sliderVirtValue.DisplayText(false); //show the slider text as soon as we press the button
        ref_sliderVirtValue.SetValue(targetResistance);

        ref_sceneSliderVirtValue.DisplayText(false); //show the slider text as soon as we press the button
        ref_sceneSliderVirtValue.SetValue(targetResistance);

        if (!b_isLaunchingCoroutine) {
            DisplayGhost(); //coloring the handle depending on which direction
            f_incrementedTargetValue = targetResistance;
            cor_launchCoroutine = StartCoroutine(LaunchUpdateCoroutine(increment, format));
            b_isLaunchingCoroutine = true;
        }
        else {
            f_incrementedTargetValue = targetResistance;
        }
    }

    /// <summary>
    /// updates the current value without moving a handle, (mostly in sub-mode 1)
    /// </summary>
    /// <param name="newVal"></param>
    public void UpdateImmediate(float newVal) {
        VentilatorLogic.Instance.patientModel.modifyInitialParameter(ParamToMod, (int)newVal); //load the parameter into the patient
        VentilatorLogic.Instance.patientModel.CustomModeSettingsFloat(ParamToMod, (int)newVal);

        if (!txt_initial_value.text.Equals(newVal.ToString())) { //log if the values don't match yet
            ref_bugReport.LogPatientEvent("Resistance from: " + txt_initial_value.text + " to: " + newVal.ToString());
        }

        //change initial params display
        txt_initial_value.text = newVal.ToString();
        txt_scene_value.text = newVal.ToString();
        sli_initial_slider.value = newVal;
        sli_scene_slider.value = newVal;
    }

    public void Interrupt() {
        if(cor_launchCoroutine != null)
            StopCoroutine(cor_launchCoroutine);

        if (cor_updateResistance != null)
            StopCoroutine(cor_updateResistance);

        b_isLaunchingCoroutine = false;
        b_isUpdatingResistance = false;
        SetValues();
    }

    /// <summary>
    /// coroutine that waits 2 seconds before launching the patient resistance update
    /// </summary>
    /// <param name="increment">the increment value to use</param>
    /// <param name="format">the format to multiply the parameter by before loading into the patient</param>
    /// <returns></returns>
    IEnumerator LaunchUpdateCoroutine(float increment, string format) {
        //wait for 2 secs before updating resistance to make sure nothing accidentnal was updated before
        yield return new WaitForSecondsRealtime(2f);

        if (cor_updateResistance != null)
            StopCoroutine(cor_updateResistance);
        cor_updateResistance = StartCoroutine(UpdateResistanceCoroutine(f_incrementedTargetValue, increment, format));

        b_isLaunchingCoroutine = false;
        yield return null;
    }

    /// <summary>
    /// update the patient resistance parameter by one increment every 2.5 seconds
    /// </summary>
    /// <param name="CurrentTargetResistance">the resistance value we want to achieve</param>
    /// <param name="fIncrement">the increment value to use</param>
    /// <param name="currentValFormat">the format to multiply the parameter by before loading into the patient</param>
    IEnumerator UpdateResistanceCoroutine(float CurrentTargetResistance, float fIncrement, string currentValFormat) {
        b_isUpdatingResistance = true;
        go_initial_loadingBlocker.SetActive(true);
        go_scene_loadingBlocker.SetActive(true);
        float startResistance = VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat(ParamToMod); //get the translated patient value

        ref_sliderVirtValue.HideText(); //we want to hide this here only, to show it only when the actual update starts
        ref_sceneSliderVirtValue.HideText(); //we want to hide this here only, to show it only when the actual update starts

        sli_initial_slider.value = CurrentTargetResistance;
        sli_initial_slider.fillRect = null;
        sli_initial_slider.handleRect = (RectTransform)go_sliderGhostHandle.transform;
        //set to current value
        sli_initial_slider.value = startResistance;

        sli_scene_slider.value = CurrentTargetResistance;
        sli_scene_slider.fillRect = null;
        sli_scene_slider.handleRect = (RectTransform)go_sceneSliderGhostHandle.transform;
        //set to current value
        sli_scene_slider.value = startResistance;

        //keep in mind the slider will only update its value when a whole step increment is computed
        //slider automatically adds up 1.0f before updating, so the final check will be it stepsRequired <= +1.0f
        //so 0.1f would allow a +0.9 increase      1.0f would allow an increase up to 1.9f
        float timePerStep = 2.5f; 
        float stepsRequired = Mathf.Abs((startResistance - CurrentTargetResistance) / fIncrement);
        while (stepsRequired > 0.1f) { //while steps remain to be completed
            yield return new WaitForSeconds(timePerStep);
            stepsRequired -= 1; //if steps remains from previous loop, remove 1 (or greater) 

            float initResistance = VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat(ParamToMod); //get the translated patient value

            //increase patient resistance by the value given
            if (CurrentTargetResistance > startResistance) {
                VentilatorLogic.Instance.patientModel.CustomModeSettingsFloat(ParamToMod, initResistance + fIncrement); //set the custom mode param float with the updated value

                float incrementedVal = initResistance + fIncrement;

                //change val in the new scene1 value
                ref_initial.UpdateCurrentVal(incrementedVal);
                ref_scene.UpdateCurrentVal(incrementedVal);

                //update the slider values
                sli_initial_slider.value = incrementedVal;
                sli_scene_slider.value = incrementedVal;

                ref_bugReport.LogPatientEvent("Resistance from: " + txt_initial_value.text + " to: " + incrementedVal.ToString("0"));
                txt_initial_value.text = incrementedVal.ToString("0");
                txt_scene_value.text = incrementedVal.ToString("0");
            }
            //decrease patient resistance by the value given
            else if (CurrentTargetResistance < startResistance) {
                VentilatorLogic.Instance.patientModel.CustomModeSettingsFloat(ParamToMod, initResistance - fIncrement); //set the custom mode param float with the updated value

                float newIncrementedVal = initResistance - fIncrement;

                //change val in the new scene1 value
                ref_initial.UpdateCurrentVal(newIncrementedVal);
                ref_scene.UpdateCurrentVal(newIncrementedVal);

                //update the slider values
                sli_initial_slider.value = newIncrementedVal;
                sli_scene_slider.value = newIncrementedVal;

                ref_bugReport.LogPatientEvent("Resistance from: " + txt_initial_value.text + " to: " + newIncrementedVal.ToString("0"));
                txt_initial_value.text = newIncrementedVal.ToString("0");
                txt_scene_value.text = newIncrementedVal.ToString("0");
            }
            else break;

            yield return null;
        }

        SetValues();
        yield return null;
    }

    void SetValues() {
        go_initial_loadingBlocker.SetActive(false);
        go_scene_loadingBlocker.SetActive(false);
        b_isUpdatingResistance = false;
        ref_initial.ResetMultipleIncrement();
        ref_initial.ForceUpdateValues();

        ref_scene.ResetMultipleIncrement();
        ref_scene.ForceUpdateValues();

        ref_sliderVirtValue.HideText();

        //reset slider
        sli_initial_slider.fillRect = img_sliderFill.rectTransform;
        sli_initial_slider.handleRect = (RectTransform)go_sliderHandle.transform;
        go_sliderGhostHandle.SetActive(false);

        sli_scene_slider.fillRect = img_sceneSliderFill.rectTransform;
        sli_scene_slider.handleRect = (RectTransform)go_sceneSliderHandle.transform;
        go_sceneSliderGhostHandle.SetActive(false);
    }

    /// <summary>
    /// display the slider ghost, depending on which direction we are going
    /// </summary>
    public void DisplayGhost() {
        if(!VentilatorLogic.Instance.RunModeActive.Equals(RunMode.Running))
            return;
        if (!go_sliderGhostHandle.activeInHierarchy) { //set slider ghost
            go_sliderGhostHandle.SetActive(true);
            sli_initial_slider.handleRect = (RectTransform)go_sliderGhostHandle.transform;
            sli_initial_slider.handleRect = (RectTransform)go_sliderHandle.transform;
        }

        if (!go_sceneSliderGhostHandle.activeInHierarchy) { //set slider 2 ghost
            go_sceneSliderGhostHandle.SetActive(true);
            sli_scene_slider.handleRect = (RectTransform)go_sceneSliderGhostHandle.transform;
            sli_scene_slider.handleRect = (RectTransform)go_sceneSliderHandle.transform;
        }
    }

    string ParamToMod = "";
}
