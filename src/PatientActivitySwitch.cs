/*
 * Moves the simulated patient between an active and a passive state, triggered by the menu
 * buttons, a key chord or a scenario change. SwitchTo records the new status, shows both loading
 * blockers, and sets two copies of each button and label: one in the custom menu and one in the
 * scene menu. While the ventilator is running, it plays the matching UpdateTick list through
 * SwitchToCoroutine, writing each tick's parameter values into the patient model on a seconds
 * countdown. When the ventilator is not running, it writes only the list's last tick, at once.
 * Interrupt stops a running transition and derives the status again from the current pt_motiv
 * value.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class PatientActivitySwitch : MonoBehaviour
{
    [Space]
    [SerializeField] private float f_activePassiveThreshold = 0.002f;

    [Header("• Custom Menu")]
    [SerializeField] private GameObject go_loadingBlocker;
    [SerializeField] private Button btn_active;
    [SerializeField] private Button btn_passive;
    [SerializeField] private Text txt_secondsRemaining;
    [SerializeField] private Text txt_currentStatus;
    [SerializeField] private Text txt_metabolicRate;
    /// <summary>
    /// Scales every tick's timeThreshold before it is truncated to whole seconds, so with 1.5 a
    /// threshold of 5 becomes 7 seconds.
    /// </summary>
    [SerializeField] private float f_switchSpeedMultiplier = 1.0f;
    /// <summary>
    /// Played in order while running. SwitchToCoroutine reads the first two entries and the last
    /// one, so each list needs at least two ticks. When the ventilator is not running, only the
    /// last tick is applied.
    /// </summary>
    [SerializeField] private List<UpdateTick> list_activeToPassive = new List<UpdateTick>();
    [SerializeField] private List<UpdateTick> list_passiveToActive = new List<UpdateTick>();
    [Space]
    [Header("• Scene Menu")]
    [SerializeField] private GameObject go_loadingBlocker_scene;
    [SerializeField] private Button btn_active_scene;
    [SerializeField] private Button btn_passive_scene;
    [SerializeField] private Text txt_secondsRemaining_scene;
    [SerializeField] private Text txt_currentStatus_scene;
    [SerializeField] private Text txt_metabolicRate_scene;
    /// <summary>
    /// Handle of the transition in progress; SwitchTo and Interrupt stop it before they change any
    /// parameters themselves.
    /// </summary>
    private Coroutine cor_switchTo;

    /// <summary>
    /// Tick most recently applied by SwitchToCoroutine; its position in the copied list decides
    /// which tick comes next.
    /// </summary>
    private UpdateTick currentTick;

    /// <summary>
    /// Looked up on the first SwitchTo and used to log each switch and the end of each timed
    /// transition.
    /// </summary>
    private BugReport ref_bugReport;

    [Space]
    [SerializeField] private KeyCode key_base = KeyCode.Space;
    [SerializeField] private KeyCode key_increase = KeyCode.Space;
    [SerializeField] private KeyCode key_decrease = KeyCode.Space;

    [System.Serializable]
    public class UpdateTick
    {
        /// <summary>
        /// Seconds from the start of the transition, before scaling by the speed multiplier. Ticks
        /// need ascending order, because each wait is computed as the difference between
        /// neighbouring thresholds.
        /// </summary>
        public int timeThreshold;
        /// <summary>
        /// Parallel to values: valuesToEdit[i], through ToString, names the patient model parameter
        /// that receives values[i], so both arrays need the same length.
        /// </summary>
        public ModifyCustomModeParamDirect.CustomModifiableParams[] valuesToEdit = new ModifyCustomModeParamDirect.CustomModifiableParams[] { };
        public float[] values = new float[] { };

        /*
         * So basically this class holds an array of parameters that we can edit
         * Then we can just use a single foreach to edit all of them
         * 
         * The drawback here is that we need to know the proper index of each of the parameter values
         * The following two methods are to determine the index of Otis and Pt.Motiv to properly update (without forcing a constraint on how these are configured)
         * */
        public float GetOtisValue()
        {
            // Falls back to index 0 when otis_mod is not listed, so a tick without otis_mod
            // returns whatever value comes first.
            int otisIndex = 0;
            if (valuesToEdit.Contains(ModifyCustomModeParamDirect.CustomModifiableParams.otis_mod))
            {
                otisIndex = valuesToEdit.ToList().IndexOf(ModifyCustomModeParamDirect.CustomModifiableParams.otis_mod);
            }
            return values[otisIndex];
        }

        public float GetPTMotivValue()
        {
            // Same lookup as GetOtisValue, done for pt_motiv, with the same fallback to the first
            // value.
            int ptmotivIndex = 0;
            if (valuesToEdit.Contains(ModifyCustomModeParamDirect.CustomModifiableParams.pt_motiv))
            {
                ptmotivIndex = valuesToEdit.ToList().IndexOf(ModifyCustomModeParamDirect.CustomModifiableParams.pt_motiv);
            }
            return values[ptmotivIndex];
        }
    }
    /// <summary>
    /// Starts as passive and is compared against the literals active and passive throughout, so any
    /// other spelling matches neither check.
    /// </summary>
    private string str_curStatus = "passive";

    public float SwitchSpeedMultiplier { get => f_switchSpeedMultiplier; set => f_switchSpeedMultiplier = value; }
    public string CurrentStatus { get => str_curStatus; }

    void Awake()
    {
        // Paired with the removal in OnDestroy, so a destroyed component is not called back on a
        // later scenario change.
        EventSystemExtension.ChangeScenario.AddListener(RefreshValues);
    }

    void OnDestroy()
    {
        EventSystemExtension.ChangeScenario.RemoveListener(RefreshValues);
    }

    public void RefreshValues()
    {
        // During a run, a scenario change does not replay a transition; the status is taken from
        // the live pt_motiv instead. When stopped, a mismatch between pt_motiv and the current
        // status triggers a full switch, and a match leaves everything as it is.
        if (VentilatorLogic.Instance.RunModeActive.Equals(RunMode.Running))
        {
            Interrupt();
        }
        else
        {
            float ptMotivValue = VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat("pt_motiv");
            if (ptMotivValue > f_activePassiveThreshold && str_curStatus.Equals("passive"))
            {
                SwitchTo("active");
            }
            else if (ptMotivValue <= f_activePassiveThreshold && str_curStatus.Equals("active"))
            {
                SwitchTo("passive");
            }
        }
    }

    void Update()
    {
        if (Input.GetKey(key_base))
        {
            if (Input.GetKeyDown(key_increase))
            {
                // Both blockers must be hidden, so a chord pressed mid-transition is dropped
                // rather than restarting the transition. The status check prevents a repeat switch
                // to the state already held.
                if (!go_loadingBlocker.activeInHierarchy && !go_loadingBlocker_scene.activeInHierarchy && str_curStatus.Equals("passive"))
                {
                    SwitchTo("active");
                }
            }
            else if (Input.GetKeyDown(key_decrease) && !go_loadingBlocker.activeInHierarchy && !go_loadingBlocker_scene.activeInHierarchy && str_curStatus.Equals("active"))
            {
                SwitchTo("passive");
            }
        }
    }

    public void SwitchTo(string activeString)
    {
        // Unity's bool test on a UnityEngine.Object treats a destroyed BugReport like null, so it
        // is looked up again in that case.
        if (!ref_bugReport)
        {
            ref_bugReport = FindObjectOfType<BugReport>();
        }
        // Only one transition runs at a time. Starting a new one cancels the old one at whatever
        // tick it reached, and the new list begins again from its first tick.
        if(cor_switchTo != null)
        {
            StopCoroutine(cor_switchTo);
        }
        go_loadingBlocker.SetActive(true);
        go_loadingBlocker_scene.SetActive(true);
        // The status is set before any parameter changes, so RefreshValues or a key chord during
        // the transition already see the target state.
        str_curStatus = activeString;
        // Any argument other than the exact string active takes the passive branch, but the status
        // stores the argument unchanged.
        if (activeString.Equals("active"))
        {
            ref_bugReport.LogPatientEvent("Patient Activity from: PASSIVE to: ACTIVE");
            btn_active.interactable = false;
            btn_active_scene.interactable = false;
            btn_passive.interactable = true;
            btn_passive_scene.interactable = true;
            if (GUITranslationTable.Instance)
            {
                txt_currentStatus.text = GUITranslationTable.Instance.GetTextByID("patient_activity_active");
                txt_currentStatus_scene.text = GUITranslationTable.Instance.GetTextByID("patient_activity_active");
                txt_metabolicRate.text = GUITranslationTable.Instance.GetTextByID("patient_respiratorydrive_h");
                txt_metabolicRate_scene.text = GUITranslationTable.Instance.GetTextByID("patient_respiratorydrive_h");
            }
            if (VentilatorLogic.Instance.RunModeActive.Equals(RunMode.Running))
            {
                cor_switchTo = StartCoroutine(SwitchToCoroutine(list_passiveToActive));
                // In these two modes the switch still proceeds; the user only gets a message.
                if (VentilatorLogic.Instance.activeModeName.Equals("(S)CMV") || VentilatorLogic.Instance.activeModeName.Equals("SIMV"))
                {
                    FindObjectOfType<UserMessage>().SetActiveAndSetText("ERROR_notsupported_spontaneousbreathing");
                }
            }
            else
            {
                // Outside a run the timed transition is skipped. Each pair of the last tick is
                // written both as the current setting and as the initial parameter, and the
                // blockers close within the same call.
                UpdateTick lastTick = list_passiveToActive.Last();
                for (int i = 0; i < lastTick.valuesToEdit.Length; i++)
                {
                    VentilatorLogic.Instance.patientModel.CustomModeSettingsFloat(lastTick.valuesToEdit[i].ToString(), lastTick.values[i]);
                    VentilatorLogic.Instance.patientModel.modifyInitialParameter(lastTick.valuesToEdit[i].ToString(), lastTick.values[i]); 
                }
                go_loadingBlocker.SetActive(false);
                go_loadingBlocker_scene.SetActive(false);
            }
        }
        else
        {
            ref_bugReport.LogPatientEvent("Patient Activity from: ACTIVE to: PASSIVE");
            btn_active.interactable = true;
            btn_active_scene.interactable = true;
            btn_passive.interactable = false;
            btn_passive_scene.interactable = false;
            if (GUITranslationTable.Instance)
            {
                txt_currentStatus.text = GUITranslationTable.Instance.GetTextByID("patient_activity_passive");
                txt_currentStatus_scene.text = GUITranslationTable.Instance.GetTextByID("patient_activity_passive");
                txt_metabolicRate.text = GUITranslationTable.Instance.GetTextByID("patient_metabolicrate_h");
                txt_metabolicRate_scene.text = GUITranslationTable.Instance.GetTextByID("patient_metabolicrate_h");
            }
            if (VentilatorLogic.Instance.RunModeActive.Equals(RunMode.Running))
            { 
                // Only the list differs from the active branch; no mode message is shown when
                // switching to passive.
                cor_switchTo = StartCoroutine(SwitchToCoroutine(list_activeToPassive));
            }
            else
            {
                UpdateTick lastTick = list_activeToPassive.Last();
                for (int i = 0; i < lastTick.valuesToEdit.Length; i++)
                {
                    VentilatorLogic.Instance.patientModel.CustomModeSettingsFloat(lastTick.valuesToEdit[i].ToString(), lastTick.values[i]);
                    VentilatorLogic.Instance.patientModel.modifyInitialParameter(lastTick.valuesToEdit[i].ToString(), lastTick.values[i]);
                }
                go_loadingBlocker.SetActive(false);
                go_loadingBlocker_scene.SetActive(false);
            }
        }
    }

    public void Interrupt()
    {
        if(cor_switchTo != null)
        {
            StopCoroutine(cor_switchTo);
        }
        // Reading each value and writing it back keeps the parameters where the last applied tick
        // left them: pt_motiv as the current setting and otis_mod as the initial parameter.
        float ptMotivVal = VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat("pt_motiv");
        float otisVal = VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat("otis_mod");
        VentilatorLogic.Instance.patientModel.CustomModeSettingsFloat("pt_motiv", ptMotivVal);
        VentilatorLogic.Instance.patientModel.modifyInitialParameter("otis_mod", otisVal);
        // The status follows the same threshold as RefreshValues. The metabolic-rate label keeps
        // whatever SwitchTo last set.
        if (ptMotivVal > f_activePassiveThreshold)
        {
            str_curStatus = "active";
            if (GUITranslationTable.Instance)
            {
                txt_currentStatus.text = GUITranslationTable.Instance.GetTextByID("patient_activity_active");
                txt_currentStatus_scene.text = GUITranslationTable.Instance.GetTextByID("patient_activity_active");
            }
            btn_active.interactable = false;
            btn_active_scene.interactable = false;
            btn_passive.interactable = true;
            btn_passive_scene.interactable = true;
        }
        else
        {
            str_curStatus = "passive";
            if (GUITranslationTable.Instance)
            {
                txt_currentStatus.text = GUITranslationTable.Instance.GetTextByID("patient_activity_passive");
                txt_currentStatus_scene.text = GUITranslationTable.Instance.GetTextByID("patient_activity_passive");
            }
            btn_active.interactable = true;
            btn_active_scene.interactable = true;
            btn_passive.interactable = false;
            btn_passive_scene.interactable = false;
        }
        // Closes the blockers that a stopped coroutine would otherwise have closed on completion.
        go_loadingBlocker.SetActive(false);
        go_loadingBlocker_scene.SetActive(false);
    }

    private IEnumerator SwitchToCoroutine(List<UpdateTick> curList)
    {
        // Copies the list so the run keeps its own order of ticks for the IndexOf lookups, even if
        // the list's membership changes meanwhile.
        List<UpdateTick> tempList = new List<UpdateTick>(curList);
        // The countdown starts one above the last scaled threshold: thresholds 0, 5 and 10 at
        // multiplier 1 give 11.
        int totalTimer = (int)(tempList.Last().timeThreshold * f_switchSpeedMultiplier) + 1;
        txt_secondsRemaining.text = totalTimer.ToString();
        txt_secondsRemaining_scene.text = totalTimer.ToString();
        int index = 0;

        float otisVal = VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat("otis_mod");

        // The first tick is applied at once, before any wait.
        currentTick = tempList.First();
        for (int i = 0; i < currentTick.valuesToEdit.Length; i++)
        {
            VentilatorLogic.Instance.patientModel.CustomModeSettingsFloat(currentTick.valuesToEdit[i].ToString(), currentTick.values[i]);
            VentilatorLogic.Instance.patientModel.modifyInitialParameter(currentTick.valuesToEdit[i].ToString(), currentTick.values[i]);
        }

        //Wait for first tick
        int timeToWait = (int)(tempList[1].timeThreshold * f_switchSpeedMultiplier) - (int)(tempList[0].timeThreshold * f_switchSpeedMultiplier);
        // Counts down one step per second for the gap between the first two ticks. With thresholds
        // 0 and 5, this waits 5 seconds and leaves the timer at 6.
        for (int i = 0; i < timeToWait; i++)
        {
            totalTimer--;
            txt_secondsRemaining.text = totalTimer.ToString();
            txt_secondsRemaining_scene.text = totalTimer.ToString();
            yield return new WaitForSeconds(1.0f);
        }

        // Each pass applies the tick after currentTick, then waits for the gap between that tick's
        // threshold and the previous tick's threshold. With thresholds 0, 5 and 10, the second
        // tick applies at 5 seconds and its wait takes the timer to 1. The third tick applies at
        // 10 seconds, and its first decrement reaches 0, which ends both loops.
        while(totalTimer > 0)
        {
            index = tempList.IndexOf(currentTick);
            index++;
            // Past the last tick the run ends, even if the timer has seconds left.
            if (index.Equals(tempList.Count))
            {
                break;
            }
            int lastTickTimer = (int)(currentTick.timeThreshold * f_switchSpeedMultiplier);
            currentTick = tempList[index];

            for (int i = 0; i < currentTick.valuesToEdit.Length; i++)
            {
                VentilatorLogic.Instance.patientModel.CustomModeSettingsFloat(currentTick.valuesToEdit[i].ToString(), currentTick.values[i]);
                VentilatorLogic.Instance.patientModel.modifyInitialParameter(currentTick.valuesToEdit[i].ToString(), currentTick.values[i]);
            }

            timeToWait = (int)(currentTick.timeThreshold * f_switchSpeedMultiplier) - lastTickTimer;
            for(int i = 0; i < timeToWait; i++)
            {
                totalTimer--;
                // Breaks before showing 0, so the lowest value the label displays is 1.
                if (totalTimer <= 0)
                {
                    break;
                }
                txt_secondsRemaining.text = totalTimer.ToString();
                txt_secondsRemaining_scene.text = totalTimer.ToString();
                yield return new WaitForSeconds(1.0f);
            }
            // Lets one frame pass before the next tick is applied.
            yield return null;
        }
        // Reached only when the run ends on its own. A stopped run leaves closing the blockers to
        // Interrupt or the next SwitchTo.
        go_loadingBlocker.SetActive(false);
        go_loadingBlocker_scene.SetActive(false);
        ref_bugReport.LogPatientEvent("Patient Activity is done changing to: " + str_curStatus);
        yield return null;
    }

    public void SpontBreathingNotSupported()
    {
        // Warns only while the status is active; while passive, the call does nothing.
        if (str_curStatus.Equals("active"))
        {
            FindObjectOfType<UserMessage>().SetActiveAndSetText("ERROR_notsupported_spontaneousbreathing");
        }
    }
}
