/*
 * Positions a UI marker vertically according to a monitored parameter and times how long that
 * parameter stays inside a band whose bounds come from two other parameters. Start resolves the
 * main parameter and the two bound parameters, subscribing to their change events or, when a bound
 * ID is not in the monitor hash, to the global ParamRefresh event; OnDestroy removes each
 * subscription again. Value events and a polling coroutine both feed the current value through a
 * per-ID switch into SetLightBluePercent, which maps it between the band positions and flags
 * whether it lies in range. Update turns that flag into accumulated seconds, which the coroutine
 * shows as hours and minutes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PercentSlider : MonoBehaviour, IActivatable, IPercentable {

    private bool active = true;

    /// <summary>
    /// Gate read by SetPercent, every change handler, Update and OnDestroy; SetAsActive toggles it
    /// and also starts or stops the polling coroutine.
    /// </summary>
    private bool b_isActive = true;
    /// <summary>
    /// Monitor ID of the followed parameter; Start skips binding when it is null or empty, and
    /// UpdateValues looks it up again by this string on every poll.
    /// </summary>
    public string param;
    public VentStatus.PercentSliderParams myParam = VentStatus.PercentSliderParams.PARAM_NONE;
    private float currentPercent;
    /// <summary>
    /// MaxY and MinY bound the track: every computed Y is clamped between them, measured from MinY,
    /// and with bReversed set positions run from MinY toward a smaller MaxY.
    /// </summary>
    public float MaxY;
    public float MinY;
    public bool bReversed;

    /// <summary>
    /// Written by SetLightBluePercent and read by Update to choose between running the in-range
    /// timer and counting toward the reset.
    /// </summary>
    public bool b_withinRange;
    /// <summary>
    /// Seconds spent out of range since the value last was in range; once above 120 Update zeroes
    /// weanTimerRaw.
    /// </summary>
    public float f_resetTimer;

    /// <summary>
    /// Handle kept so SetAsActive(false) can stop the coroutine and Start does not start a second
    /// one.
    /// </summary>
    private Coroutine cor_UpdateValues;

    private VentStatus ref_ventStatus;

    // presets
    public Parameter m_Parameter;
    /// <summary>
    /// Parameters supplying the band's lower and upper bounds when their IDs are in the monitor
    /// hash.
    /// </summary>
    public Parameter m_Param_Min;
    public Parameter m_Param_Max;

    private RectTransform myRect;
    private Image myImage;

    /// <summary>
    /// Record whether Start added a ParamRefresh listener, so OnDestroy removes only listeners it
    /// actually added.
    /// </summary>
    private bool bMinUnityIDsubscribed = false;
    private bool bMaxUnityIDsubscribed = false;

    /// <summary>
    /// IDs of the band's bound parameters; an empty ID means that bound is never updated and keeps
    /// its initial value.
    /// </summary>
    public string fLBMinUnityID = "";
    public string fLBMaxUnityID = "";

    /// <summary>
    /// Band bounds in the parameter's own units, replaced whenever a bound parameter reports a
    /// value.
    /// </summary>
    public float fLBMin = -4000;
    public float fLBMax = -4000;


    public Text fLBMinUIText;
    public Text fLBMaxUIText;
    /// <summary>
    /// Local Y positions onto which fLBMin and fLBMax are mapped by SetLightBluePercent.
    /// </summary>
    public float fLBMaxPosition = 100;
    public float fLBMinPosition = 0;

    public GameObject timeTextHolder;
    public Text timeText;

    bool countTimeText = false;

    /// <summary>
    /// Seconds accumulated while in range; Update adds frame time and clears it after the reset
    /// timeout.
    /// </summary>
    public float weanTimerRaw;
    /// <summary>
    /// Split of weanTimerRaw computed in Update and formatted by UpdateValues.
    /// </summary>
    float hours, minutes;

    public string PercentID()
    {
        return param;
    }

    public void SetPercentID(string id)
    {
        param = id;
    }

    public float GetCurrentPercent()
    {
        return currentPercent;
    }

    /// <summary>
    /// Ignored while inactive; otherwise stores the percent and, once Start has cached the
    /// RectTransform, moves only the Y coordinate.
    /// </summary>
    public void SetPercent(float percent) {

        if (!b_isActive) {
            return;
        }
        currentPercent = percent;
        if (myRect != null) {
            myRect.localPosition = new Vector2(myRect.localPosition.x, TranslatePercentToYPos(percent));
        }
    }

    /// <summary>
    /// Shows or hides the marker image without touching b_isActive, so updates keep running while
    /// it is hidden.
    /// </summary>
    public void Activate(bool activate)
    {
        active = activate;
        if (myImage != null)
        {
            myImage.enabled = activate;
        }
    }

    public void SetAsActive (bool value) {
        b_isActive = value;

        if (value) {
            // StartCoroutine cannot run on an inactive GameObject, so the coroutine starts only
            // when the object is active in the hierarchy.
            if (this.gameObject.activeInHierarchy) {
                cor_UpdateValues = StartCoroutine(UpdateValues());
            }
        }
        else {
            if (cor_UpdateValues != null) {
                StopCoroutine(cor_UpdateValues);
            }
        }
    }

    public bool IsActive () {
        return b_isActive;
    }

    /// <summary>
    /// Converts a 0 to 100 percent into a track position, e.g. MinY 0, MaxY 200 and 25 percent give
    /// 0.25 × 200 = 50; reversed with MinY 200 and MaxY 0 the same input gives 200 − 50 = 150.
    /// </summary>
    private float TranslatePercentToYPos(float percent) {
        float rangeOfTranslate = Mathf.Abs(MaxY - MinY);

        // These two IDs are scaled by 100 before clamping, e.g. 0.35 becomes 35.
        if (m_Parameter.UnityID == "Fspont_2_Ftotal" || m_Parameter.UnityID == "MLD_O_BSPONT") {
            percent *= 100;
        }

        if (percent < 0) {
            percent = 0;
        }
        else if (percent > 100) {
            percent = 100;
        }


        float amountToTranslate = (percent / 100) * rangeOfTranslate;

        if (bReversed)
        {
            amountToTranslate = MinY - amountToTranslate;
        }
        else amountToTranslate = MinY + amountToTranslate;

        // Mathf.Clamp takes the lower limit first, so the limits swap with the direction.
        if (bReversed)
        {
            amountToTranslate = Mathf.Clamp(amountToTranslate, MaxY, MinY);
        }
        else amountToTranslate = Mathf.Clamp(amountToTranslate, MinY, MaxY);

        return amountToTranslate;
    }


    // Use this for initialization
    void Start()
    {
        // Caches the components every position and visibility update uses; before Start runs, the
        // position setters skip the move.
        myRect = this.gameObject.GetComponent<RectTransform>();
        myImage = this.gameObject.GetComponent<Image>();
        // Drops any handler on a previously held parameter before binding the one looked up by
        // param.
        if (param != null && param != "") {
            if (m_Parameter != null) {
                // remove event handler subscription
                m_Parameter.removeEventHandler(onParameterChanged);
            }
            // init parameter and set value
            m_Parameter = VentilatorLogic.Instance.monitorLogic.GetMonitoredParam(param);
            // On success the handler is subscribed and the current state is replayed once through
            // it with the _ANY event set.
            if (m_Parameter != null) {
                // add event handler subscription
                m_Parameter.registerEventHandler(onParameterChanged);
                // sync with current value
                onParameterChanged(m_Parameter, ParameterEvents._ANY);
            }
            else {
                // Without a parameter the marker is hidden and an error logged.
                if (myImage != null) {
                    myImage.enabled = false;
                }
                Debug.LogError("GetParamValueForText.cs : Missing parameter id " + param, gameObject);
            }
        }


        // A bound ID known to the monitor hash is followed through its parameter's own events;
        // otherwise it is re-read from the current mode's parameters on each ParamRefresh
        // broadcast.
        if (fLBMinUnityID != "") {
            if (VentilatorLogic.Instance.monitorLogic.MonitorHashContainsID(fLBMinUnityID)) {
                if (m_Param_Min != null) {
                    // remove event handler subscription
                    m_Param_Min.removeEventHandler(OnMinParamChange);
                }
                // init parameter and set value
                m_Param_Min = VentilatorLogic.Instance.monitorLogic.GetMonitoredParam(fLBMinUnityID);
                if (m_Param_Min != null) {
                    // add event handler subscription
                    m_Param_Min.registerEventHandler(OnMinParamChange);
                    // sync with current value
                    OnMinParamChange(m_Param_Min, ParameterEvents._ANY);
                }
                else {
                    Debug.LogError("PercentSlider.cs : Missing min parameter id " + fLBMinUnityID, gameObject);
                }
            }
            else {
                EventSystemExtension.ParamRefresh.AddListener(OnMinParamChangeUnityID);
                bMinUnityIDsubscribed = true;
            }
        }


        if (fLBMaxUnityID != "") {
            if (VentilatorLogic.Instance.monitorLogic.MonitorHashContainsID(fLBMaxUnityID)) {
                if (m_Param_Max != null) {
                    // remove event handler subscription
                    m_Param_Max.removeEventHandler(OnMaxParamChange);
                }
                // init parameter and set value
                m_Param_Max = VentilatorLogic.Instance.monitorLogic.GetMonitoredParam(fLBMaxUnityID);
                if (m_Param_Max != null) {
                    // add event handler subscription
                    m_Param_Max.registerEventHandler(OnMaxParamChange);
                    // sync with current value
                    OnMaxParamChange(m_Param_Max, ParameterEvents._ANY);
                }
                else {
                    Debug.LogError("PercentSlider.cs : Missing max parameter id " + fLBMaxUnityID, gameObject);
                }
            }
            else {
                EventSystemExtension.ParamRefresh.AddListener(OnMaxParamChangeUnityID);
                bMaxUnityIDsubscribed = true;
            }
        }


        // Falls back to a scene search when no VentStatus is held; the enable notice and coroutine
        // start happen only for an active slider.
        if (!ref_ventStatus) {
            ref_ventStatus = FindObjectOfType<VentStatus>();
        }

        if (b_isActive) {
            ref_ventStatus.OnPercentSliderEnable(this);

            // Skipped when SetAsActive already started the coroutine before Start ran.
            if (cor_UpdateValues == null) {
                cor_UpdateValues = StartCoroutine(UpdateValues());
            }
        }
    }

    /// <summary>
    /// Refresh-event path for the lower bound: fLBMin and its label change only while the parameter
    /// is active in the current mode, otherwise the last value stays.
    /// </summary>
    private void OnMinParamChangeUnityID () {
        if (!b_isActive) {
            return;
        }

        if (VentilatorLogic.Instance.parameterLogic.IsParamActiveInCurrentMode(fLBMinUnityID)) {
            fLBMin = VentilatorLogic.Instance.parameterLogic.GetParamInCurrentMode(fLBMinUnityID).GetValue();

            if (fLBMinUIText != null) {
                fLBMinUIText.text = VentilatorLogic.Instance.parameterLogic.GetParamInCurrentMode(fLBMinUnityID).GetCurrentValueString();
            }
        }
    }

    /// <summary>
    /// Same refresh-event path for the upper bound and its label.
    /// </summary>
    private void OnMaxParamChangeUnityID () {
        if (!b_isActive) {
            return;
        }

        if (VentilatorLogic.Instance.parameterLogic.IsParamActiveInCurrentMode(fLBMaxUnityID)) {
            fLBMax = VentilatorLogic.Instance.parameterLogic.GetParamInCurrentMode(fLBMaxUnityID).GetValue();

            if (fLBMaxUIText != null) {
                fLBMaxUIText.text = VentilatorLogic.Instance.parameterLogic.GetParamInCurrentMode(fLBMaxUnityID).GetCurrentValueString();
            }
        }
    }

    /// <summary>
    /// Event path for the lower bound: only VALUE events update fLBMin and its label.
    /// </summary>
    private void OnMinParamChange(Parameter sender, ParameterEvents events) {
        if (!b_isActive) {
            return;
        }

        if (m_Param_Min != null && events.contains(ParameterEvents.VALUE)) {
            fLBMin = m_Param_Min.GetValue();

            if (fLBMinUIText != null) {
                fLBMinUIText.text = m_Param_Min.GetCurrentValueString();
            }
        }
    }

    private void OnMaxParamChange(Parameter sender, ParameterEvents events) {
        if (!b_isActive) {
            return;
        }

        if (m_Param_Max != null && events.contains(ParameterEvents.VALUE)) {
            fLBMax = m_Param_Max.GetValue();

            if (fLBMaxUIText != null) {
                fLBMaxUIText.text = m_Param_Max.GetCurrentValueString();
            }
        }
    }

    /// <summary>
    /// All subscriptions are removed and references cleared whatever the active state; the
    /// VentStatus disable notice goes out only while active, matching the enable notice Start sends
    /// only then.
    /// </summary>
    private void OnDestroy () {
        if (m_Parameter != null) {
            // remove event handler subscription
            m_Parameter.removeEventHandler(onParameterChanged);
            m_Parameter = null;
        }

        if (m_Param_Min != null) {
            // remove event handler subscription
            m_Param_Min.removeEventHandler(OnMinParamChange);
            m_Param_Min = null;
        }

        if (m_Param_Max != null) {
            // remove event handler subscription
            m_Param_Max.removeEventHandler(OnMaxParamChange);
            m_Param_Max = null;
        }

        if (bMinUnityIDsubscribed) {
            EventSystemExtension.ParamRefresh.RemoveListener(OnMinParamChangeUnityID);
            bMinUnityIDsubscribed = false;
        }

        if (bMaxUnityIDsubscribed) {
            EventSystemExtension.ParamRefresh.RemoveListener(OnMaxParamChangeUnityID);
            bMaxUnityIDsubscribed = false;
        }

        if (!b_isActive) {
            return;
        }

        ref_ventStatus.OnPercentSliderDisable(this);
    }

    /// <summary>
    /// Only VALUE events reposition the marker; the current value is read again from the parameter
    /// for the move.
    /// </summary>
    private void onParameterChanged(Parameter sender, ParameterEvents events)
    {
        // check parameter
        if (m_Parameter != null)
        {
            // check event type, only check for value change
            float param_Value = -555;

            if (events.contains(ParameterEvents.VALUE)) {
                param_Value = m_Parameter.GetCurrentValueFloat();
                //display only if data is different for -1000000, else do not show image.
                if (Mathf.Approximately(-1000000, param_Value)) {
                    if (myImage != null) {
                        myImage.enabled = false;
                    }
                }
                else {
                    if (myImage != null) {
                        myImage.enabled = true;
                    }

                    //switch case or checking the UnityID name for the value specific function
                    TranslateValueIntoUsableForPercent(m_Parameter.GetCurrentValueFloat());
                }
            }
        }
    }

    

    /// <summary>
    /// Routes the value by UnityID: each listed ID ends in SetLightBluePercent, and an unlisted ID
    /// logs an error and leaves the marker where it is.
    /// </summary>
    private void TranslateValueIntoUsableForPercent(float value)
    {
        if (m_Parameter != null)
        {
            switch (m_Parameter.UnityID)
            {
                case "MDL_O_V_EXP_MIN":
                    //This is PERCENT MINUTE VENTILATION
                    SetLightBluePercent(value);
                    break;
                case "Fspont_2_Ftotal":
                    //This is PERCENT SPONTMANDATORY
                    value *= 100;
                    SetLightBluePercent(value);
                    break;
                case "PEEP":
                    //This is the PEEP
                    SetLightBluePercent(value);
                    break;
                case "MDL_O_OXYGEN":
                    //This is the oxygen / fraction of inspired oxygen
                    SetLightBluePercent(value);
                    break;
                case "Pinsp":
                    //This is Inspiratory Pressure
                    SetLightBluePercent(value);
                    break;
                case "MDL_O_RSB_MONI":
                    //This is f/vt ratio
                    SetLightBluePercent(value);
                    break;
                default:
                    Debug.LogError("There is no case in Percent slider for " + m_Parameter.UnityID);
                    break;
            }
        }
    }

    /// <summary>
    /// Maps value linearly from [fLBMin, fLBMax] onto [fLBMinPosition, fLBMaxPosition], e.g. band 5
    /// to 15 on positions 0 to 100 puts 10 at 0.5 × 100 = 50.
    /// </summary>
    private void SetLightBluePercent(float value)
    {
        float rangeOfTranslate = Mathf.Abs(fLBMaxPosition - fLBMinPosition);

        float range = fLBMax - fLBMin;
        float rangeAsDecimal = (value - fLBMin) / range;

        // Inside the band the timer display and flag turn on; within 1% of the band width outside
        // it neither changes, so jitter at an edge keeps the state, e.g. band 5 to 15 holds it
        // from 4.9 to 15.1; farther out both turn off.
        if (fLBMin <= value && value <= fLBMax)
        {
            ActivateLightBlueTimer(true);
            b_withinRange = true;
        }
        else if (fLBMin - (range / 100) <= value && value <= fLBMax + (range / 100))
        {
        }
        else
        {
            ActivateLightBlueTimer(false);
            b_withinRange = false;
        }

        float amountToTranslate = rangeAsDecimal * rangeOfTranslate;


        // With bReversed the offset is measured downward from fLBMinPosition.
        if (bReversed)
        {
            amountToTranslate = fLBMinPosition - amountToTranslate;
        }
        else amountToTranslate = fLBMinPosition + amountToTranslate;

        // Clamped to the MinY..MaxY track rather than the band positions, so values far outside
        // the band pin the marker at a track end.
        if (bReversed)
        {
            amountToTranslate = Mathf.Clamp(amountToTranslate, MaxY, MinY);
        }
        else amountToTranslate = Mathf.Clamp(amountToTranslate, MinY, MaxY);

        if (myRect != null)
        {
            myRect.localPosition = new Vector2(myRect.localPosition.x, amountToTranslate);
        }
    }

    private void ActivateLightBlueTimer(bool activate)
    {
        // Does nothing unless both holder and text are assigned; otherwise shows or hides the time
        // holder with activate.
        if (timeTextHolder != null && timeText != null)
        {
            if (activate)
            {
                countTimeText = true;
            }
            else countTimeText = false;

            timeTextHolder.SetActive(activate);
        }
    }

    //Update
    private void Update()
    {
        //If we're on standby mode, don't do anything.
        if (VentilatorLogic.Instance.RunModeActive.Equals(RunMode.Standby))
        {
            return;
        }
        if (!b_isActive) {
            return;
        }

        // In range the reset timer clears and frame time accumulates; minutes and hours are
        // derived only when the time display exists, e.g. 4500 s gives 75 minutes, then 1.25 hours
        // and 15 minutes, shown as 01:15.
        if (b_withinRange)
        {
            f_resetTimer = 0.0f;
            weanTimerRaw += Time.deltaTime;


            if (timeTextHolder != null && timeText != null)
            {

                minutes = weanTimerRaw / 60f;
                hours = 0;

                if (minutes >= 60)
                {
                    hours = minutes / 60f;
                    minutes = minutes % 60;
                }

            }
        }
        else
        {
            // Out of range the reset timer counts, and past 120 seconds the accumulated in-range
            // time is zeroed; returning to range sooner resumes the earlier total.
            f_resetTimer += Time.deltaTime;

            if (f_resetTimer > 120)
            {
                weanTimerRaw = 0;
            }
        }
    }

    /// <summary>
    /// Polls every two seconds, with a one-second wait before and after the work: re-fetches the
    /// parameter by param, repositions from its current value without the event path's hide check,
    /// and writes floored, zero-padded hours:minutes.
    /// </summary>
    private IEnumerator UpdateValues () {

        while (true) {

            yield return new WaitForSeconds(1);
            m_Parameter = VentilatorLogic.Instance.monitorLogic.GetMonitoredParam(param);
            if (m_Parameter != null) {
                TranslateValueIntoUsableForPercent(m_Parameter.GetCurrentValueFloat());
            }

            if (timeText != null) {
                timeText.text = Mathf.Floor(hours).ToString("00") + ":" + Mathf.Floor(minutes).ToString("00");
            }
            yield return new WaitForSeconds(1);
        }

    }
}
