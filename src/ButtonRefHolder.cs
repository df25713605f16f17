/*
 * Drives one ventilator parameter button in Unity. Awake finds the fill images and swaps unit
 * label ids to match the units stored in PlayerPrefs. Start registers the holder with the language
 * script and the mode manager, wires a click listener and a ParamControl to each button, and then
 * either subscribes to a monitored parameter for the bar's current-value line or caches the
 * parameter's dynamic limits. While the object is enabled it listens to
 * EventSystemExtension.ParamRefresh, and UpdateView redraws the value and min/max texts, the limit
 * dots, the triangle, the fills and the bars from DummyParamSingletonsModeManager. The "TICode"
 * preference decides which of the TI, I_2_E, Peak_flow and Tip buttons is permanently off; Unity
 * calls Awake, then OnEnable, then Start, so the first deactivation check happens in Start.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;

public class ButtonRefHolder : MonoBehaviour
{
    /// <summary>
    /// Parameter id used in every manager query. When it is null or empty, Start returns right
    /// after the language registration and OnEnable/OnDisable skip the refresh listener. StartCheck
    /// may rewrite "Height_cm" to "Height_inch".
    /// </summary>
    public string unity_ID;
    public IconEnumerator ref_iconEnumerator;

    /// <summary>
    /// ChangeValueText writes to the Text field when it is assigned and only otherwise to its
    /// TextMeshPro alternate; the same rule holds for the min and max pairs.
    /// </summary>
    public Text Value;
    public TextMeshProUGUI altValue;
    public Text minValue;
    public TextMeshProUGUI altMinValue;
    public Text maxValue;
    public TextMeshProUGUI altMaxValue;

    [SerializeField] private Text txt_SliderValue;
    /// <summary>
    /// Each id is rewritten once in AwakeCheck to match the stored unit; ToggleEnabled recolors
    /// each entry's T.
    /// </summary>
    public List<IdText> idTexts = new List<IdText>();
    public GameObject tri;
    public GameObject bar;
    [SerializeField] private GameObject go_altBar;
    public GameObject icon;

    public List<Button> _myButtons = new List<Button>();
    /// <summary>
    /// Filled in StartCheck, one entry per collected button; the indexer overwrites an entry rather
    /// than throwing on a repeated key.
    /// </summary>
    public Dictionary<Button, ParamControl> _myParamControls = new Dictionary<Button, ParamControl>();

    /// <summary>
    /// Passed to every manager query to pick virtual-mode or current-mode values;
    /// PermaOffDisableCheck also uses it to choose which mode's active check to ask.
    /// </summary>
    public bool bIsVirtual;

    public ActiveMode[] validAndActiveForModes;

    private Image img_barFill;
    private Image img_altBarFill;

    /// <summary>
    /// When true, ChangeValueText treats a value whose text equals the min text, the max text or
    /// "OFF" as off.
    /// </summary>
    [SerializeField] private bool b_canBeOff = false;
    /// <summary>
    /// CheckIfPermaOff only ever sets this to true; only PermaOffBoolChange can clear it.
    /// </summary>
    public bool PermantentlyOff;

    /// <summary>
    /// Maps each unit label id to the PlayerPrefs key that selects its unit. Several ids share a
    /// key, so any of them can be replaced by the label of the stored unit. The "pressurePerSecond"
    /// entries are resolved from the "pressure" preference.
    /// </summary>
    private Dictionary<string, string> IdToPlayerSettingKey = new Dictionary<string, string>()
    {
        { "LM_LanguageID_Label_PtUnitscm", "cmCode" },
        { "LM_LanguageID_Label_PtUnitinch", "cmCode" },
        { "LM_LanguageID_Label_PtUnitPressurecmH20", "pressure" },
        { "LM_LanguageID_Label_PtUnitPressurehPa", "pressure" },
        { "LM_LanguageID_Label_PtUnitPressurembar", "pressure" },
        { "LM_LanguageID_Label_PtUnitmmHg", "CO2" },
        { "LM_LanguageID_Label_PtUnitTorr", "CO2" },
        { "LM_LanguageID_Label_PtUnitkPa", "CO2" },
        { "LM_LanguageID_Label_UnitcmH2OPers", "pressurePerSecond" },
        { "LM_LanguageID_Label_UnithPaPers", "pressurePerSecond" }
    };
    /// <summary>
    /// Guard counters so AwakeCheck and StartCheck run once; a nonzero startChecked also tells
    /// OnEnable that Start has already run.
    /// </summary>
    private int iAwakeCheck = 0;
    public int startChecked = 0;

    #region Soft Limit

    [Space]
    [Header("• Soft Limit")]
    [Tooltip("Check if button has a Soft Limit, " +
        "that the user can only cross after confirming (ex: Ptop)")]
    [SerializeField] private bool b_hasSoftLimit;
    [SerializeField] private bool b_upToDown;
    [SerializeField] private bool b_downToUp;
    [SerializeField] private bool b_isSoftLimitActive;
    [Tooltip("Soft Limit value: only used if b_hasSoftLimit is checked.")]
    [SerializeField] private float f_softLimit;

    [SerializeField]
    private Image img_softLimit;

    public bool HasSoftLimit
    {
        get => b_hasSoftLimit;
    }
    public bool UpToDown
    {
        get => b_upToDown;
    }
    public bool DownToUp
    {
        get => b_downToUp;
    }
    public bool IsSoftLimitActive
    {
        get => b_isSoftLimitActive;
        // Also shows or hides img_softLimit, so that image must be assigned (serialized or created
        // in UpdateDots) before this is set.
        set
        {
            b_isSoftLimitActive = value;
            img_softLimit.enabled = value;
        }
    }
    public float SoftLimit
    {
        get => f_softLimit;
    }

    /// <summary>
    /// Same precondition as IsSoftLimitActive: img_softLimit must exist.
    /// </summary>
    public GameObject SoftLimitDot
    {
        get => img_softLimit.gameObject;
    }

    #endregion

    /// <summary>
    /// Set in StartCheck when the active mode's controlled parameter reports a dynamic min or max.
    /// </summary>
    private bool bIsDynamicallyLimited; 

    [Space]

    [SerializeField] private Image img_off;

    private bool hasDynamicMaxLimit;
    private bool hasDynamicMinLimit;
    private TriView triScript;
    private BarView barScript;

    /// <summary>
    /// Created by UpdateDots on the first refresh when tri is assigned; holds the min, max and
    /// soft-limit dots.
    /// </summary>
    public DynamicLimitView dynLimView;

    /// <summary>
    /// Cached in StartCheck only when there is no BarView.
    /// </summary>
    private ControlledNumberParameter m_CN_Parameter;

    /// <summary>
    /// The ID of the parameter to track as the current value on the bar.
    /// </summary>
    public string sParamCurrentForBar = "";
    /// <summary>
    /// The parameter on the current bar.
    /// </summary>
    private Parameter m_Parameter;

    [SerializeField] private Color col_enabled = Color.black;
    [SerializeField] private Color col_disabled = Color.grey;

    /// <summary>
    /// Requires Value to be assigned.
    /// </summary>
    public void SetValueText(string newText)
    {
        Value.text = newText;
    }

    /// <summary>
    /// Toggling active state makes Unity call OnDisable or OnEnable. OnEnable re-runs
    /// CheckIfPermaOff, which can set the flag back to true.
    /// </summary>
    public void PermaOffBoolChange(bool permaOff)
    {
        PermantentlyOff = permaOff;
        gameObject.SetActive(!PermantentlyOff);
    }

    /// <summary>
    /// The alternative bar is searched only among direct children; the first whose name starts with
    /// "Alt bar" is taken. CheckIfPermaOff runs here so the flag is set before OnEnable.
    /// </summary>
    public void Awake()
    {
        // * Fill image
        if (bar && img_barFill == null)
        {
            img_barFill = bar.GetComponent<Image>();
        }

        // * Alternative bar image
        if (go_altBar == null)
        {
            // get alternative bar
            for (int i = 0; i < transform.childCount; i++)
            {
                if (transform.GetChild(i).name.StartsWith("Alt bar"))
                {
                    go_altBar = transform.GetChild(i).gameObject;
                    break;
                }
            }
        }
        if (go_altBar)
        {
            if (img_altBarFill == null)
            {
                // get fill image, if possible
                img_altBarFill = go_altBar.GetComponent<Image>();
            }
        }

        CheckIfPermaOff();

        if (iAwakeCheck == 0)
        {
            AwakeCheck();
        }
    }

    /// <summary>
    /// For each IdText whose id is a key, reads the stored unit and replaces the id with the label
    /// for that unit. If the stored string matches none of the listed units, the id is left as it
    /// was. Example: id "LM_LanguageID_Label_PtUnitscm" with "cmCode" set to "inches" becomes
    /// "LM_LanguageID_Label_PtUnitinch".
    /// </summary>
    private void AwakeCheck()
    {
        iAwakeCheck++;
        foreach (IdText idText in idTexts)
        {
            if (IdToPlayerSettingKey.ContainsKey(idText.id))
            {
                string playerSettingChecked = IdToPlayerSettingKey[idText.id];

                switch (playerSettingChecked)
                {
                    case "cmCode":
                        if (PlayerPrefs.GetString(playerSettingChecked) == "inches")
                        {
                            idText.id = "LM_LanguageID_Label_PtUnitinch";
                        }
                        else if (PlayerPrefs.GetString(playerSettingChecked) == "cm")
                        {
                            idText.id = "LM_LanguageID_Label_PtUnitscm";
                        }
                        break;
                    case "pressure":
                        if (PlayerPrefs.GetString(playerSettingChecked) == "cmH2O")
                        {
                            idText.id = "LM_LanguageID_Label_PtUnitPressurecmH20";
                        }
                        else if (PlayerPrefs.GetString(playerSettingChecked) == "hPa")
                        {
                            idText.id = "LM_LanguageID_Label_PtUnitPressurehPa";
                        }
                        else if (PlayerPrefs.GetString(playerSettingChecked) == "mbar")
                        {
                            idText.id = "LM_LanguageID_Label_PtUnitPressurembar";
                        }
                        break;
                    case "CO2":
                        if (PlayerPrefs.GetString(playerSettingChecked) == "mmHg")
                        {
                            idText.id = "LM_LanguageID_Label_PtUnitmmHg";
                        }
                        else if (PlayerPrefs.GetString(playerSettingChecked) == "Torr")
                        {
                            idText.id = "LM_LanguageID_Label_PtUnitTorr";
                        }
                        else if (PlayerPrefs.GetString(playerSettingChecked) == "kPa")
                        {
                            idText.id = "LM_LanguageID_Label_PtUnitkPa";
                        }
                        break;
                    // Per-second labels follow the "pressure" preference rather than a key of
                    // their own.
                    case "pressurePerSecond":
                        if (PlayerPrefs.GetString("pressure") == "cmH2O")
                        {
                            idText.id = "LM_LanguageID_Label_UnitcmH2OPers";
                        }
                        else if (PlayerPrefs.GetString("pressure") == "hPa")
                        {
                            idText.id = "LM_LanguageID_Label_UnithPaPers";
                        }
                        else if (PlayerPrefs.GetString("pressure") == "mbar")
                        {
                            idText.id = "LM_LanguageID_Label_UnitmbarPers";
                        }
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Start may deactivate the object through PermaOffDisableCheck, because the first OnEnable
    /// skipped that check while startChecked was still 0.
    /// </summary>
    void Start()
    {
        CheckIfPermaOff();

        if (startChecked == 0)
        {
            StartCheck();
            if (PermantentlyOff)
            {
                PermaOffDisableCheck();
            }
        }
    }

    /// <summary>
    /// The height swap comes before the empty-id return. The language registration runs for every
    /// holder, including ones with no parameter id.
    /// </summary>
    private void StartCheck()
    {
        startChecked++;

        // With "cmCode" set to "inches", the id switches to the inch parameter and
        // myPM.getPatientHeightInch is called when VentilatorLogic exists.
        if (unity_ID == "Height_cm")
        {
            if (PlayerPrefs.GetString("cmCode") == "inches")
            {
                unity_ID = "Height_inch";
                if (VentilatorLogic.Instance != null)
                {
                    VentilatorLogic.Instance.myPM.getPatientHeightInch();
                }
            }
        }

        if (VentilatorLogic.Instance != null)
        {
            DummyParamSingletonsModeManager _parameterManager = VentilatorLogic.Instance.SingletonsModeManager;
            if (_parameterManager != null)
            {
                LangScript lang = ApplicationManager.Instance.SceneLangScript;
                // Unity's overloaded equality makes this != null false once the component has been
                // destroyed.
                if (lang != null && this != null)
                {
                    lang.AddAndFillButtonRef(this);
                }
                else
                {
                    Debug.Log("BR lang script or itself was null");
                }
                

                if (unity_ID == null || unity_ID == "")
                {
                    // Not a parameter on the ventilator.
                    return;
                }

                // Uses the Button on this object if there is one; otherwise it takes every Button
                // in the children. Without includeInactive, GetComponentsInChildren skips inactive
                // children.
                Button temp = this.gameObject.GetComponent<Button>();
                if (temp == null)
                {
                    Button[] temps = this.gameObject.GetComponentsInChildren<Button>();
                    _myButtons.AddRange(temps);
                }
                else
                {
                    _myButtons.Add(temp);
                }

                if (tri != null)
                {
                    triScript = tri.GetComponent<TriView>();
                }

                if (bar != null)
                {
                    barScript = bar.GetComponent<BarView>();
                }

                _parameterManager.CatchUnregistered(this);

                foreach (Button b in _myButtons)
                {
                    // Each listener calls StartParamModification with this holder and the button
                    // that was clicked.
                    Button bTemp = b;
                    ButtonRefHolder tempBRH = this;
                    bTemp.onClick.AddListener(() =>
                    {
                        _parameterManager.StartParamModification(tempBRH, bTemp);
                    });

                    // Reuses or adds a ParamControl. Its type is set to Current when it sits on
                    // this object. Otherwise it is Min when the lower-cased name contains
                    // "bottom", else Max when it contains "top". A name such as "bottom_top" gets
                    // Min, and a name matching neither keeps its existing type.
                    ParamControl pcTemp = b.GetComponent<ParamControl>();
                    if (pcTemp == null)
                    {
                        pcTemp = b.gameObject.AddComponent<ParamControl>();
                    }
                    pcTemp.myBRef = this;
                    if (pcTemp.gameObject == this.gameObject)
                    {
                        pcTemp._myParamControlType = ParamControl.ParamControlledType.Current;
                    }
                    else if (pcTemp.gameObject.name.ToLower().Contains("bottom"))
                    {
                        pcTemp._myParamControlType = ParamControl.ParamControlledType.Min;
                    }
                    else if (pcTemp.gameObject.name.ToLower().Contains("top"))
                    {
                        pcTemp._myParamControlType = ParamControl.ParamControlledType.Max;
                    }

                    // GetComponentInChildren also checks this object itself, so the label is the
                    // first Text found from here down.
                    pcTemp.myLabel = this.gameObject.GetComponentInChildren<Text>();

                    _myParamControls[b] = pcTemp;
                }

                // Any earlier handler is removed before subscribing, so a second call cannot
                // register twice. The handler is then invoked once with ParameterEvents._ANY to
                // draw the line at once.
                if (barScript != null)
                {
                    if (barScript.CurrentValLine && sParamCurrentForBar != "")
                    {
                        if (m_Parameter != null)
                        {
                            m_Parameter.removeEventHandler(OnBarCurrentParamChange);
                        }
                        m_Parameter = VentilatorLogic.Instance.monitorLogic.GetMonitoredParam(sParamCurrentForBar);
                        if (m_Parameter != null)
                        {
                            m_Parameter.registerEventHandler(OnBarCurrentParamChange);
                            OnBarCurrentParamChange(m_Parameter, ParameterEvents._ANY);
                        }
                        else
                        {
                            Debug.LogError("GetParamValueForText.cs : Missing parameter id " + sParamCurrentForBar, gameObject);
                        }
                    }
                }
                else
                {
                    // The as cast yields null when the control is not a ControlledNumberParameter;
                    // in that case the cached parameter and limit flags stay unchanged.
                    ControlledNumberParameter param = VentilatorLogic.Instance.parameterLogic.ActiveVentilationMode.getControl(unity_ID) as ControlledNumberParameter;
                    if (param != null)
                    {
                        m_CN_Parameter = param;
                        hasDynamicMaxLimit = m_CN_Parameter.HasDynamicMax();
                        hasDynamicMinLimit = m_CN_Parameter.HasDynamicMin();

                        if (hasDynamicMinLimit || hasDynamicMaxLimit)
                        {
                            bIsDynamicallyLimited = true;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// "TICode" defaults to "TI". The I_2_E, TI and Peak_flow buttons are turned off unless their
    /// id equals the stored code, and Tip is off unless the code is "Peak_flow". Example: with
    /// "I_2_E" stored, TI, Peak_flow and Tip are marked off and I_2_E is not.
    /// </summary>
    private void CheckIfPermaOff()
    {
        if (unity_ID == "I_2_E" || unity_ID == "TI" || unity_ID == "Peak_flow")
        {
            if (PlayerPrefs.GetString("TICode", "TI") != unity_ID)
            {
                PermantentlyOff = true;
            }
        }

        if (unity_ID == "Tip" && PlayerPrefs.GetString("TICode", "TI") != "Peak_flow")
        {
            PermantentlyOff = true;
        }
    }

    /// <summary>
    /// The listener added here is removed in OnDisable, giving one subscription per enabled period.
    /// UpdateView draws immediately. The deactivation check waits until Start has run.
    /// </summary>
    public void OnEnable()
    {
        CheckIfPermaOff();

        if (unity_ID == null || unity_ID == "")
        {
            // Not a parameter on the ventilator.
            return;
        }

        EventSystemExtension.ParamRefresh.AddListener(ParamChange);
        UpdateView();

        if (PermantentlyOff && startChecked != 0)
        {
            PermaOffDisableCheck();
        }
    }

    /// <summary>
    /// Deactivates the object unless it is TI and the relevant mode (virtual or current, by
    /// bIsVirtual) has TI active while both I_2_E and Peak_flow are inactive. Any other id is
    /// always deactivated, and deactivation triggers OnDisable.
    /// </summary>
    private void PermaOffDisableCheck()
    {
        bool keepOn = false;

        if (unity_ID == "TI")
        {
            if (bIsVirtual && VentilatorLogic.Instance.myPM.IsParamActiveInVirtualMode("TI"))
            {
                if (!VentilatorLogic.Instance.myPM.IsParamActiveInVirtualMode("I_2_E") && !VentilatorLogic.Instance.myPM.IsParamActiveInVirtualMode("Peak_flow"))
                {
                    keepOn = true;
                    Debug.Log("Keep on true");
                }
            }
            if (!bIsVirtual && VentilatorLogic.Instance.myPM.IsParamActiveInCurrentMode("TI"))
            {
                if (!VentilatorLogic.Instance.myPM.IsParamActiveInCurrentMode("I_2_E") && !VentilatorLogic.Instance.myPM.IsParamActiveInCurrentMode("Peak_flow"))
                {
                    keepOn = true;
                    Debug.Log("Keep on true");
                }
            }
        }

        gameObject.SetActive(keepOn);
    }

    public void OnDisable()
    {
        if (unity_ID == null || unity_ID == "")
        {
            // Not a parameter on the ventilator.
            return;
        }
        EventSystemExtension.ParamRefresh.RemoveListener(ParamChange);
    }

    public void ParamChange()
    {
        UpdateView();
    }

    /// <summary>
    /// Does nothing while VentilatorLogic or its mode manager is null. Otherwise it redraws the
    /// text, dots, triangle and bars in that order.
    /// </summary>
    private void UpdateView()
    {
        DummyParamSingletonsModeManager _parameterManager = null;
        if (VentilatorLogic.Instance != null)
        {
            _parameterManager = VentilatorLogic.Instance.SingletonsModeManager;
        }

        if (_parameterManager != null)
        {
            ChangeValueText(_parameterManager);
            UpdateDots(_parameterManager);
            UpdateTriangleWithPercent(_parameterManager);
            UpdateBarWithPercent(_parameterManager);
        }
    }

    /// <summary>
    /// Without an IconEnumerator it shows numeric text. With one it passes the manager's enum value
    /// to the enumerator, skipping -1.
    /// </summary>
    private void ChangeValueText(DummyParamSingletonsModeManager manager)
    {
        if (ref_iconEnumerator == null)
        {
            if (manager.IsParamActive(unity_ID, bIsVirtual))
            {
                string value = "";
                // When the edit string is "NID", the value and min/max texts are left untouched,
                // but the off check below still runs with "NID".
                ControlledParameter numParam = VentilatorLogic.Instance.parameterLogic.getControlledParameter(unity_ID);
                value = numParam.GetCurrentEditValueString();
                if (value != "NID")
                {
                    // In ASV mode, keeps Pressure_high equal to Pasvlimit + 10 through
                    // parameterLogic.ChangeValue. Example: a Pasvlimit button reading 30 with
                    // Pressure_high at 35 sets Pressure_high to 40. A Pressure_high button reading
                    // 45 with Pasvlimit at 30 sets Pasvlimit to 35; 45 < 35 + 10 is then false, so
                    // Pressure_high stays.
                    if (VentilatorLogic.Instance.activeModeName.Equals("ASV"))
                    {
                        if (unity_ID.Equals("Pasvlimit"))
                        {
                            float otherVal = manager.GetEditValueFloat(unity_ID, bIsVirtual);
                            float thisVal = manager.GetEditValueFloat("Pressure_high", bIsVirtual);

                            if (!Mathf.Approximately(otherVal + 10, thisVal))
                            {
                                VentilatorLogic.Instance.parameterLogic.GetParam("Pressure_high").ChangeValue(otherVal + 10);
                            }
                        }
                        else if (unity_ID.Equals("Pressure_high"))
                        {
                            float otherVal = manager.GetEditValueFloat(unity_ID, bIsVirtual);
                            float thisVal = manager.GetEditValueFloat("Pasvlimit", bIsVirtual);

                            if (!Mathf.Approximately(thisVal + 10, otherVal))
                            {
                                VentilatorLogic.Instance.parameterLogic.GetParam("Pasvlimit").ChangeValue(otherVal - 10);
                                thisVal = otherVal - 10;
                            }

                            if (otherVal < thisVal + 10)
                            {
                                VentilatorLogic.Instance.parameterLogic.GetParam("Pressure_high").ChangeValue(thisVal + 10);
                            }
                        }
                    }


                    if (Value)
                    {
                        SetValueText(value);
                    }
                    else if (altValue)
                    {
                        altValue.text = value;
                    }
                    else
                    {
                        Debug.LogError("Text is Null on " + gameObject.name);
                    }
                }
                
                // The min and max strings are fetched even for "NID" because the off check below
                // compares against them.
                string tempMin = manager.ReturnNewMinValue(unity_ID, bIsVirtual);
                string tempMax = manager.ReturnNewMaxValue(unity_ID, bIsVirtual);
                
                if (value != "NID")
                {
                    if (minValue)
                    {
                        minValue.text = tempMin;
                    }
                    else if (altMinValue)
                    {
                        altMinValue.text = tempMin;
                    }

                    if (maxValue)
                    {
                        maxValue.text = tempMax;
                    }
                    else if (altMaxValue)
                    {
                        altMaxValue.text = tempMax;
                    }
                }

                // If param has Off option, check value for Off-like values.
                if (b_canBeOff)
                {
                    if (value.Equals(tempMin) || value.Equals(tempMax) || value.Equals("OFF"))
                    {
                        SetToOff();
                    }
                    else
                    {
                        SetToOn();
                    }
                }
            }
        }
        else
        {
            if (manager.IsParamActive(unity_ID, bIsVirtual))
            {
                int enumParamVal = manager.ReturnNewEnumValue(unity_ID, bIsVirtual);
                if (enumParamVal != -1)
                {
                    ref_iconEnumerator.ConvertEnumToValue(enumParamVal);
                }
            }
        }
    }

    /// <summary>
    /// Acts only on C6; otherwise the text written earlier stays as it is.
    /// </summary>
    private void SetToOn()
    {
        if (ApplicationManager.Instance.isC6)
        {
            img_off.enabled = false;
        }
    }

    /// <summary>
    /// On C6 it shows img_off, which must then be assigned. Otherwise it replaces the already
    /// written value text with "Off".
    /// </summary>
    private void SetToOff()
    {
        if (ApplicationManager.Instance.isC6)
        {
            img_off.enabled = true;
        }
        else if (Value)
        {
            SetValueText("Off");
        }
    }

    private void CheckStringOffImages(string off, Image check)
    {
    }

    #region Dots

    /// <summary>
    /// On the first call with tri assigned, clones tri into min and max dots, and a soft-limit dot
    /// when b_hasSoftLimit is set. TriView is removed from each clone with DestroyImmediate so it
    /// is gone at once, not at frame end. The clones are tinted orange and scaled 1.2 times the
    /// triangle's scale. An ActiveStateSpriteSwap is required on this object.
    /// </summary>
    private void UpdateDots(DummyParamSingletonsModeManager manager)
    {
        if (dynLimView == null && tri != null)
        {
            Color colorOrange;
            ColorUtility.TryParseHtmlString("#FF9900FF", out colorOrange);
            dynLimView = this.gameObject.AddComponent<DynamicLimitView>();
            ActiveStateSpriteSwap aSSS = GetComponent<ActiveStateSpriteSwap>();

            // Create min dot based on tri
            GameObject go_minDot = Instantiate(tri, this.transform);
            dynLimView.minDot = go_minDot;

            DestroyImmediate(go_minDot.GetComponent<TriView>());

            go_minDot.GetComponent<Image>().color = colorOrange; // Colors are different for SBT params and max values look weird with orange
            go_minDot.name = "min";
            go_minDot.transform.localScale *= 1.2f;

            // Create max dot based on tri
            GameObject go_maxDot = Instantiate(tri, this.transform);
            dynLimView.maxDot = go_maxDot;

            DestroyImmediate(go_maxDot.GetComponent<TriView>());

            go_maxDot.GetComponent<Image>().color = colorOrange; // Colors are different for SBT params and max values look weird with orange
            go_maxDot.name = "max";
            go_maxDot.transform.localScale *= 1.2f;

            aSSS.DynMinLim = go_minDot.GetComponent<Image>();
            aSSS.DynMaxLim = go_maxDot.GetComponent<Image>();

            if (b_hasSoftLimit)
            {
                // Create soft limit dot based on tri
                GameObject go_softLimitDot = Instantiate(tri, this.transform);
                dynLimView.SoftLimitDot = go_softLimitDot;
                DestroyImmediate(go_softLimitDot.GetComponent<TriView>());
                img_softLimit = go_softLimitDot.GetComponent<Image>();
                img_softLimit.color = colorOrange; // Colors are different for SBT params and max values look weird with orange
                go_softLimitDot.name = "soft";
                go_softLimitDot.transform.localScale *= 1.2f;

                // Calculate initial soft limit position
                UpdateSoftLimitDot();

                // Start inactive
                go_softLimitDot.SetActive(false);
            }
        }

        // On every refresh for an active parameter, it matches each dot's visibility to whether a
        // dynamic limit is active, calling SetActive only when the state differs. It then
        // positions the visible dots. This overwrites the limit flags cached in StartCheck.
        if (dynLimView != null && manager.IsParamActive(unity_ID, bIsVirtual))
        {
            if (dynLimView.maxDot != null)
            {
                hasDynamicMaxLimit = manager.HasActiveDynamicMax(unity_ID, bIsVirtual);

                if (dynLimView.maxDot.activeSelf != hasDynamicMaxLimit)
                {
                    dynLimView.maxDot.SetActive(hasDynamicMaxLimit);
                }

                if (hasDynamicMaxLimit)
                {
                    UpdateMaxDot(manager);
                }
            }

            if (dynLimView.minDot != null)
            {
                hasDynamicMinLimit = manager.HasActiveDynamicMin(unity_ID, bIsVirtual);
                if (dynLimView.minDot.activeSelf != hasDynamicMinLimit)
                {
                    dynLimView.minDot.SetActive(hasDynamicMinLimit);
                }

                if (hasDynamicMinLimit)
                {
                    UpdateMinDot(manager);
                }
            }
        }
    }

    /// <summary>
    /// The dot is placed at the percent position reported by the manager.
    /// </summary>
    private void UpdateMaxDot(DummyParamSingletonsModeManager manager)
    {
        if (hasDynamicMaxLimit)
        {
            float percentMax = manager.ReturnNewDynamicMaxPercent(unity_ID, bIsVirtual);
            dynLimView.MoveMaxLimitWithPercent(percentMax);
        }
    }

    private void UpdateMinDot(DummyParamSingletonsModeManager manager)
    {
        if (hasDynamicMinLimit)
        {
            float percentMin = manager.ReturnNewDynamicMinPercent(unity_ID, bIsVirtual);
            dynLimView.MoveMinLimitWithPercent(percentMin);
        }
    }

    /// <summary>
    /// Asks the parameter for the percent position of f_softLimit; this needs
    /// VentilatorLogic.Instance, which UpdateView guarantees.
    /// </summary>
    private void UpdateSoftLimitDot()
    {
        float percentSoftLimit = VentilatorLogic.Instance.parameterLogic.GetParam(unity_ID).GetSoftLimitPercent(f_softLimit);
        dynLimView.MoveSoftLimitWithPercent(percentSoftLimit);
    }

    #endregion

    #region Triangle

    /// <summary>
    /// The triangle percent (0–100) is mapped into the 17.5–82.5 band of the fill image. Example:
    /// 50 gives fillAmount 0.5, 0 gives 0.175 and 100 gives 0.825; Mathf.Lerp clamps values beyond
    /// that range.
    /// </summary>
    private void UpdateTriangleWithPercent(DummyParamSingletonsModeManager manager)
    {
        if (triScript != null && manager.IsParamActive(unity_ID, bIsVirtual))
        {
            float percent = manager.ReturnNewTriPercent(unity_ID, bIsVirtual);
            triScript.MoveTriWithPercent(percent);
            if (img_barFill)
            {
                float value = Mathf.Lerp(17.5f, 82.5f, percent * 0.01f);
                img_barFill.fillAmount = value * 0.01f;
            }
        }
        // The alt bar runs even when the parameter is inactive. InverseLerp clamps the value and
        // returns 0 when min equals max. Example: min 0, max 40 and value 10 give 0.25, then
        // 33.75, then fillAmount 0.3375.
        if (img_altBarFill)
        {
            float max = manager.GetMaxValueFloatForSlider(unity_ID, bIsVirtual);
            float min = manager.GetMinValueFloatForSlider(unity_ID, bIsVirtual);
            float value = manager.GetEditValueFloat(unity_ID, bIsVirtual);

            float value2 = Mathf.InverseLerp(min, max, value);
            float value3 = Mathf.Lerp(17.5f, 82.5f, value2);

            img_altBarFill.fillAmount = value3 * 0.01f;
        }
    }

    #endregion

    #region Bars

    /// <summary>
    /// Reacts only to VALUE events. It positions the line against the BarView's min and max ids
    /// when both are set, otherwise against this button's unity_ID, and updates the current-value
    /// text.
    /// </summary>
    private void OnBarCurrentParamChange(Parameter sender, ParameterEvents events)
    {
        DummyParamSingletonsModeManager manager = VentilatorLogic.Instance.SingletonsModeManager;
        if (events.contains(ParameterEvents.VALUE))
        {
            float val, ret;

            if (barScript.unity_ID_Max != "" && barScript.unity_ID_Max != null && barScript.unity_ID_Min != "" && barScript.unity_ID_Min != null)
            {
                val = m_Parameter.GetCurrentValueFloat();
                ret = manager.CurrentValPercentPositionTwoIDs(val, barScript.unity_ID_Max, barScript.unity_ID_Min, bIsVirtual);
            }
            else
            {
                val = m_Parameter.GetCurrentValueFloat();
                ret = manager.CurrentValPercentPositionOneID(val, unity_ID, bIsVirtual);
            }

            barScript.SetCurrentValText(m_Parameter.GetCurrentValueString());
            barScript.MoveCurrentValueLine(ret);
        }
    }

    /// <summary>
    /// Uses the same two-id or one-id choice as the current-value line. The min query takes the ids
    /// in (min, max) order, the reverse of the max query.
    /// </summary>
    private void UpdateBarWithPercent(DummyParamSingletonsModeManager manager)
    {
        if (barScript != null)
        {
            float max, min;

            if (barScript.unity_ID_Max != "" && barScript.unity_ID_Max != null && barScript.unity_ID_Min != "" && barScript.unity_ID_Min != null)
            {
                max = manager.ReturnNewBarMaxWithUnityIds(barScript.unity_ID_Max, barScript.unity_ID_Min, bIsVirtual);
                min = manager.ReturnNewBarMinWithUnityIds(barScript.unity_ID_Min, barScript.unity_ID_Max, bIsVirtual);
                barScript.MoveMaxBarPercent(max, 10);
                barScript.MoveMinBarPercent(min);
            }
            else
            {
                max = manager.ReturnNewBarMaxPercent(unity_ID, bIsVirtual);
                min = manager.ReturnNewBarMinPercent(unity_ID, bIsVirtual);
                barScript.MoveMaxBarPercent(max, 10);
                barScript.MoveMinBarPercent(min);
            }
        }
    }

    #endregion

    /// <summary>
    /// Fills unassigned Value, minValue and maxValue by searching child Text components named
    /// exactly "Value", "Min" and "Max"; Find leaves them null if none matches. The TextMeshPro
    /// alternates are not recolored, but the IdText labels are.
    /// </summary>
    public void ToggleEnabled(bool isEnabled)
    {
        if (!Value)
        {
            Value = GetComponentsInChildren<Text>().ToList().Find(txt => txt.name.Equals("Value"));
        }
        if (!minValue)
        {
            minValue = GetComponentsInChildren<Text>().ToList().Find(txt => txt.name.Equals("Min"));
        }
        if (!maxValue)
        {
            maxValue = GetComponentsInChildren<Text>().ToList().Find(txt => txt.name.Equals("Max"));
        }

        if (isEnabled)
        {
            if (Value)
            {
                Value.color = col_enabled;
            }
            if (minValue)
            {
                minValue.color = col_enabled;
            }
            if (maxValue)
            {
                maxValue.color = col_enabled;
            }
            foreach (IdText idText in idTexts)
            {
                if (idText.T)
                {
                    idText.T.color = col_enabled;
                }
            }
        }
        else
        {
            if (Value)
            {
                Value.color = col_disabled;
            }
            if (minValue)
            {
                minValue.color = col_disabled;
            }
            if (maxValue)
            {
                maxValue.color = col_disabled;
            }
            foreach (IdText idText in idTexts)
            {
                if (idText.T)
                {
                    idText.T.color = col_disabled;
                }
            }
        }
    }
}
