/*
 * Builds a grid of clickable fields inside MainArea from the graphic panels of a LayoutType, and
 * places content on them: waveform curves, two-curve loops, trends, and whole-panel views (lung,
 * settings, monitoring, ASV graph). Positions start at 1 and come in pairs, so an odd position is
 * the upper half of a panel and the next even one is the lower half. Loops, trends and whole-panel
 * views are keyed by the upper position and cover both halves with one object that has its own
 * button. A click goes through FieldClicked, which records selectedField and snapshots the pair's
 * content into curDisplayObj. The Create* methods then replace that content, and SendPanelToPos
 * redraws the displaced content at the position the moved view left free. Layout switches either
 * rebuild from the position-keyed dictionaries that survive, or, with bC6WithSavedLayouts, store
 * each layout's content in SavedLayoutsDict and refill it from there.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Scene component that owns the field grid and every position-keyed dictionary below. Each
/// CurveDisplay and LoopsDisplay created here gets this component through myLayoutManager, so the
/// public colors, material and label geometry fields are within their reach.
/// </summary>
public class LayoutManager : MonoBehaviour {
    /// <summary>
    /// Selection canvas that FieldClicked switches on after recording the clicked field. A null
    /// reference is tolerated.
    /// </summary>
    public GameObject fieldContentSelector;
    /// <summary>
    /// Prefabs handed to MakeLungTest.gLung. gLung is used by CreateDynamicLung, gCheckSettings by
    /// CreateSettingsTab, gMonitoring by CreateMonitoringTab and gASVGraph by CreateASVGraph.
    /// </summary>
    public GameObject gLung;
    public GameObject gCheckSettings;
    public GameObject gMonitoring;
    public GameObject gASVGraph;
    /// <summary>
    /// Instantiated for live trends by the IMonitorTrend overloads of CreateTrendObject. A non-null
    /// value also gates the ParamFacade overloads, even though those instantiate gTrendFacade.
    /// </summary>
    public GameObject gTrend;
    /// <summary>
    /// Instantiated by the ParamFacade overloads of CreateTrendObject, which then fill its
    /// EmptyTrendUI with relabelled facades.
    /// </summary>
    public GameObject gTrendFacade;
    /// <summary>
    /// Switched on by SelectLayout only when layout index 3 is chosen, and switched off for every
    /// other valid index.
    /// </summary>
    public GameObject gBigLung;
    /// <summary>
    /// Instantiated once per loop and stretched over the whole graphic panel of a field pair. A
    /// LoopsDisplay and a Button are added to it.
    /// </summary>
    public GameObject gLoopBackground;

    /// <summary>
    /// Tint of an empty field's RawImage. It is set when fields are created and restored by
    /// CleanField when a curve is removed.
    /// </summary>
    public Color fieldBackgroundColor;
    /// <summary>
    /// Current trigger-triangle color. SetPressureTrigger and SetFlowTrigger overwrite it with
    /// pressureTrigColor or flowTrigColor.
    /// </summary>
    public Color triggerTriColor;
    public Color flowTrigColor;
    public Color pressureTrigColor;

    public Material LineMaterial;

    public RectTransform Curve_NameYAxis;
    public RectTransform Curve_ExtraValueYAxis;
    public RectTransform Curve_LabelXAxis;
    public RectTransform Curve_LabelYAxis;
    public RectTransform Curve_UnitXAxis;
    public RectTransform Curve_UnitYAxis;
    public Vector2 PositionCurveName_TL;
    public Vector2 PositionCurveExtraValue_TL;
    public Vector2 PositionCurveUnitY_TL;
    public Vector2 PositionCurveUnitX_BR;
    public Vector2 PositionCurveTopLeft_TL;
    public Vector2 PositionCurveBottomRight_BR;
    [Space]
    [Header("• PV CURVE Variables ")]
    public Vector2 v2_PVpositionTL = Vector2.zero;
    public Vector2 v2_PVpositionBR = Vector2.zero;
    public Vector2 v2_PVpositionUnitY_TL = Vector2.zero;
    public Vector2 v2_PVpositionNameY_TL = Vector2.zero;
    public Vector2 v2_PV_DV_positionUnitY_TL = Vector2.zero;
    public Vector2 v2_PV_DV_positionNameY_TL = Vector2.zero;
    public float DeltaCurveLabelY;
    public float DeltaCurveLabelX;
    public float ExtraDrawWidth;
    public float ExtraDrawHeight;

    public float AxisLineLength;

    [Space]
    [Header("• LOOP Variables ")]

    public RectTransform Loop_NameYAxis;
    public RectTransform Loop_LabelYAxis;
    public RectTransform Loop_LabelXAxis;
    public RectTransform Loop_NameXAxis;
    public RectTransform Loop_UnitXAxis;
    public RectTransform Loop_UnitYAxis;
    public Vector2 PositionLoopNameY_TL;
    public Vector2 PositionLoopNameX_TL;
    public Vector2 PositionLoopUnitY_TL;
    public Vector2 PositionLoopUnitX_BR;
    public Vector2 PositionLoopTopLeft_TL;
    public Vector2 PositionLoopBottomRight_BR;
    public float DeltaLoopLabelY;
    public float DeltaLoopLabelX;
    public float ExtraLoopDrawWidth;
    public float ExtraLoopDrawHeight;
    public float f_bottomOffsetY;

    public float AxisLoopLineLength;

    [Space]
    [Header("• TREND Variables ")]

    public float DeltaTrendLabelY;
    public float DeltaTrendLabelX;
    public float ExtraTrendDrawWidth;
    public float ExtraTrendDrawHeight;
    public float ExtraTrendXAxis;

    public float f_PVextraCurveDrawWidth;
    public float f_PVextraCurveDrawHeight;
    public float f_PVaxisLineLength;
    public float f_PVbottomOffsetY;
    public float f_PVdeltaLabelX;
    public float f_PVdeltaLabelY;

    public RectTransform rect_PVnameXAxis;
    public RectTransform rect_PVunitXAxis;
    public RectTransform rect_PVlabelXAxis;

    public RectTransform rect_PVnameYAxis;
    public RectTransform rect_PVunitYAxis;
    public RectTransform rect_PVlabelYAxis;

    [Space]
    public RectTransform MainArea;

    public TrendManager myTrendManager;

    public CurveManager myCurveManager;

    /// <summary>
    /// Counter behind GetCurveID. The counter is incremented before it is returned, so from a start
    /// of 0 the first id handed out is 1.
    /// </summary>
    public int i_curveID;
    /// <summary>
    /// Incremented once per Update call, so it counts frames since this component started updating.
    /// </summary>
    public int i_frameCountDisplay;

    public float f_freezeCurveTimeXOffset = 120f;
    public float f_freezeCurveTimeXHalfOffset = 120f;

    /// <summary>
    /// Layout index under which SelectLayout saves the outgoing layout when saved layouts are on.
    /// CreateLayout(layout, key) updates it. It starts at 1 because Start builds
    /// AvailableLayouts[1].
    /// </summary>
    private int iLastLayoutPos = 1;
    /// <summary>
    /// Layout index last passed to SelectLayout. Its switch uses the value to choose the time
    /// options offered in the timing dropdown.
    /// </summary>
    public int i_currentLayout = 1;

    //boolean to modify if list of fields will be saved to avoid resetting of curves on changing layout
    public bool bC6WithSavedLayouts = false;

    /// <summary>
    /// Per-layout-index snapshot of panel positions, curve buffers, loop pairs and trend indices.
    /// SaveCurrentLayoutState writes it, LoadDefaultIntoSaves can prefill it, and
    /// FillFromSavedLayout reads it.
    /// </summary>
    private Dictionary<int, SavedLayouts> SavedLayoutsDict = new Dictionary<int, SavedLayouts>(); //Open Storage for Layouts

    // Fields have a position, which coincides with the array entry. Draw by valid positions.
    private Dictionary<int, Field> positionToField = new Dictionary<int, Field>();
    /// <summary>
    /// Every clickable object, whether a plain field or a covering loop, trend or panel object,
    /// mapped to its Field. Covering objects map to the upper field of their pair, so clicking them
    /// selects an odd position. positionToField, declared just above, holds the fields themselves
    /// under keys 1..n with no gaps, and CreateLayout rebuilds it.
    /// </summary>
    public Dictionary<Button, Field> buttonToField = new Dictionary<Button, Field>();

    //Buffers to store The Displayed CurveBuffers
    private Dictionary<int, CurveBuffer> fieldPosToCurrentCurveBuffer = new Dictionary<int, CurveBuffer>();
    /// <summary>
    /// Loop buffers per upper position: Key is the vertical buffer and Value is the horizontal one.
    /// The one-argument CreateLayout keeps these entries so loops can be rebuilt on the new layout.
    /// fieldPosToCurrentCurveBuffer, declared just above, holds one waveform buffer per field
    /// position.
    /// </summary>
    private Dictionary<int, KeyValuePair<CurveBuffer, CurveBuffer>> fieldPosToCurrentCurveBufferPair = new Dictionary<int, KeyValuePair<CurveBuffer, CurveBuffer>>();

    //Objects used to display the CurveBuffers
    private Dictionary<int, GameObject> fieldPosToLoopGameObject = new Dictionary<int, GameObject>();
    /// <summary>
    /// Covering trend objects by upper position. fieldPosToLoopGameObject, declared just above,
    /// does the same for loop objects; entries in both are destroyed together with their buttons'
    /// buttonToField entries.
    /// </summary>
    private Dictionary<int, GameObject> fieldPositionToTrendGameObject = new Dictionary<int, GameObject>();

    /// <summary>
    /// Time range given to each new TrendUI. SetTrendTimeRange replaces it and announces a change
    /// through EventSystemExtension.
    /// </summary>
    private float trendTimeRange = 3600f;

    //reference to the trendmananger array position
    private Dictionary<int, int> fieldPositionToTrendArrayPosition = new Dictionary<int, int>();

    /// <summary>
    /// First TrendUI created for each parameter key, the key being the concatenated UnityIDs. Later
    /// trends with the same key take their data lists from it.
    /// </summary>
    private Dictionary<string, TrendUI> myTrendUIs = new Dictionary<string, TrendUI>();
    private List<TrendUI> allTrendUIs = new List<TrendUI>();

    /// <summary>
    /// Kind name ("lung", "settings", "asvgraph", "monitoring") mapped to the upper position where
    /// that kind was last created. Entries are only overwritten, never removed, so a key can name a
    /// position whose button is already gone. Readers therefore also check the matching button
    /// field.
    /// </summary>
    private Dictionary<string, int> CreatePanelFromUpperPos = new Dictionary<string, int>();

    /// <summary>
    /// Subscribes to mode changes and builds layout index 1, which needs at least two entries in
    /// AvailableLayouts. It then puts the lung on the second panel and the settings tab on the
    /// third, if those positions exist.
    /// </summary>
    void Start() {
        // Paired with the RemoveListener in OnDestroy, so the event never calls into a destroyed
        // component.
        EventSystemExtension.ModeChange.AddListener(ChangeOptionsOnMode);

        // The one-argument overload runs with every dictionary still empty, so it only creates
        // blank fields.
        CreateLayout(AvailableLayouts[1]);

        // Positions 3 and 5 are the upper fields of the second and third two-field panels.
        if (positionToField.ContainsKey(3)) {
            CreateDynamicLung(3, true);
        }
        if (positionToField.ContainsKey(5)) {
            CreateSettingsTab(5, true);
        }
    }

    /// <summary>
    /// Unsubscribes from the shared ModeChange event registered in Start.
    /// </summary>
    void OnDestroy() {
        EventSystemExtension.ModeChange.RemoveListener(ChangeOptionsOnMode);
    }

    /// <summary>
    /// Replaced on each field click by CreateDisplayObject, set to null for waveform-only fields,
    /// and read by SendPanelToPos. ChangeOptionsOnMode swaps it out briefly to reuse
    /// SendPanelToPos.
    /// </summary>
    public DisplayObject curDisplayObj = new DisplayObject(); //stores the current Selected Panel and decides what to draw on GUI depending on what Display Nbr one chooses in curve selector
    /// <summary>
    /// Snapshot of what the ASV graph covered, taken by CreateASVGraph(int, bool) before its
    /// teardown. ChangeOptionsOnMode uses it to put that content back.
    /// </summary>
    public DisplayObject displayObjReplacedByASV = new DisplayObject();

    /// <summary>
    /// When the active mode is not named "ASV" and an ASV graph is on screen, it removes the graph,
    /// shows the pair's fields again, and tries to restore what the graph had replaced. Each
    /// whole-panel kind exists at most once. If the replaced kind is already shown elsewhere, it
    /// falls back to the next free kind in a fixed order. If lung, settings and monitoring are all
    /// in use, the pair is left as bare fields.
    /// </summary>
    public void ChangeOptionsOnMode() {
        if (VentilatorLogic.Instance.parameterLogic.ActiveVentilationMode.name != "ASV" && ASVButton != null) {
            // The ASV button maps to the upper field, so ASVFieldPos is odd and the field below it
            // is ASVFieldPos + 1.
            int ASVFieldPos = buttonToField[ASVButton].position;
            buttonToField.Remove(ASVButton);
            int ASVUpperFieldPos = ASVFieldPos + 1;
            positionToField[ASVFieldPos].rt.gameObject.SetActive(true);
            positionToField[ASVUpperFieldPos].rt.gameObject.SetActive(true);
            // Destroy only takes effect at the end of the frame, so ASVButton is nulled at once;
            // later checks in this call then treat the graph as gone.
            Destroy(ASVButton.gameObject);
            ASVButton = null;

            if(displayObjReplacedByASV!=null) {
                switch (displayObjReplacedByASV.panelString) {
                    // Example: the graph had replaced the lung, but a LungButton now exists at
                    // another pair and SettingsButton is null. The settings tab is then created at
                    // ASVFieldPos instead.
                    case "lung":
                        if (LungButton) {
                            if (SettingsButton) {
                                if (MonitoringButton) {
                                    //Other Buttons Occupy this, cant do anything
                                    return;
                                } else {
                                    CreateMonitoringTab(ASVFieldPos, true);
                                    return;
                                }
                            } else {
                                CreateSettingsTab(ASVFieldPos, true);
                                return;
                            }
                        } else {
                            CreateDynamicLung(ASVFieldPos, true);
                            return;
                        }
                    case "settings":
                        if (SettingsButton) {
                            if (LungButton) {
                                if (MonitoringButton) {
                                    //Other Buttons Occupy this, cant do anything
                                    return;
                                } else {
                                    CreateMonitoringTab(ASVFieldPos, true);
                                    return;
                                }
                            } else {
                               CreateDynamicLung(ASVFieldPos, true);
                                return;
                            }
                        } else {
                            CreateSettingsTab(ASVFieldPos, true);
                            return;
                        }
                    case "monitoring":
                        if (MonitoringButton) {
                            if (LungButton) {
                                if (SettingsButton) {
                                    return;
                                } else {
                                    CreateSettingsTab(ASVFieldPos, true);
                                    return;
                                }
                            } else {
                                CreateDynamicLung(ASVFieldPos, true);
                                return;
                            }
                        } else {
                            CreateMonitoringTab(ASVFieldPos, true);
                            return;
                        }
                    // Reached when the snapshot holds no whole-panel kind, or an unlisted one such
                    // as "asvgraph", which is logged and dropped. Waveforms, loops and trends fall
                    // through to SendPanelToPos. An all-empty snapshot matches none of its
                    // branches and leaves the fields blank.
                    default:
                        if (displayObjReplacedByASV.IsGraphic()) {
                            Debug.LogError("Couldn't restore previous graph: " + displayObjReplacedByASV.panelString);
                            return;
                        }
                        // SendPanelToPos reads only curDisplayObj, so the snapshot is swapped in
                        // for the call and the user's own selection snapshot is put back
                        // afterwards.
                        DisplayObject prevDisplayObj = curDisplayObj;
                        curDisplayObj = displayObjReplacedByASV;
                        SendPanelToPos(ASVFieldPos);
                        curDisplayObj = prevDisplayObj;
                        return;
                }
            }
        }
    }

    // Does what it says, i'd recommend using an accessor over direct field adressing though for readability
    public Field SelectedField {
        get {
            return selectedField;
        }
    }

    // What's the field that is currently selected where we want to draw the curve
    Field selectedField;

    /// <summary>
    /// Advances the frame counter. On every frame that keypad 4 is held, it asks
    /// EventSystemExtension to change the time scale to 4.
    /// </summary>
    void Update() {
        i_frameCountDisplay++;
        if (Input.GetKey(KeyCode.Keypad4)) {
            EventSystemExtension.TriggerChangeTimeScale(4f);
        }
    }

    // Called from CurveSelector, this shows the selection canvas and stores which field was clicked
    public void FieldClicked(Button b) {
        // Outside isC6 mode, any menus of the main mode manager are closed before the selection
        // canvas opens.
        if (!ApplicationManager.Instance.isC6) {
            if (ApplicationManager.Instance.mainModeManager) {
                ApplicationManager.Instance.mainModeManager.CloseAll();
            }
        }
        // Throws if the button was never registered. Every button created in this class is added
        // to buttonToField before it can be clicked.
        selectedField = buttonToField[b];
        // Fields limited to waveforms get no snapshot, so curDisplayObj becomes null rather than
        // describing the pair.
        if (!selectedField.IsOnlyWaveformAvailable()) {
            int upPos = selectedField.position;
            if (!selectedField.top) { //So i know if i have to go to the upper Panel or is already there
                upPos = upPos - 1; // for example field 4 would be field 3
            }
            // The upper position can be absent after layout changes. In that case the previous
            // snapshot stays in curDisplayObj.
            if(positionToField.ContainsKey(upPos)) {
                CreateDisplayObject(upPos);
            }
        } else {
            curDisplayObj = null; //Null SelectedPanel
        }
        // The waveform-off control is shown only for fields that may hold the dynamic lung, and
        // hidden for all others.
        if (selectedField.DynamicLungAvailable) {
            if (WaveFormOffButton != null) {
                WaveFormOffButton.SetActive(true);
            }
        } else {
            if (WaveFormOffButton != null) {
                WaveFormOffButton.SetActive(false);
            }
        }
        // Opens the selection canvas last, after selectedField and curDisplayObj are set, so the
        // chosen option acts on the right pair.
        if (fieldContentSelector != null) {
            fieldContentSelector.SetActive(true);
        }
    }


    /// <summary>
    /// Snapshots the pair whose upper field is upPos. It takes waveform buffers at upPos and upPos
    /// + 1, the loop pair and trend index keyed at upPos, and the name of a whole-panel kind
    /// covering it. Example: with only a curve at 3, cbTOP is set, cbBOT stays null, and IsWaveForm
    /// later returns (true, 1).
    /// </summary>
    public void CreateDisplayObject(int upPos) { //SHOULD BE SAME AS IT IS IN CURVESELECTOR
        DisplayObject selObj = new DisplayObject();
        if (fieldPosToCurrentCurveBuffer.ContainsKey(upPos)) {
            selObj.cbTOP = fieldPosToCurrentCurveBuffer[upPos];
        }
        if (fieldPosToCurrentCurveBuffer.ContainsKey(upPos + 1)) {
            selObj.cbBOT = fieldPosToCurrentCurveBuffer[upPos + 1];
        }
        if (fieldPosToCurrentCurveBufferPair.ContainsKey(upPos)) {//For LOOPS
            selObj.cbVERTICAL = fieldPosToCurrentCurveBufferPair[upPos].Key;
            selObj.cbHORIZONTAL = fieldPosToCurrentCurveBufferPair[upPos].Value;
        }
        if (fieldPositionToTrendArrayPosition.ContainsKey(upPos)) {
            selObj.trend = fieldPositionToTrendArrayPosition[upPos];
        }
        // A kind counts only if its button still exists, because CreatePanelFromUpperPos keeps
        // stale positions. Creating one kind destroys the others at that position, so at most one
        // live kind matches.
        foreach (string panString in CreatePanelFromUpperPos.Keys) {
            if (upPos == CreatePanelFromUpperPos[panString]) {
                Button b = null;
                switch (panString) {
                    case "lung":
                        b = LungButton;
                        break;
                    case "settings":
                        b = SettingsButton;
                        break;
                    case "asvgraph":
                        b = ASVButton;
                        break;
                    case "monitoring":
                        b = MonitoringButton;
                        break;
                }
                if (b) {
                    selObj.panelString = panString;
                }
            }
        }
        curDisplayObj = selObj;
    }

    /// <summary>
    /// Clears the content of the selected field. For an upper field it first tears down a covering
    /// panel, loop or trend through ChangeFromPanel; this must run before CleanField, because
    /// ChangeFromPanel compares and can reset selectedField.
    /// </summary>
    public void WaveFormOff() {
        if(selectedField!=null) {
            bool bPanelRemove = false;
            // Only upper fields can be the target of a covering object's button, so the panel
            // check is skipped for lower fields.
            if (selectedField.top) { //Before CleanField
                bPanelRemove = ChangeFromPanel();
            }
            CleanField(selectedField);
            // After a covering object is removed, the selection moves to the lower half and
            // FieldClicked runs for it, so the canvas and snapshot follow. Example: a panel on 5
            // and 6 is removed, and field 6 becomes selected.
            if (bPanelRemove) {
                if (positionToField.ContainsKey(selectedField.position + 1)) {  // If Button exists
                    selectedField = positionToField[selectedField.position + 1]; // New selectedField is half Panel below the removed 
                    foreach (Button b in buttonToField.Keys) {
                        if (buttonToField[b] == selectedField) {
                            FieldClicked(b);
                        }
                    }
                }
            }
            // When an upper curve was cleared, the lower curve of the same pair may now show the
            // trigger triangle. CheckTrigAvailable sees the empty upper field and sets the lower
            // flag to true.
            if (selectedField.top) {
                int lowerPos = selectedField.position + 1;
                if(positionToField.ContainsKey(lowerPos) && positionToField[lowerPos].currentCD != null) {
                    CheckTrigAvailable(positionToField[lowerPos].currentCD, lowerPos);
                }
            }
        }
    }

    /// <summary>
    /// Makes the pressure color the active trigger-triangle color. The flow variant below does the
    /// same with flowTrigColor.
    /// </summary>
    public void SetPressureTrigger() {
        triggerTriColor = pressureTrigColor;
    }

    public void SetFlowTrigger() {
        triggerTriColor = flowTrigColor;
    }

    /// <summary>
    /// Keeps at most one curve of a pair showing the trigger triangle, preferring the upper one.
    /// For an odd position, cd gets the flag and the curve below loses it. For an even position,
    /// the flag goes to the upper curve if there is one, otherwise to cd. If the position above is
    /// absent from positionToField, nothing is set.
    /// </summary>
    private void CheckTrigAvailable(CurveDisplay cd, int position) {
        // Example: curves at 1 and 2, and the one at 2 is being added. Position 2 is even and
        // field 1 holds a curve, so 1 gets true and 2 gets false.
        if (position % 2 == 1) {
            cd.bCanShowTriggerTri = true;
            int lowercurve = position + 1;
            if (positionToField.ContainsKey(lowercurve) && positionToField[lowercurve].currentCD != null) {
                positionToField[lowercurve].currentCD.bCanShowTriggerTri = false;

            }

        } else {
            int uppercurve = position - 1;
            if (positionToField.ContainsKey(uppercurve)) {
                if (positionToField[uppercurve].currentCD != null) {
                    positionToField[uppercurve].currentCD.bCanShowTriggerTri = true;
                    cd.bCanShowTriggerTri = false;
                } else {
                    cd.bCanShowTriggerTri = true;
                }
            }
        }
    }

    //  Change them here, by default they are all available as drag and drop inside the inspector
    public LayoutType[] AvailableLayouts;

    /// <summary>
    /// Source of the timing dropdown and of the TimeText caption read by SelectLayout and
    /// CreateCurveDisplay(buffer, position). The positional CreateCurveDisplay uses it without a
    /// null check.
    /// </summary>
    public ChangeCurveTiming ref_changeCurTiming;

    /// <summary>
    /// Key-to-label pairs. The ParamFacade trend overloads use them to relabel facades, and the
    /// IMonitorTrend overloads pass them to each TrendUI.
    /// </summary>
    public ParamKeyToLabel[] allParamsToLabelIds;

    /// <summary>
    /// Button of the single live lung, settings, ASV-graph and monitoring panel. Each is null while
    /// that kind is not shown, and each maps to the upper field of the pair it covers.
    /// </summary>
    public Button LungButton;
    public Button SettingsButton;
    public Button ASVButton;
    public Button MonitoringButton;
    public Button btn_selectLung, btn_selectVentStatus, btn_selectASV, btn_selectMonitoring;

    // Switches to another layout and adapts the curve timing options to it
    public void SelectLayout(int iLayoutNum) {
        // An index outside AvailableLayouts is ignored entirely: the dropdown, the layout and
        // gBigLung all stay as they are.
        if (iLayoutNum > -1 && iLayoutNum < AvailableLayouts.Length) {
            if (ref_changeCurTiming) {
                // The Dropdown is fetched lazily from the timing component's own GameObject the
                // first time it is needed.
                if (ref_changeCurTiming.MyDropDown == null) {
                    ref_changeCurTiming.MyDropDown = ref_changeCurTiming.gameObject.GetComponent<Dropdown>();
                }
                i_currentLayout = iLayoutNum;
                // The chosen caption is read before ClearOptions, so the same duration can be
                // found and selected again in the new list.
                string chosenTimeOption = ref_changeCurTiming.TimeText.text;
                // Only layouts 0, 1 and 2 rebuild the options. Layouts 0 and 1 offer the longer
                // durations and drop the shortest. Layout 2 shifts the list down and drops the
                // longest. A previous choice that is no longer offered is replaced by the nearest
                // remaining duration through ChangeTiming.
                switch (i_currentLayout) {
                    case 0:
                        ref_changeCurTiming.MyDropDown.ClearOptions();
                        if (ApplicationManager.Instance.isC6) {
                            // The list has five entries and "66 s" is the fourth, which is why the
                            // "66 s" branch selects Count - 2.
                            ref_changeCurTiming.MyDropDown.AddOptions(new List<string> { "11 s", "22 s", "33 s", "66 s", "MessedUpContent" });
                            // "5.5 s" is not in this list, so the timing becomes 11 s and the
                            // first option is selected.
                            if (chosenTimeOption.Equals("5.5 s")) {
                                ref_changeCurTiming.ChangeTiming(11f);
                                ref_changeCurTiming.MyDropDown.value = 0;
                            } else if (chosenTimeOption.Equals("66 s")) {
                                ref_changeCurTiming.MyDropDown.value = ref_changeCurTiming.MyDropDown.options.Count - 2;
                            } else {
                                // IndexOfTimeOption returns -1 when no option text matches the old
                                // caption.
                                ref_changeCurTiming.MyDropDown.value = IndexOfTimeOption(chosenTimeOption);
                            }
                        } else {
                            // In the non-isC6 list "56 s" is the last entry, so it is selected
                            // with Count - 1.
                            ref_changeCurTiming.MyDropDown.AddOptions(new List<string> { "7 s", "14 s", "21 s", "28 s", "56 s" });
                            if (chosenTimeOption.Equals("3.5 s")) {
                                ref_changeCurTiming.ChangeTiming(7f);
                                ref_changeCurTiming.MyDropDown.value = 0;
                            } else if (chosenTimeOption.Equals("56 s")) {
                                ref_changeCurTiming.MyDropDown.value = ref_changeCurTiming.MyDropDown.options.Count - 1;
                            } else {
                                ref_changeCurTiming.MyDropDown.value = IndexOfTimeOption(chosenTimeOption);
                            }
                        }
                        // Needed so the visible caption matches the value just assigned after the
                        // options were replaced.
                        ref_changeCurTiming.MyDropDown.RefreshShownValue();
                        break;
                    // Layout 1 uses the same lists as layout 0, but only the shortest duration is
                    // checked. An old "66 s" or "56 s" is found through IndexOfTimeOption.
                    case 1:
                        ref_changeCurTiming.MyDropDown.ClearOptions();
                        if (ApplicationManager.Instance.isC6) {
                            ref_changeCurTiming.MyDropDown.AddOptions(new List<string> { "11 s", "22 s", "33 s", "66 s", "MessedUpContent" });
                            if (chosenTimeOption.Equals("5.5 s")) {
                                ref_changeCurTiming.ChangeTiming(11f);
                                ref_changeCurTiming.MyDropDown.value = 0;
                            } else {
                                ref_changeCurTiming.MyDropDown.value = IndexOfTimeOption(chosenTimeOption);
                            }
                        } else {
                            ref_changeCurTiming.MyDropDown.AddOptions(new List<string> { "7 s", "14 s", "21 s", "28 s", "56 s" });
                            if (chosenTimeOption.Equals("3.5 s")) {
                                ref_changeCurTiming.ChangeTiming(7f);
                                ref_changeCurTiming.MyDropDown.value = 0;
                            } else {
                                ref_changeCurTiming.MyDropDown.value = IndexOfTimeOption(chosenTimeOption);
                            }
                        }
                        ref_changeCurTiming.MyDropDown.RefreshShownValue();
                        break;
                    // Example (isC6): "66 s" was chosen and is absent here, so the timing becomes
                    // 33 s. "33 s" is the fourth of five entries, which is Count - 2.
                    case 2:
                        ref_changeCurTiming.MyDropDown.ClearOptions();
                        if (ApplicationManager.Instance.isC6) {
                            ref_changeCurTiming.MyDropDown.AddOptions(new List<string> { "5.5 s", "11 s", "22 s", "33 s", "MessedUpContent" });
                            if (chosenTimeOption.Equals("66 s")) {
                                ref_changeCurTiming.ChangeTiming(33f);
                                ref_changeCurTiming.MyDropDown.value = ref_changeCurTiming.MyDropDown.options.Count - 2;
                            } else {
                                ref_changeCurTiming.MyDropDown.value = IndexOfTimeOption(chosenTimeOption);
                            }
                        } else {
                            ref_changeCurTiming.MyDropDown.AddOptions(new List<string> { "3.5 s", "7 s", "14 s", "21 s", "28 s" });
                            // Non-isC6: "56 s" is replaced by "28 s", the last of this list, so
                            // Count - 1 selects it.
                            if (chosenTimeOption.Equals("56 s")) {
                                ref_changeCurTiming.ChangeTiming(28f);
                                ref_changeCurTiming.MyDropDown.value = ref_changeCurTiming.MyDropDown.options.Count - 1;
                            } else {
                                ref_changeCurTiming.MyDropDown.value = IndexOfTimeOption(chosenTimeOption);
                            }
                        }
                        ref_changeCurTiming.MyDropDown.RefreshShownValue();
                        break;
                }
            }
            // With saved layouts, the outgoing layout is stored under iLastLayoutPos and torn
            // down, then the new one is built and filled from its own save. Without them, the
            // rebuild keeps curves, loops and panel positions by position number.
            if (bC6WithSavedLayouts) {
                SaveCurrentLayoutState(iLastLayoutPos);
                CreateLayout(AvailableLayouts[iLayoutNum], iLayoutNum);
            } else {
                CreateLayout(AvailableLayouts[iLayoutNum]);
            }
            // Layout index 3 is the only one that shows gBigLung. The early return only skips
            // hiding it.
            if (iLayoutNum == 3 && gBigLung != null) {
                gBigLung.SetActive(true);
                return;
            }
            if (gBigLung != null) {
                gBigLung.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Find yields the first option whose text equals timeOption, or null. IndexOf then gives its
    /// index, or -1 when nothing matched.
    /// </summary>
    private int IndexOfTimeOption(string timeOption) {
        List<Dropdown.OptionData> options = ref_changeCurTiming.MyDropDown.options;
        return options.IndexOf(options.Find(opt => opt.text.Equals(timeOption)));
    }

    //Asset what displaytype should be available and in what field
    //added an extra check for curve/loops, since they place a second panel, and pairs must be checked to create a temp Panel Differently
    void CreateLayout(LayoutType currentLayout) {
        // The value -1 marks a kind that is not shown. TryGetValue writes 0 when a key is absent,
        // and 0 matches no field because positions start at 1, so the later ContainsKey checks
        // reject it too.
        int iLung = -1;
        int iSettings = -1;
        int iASV = -1;
        int iMonit = -1;
        // The covering buttons of whole-panel views are destroyed, but their upper positions are
        // remembered so each view can be recreated on the new grid.
        if (LungButton != null) {
            Destroy(LungButton.gameObject);
            CreatePanelFromUpperPos.TryGetValue("lung", out iLung);
        }
        if (SettingsButton != null) {
            Destroy(SettingsButton.gameObject);
            CreatePanelFromUpperPos.TryGetValue("settings", out iSettings);
        }
        if (ASVButton != null) {
            Destroy(ASVButton.gameObject);
            CreatePanelFromUpperPos.TryGetValue("asvgraph", out iASV);
        }
        if (MonitoringButton != null) {
            Destroy(MonitoringButton.gameObject);
            CreatePanelFromUpperPos.TryGetValue("monitoring", out iMonit);
        }

        List<int> l_toRemove;
        int position;
        // Loop objects and their buttons are destroyed, but fieldPosToCurrentCurveBufferPair is
        // kept so loops can be rebuilt at the same positions. Removing from a different dictionary
        // while enumerating this one's keys is allowed.
        foreach (int pos in fieldPosToCurrentCurveBufferPair.Keys) {
            //do again for Loop displays
            if (fieldPosToLoopGameObject.ContainsKey(pos)) {
                //Remove Button if possible from dictionary
                Button b = fieldPosToLoopGameObject[pos].GetComponent<Button>();
                if (b != null) {
                    if (buttonToField.ContainsKey(b)) {
                        buttonToField.Remove(b);
                    }
                }
                Destroy(fieldPosToLoopGameObject[pos]);
                fieldPosToLoopGameObject.Remove(pos);
            }
        }


        // Cleanup old layout if any

        l_toRemove = new List<int>(); //Get All Keys from the dictionary cause it will be changed getting an error
        // Trend objects go away here. Any waveform buffer recorded at a trend's position is
        // dropped with it.
        l_toRemove.AddRange(fieldPositionToTrendGameObject.Keys);
        for (int i = 0; i < l_toRemove.Count; i++) {
            position = l_toRemove[i];
            if (fieldPositionToTrendGameObject.ContainsKey(position)) {
                //Remove Button if possible from dictionary
                Button b = fieldPositionToTrendGameObject[position].GetComponent<Button>();
                if (b != null) {
                    if (buttonToField.ContainsKey(b)) {
                        buttonToField.Remove(b);
                    }
                }
                Destroy(fieldPositionToTrendGameObject[position]);

                fieldPositionToTrendGameObject.Remove(position);
                if (fieldPosToCurrentCurveBuffer.ContainsKey(position)) {
                    fieldPosToCurrentCurveBuffer.Remove(position);
                }
            }
        }
        // Only the field GameObjects are destroyed here; the Field objects go when positionToField
        // is cleared below.
        l_toRemove = new List<int>();
        foreach (int pos in positionToField.Keys) {
            l_toRemove.Add(pos);
        }
        for (int i = 0; i < l_toRemove.Count; i++) {
            if (positionToField[l_toRemove[i]].rt != null) {
                Destroy(positionToField[l_toRemove[i]].rt.gameObject);
            }
        }

        // Clearing both maps drops the buttons and fields of the destroyed objects. New fields
        // re-register below.
        buttonToField.Clear();
        positionToField.Clear();

        // Upper positions with stored loop pairs. Loops are created only after the whole-panel
        // views, so a view restored at the same pair removes its key here first.
        List<int> keysForLoops = new List<int>();

        // Positions are numbered continuously across panels. Only two-field panels consume
        // numbers, so odd numbers are always upper fields.
        int curPos = 1;
        for (int i = 0; i < currentLayout.GraphicPanels.Length; i++) {
            var gp = currentLayout.GraphicPanels[i];

            // For now all panels consist of two fields, the check is here in case that this will change
            if (gp.HasTwoFields) {
                // Create two fields
                for (int j = 0; j < 2; j++) {
                    Field f = new Field(gp);
                    // We mark the first field as upper one, and since the normal layout had it in that order
                    // we also put the first entry into the resulting list. Since the list is used to position the
                    // button we get them in the order we want to create them. Finally the SelectablePosition uses this indexes.
                    if (j == 0)
                        f.top = true;
                    else
                        f.top = false;

                    f.parentGraphicPanel = gp;
                    // Name it, this could have any purpose, but mostly will be used for debugging. Free to remove
                    f.Name = "Field " + curPos;

                    // Create the basic child object
                    GameObject drawObj = new GameObject();
                    drawObj.name = f.Name;

                    // Important! Transform to RectTransform since we will need the anchoring mechanics present in this UI widget now
                    RectTransform drawRT = drawObj.AddComponent<RectTransform>();
                    drawRT.SetParent(MainArea);
                    drawRT.localPosition = Vector3.zero;
                    drawRT.localScale = Vector3.one;
                    drawRT.localRotation = Quaternion.identity;

                    // Not sure to manipulate this just yet, default to on the upper bounds
                    // Makes our calculations easier as of right now
                    drawRT.pivot = new Vector2(0, 1);

                    // Anchors, very important cause otherwise the positions are not applying
                    // We anchor on the left border as well as the upper border
                    // Since the field objects is a sibling we are anchored on top of the main object 'Graphic'
                    // Cleanly put I anchor them directly up there edges, since we want that to be our bounds
                    drawRT.anchorMin = new Vector2(0, 1);
                    drawRT.anchorMax = new Vector2(0, 1);

                    // Whether or not we are in the upper field matters, our field will have the half of the
                    // total size defined in our Field.Area
                    float fieldHeightScale = .5f;
                    // 0 for the upper field and 0.5 for the lower one. Example: panel Area min
                    // (0.5, 0.25), size (0.5, 0.5), MainArea 800 × 600. Both fields are 400 × 150
                    // at x = 400, the upper at y = -150 and the lower at y = -300.
                    float vPosFactor = j * fieldHeightScale;

                    // Position calculation, simply depending on the outer Area (which will be between 0 and 1), 
                    // so we have to multiple with the real height and width of our parent
                    drawRT.anchoredPosition = new Vector2(gp.Area.min.x * MainArea.rect.width, -(gp.Area.min.y + vPosFactor * gp.Area.height) * MainArea.rect.height);

                    // Full panel width, and half the panel height, through fieldHeightScale.
                    drawRT.sizeDelta = new Vector2(gp.Area.width * MainArea.rect.width, gp.Area.height * MainArea.rect.height * fieldHeightScale);

                    f.rt = drawRT;
                    // Read after sizeDelta is set, so Area holds the final field rectangle in
                    // local space.
                    f.Area = drawRT.rect;

                    // The main component here is the RawImage, that does the job of display and draws our mesh into the canvas
                    RawImage rawImg = drawObj.AddComponent<RawImage>();
                    rawImg.color = fieldBackgroundColor;
                    f.myCurrentImage = rawImg;

                    // And a button so it can be alt clicked and changed around
                    Button btn = drawObj.AddComponent<Button>();
                    btn.onClick.RemoveAllListeners();
                    // The lambda captures this btn, so each field reports its own button to
                    // FieldClicked.
                    btn.onClick.AddListener(() => { FieldClicked(btn); });

                    // we track all of our drawObjects here
                    buttonToField[btn] = f;
                    // The field is stored under its position and told that position. Later lookups
                    // by position and by button both reach the same Field.
                    positionToField[curPos] = f;
                    f.position = curPos;//assign the correct position to the field for later purposes

                    // On the rebuilt grid, a curve stored at this position is drawn again. The
                    // positional CreateCurveDisplay also reapplies the current timing.
                    if (fieldPosToCurrentCurveBuffer.ContainsKey(curPos)) {
                        if (fieldPosToCurrentCurveBuffer[curPos] != null) {
                            CreateCurveDisplay(fieldPosToCurrentCurveBuffer[curPos], curPos);
                        }
                    }

                    //Since i can't create at moment, as i remove panels for some curve panels for loops, so save pair positions and create at end
                    if (fieldPosToCurrentCurveBufferPair.ContainsKey(curPos)) {
                        int toAdd = curPos;
                        keysForLoops.Add(toAdd);
                    }

                    curPos++;
                }
            }
        }
        //Priority set to Waveform Area, meaning C button selection, follow by S button selection
        if (iLung != -1 && positionToField.ContainsKey(iLung) && positionToField[iLung].DynamicLungAvailable && positionToField[iLung] != null && positionToField[iLung].parentGraphicPanel != null) {
            CreateDynamicLung(iLung,true); //Would Check that the position is one where it can be dynamic
            if (keysForLoops.Contains(iLung)) {  // Dont do one, since was already done
                keysForLoops.Remove(iLung);
            }
            if (keysForLoops.Contains(iLung + 1)) { // Remove upper, since was already done
                keysForLoops.Remove(iLung + 1);
            }
        }
        if (iSettings != -1 && positionToField.ContainsKey(iSettings) && positionToField[iSettings].VentStatusAvailable && positionToField[iSettings] != null && positionToField[iSettings].parentGraphicPanel != null) {
            CreateSettingsTab(iSettings, true); //Same
            if (keysForLoops.Contains(iSettings)) {  // Dont do one, since was already done
                keysForLoops.Remove(iSettings);
            }
            if (keysForLoops.Contains(iSettings + 1)) { // Remove upper, since was already done
                keysForLoops.Remove(iSettings + 1);
            }
        }
        if (iASV != -1 && positionToField.ContainsKey(iASV) && positionToField[iASV].VentStatusAvailable && positionToField[iASV] != null && positionToField[iASV].parentGraphicPanel != null) {
            CreateASVGraph(iASV, true); //Same
            if (keysForLoops.Contains(iASV)) {  // Dont do one, since was already done
                keysForLoops.Remove(iASV);
            }
            if (keysForLoops.Contains(iASV + 1)) { // Remove upper, since was already done
                keysForLoops.Remove(iASV + 1);
            }
        }
        if (iMonit != -1 && positionToField.ContainsKey(iMonit) && positionToField[iMonit].MonitoringAvailable && positionToField[iMonit] != null && positionToField[iMonit].parentGraphicPanel != null) {
            CreateMonitoringTab(iMonit, true); //Same
            if (keysForLoops.Contains(iMonit)) {  // Dont do one, since was already done
                keysForLoops.Remove(iMonit);
            }
            if (keysForLoops.Contains(iMonit + 1)) { // Remove upper, since was already done
                keysForLoops.Remove(iMonit + 1);
            }
        }
        //Do Loops, with waveform it would overwrite the manually added ones.
        foreach (int key in keysForLoops) {
            // A loop is created only where the new field allows loops and both buffers are
            // non-null. Otherwise the stored pair stays in the dictionary but nothing is drawn.
            if (positionToField[key] != null && positionToField[key].LoopsAvailable && positionToField[key].parentGraphicPanel != null) {
                if (fieldPosToCurrentCurveBufferPair.ContainsKey(key)) {
                    if (fieldPosToCurrentCurveBufferPair[key].Key != null) {
                        if (fieldPosToCurrentCurveBufferPair[key].Value != null) {
                            Debug.LogWarning("CREATE LOOP " + fieldPosToCurrentCurveBufferPair[key].Key.DisplayName + ", " + fieldPosToCurrentCurveBufferPair[key].Value.DisplayName);
                            CreateLoopDisplay(fieldPosToCurrentCurveBufferPair[key].Key, fieldPosToCurrentCurveBufferPair[key].Value, key);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Copies the state of the outgoing layout into SavedLayoutsDict[LayoutKey], then destroys
    /// every field, loop, trend and panel object. The position dictionaries are left empty for
    /// CreateLayout(layout, key), which does no cleanup of its own.
    /// </summary>
    private void SaveCurrentLayoutState(int LayoutKey) {
        if (!SavedLayoutsDict.ContainsKey(LayoutKey)) {
            SavedLayoutsDict[LayoutKey] = new SavedLayouts();
        }
        //Pos
        SavedLayoutsDict[LayoutKey].lungPos = -1;
        SavedLayoutsDict[LayoutKey].settingsPos = -1;
        SavedLayoutsDict[LayoutKey].asvPos = -1;
        SavedLayoutsDict[LayoutKey].monitoringPos = -1;
        if (LungButton != null) {
            Destroy(LungButton.gameObject);
            // Panel positions are reset to -1 first and overwritten only for kinds whose button is
            // live. Writing 0 for an absent key is harmless because no position is 0.
            CreatePanelFromUpperPos.TryGetValue("lung", out SavedLayoutsDict[LayoutKey].lungPos);
        }
        if (SettingsButton != null) {
            Destroy(SettingsButton.gameObject);
            CreatePanelFromUpperPos.TryGetValue("settings", out SavedLayoutsDict[LayoutKey].settingsPos);
        }
        if (ASVButton != null) {
            Destroy(ASVButton.gameObject);
            CreatePanelFromUpperPos.TryGetValue("asvgraph", out SavedLayoutsDict[LayoutKey].asvPos);
        }
        if (MonitoringButton != null) {
            Destroy(MonitoringButton.gameObject);
            CreatePanelFromUpperPos.TryGetValue("monitoring", out SavedLayoutsDict[LayoutKey].monitoringPos);
        }

        //Trends
        SavedLayoutsDict[LayoutKey].positionToTrendArrayPosition.Clear();
        // Trend array indices are copied by position and then cleared. The trend objects are
        // destroyed further down, and FillFromSavedLayout recreates them through the TrendManager.
        foreach (int pos in fieldPositionToTrendArrayPosition.Keys) {
            SavedLayoutsDict[LayoutKey].positionToTrendArrayPosition[pos] = fieldPositionToTrendArrayPosition[pos];
        }
        fieldPositionToTrendArrayPosition.Clear();

        //Curves
        SavedLayoutsDict[LayoutKey].positionsToCurveBuffers.Clear();
        // Null buffers are not copied, so FillFromSavedLayout never calls CreateCurveDisplay with
        // null.
        foreach (int pos in fieldPosToCurrentCurveBuffer.Keys) {
            if (fieldPosToCurrentCurveBuffer[pos] != null) {
                SavedLayoutsDict[LayoutKey].positionsToCurveBuffers[pos] = fieldPosToCurrentCurveBuffer[pos];
            }
        }
        fieldPosToCurrentCurveBuffer.Clear();

        //Loops
        SavedLayoutsDict[LayoutKey].positionsToCurveBufferPair.Clear();
        // Every loop pair is copied, including pairs with a null half. FillFromSavedLayout skips
        // those when it restores.
        foreach (int pos in fieldPosToCurrentCurveBufferPair.Keys) {
            SavedLayoutsDict[LayoutKey].positionsToCurveBufferPair[pos] = fieldPosToCurrentCurveBufferPair[pos];
            if (fieldPosToLoopGameObject.ContainsKey(pos)) {
                //Remove Button if possible from dictionary
                Button b = fieldPosToLoopGameObject[pos].GetComponent<Button>();
                if (b != null) {
                    if (buttonToField.ContainsKey(b)) {
                        buttonToField.Remove(b);
                    }
                }
                Destroy(fieldPosToLoopGameObject[pos]);
                fieldPosToLoopGameObject.Remove(pos);
            }
        }
        // Both loop dictionaries are emptied after the loop. Objects already destroyed inside it
        // were removed one by one.
        fieldPosToLoopGameObject.Clear();
        fieldPosToCurrentCurveBufferPair.Clear();

        // Cleanup old layout if any

        List<int> l_toRemove = new List<int>(); //Get All Keys from the dictionary cause it will be changed getting an error
        // A key list is taken because entries are removed from fieldPositionToTrendGameObject
        // while walking the positions.
        l_toRemove.AddRange(fieldPositionToTrendGameObject.Keys);
        for (int i = 0; i < l_toRemove.Count; i++) {
            int position = l_toRemove[i];
            if (fieldPositionToTrendGameObject.ContainsKey(position)) {
                //Remove Button if possible from dictionary
                Button b = fieldPositionToTrendGameObject[position].GetComponent<Button>();
                if (b != null) {
                    if (buttonToField.ContainsKey(b)) {
                        buttonToField.Remove(b);
                    }
                }
                Destroy(fieldPositionToTrendGameObject[position]);

                fieldPositionToTrendGameObject.Remove(position);
                if (fieldPosToCurrentCurveBuffer.ContainsKey(position)) {
                    fieldPosToCurrentCurveBuffer.Remove(position);
                }
            }
        }
        //Now all small field panels
        foreach (int pos in positionToField.Keys) {
            // CleanField shuts down any CurveDisplay on the field before its GameObject is
            // destroyed.
            CleanField(positionToField[pos]);
            Destroy(positionToField[pos].rt.gameObject);
        }

        positionToField.Clear();
    }

    //Fill the neccessary SaveStructure Dictionary with the default values of an available Layout
    public void LoadDefaultIntoSaves(int LayoutKey) {
        // Does nothing when the layout has no DefLayoutForC6. Otherwise it creates or updates the
        // save entry. Panel positions are overwritten, while curves, loops and trends are set per
        // listed position without clearing other saved positions.
        if (AvailableLayouts[LayoutKey].DefLayoutForC6 != null) {
            if (!SavedLayoutsDict.ContainsKey(LayoutKey)) {
                SavedLayoutsDict[LayoutKey] = new SavedLayouts();
            }
            SavedLayoutsDict[LayoutKey].lungPos = AvailableLayouts[LayoutKey].DefLayoutForC6.lungPos;
            SavedLayoutsDict[LayoutKey].settingsPos = AvailableLayouts[LayoutKey].DefLayoutForC6.settingsPos;
            SavedLayoutsDict[LayoutKey].asvPos = AvailableLayouts[LayoutKey].DefLayoutForC6.asvPos;
            SavedLayoutsDict[LayoutKey].monitoringPos = AvailableLayouts[LayoutKey].DefLayoutForC6.monitoringPos;

            // The CurveManager is looked up once and cached. Without one, curve and loop defaults
            // are skipped but trend defaults are still written.
            if (myCurveManager == null) {
                myCurveManager =  (CurveManager) FindObjectOfType(typeof(CurveManager));
            }
            if(myCurveManager != null) {
                // Each default names a position and a CurveManager id, which is resolved to a
                // buffer now, when the defaults are loaded.
                if(AvailableLayouts[LayoutKey].DefLayoutForC6.CurvesDefaults != null) {
                    for(int i=0; i<AvailableLayouts[LayoutKey].DefLayoutForC6.CurvesDefaults.Count; i++) {
                        SavedLayoutsDict[LayoutKey].positionsToCurveBuffers[AvailableLayouts[LayoutKey].DefLayoutForC6.CurvesDefaults[i].position] = myCurveManager.GetCurveBufferWithID(AvailableLayouts[LayoutKey].DefLayoutForC6.CurvesDefaults[i].idForCurveManager);
                    }
                }
                if (AvailableLayouts[LayoutKey].DefLayoutForC6.LoopsDefaults != null) {
                    for (int i = 0; i < AvailableLayouts[LayoutKey].DefLayoutForC6.LoopsDefaults.Count; i++) {
                        SavedLayoutsDict[LayoutKey].positionsToCurveBufferPair[AvailableLayouts[LayoutKey].DefLayoutForC6.LoopsDefaults[i].position] = myCurveManager.GetLoopCurveBufferKeyValPairByID(AvailableLayouts[LayoutKey].DefLayoutForC6.LoopsDefaults[i].idForCurveManager);
                    }
                }
            }
            // Trend defaults store the TrendManager array index directly; no manager lookup is
            // needed for them.
            if (AvailableLayouts[LayoutKey].DefLayoutForC6.TrendsDefaults != null) {
           
                for (int i = 0; i < AvailableLayouts[LayoutKey].DefLayoutForC6.TrendsDefaults.Count; i++) {

                    SavedLayoutsDict[LayoutKey].positionToTrendArrayPosition[AvailableLayouts[LayoutKey].DefLayoutForC6.TrendsDefaults[i].position] = AvailableLayouts[LayoutKey].DefLayoutForC6.TrendsDefaults[i].idForTrendManagerArray;
                }
            }
        }
    }

    // Draws the actual layout and buttons, depending on whats available
    void CreateLayout(LayoutType currentLayout, int SavedLayoutKey) {
        // Builds only the empty grid, with the same geometry as the one-argument overload. It
        // expects SaveCurrentLayoutState to have already destroyed the old fields and emptied the
        // dictionaries.
        Debug.LogWarning("Create Layout 2");
        // The next SelectLayout saves the current state under this key.
        iLastLayoutPos = SavedLayoutKey; // Keeps track of the last saved layout where the last saving was called from for efficiency

        List<int> keysForLoops = new List<int>();

        int curPos = 1; //position starting at 1
        for (int i = 0; i < currentLayout.GraphicPanels.Length; i++) {
            var gp = currentLayout.GraphicPanels[i];


            // For now all panels consist of two fields, the check is here in case that this will change
            if (gp.HasTwoFields) {
                // Create two fields
                for (int j = 0; j < 2; j++) {
                    Field f = new Field(gp);
                    // We mark the first field as upper one, and since the normal layout had it in that order
                    // we also put the first entry into the resulting list. Since the list is used to position the
                    // button we get them in the order we want to create them. Finally the SelectablePosition uses this indexes.
                    if (j == 0)
                        f.top = true;
                    else
                        f.top = false;

                    f.parentGraphicPanel = gp;
                    // Name it, this could have any purpose, but mostly will be used for debugging. Free to remove
                    f.Name = "Field " + curPos;

                    // Create the basic child object
                    GameObject drawObj = new GameObject();
                    drawObj.name = f.Name;

                    // Important! Transform to RectTransform since we will need the anchoring mechanics present in this UI widget now
                    RectTransform drawRT = drawObj.AddComponent<RectTransform>();
                    drawRT.SetParent(MainArea);
                    drawRT.localPosition = Vector3.zero;
                    drawRT.localScale = Vector3.one;
                    drawRT.localRotation = Quaternion.identity;

                    // Not sure to manipulate this just yet, default to on the upper bounds
                    // Makes our calculations easier as of right now
                    drawRT.pivot = new Vector2(0, 1);

                    // Anchors, very important cause otherwise the positions are not applying
                    // We anchor on the left border as well as the upper border
                    // Since the field objects is a sibling we are anchored on top of the main object 'Graphic'
                    // Cleanly put I anchor them directly up there edges, since we want that to be our bounds
                    drawRT.anchorMin = new Vector2(0, 1);
                    drawRT.anchorMax = new Vector2(0, 1);

                    // Whether or not we are in the upper field matters, our field will have the half of the
                    // total size defined in our Field.Area
                    float fieldHeightScale = .5f;
                    // 0 for the upper field and 0.5 for the lower one, as in the one-argument
                    // overload.
                    float vPosFactor = j * fieldHeightScale;

                    // Position calculation, simply depending on the outer Area (which will be between 0 and 1), 
                    // so we have to multiple with the real height and width of our parent
                    drawRT.anchoredPosition = new Vector2(gp.Area.min.x * MainArea.rect.width, -(gp.Area.min.y + vPosFactor * gp.Area.height) * MainArea.rect.height);

                    drawRT.sizeDelta = new Vector2(gp.Area.width * MainArea.rect.width, gp.Area.height * MainArea.rect.height * fieldHeightScale);

                    f.rt = drawRT;
                    f.Area = drawRT.rect;

                    // The main component here is the RawImage, that does the job of display and draws our mesh into the canvas
                    RawImage rawImg = drawObj.AddComponent<RawImage>();
                    rawImg.color = fieldBackgroundColor;
                    f.myCurrentImage = rawImg;

                    // And a button so it can be clicked and changed around
                    Button btn = drawObj.AddComponent<Button>();
                    btn.onClick.RemoveAllListeners();
                    btn.onClick.AddListener(() => { FieldClicked(btn); });

                    // we track all of our drawObjects here
                    buttonToField[btn] = f;
                    positionToField[curPos] = f;
                    f.position = curPos;//assign the correct position to the field for later purposes

                    curPos++;
                }
            }
        }

        // Content is restored only after every field of the new layout exists, because the Create*
        // methods look fields up by position.
        FillFromSavedLayout(SavedLayoutKey, keysForLoops);
    }

    /// <summary>
    /// Restores a saved layout in order: curves, then whole-panel views, then trends through the
    /// TrendManager, then loops. A later step wins at a shared pair: CreateLoopDisplay first tears
    /// down any view or trend recorded at its upper position. An unknown key leaves the grid blank.
    /// </summary>
    private void FillFromSavedLayout(int SavedLayoutKey, List<int> caughtPositions) {
        if (SavedLayoutsDict.ContainsKey(SavedLayoutKey)) {
            // Every saved curve is drawn at its position. Each call also reapplies the timing
            // shown in the dropdown caption.
            foreach (int pos in SavedLayoutsDict[SavedLayoutKey].positionsToCurveBuffers.Keys) {
                CreateCurveDisplay(SavedLayoutsDict[SavedLayoutKey].positionsToCurveBuffers[pos], pos);
            }

            // Positions of -1 or 0 fail the ContainsKey checks below, so those kinds are not
            // restored.
            int iLung = SavedLayoutsDict[SavedLayoutKey].lungPos;
            int iSettings = SavedLayoutsDict[SavedLayoutKey].settingsPos;
            int iASV = SavedLayoutsDict[SavedLayoutKey].asvPos;
            int iMonit = SavedLayoutsDict[SavedLayoutKey].monitoringPos;

            if (iLung != -1 && positionToField.ContainsKey(iLung) && positionToField[iLung].DynamicLungAvailable && positionToField[iLung] != null && positionToField[iLung].parentGraphicPanel != null) {
                CreateDynamicLung(iLung, true); //Would Check that the position is one where it can be dynamic
                if (caughtPositions.Contains(iLung)) {  // Dont do one, since was already done
                    caughtPositions.Remove(iLung);
                }
                if (caughtPositions.Contains(iLung + 1)) { // Remove upper, since was already done
                    caughtPositions.Remove(iLung + 1);
                }
            }
            if (iSettings != -1 && positionToField.ContainsKey(iSettings) && positionToField[iSettings].VentStatusAvailable && positionToField[iSettings]!= null && positionToField[iSettings].parentGraphicPanel != null) {
                CreateSettingsTab(iSettings, true); //Same
                if (caughtPositions.Contains(iSettings)) {  // Dont do one, since was already done
                    caughtPositions.Remove(iSettings);
                }
                if (caughtPositions.Contains(iSettings + 1)) { // Remove upper, since was already done
                    caughtPositions.Remove(iSettings + 1);
                }
            }
            if (iASV != -1 && positionToField.ContainsKey(iASV) && positionToField[iASV].VentStatusAvailable && positionToField[iASV] != null && positionToField[iASV].parentGraphicPanel != null) {
                CreateASVGraph(iASV, true); //Same
                if (caughtPositions.Contains(iASV)) {  // Dont do one, since was already done
                    caughtPositions.Remove(iASV);
                }
                if (caughtPositions.Contains(iASV + 1)) { // Remove upper, since was already done
                    caughtPositions.Remove(iASV + 1);
                }
            }
            if (iMonit != -1 && positionToField.ContainsKey(iMonit) && positionToField[iMonit].MonitoringAvailable && positionToField[iMonit] != null && positionToField[iMonit].parentGraphicPanel != null) {
                CreateMonitoringTab(iMonit, true); //Same
                if (caughtPositions.Contains(iMonit)) {  // Dont do one, since was already done
                    caughtPositions.Remove(iMonit);
                }
                if (caughtPositions.Contains(iMonit + 1)) { // Remove upper, since was already done
                    caughtPositions.Remove(iMonit + 1);
                }
            }
            // Trends are handed to the TrendManager with their array index and saved position. If
            // no TrendManager is found, nothing is created.
            foreach (int pos in SavedLayoutsDict[SavedLayoutKey].positionToTrendArrayPosition.Keys) {
                CreateTrendThroughManagerAndPosition(SavedLayoutsDict[SavedLayoutKey].positionToTrendArrayPosition[pos], pos);
            }
            // Loops with either buffer null are skipped.
            foreach (int pos in SavedLayoutsDict[SavedLayoutKey].positionsToCurveBufferPair.Keys) {
                if (SavedLayoutsDict[SavedLayoutKey].positionsToCurveBufferPair[pos].Key != null) {
                    if (SavedLayoutsDict[SavedLayoutKey].positionsToCurveBufferPair[pos].Value != null) {
                        CreateLoopDisplay(SavedLayoutsDict[SavedLayoutKey].positionsToCurveBufferPair[pos].Key,
                            SavedLayoutsDict[SavedLayoutKey].positionsToCurveBufferPair[pos].Value, pos);
                    }
                }
            }
        }
    }

    //Accessible functions
    //1. Creates new CurveDisplay for one of the Curves TOP or BOT
    public RectTransform CreateCurveDisplay(CurveBuffer curveBuffer) {
        // Puts a curve on selectedField. If that field is covered by a panel, loop or trend,
        // ChangeFromPanel removes the cover and points selectedField at the upper field. After
        // drawing, the selection moves to the lower half. Without a selection, or without a field
        // object, it returns a fresh RectTransform and changes nothing.
        if (selectedField != null) {
            if (selectedField.rt != null) {
                //Checks if this was a panel, to remove it and make that the outcreated curve
                bool fromPanel = ChangeFromPanel();
                // Shuts down any curve already on the field and drops its buffer entry before the
                // new CurveDisplay is added.
                CleanField(selectedField);



                // The CurveDisplay lives on the field's own GameObject. CleanField later calls
                // Shutdown on it through currentCD.
                CurveDisplay curveDisplay = selectedField.rt.gameObject.AddComponent<CurveDisplay>();
                selectedField.currentCD = curveDisplay;
                // Fields that can also hold loops are marked half size for the curve display.
                if (selectedField.LoopsAvailable) {
                    curveDisplay.halfSize = true;
                }

                selectedField.rt.gameObject.name = "Curve Display " + curveBuffer.DisplayName;




                curveDisplay.myLayoutManager = this;
                curveDisplay.MyCurveBuffer = curveBuffer;
                // myLayoutManager and MyCurveBuffer are assigned before StartupCurve, so they are
                // set before it runs.
                curveDisplay.StartupCurve();

                //If curve display above, let this allow triggering
                CheckTrigAvailable(curveDisplay, selectedField.position);

                // Recording the buffer lets snapshots, layout saves and one-argument rebuilds find
                // this curve again.
                fieldPosToCurrentCurveBuffer[selectedField.position] = curveBuffer;
                // Example: the settings panel covered 5 and 6, and its button was clicked. The
                // curve goes to 5, then field 6 is selected through FieldClicked.
                if (fromPanel) {
                    if (positionToField.ContainsKey(selectedField.position + 1)) {  // If Button exists
                        selectedField = positionToField[selectedField.position + 1]; // New selectedField is half Panel below the removed panel
                        foreach (Button b in buttonToField.Keys) {
                            if (buttonToField[b] == selectedField) {
                                FieldClicked(b);
                            }
                        }
                    }
                }
                return selectedField.rt;
            }
            return new RectTransform();
        }
        return new RectTransform();
    }

    //2 Creates a CurveDisplay to a given Position fieldPosition
    public RectTransform CreateCurveDisplay(CurveBuffer curveBuffer, int fieldPosition) {
        // Draws a curve at a given position without touching covering panels. An unknown position
        // or a field without a RectTransform returns a fresh RectTransform.
        if (positionToField.ContainsKey(fieldPosition)) {
            if (positionToField[fieldPosition].rt != null) {

                // Any previous curve here is shut down first, so one field never holds two
                // CurveDisplays through currentCD.
                CleanField(positionToField[fieldPosition]);



                CurveDisplay curveDisplay = positionToField[fieldPosition].rt.gameObject.AddComponent<CurveDisplay>();
                positionToField[fieldPosition].currentCD = curveDisplay;

                //Check if field Area is half, and Mark it as such
                if (positionToField[fieldPosition].LoopsAvailable) {
                    curveDisplay.halfSize = true;
                }

                // If curve display above, let this allow triggering
                CheckTrigAvailable(curveDisplay, fieldPosition);

                positionToField[fieldPosition].rt.gameObject.name = "Curve Display " + curveBuffer.DisplayName;




                curveDisplay.myLayoutManager = this;
                curveDisplay.MyCurveBuffer = curveBuffer;
                curveDisplay.StartupCurve();

                // Recorded before the timing is reapplied, so the buffer map is updated even if
                // the caption matches no case below.
                fieldPosToCurrentCurveBuffer[fieldPosition] = curveBuffer;


                // Reapplies the timing named in the dropdown caption so the new curve uses it.
                // Example (not isC6): "14 s" leads to ChangeTiming(14f). A caption outside these
                // lists changes nothing.
                string chosenTimeOption = ref_changeCurTiming.TimeText.text;
                if (ApplicationManager.Instance.isC6) {
                    switch (chosenTimeOption) {
                        case "5.5 s":
                            ref_changeCurTiming.ChangeTiming(5.5f);
                            break;
                        case "11 s":
                            ref_changeCurTiming.ChangeTiming(11f);
                            break;
                        case "22 s":
                            ref_changeCurTiming.ChangeTiming(22f);
                            break;
                        case "33 s":
                            ref_changeCurTiming.ChangeTiming(33f);
                            break;
                        case "66 s":
                            ref_changeCurTiming.ChangeTiming(66f);
                            break;
                    }
                } else {
                    switch (chosenTimeOption) {
                        case "3.5 s":
                            ref_changeCurTiming.ChangeTiming(3.5f);
                            break;
                        case "7 s":
                            ref_changeCurTiming.ChangeTiming(7f);
                            break;
                        case "14 s":
                            ref_changeCurTiming.ChangeTiming(14f);
                            break;
                        case "21 s":
                            ref_changeCurTiming.ChangeTiming(21f);
                            break;
                        case "28 s":
                            ref_changeCurTiming.ChangeTiming(28f);
                            break;
                        case "56 s":
                            ref_changeCurTiming.ChangeTiming(56f);
                            break;
                    }
                }


                return positionToField[fieldPosition].rt;
            }
            return new RectTransform();
        }
        return new RectTransform();
    }

    /// <summary>
    /// Hands out increasing ids; each call pre-increments i_curveID before returning it.
    /// </summary>
    public int GetCurveID() {
        i_curveID++;
        return i_curveID;
    }

    /// <summary>
    /// Acts only when a CurveDisplay is attached. It calls Shutdown, renames the object back to
    /// "Field N", restores the background color, clears the texture and drops the buffer entry.
    /// Visibility and loop, trend and panel state are left alone. f must be non-null, and f.rt must
    /// exist while a curve is attached.
    /// </summary>
    public void CleanField(Field f) {
        if (f.currentCD != null) {
            f.currentCD.Shutdown();

            f.rt.gameObject.name = "Field " + f.position;

            RawImage img = f.rt.gameObject.GetComponent<RawImage>();
            if (img != null) {
                img.color = fieldBackgroundColor;
                img.texture = null;
            }
            f.currentCD = null;
            // Keeps fieldPosToCurrentCurveBuffer matching what is drawn, so snapshots and saves
            // skip cleared fields.
            if (fieldPosToCurrentCurveBuffer.ContainsKey(f.position)) {
                fieldPosToCurrentCurveBuffer.Remove(f.position);
            }
        }
    }



    // LOOP DISPLAY CREATION
    public RectTransform CreateLoopDisplay(CurveBuffer curveVerticalBuffer, CurveBuffer curveHorizontalBuffer) {
        // Covers the pair of selectedField with one loop view. Example: selected field 4 gives
        // loopStart 3 and buttonStart 4. Whatever covered 3 is removed, both buffer entries are
        // dropped, and the loop object spans the whole panel. Its button maps to field 3, and both
        // fields are cleaned and hidden.
        if (selectedField != null) {
            if (selectedField.rt != null) {
                //If Curve was created beforehand destroy it first
                CleanField(selectedField);

                // loopStart is the upper field and buttonStart the lower field of the pair,
                // whichever half was selected.
                int loopStart, buttonStart;
                if (selectedField.top) {
                    loopStart = selectedField.position;
                    buttonStart = selectedField.position + 1;
                } else {
                    loopStart = selectedField.position - 1;
                    buttonStart = selectedField.position;
                }

                //Check here before the garbage collector
                CheckAndDestroyOtherPanels(loopStart);


                // CheckAndDestroyOtherPanels has already run, before the new loop is recorded at
                // loopStart. Otherwise its own loop check would find and destroy the new object.
                if (positionToField.ContainsKey(loopStart)) {


                    //Remove Curve Keys
                    if (fieldPosToCurrentCurveBuffer.ContainsKey(loopStart)) {
                        fieldPosToCurrentCurveBuffer.Remove(loopStart);
                    }
                    if (fieldPosToCurrentCurveBuffer.ContainsKey(buttonStart)) {
                        fieldPosToCurrentCurveBuffer.Remove(buttonStart);
                    }

                    //Create Main Panel
                    if (positionToField.ContainsKey(loopStart)) {

                        GraphicPanel parent = positionToField[loopStart].parentGraphicPanel;
                        // gLoopBackground must have a RectTransform or accept one, since sizing
                        // below goes through it.
                        GameObject gameobj = Instantiate(gLoopBackground);
                        gameobj.name = "Loop Display " + curveHorizontalBuffer.DisplayName + " " + curveVerticalBuffer.DisplayName;
                        RectTransform calculationObj = gameobj.GetComponent<RectTransform>();
                        if (calculationObj == null) {
                            calculationObj = gameobj.AddComponent<RectTransform>();
                        }
                        calculationObj.SetParent(MainArea);
                        calculationObj.localPosition = Vector3.zero;
                        calculationObj.localScale = Vector3.one;
                        calculationObj.localRotation = Quaternion.identity;


                        calculationObj.pivot = new Vector2(0, 1);
                        calculationObj.anchorMin = new Vector2(0, 1);
                        calculationObj.anchorMax = new Vector2(0, 1);


                        // A factor of 1 with vPosFactor 0 places the object at the panel's top
                        // edge with the full panel height, covering both fields.
                        float fieldHeightScale = 1f;
                        float vPosFactor = 0 * fieldHeightScale;


                        calculationObj.anchoredPosition = new Vector2(parent.Area.min.x * MainArea.rect.width,
                            -(parent.Area.min.y + vPosFactor * parent.Area.height) * MainArea.rect.height);

                        calculationObj.sizeDelta = new Vector2(parent.Area.width * MainArea.rect.width, parent.Area.height * MainArea.rect.height * fieldHeightScale);

                        LoopsDisplay loopDisplay = gameobj.gameObject.AddComponent<LoopsDisplay>();

                        loopDisplay.myLayoutManager = this;
                        loopDisplay.MyVerticalCurveBuffer = curveVerticalBuffer;
                        loopDisplay.MyHorizontalCurveBuffer = curveHorizontalBuffer;
                        loopDisplay.StartupCurve();

                        // Track Position KeyVal Pair

                        KeyValuePair<CurveBuffer, CurveBuffer> curveBufferPair = new KeyValuePair<CurveBuffer, CurveBuffer>(curveVerticalBuffer, curveHorizontalBuffer);

                        // Stored under the upper position only. The vertical buffer is Key and the
                        // horizontal one is Value, matching CreateDisplayObject and the saves.
                        fieldPosToCurrentCurveBufferPair[loopStart] = curveBufferPair;
                        fieldPosToLoopGameObject[loopStart] = gameobj;


                        // Clicking the loop calls FieldClicked with this button, which maps to the
                        // upper field.
                        Button btn = gameobj.AddComponent<Button>();
                        btn.onClick.RemoveAllListeners();
                        btn.onClick.AddListener(() => { FieldClicked(btn); });

                        buttonToField[btn] = positionToField[loopStart];

                        //Since activeSelf not returning any reliable value, done occasionally
                        CleanField(positionToField[loopStart]);
                        // CleanField shuts down curves on both halves before they are hidden.
                        // Hidden fields stay in positionToField under the covering object.
                        positionToField[loopStart].rt.gameObject.SetActive(false);
                        CleanField(positionToField[buttonStart]);
                        positionToField[buttonStart].rt.gameObject.SetActive(false);


                        return calculationObj;
                    }
                    return new RectTransform();
                } else {
                    return new RectTransform();
                }
            }
            return new RectTransform();
        } else {
            return new RectTransform();
        }
    }

    //Create Loops via position
    public RectTransform CreateLoopDisplay(CurveBuffer curveVerticalBuffer, CurveBuffer curveHorizontalBuffer, int position) {
        // Same steps as the selection-based overload, for an explicit position. The halves are
        // hidden only if both exist, and the button is mapped after that.
        if (positionToField.ContainsKey(position)) {
            if (positionToField[position].rt != null) {
                //If Curve was created beforehand destroy it first
                CleanField(positionToField[position]);

                // Example: position 6 is not top, so loopStart is 5 and buttonStart is 6.
                int loopStart, buttonStart;
                if (positionToField[position].top) {
                    loopStart = positionToField[position].position;
                    buttonStart = positionToField[position].position + 1;
                } else {
                    loopStart = positionToField[position].position - 1;
                    buttonStart = positionToField[position].position;
                }

                //Check here before the garbage collector
                CheckAndDestroyOtherPanels(loopStart);

                // Remove Curve Keys
                if (fieldPosToCurrentCurveBuffer.ContainsKey(loopStart)) {
                    fieldPosToCurrentCurveBuffer.Remove(loopStart);
                }
                if (fieldPosToCurrentCurveBuffer.ContainsKey(buttonStart)) {
                    fieldPosToCurrentCurveBuffer.Remove(buttonStart);
                }


                //Create Main Panel
                if (positionToField.ContainsKey(loopStart)) {

                    // The covering object is sized from the parent GraphicPanel of the upper
                    // field, so it matches the two fields it hides.
                    GraphicPanel parent = positionToField[loopStart].parentGraphicPanel;
                    GameObject gameobj = Instantiate(gLoopBackground);
                    gameobj.name = "Loop Display " + curveHorizontalBuffer.DisplayName + " " + curveVerticalBuffer.DisplayName;
                    RectTransform calculationObj = gameobj.GetComponent<RectTransform>();
                    if (calculationObj == null) {
                        calculationObj = gameobj.AddComponent<RectTransform>();
                    }
                    calculationObj.SetParent(MainArea);
                    calculationObj.localPosition = Vector3.zero;
                    calculationObj.localScale = Vector3.one;
                    calculationObj.localRotation = Quaternion.identity;


                    calculationObj.pivot = new Vector2(0, 1);
                    calculationObj.anchorMin = new Vector2(0, 1);
                    calculationObj.anchorMax = new Vector2(0, 1);


                    float fieldHeightScale = 1f;
                    float vPosFactor = 0 * fieldHeightScale;


                    calculationObj.anchoredPosition = new Vector2(parent.Area.min.x * MainArea.rect.width,
                        -(parent.Area.min.y + vPosFactor * parent.Area.height) * MainArea.rect.height);

                    calculationObj.sizeDelta = new Vector2(parent.Area.width * MainArea.rect.width, parent.Area.height * MainArea.rect.height * fieldHeightScale);

                    LoopsDisplay loopDisplay = gameobj.gameObject.AddComponent<LoopsDisplay>();

                    loopDisplay.myLayoutManager = this;
                    loopDisplay.MyVerticalCurveBuffer = curveVerticalBuffer;
                    loopDisplay.MyHorizontalCurveBuffer = curveHorizontalBuffer;
                    loopDisplay.StartupCurve();

                    // Track Position KeyVal Pair

                    KeyValuePair<CurveBuffer, CurveBuffer> curveBufferPair = new KeyValuePair<CurveBuffer, CurveBuffer>(curveVerticalBuffer, curveHorizontalBuffer);

                    // Later snapshots, layout saves and ChangeFromPanel find the loop through
                    // these two entries at loopStart.
                    fieldPosToCurrentCurveBufferPair[loopStart] = curveBufferPair;
                    fieldPosToLoopGameObject[loopStart] = gameobj;


                    Button btn = gameobj.AddComponent<Button>();
                    btn.onClick.RemoveAllListeners();
                    btn.onClick.AddListener(() => { FieldClicked(btn); });

                    //Since activeSelf not returning any reliable value, done occasionally
                    if (positionToField.ContainsKey(loopStart) && positionToField.ContainsKey(buttonStart)) {
                        // CleanField runs first so curves on the halves are shut down before they
                        // are hidden.
                        CleanField(positionToField[loopStart]);
                        positionToField[loopStart].rt.gameObject.SetActive(false);
                        CleanField(positionToField[buttonStart]);
                        positionToField[buttonStart].rt.gameObject.SetActive(false);
                    }
                    // Mapping the button to the upper field makes a click on the loop select
                    // loopStart.
                    buttonToField[btn] = positionToField[loopStart];

                    return calculationObj;
                }
                return new RectTransform();
            }
            return new RectTransform();
        } else {
            return new RectTransform();
        }
    }

    /// <summary>
    /// Places an empty trend view, from gTrendFacade, over the selected pair. It relabels the given
    /// facades and builds the EmptyTrendUI from them. The same teardown and hiding steps as loops
    /// apply. No trend index is recorded here; IDTrendByArrayPosWith does that separately.
    /// </summary>
    public RectTransform CreateTrendObject(ParamFacade[] paramFacade) {
        if (gTrend != null) {
            if (selectedField != null) {
                if (selectedField.rt != null) {
                    //If Curve was created beforehand destroy it first
                    CleanField(selectedField);

                    // Example: selected field 2 gives loopStart 1 and buttonStart 2.
                    int loopStart, buttonStart;
                    if (selectedField.top) {
                        loopStart = selectedField.position;
                        buttonStart = selectedField.position + 1;
                    } else {
                        loopStart = selectedField.position - 1;
                        buttonStart = selectedField.position;
                    }

                    //Check here before the garbage collector
                    CheckAndDestroyOtherPanels(loopStart);


                    if (positionToField.ContainsKey(loopStart)) {


                        //Remove Curve Keys
                        if (fieldPosToCurrentCurveBuffer.ContainsKey(loopStart)) {
                            fieldPosToCurrentCurveBuffer.Remove(loopStart);
                        }
                        if (fieldPosToCurrentCurveBuffer.ContainsKey(buttonStart)) {
                            fieldPosToCurrentCurveBuffer.Remove(buttonStart);
                        }

                        //Create Main Panel
                        if (positionToField.ContainsKey(loopStart)) {

                            GraphicPanel parent = positionToField[loopStart].parentGraphicPanel;
                            // The facade prefab is used here, even though the null check at the
                            // top is on gTrend.
                            GameObject gameobj = Instantiate(gTrendFacade);
                            gameobj.name = "Trend Object";
                            RectTransform calculationObj = gameobj.GetComponent<RectTransform>();
                            if (calculationObj == null) {
                                calculationObj = gameobj.AddComponent<RectTransform>();
                            }
                            calculationObj.SetParent(MainArea);
                            calculationObj.localPosition = Vector3.zero;
                            calculationObj.localScale = Vector3.one;
                            calculationObj.localRotation = Quaternion.identity;


                            calculationObj.pivot = new Vector2(0, 1);
                            calculationObj.anchorMin = new Vector2(0, 1);
                            calculationObj.anchorMax = new Vector2(0, 1);


                            float fieldHeightScale = 1f;
                            float vPosFactor = 0 * fieldHeightScale;

                            calculationObj.anchoredPosition = new Vector2(parent.Area.min.x * MainArea.rect.width,
                                -(parent.Area.min.y + vPosFactor * parent.Area.height) * MainArea.rect.height);

                            calculationObj.sizeDelta = new Vector2(parent.Area.width * MainArea.rect.width, parent.Area.height * MainArea.rect.height * fieldHeightScale);

                            // An EmptyTrendUI on the prefab is reused; one is added only if the
                            // prefab has none.
                            EmptyTrendUI emptyTrendUI = gameobj.gameObject.GetComponent<EmptyTrendUI>();
                            if (emptyTrendUI == null) {
                                emptyTrendUI = gameobj.gameObject.AddComponent<EmptyTrendUI>();
                            }

                            //Set right Labels for empty trend
                            for (int i = 0; i < paramFacade.Length; i++) {
                                // Labels are rewritten in place on the caller's array. The inner
                                // loop keeps going after a match, so a new label that equals a
                                // later key is replaced again.
                                for (int j = 0; j < allParamsToLabelIds.Length; j++) {
                                    if (paramFacade[i].Label == allParamsToLabelIds[j].key) //Changed from Name to Label since enabled for Transpulmonary
                                        paramFacade[i].Label = allParamsToLabelIds[j].label;
                                }
                            }
                            // Built after relabelling, so the empty trend shows the mapped labels.
                            emptyTrendUI.CreateEmptyTrendUI(paramFacade);


                            // Track Position Obj Pair
                            fieldPositionToTrendGameObject[loopStart] = gameobj;


                            // The trend object's button is registered below against the upper
                            // field, like loops.
                            Button btn = gameobj.AddComponent<Button>();
                            btn.onClick.RemoveAllListeners();
                            btn.onClick.AddListener(() => { FieldClicked(btn); });

                            //Since activeSelf not returning any reliable value, done occasionally
                            CleanField(positionToField[loopStart]);
                            positionToField[loopStart].rt.gameObject.SetActive(false);
                            CleanField(positionToField[buttonStart]);
                            positionToField[buttonStart].rt.gameObject.SetActive(false);

                            // Until this line the trend object's button has no entry in
                            // buttonToField.
                            buttonToField[btn] = positionToField[loopStart];

                            return calculationObj;
                        }
                        return new RectTransform();
                    } else {
                        return new RectTransform();
                    }
                }
                return new RectTransform();
            } else {
                return new RectTransform();
            }
        } else {
            return new RectTransform();
        }
    }

    /// <summary>
    /// Stores the new range and raises the change event only when the value differs. Repeated equal
    /// calls are silent.
    /// </summary>
    public void SetTrendTimeRange(float nTimeRange) {
        if (trendTimeRange != nTimeRange) {
            trendTimeRange = nTimeRange;
            EventSystemExtension.TriggerChangeTrendTimeRange(nTimeRange);
        }
    }

    /// <summary>
    /// Records which TrendManager entry is shown at a position. A position of -1 means the selected
    /// field. With no selection and no position, nothing is recorded. The key is the position
    /// given, which snapshots and saves read at the upper position.
    /// </summary>
    public void IDTrendByArrayPosWith(int arrayPosition, int fieldPosition = -1) {
        if (fieldPosition != -1) {
            fieldPositionToTrendArrayPosition[fieldPosition] = arrayPosition;
        } else {
            if (selectedField != null) {
                fieldPositionToTrendArrayPosition[selectedField.position] = arrayPosition;
            }
        }
    }

    // TrendObject Manager, already cleans up if position wasnt clean before...
    public void CreateTrendThroughManagerAndPosition(int arrayPosition, int fieldPosition) {
        // The TrendManager is found once in the scene and cached.
        if (myTrendManager == null) {
            myTrendManager =  (TrendManager) FindObjectOfType(typeof(TrendManager));
        }
        if(myTrendManager != null) {
            // All creation work is delegated to the TrendManager with the array index and
            // position. Without a manager the call does nothing.
            myTrendManager.CreateTrend(arrayPosition, fieldPosition);
        }
    }

    /// <summary>
    /// Places a live trend over the selected pair, instantiated from gTrend. Teardown, sizing,
    /// button mapping and hiding of both halves follow the same steps as loops. TrendUIs showing
    /// the same parameters are linked through myTrendUIs.
    /// </summary>
    public RectTransform CreateTrendObject(IMonitorTrend m) {
        if (gTrend != null) {
            if (selectedField != null) {
                if (selectedField.rt != null) {
                    //If Curve was created beforehand destroy it first
                    CleanField(selectedField);

                    int loopStart, buttonStart;
                    if (selectedField.top) {
                        loopStart = selectedField.position;
                        buttonStart = selectedField.position + 1;
                    } else {
                        loopStart = selectedField.position - 1;
                        buttonStart = selectedField.position;
                    }

                    //Check here before the garbage collector
                    CheckAndDestroyOtherPanels(loopStart);


                    if (positionToField.ContainsKey(loopStart)) {


                        //Remove Curve Keys
                        if (fieldPosToCurrentCurveBuffer.ContainsKey(loopStart)) {
                            fieldPosToCurrentCurveBuffer.Remove(loopStart);
                        }
                        if (fieldPosToCurrentCurveBuffer.ContainsKey(buttonStart)) {
                            fieldPosToCurrentCurveBuffer.Remove(buttonStart);
                        }

                        //Create Main Panel
                        if (positionToField.ContainsKey(loopStart)) {

                            GraphicPanel parent = positionToField[loopStart].parentGraphicPanel;
                            GameObject gameobj = Instantiate(gTrend);
                            // Example: parameters with UnityIDs A and B give "Trend Object: A //
                            // B". A null trend, or one with no parameters, leaves just "Trend
                            // Object".
                            gameobj.name = "Trend Object" + (m != null && m.getParameters().Length > 0 ? ": " + m.getParameters()[0].UnityID + (m.getParameters().Length > 1 ? " // "+ m.getParameters()[1].UnityID : "") : "");
                            RectTransform calculationObj = gameobj.GetComponent<RectTransform>();
                            if (calculationObj == null) {
                                calculationObj = gameobj.AddComponent<RectTransform>();
                            }
                            calculationObj.SetParent(MainArea);
                            calculationObj.localPosition = Vector3.zero;
                            calculationObj.localScale = Vector3.one;
                            calculationObj.localRotation = Quaternion.identity;


                            calculationObj.pivot = new Vector2(0, 1);
                            calculationObj.anchorMin = new Vector2(0, 1);
                            calculationObj.anchorMax = new Vector2(0, 1);


                            float fieldHeightScale = 1f;
                            float vPosFactor = 0 * fieldHeightScale;

                            calculationObj.anchoredPosition = new Vector2(parent.Area.min.x * MainArea.rect.width,
                                -(parent.Area.min.y + vPosFactor * parent.Area.height) * MainArea.rect.height);

                            calculationObj.sizeDelta = new Vector2(parent.Area.width * MainArea.rect.width, parent.Area.height * MainArea.rect.height * fieldHeightScale);

                            // gTrend has to carry a TrendUI: timeRange is written to the fetched
                            // component before the fallback AddComponent.
                            TrendUI trendUI = gameobj.gameObject.GetComponent<TrendUI>();
                            trendUI.timeRange = trendTimeRange;
                            if (trendUI == null) {
                                trendUI = gameobj.gameObject.AddComponent<TrendUI>();
                            }

                            // The key-to-label table is passed to the TrendUI before m_trend is
                            // assigned and StartTrend is called.
                            trendUI.InititializeDict(allParamsToLabelIds);

                            trendUI.m_trend = m;

                            if (m != null) {

                                string parameterID = "";
                                // The key is all UnityIDs joined with no separator, so IDs A and B
                                // give "AB". A trend with no parameters gets the key "Random".
                                foreach (MonitoredParameter p in m.getParameters()) {
                                    parameterID += p.UnityID;
                                }

                                if (parameterID == "")
                                    parameterID = "Random";

                                // The first TrendUI per key is registered. Later ones are assigned
                                // its valueDataPoints, valueXVals and valueXValTimes before
                                // StartTrend.
                                if (!myTrendUIs.ContainsKey(parameterID)) {
                                    myTrendUIs[parameterID] = trendUI;
                                } else {
                                    trendUI.valueDataPoints = myTrendUIs[parameterID].valueDataPoints;
                                    trendUI.valueXVals = myTrendUIs[parameterID].valueXVals;
                                    trendUI.valueXValTimes = myTrendUIs[parameterID].valueXValTimes;
                                }

                            }
                            // StartTrend runs last, after time range, labels, trend source and any
                            // inherited data are in place.
                            trendUI.StartTrend();

                            // Track Position Obj Pair
                            fieldPositionToTrendGameObject[loopStart] = gameobj;


                            Button btn = gameobj.AddComponent<Button>();
                            btn.onClick.RemoveAllListeners();
                            btn.onClick.AddListener(() => { FieldClicked(btn); });

                            //Since activeSelf not returning any reliable value, done occasionally
                            CleanField(positionToField[loopStart]);
                            positionToField[loopStart].rt.gameObject.SetActive(false);
                            CleanField(positionToField[buttonStart]);
                            positionToField[buttonStart].rt.gameObject.SetActive(false);

                            buttonToField[btn] = positionToField[loopStart];

                            return calculationObj;
                        }
                        return new RectTransform();
                    } else {
                        return new RectTransform();
                    }
                }
                return new RectTransform();
            } else {
                return new RectTransform();
            }
        } else {
            return new RectTransform();
        }
    }
    // Same but use position as index
    public RectTransform CreateTrendObject(IMonitorTrend m, int position) {
        // Positional variant of the live trend. It resolves the pair from the given position and
        // always names the object "Trend Object".
        if (gTrend != null) {
            if (positionToField.ContainsKey(position)) {
                if (positionToField[position].rt != null) {
                    //If Curve was created beforehand destroy it first
                    CleanField(positionToField[position]);

                    int loopStart, buttonStart;
                    if (positionToField[position].top) {
                        loopStart = positionToField[position].position;
                        buttonStart = positionToField[position].position + 1;
                    } else {
                        loopStart = positionToField[position].position - 1;
                        buttonStart = positionToField[position].position;
                    }

                    //Check here before the garbage collector
                    CheckAndDestroyOtherPanels(loopStart);


                    if (positionToField.ContainsKey(loopStart)) {
                        //Remove Curve Keys
                        if (fieldPosToCurrentCurveBuffer.ContainsKey(loopStart)) {
                            fieldPosToCurrentCurveBuffer.Remove(loopStart);
                        }
                        if (fieldPosToCurrentCurveBuffer.ContainsKey(buttonStart)) {
                            fieldPosToCurrentCurveBuffer.Remove(buttonStart);
                        }

                        //Create Main Panel
                        if (positionToField.ContainsKey(loopStart)) {
                            GraphicPanel parent = positionToField[loopStart].parentGraphicPanel;
                            GameObject gameobj = Instantiate(gTrend);
                            // Unlike the selection-based overload, the name carries no parameter
                            // IDs.
                            gameobj.name = "Trend Object";
                            RectTransform calculationObj = gameobj.GetComponent<RectTransform>();
                            if (calculationObj == null) {
                                calculationObj = gameobj.AddComponent<RectTransform>();
                            }
                            calculationObj.SetParent(MainArea);
                            calculationObj.localPosition = Vector3.zero;
                            calculationObj.localScale = Vector3.one;
                            calculationObj.localRotation = Quaternion.identity;

                            calculationObj.pivot = new Vector2(0, 1);
                            calculationObj.anchorMin = new Vector2(0, 1);
                            calculationObj.anchorMax = new Vector2(0, 1);

                            float fieldHeightScale = 1f;
                            float vPosFactor = 0 * fieldHeightScale;

                            calculationObj.anchoredPosition = new Vector2(parent.Area.min.x * MainArea.rect.width,
                                -(parent.Area.min.y + vPosFactor * parent.Area.height) * MainArea.rect.height);

                            calculationObj.sizeDelta = new Vector2(parent.Area.width * MainArea.rect.width, parent.Area.height * MainArea.rect.height * fieldHeightScale);

                            // The same rule on the prefab applies: gTrend needs its own TrendUI,
                            // because timeRange is written before the fallback AddComponent.
                            TrendUI trendUI = gameobj.gameObject.GetComponent<TrendUI>();
                            trendUI.timeRange = trendTimeRange;
                            if (trendUI == null) {
                                trendUI = gameobj.gameObject.AddComponent<TrendUI>();
                            }
                            //Give Right Labels Dictionary to Trend
                            trendUI.InititializeDict(allParamsToLabelIds);
                            trendUI.m_trend = m;
                            if (m != null) {
                                string parameterID = "";
                                foreach (MonitoredParameter p in m.getParameters()) {
                                    parameterID += p.UnityID;
                                }
                                if (parameterID == "")
                                    parameterID = "Random";
                                if (!myTrendUIs.ContainsKey(parameterID)) {
                                    myTrendUIs[parameterID] = trendUI;
                                } else {
                                    trendUI.valueDataPoints = myTrendUIs[parameterID].valueDataPoints;
                                    trendUI.valueXVals = myTrendUIs[parameterID].valueXVals;
                                    trendUI.valueXValTimes = myTrendUIs[parameterID].valueXValTimes;
                                }
                            }
                            trendUI.StartTrend();

                            // Track Position Obj Pair
                            fieldPositionToTrendGameObject[loopStart] = gameobj;


                            Button btn = gameobj.AddComponent<Button>();
                            btn.onClick.RemoveAllListeners();
                            btn.onClick.AddListener(() => { FieldClicked(btn); });

                            //Since activeSelf not returning any reliable value, done occasionally
                            CleanField(positionToField[loopStart]);
                            positionToField[loopStart].rt.gameObject.SetActive(false);
                            CleanField(positionToField[buttonStart]);
                            positionToField[buttonStart].rt.gameObject.SetActive(false);

                            buttonToField[btn] = positionToField[loopStart];

                            return calculationObj;
                        }
                        return new RectTransform();
                    } else {
                        return new RectTransform();
                    }
                }
                return new RectTransform();
            } else {
                return new RectTransform();
            }
        } else {
            return new RectTransform();
        }
    }

    /// <summary>
    /// Positional variant of the empty trend. It resolves the pair from the given position,
    /// relabels the facades and builds an EmptyTrendUI from gTrendFacade.
    /// </summary>
    public RectTransform CreateTrendObject(ParamFacade[] paramFacade, int position) {
        if (gTrend != null) {
            if (positionToField.ContainsKey(position)) {
                if (positionToField[position].rt != null) {
                    //If Curve was created beforehand destroy it first
                    CleanField(positionToField[position]);

                    int loopStart, buttonStart;
                    if (positionToField[position].top) {
                        loopStart = positionToField[position].position;
                        buttonStart = positionToField[position].position + 1;
                    } else {
                        loopStart = positionToField[position].position - 1;
                        buttonStart = positionToField[position].position;
                    }

                    //Check here before the garbage collector
                    CheckAndDestroyOtherPanels(loopStart);


                    if (positionToField.ContainsKey(loopStart)) {


                        //Remove Curve Keys
                        if (fieldPosToCurrentCurveBuffer.ContainsKey(loopStart)) {
                            fieldPosToCurrentCurveBuffer.Remove(loopStart);
                        }
                        if (fieldPosToCurrentCurveBuffer.ContainsKey(buttonStart)) {
                            fieldPosToCurrentCurveBuffer.Remove(buttonStart);
                        }

                        //Create Main Panel
                        if (positionToField.ContainsKey(loopStart)) {

                            GraphicPanel parent = positionToField[loopStart].parentGraphicPanel;
                            // Instantiated from the facade prefab, while the check at the top is
                            // on gTrend.
                            GameObject gameobj = Instantiate(gTrendFacade);
                            gameobj.name = "Trend Object";
                            RectTransform calculationObj = gameobj.GetComponent<RectTransform>();
                            if (calculationObj == null) {
                                calculationObj = gameobj.AddComponent<RectTransform>();
                            }
                            calculationObj.SetParent(MainArea);
                            calculationObj.localPosition = Vector3.zero;
                            calculationObj.localScale = Vector3.one;
                            calculationObj.localRotation = Quaternion.identity;


                            calculationObj.pivot = new Vector2(0, 1);
                            calculationObj.anchorMin = new Vector2(0, 1);
                            calculationObj.anchorMax = new Vector2(0, 1);


                            float fieldHeightScale = 1f;
                            float vPosFactor = 0 * fieldHeightScale;

                            calculationObj.anchoredPosition = new Vector2(parent.Area.min.x * MainArea.rect.width,
                                -(parent.Area.min.y + vPosFactor * parent.Area.height) * MainArea.rect.height);

                            calculationObj.sizeDelta = new Vector2(parent.Area.width * MainArea.rect.width, parent.Area.height * MainArea.rect.height * fieldHeightScale);

                            EmptyTrendUI emptyTrendUI = gameobj.gameObject.GetComponent<EmptyTrendUI>();
                            if (emptyTrendUI == null) {
                                emptyTrendUI = gameobj.gameObject.AddComponent<EmptyTrendUI>();
                            }

                            //Set right Labels for empty trend
                            for (int i = 0; i < paramFacade.Length; i++) {
                                for (int j = 0; j < allParamsToLabelIds.Length; j++) {
                                    if (paramFacade[i].Label == allParamsToLabelIds[j].key) //Changed from Name to Label since enabled for Transpulmonary
                                        paramFacade[i].Label = allParamsToLabelIds[j].label;
                                }
                            }
                            // The facades passed in have their Label fields rewritten by the loop
                            // above.
                            emptyTrendUI.CreateEmptyTrendUI(paramFacade);


                            // Track Position Obj Pair
                            fieldPositionToTrendGameObject[loopStart] = gameobj;


                            Button btn = gameobj.AddComponent<Button>();
                            btn.onClick.RemoveAllListeners();
                            btn.onClick.AddListener(() => { FieldClicked(btn); });

                            //Since activeSelf not returning any reliable value, done occasionally
                            CleanField(positionToField[loopStart]);
                            positionToField[loopStart].rt.gameObject.SetActive(false);
                            CleanField(positionToField[buttonStart]);
                            positionToField[buttonStart].rt.gameObject.SetActive(false);

                            buttonToField[btn] = positionToField[loopStart];

                            return calculationObj;
                        }
                        return new RectTransform();
                    } else {
                        return new RectTransform();
                    }
                }
                return new RectTransform();
            } else {
                return new RectTransform();
            }
        } else {
            return new RectTransform();
        }
    }


    /// <summary>
    /// Control that FieldClicked shows for fields where the dynamic lung is available and hides for
    /// others.
    /// </summary>
    public GameObject WaveFormOffButton;

    //Used to save relevant button settings for all layouts
    private List<GraphButton> graphButtons = new List<GraphButton>();

    //Required to move render textures from one place to another
    private List<TexturesDuo> list_texturesDuo = new List<TexturesDuo>();

    /// <summary>
    /// Queues a render texture and its target under a curve id. Duplicate ids are allowed;
    /// CopyRenderToTarget consumes the first match.
    /// </summary>
    public void StoreNewTextureDuo(RenderTexture rendToStore, Texture2D textureToStore, int curveId) {
        list_texturesDuo.Add(new TexturesDuo(rendToStore, textureToStore, curveId));
    }

    /// <summary>
    /// Copies the first pair stored under curveID and removes it, so each stored pair is copied at
    /// most once. An unknown id does nothing.
    /// </summary>
    public void CopyRenderToTarget(int curveID) {
        TexturesDuo duo = list_texturesDuo.Find(val => val.id.Equals(curveID));
        if (duo != null) {
            // Graphics.CopyTexture needs source and target of compatible size and format.
            Graphics.CopyTexture(duo.rend, duo.targetTexture);
            list_texturesDuo.Remove(duo);
        }
    }


    #region SendPanelToPos
    /// <summary>
    /// Draws the content described by curDisplayObj at the pair whose upper field is targetPos. The
    /// value -1 means there is no freed position and nothing is drawn. Checks run in order:
    /// waveform, loop, trend, then whole-panel kind. A snapshot mixing kinds is drawn as the first
    /// one that matches.
    /// </summary>
    public void SendPanelToPos(int targetPos) {
        if(!targetPos.Equals(-1)) {
            // Key says whether any waveform buffer is present. Value is 1 for top only, 2 for
            // bottom only and 3 for both.
            KeyValuePair<bool, int> isObjWFTest = curDisplayObj.IsWaveForm();
            if(isObjWFTest.Key) {
                int pairVal = isObjWFTest.Value;
                // Top only: the curve goes to targetPos and the lower field is cleared.
                // positionToField[targetPos + 1] throws if that position is absent.
                if (pairVal == 1) {
                    CreateCurveDisplay(curDisplayObj.cbTOP, targetPos);
                    CleanField(positionToField[targetPos + 1]);
                } else if (pairVal == 2) {
                    // Bottom only: the curve keeps its lower place at targetPos + 1 and the upper
                    // field is cleared.
                    CreateCurveDisplay(curDisplayObj.cbBOT, targetPos + 1);
                    CleanField(positionToField[targetPos]);
                } else if (pairVal == 3) {
                    // should set trigger triangle ability, which would automatically set to the upper one anyway
                    CreateCurveDisplay(curDisplayObj.cbTOP, targetPos);
                    // With both curves, the bottom one is drawn second. CheckTrigAvailable then
                    // gives the triangle to the upper curve and takes it from the lower.
                    CreateCurveDisplay(curDisplayObj.cbBOT, targetPos + 1);
                } else {
                    Debug.LogError("The Pair Value should never be " + isObjWFTest.Value);
                }
            } else if (curDisplayObj.IsLoop()) {
                // The positional overload is used so the loop lands at targetPos, not at the
                // selected field.
                CreateLoopDisplay(curDisplayObj.cbVERTICAL, curDisplayObj.cbHORIZONTAL, targetPos);
            } else if (curDisplayObj.isTrend()) { //TRENDS WILL ALWAYS BE PUSHED TO THE UPPER PANEL
                // The TrendManager receives the stored array index and the target upper position.
                CreateTrendThroughManagerAndPosition(curDisplayObj.trend, targetPos);
            } else if (curDisplayObj.IsGraphic()){
                // The whole-panel kind is recreated at targetPos as an upper field. Creating it
                // destroys any other kind recorded there.
                switch (curDisplayObj.panelString) {
                    case "lung":
                        CreateDynamicLung(targetPos, true);
                        break;
                    case "settings":
                        CreateSettingsTab(targetPos, true);
                        break;
                    case "asvgraph":
                        CreateASVGraph(targetPos, true);
                        break;
                    case "monitoring":
                        CreateMonitoringTab(targetPos, true);
                        break;
                    default:
                        Debug.LogError("ERROR - PANEL STRING: " + curDisplayObj.panelString + " WAS NOT RECOGNIZED");
                        break;
                }
            }
        }
    }
    #endregion



    #region Important management
    /// <summary>
    /// Clears whatever covers the pair at upPos before new content goes there. It destroys the
    /// button of each whole-panel kind recorded at upPos and nulls the field, and it removes a loop
    /// or trend object there and shows both fields again. CreatePanelFromUpperPos entries stay in
    /// place.
    /// </summary>
    public void CheckAndDestroyOtherPanels(int upPos) {
        List<string> keys = new List<string>();
        keys.AddRange(CreatePanelFromUpperPos.Keys);
        for (int i = 0; i < keys.Count; i++) {
            // Only kinds whose last recorded position is upPos are touched. A kind shown at
            // another pair keeps its button.
            if (CreatePanelFromUpperPos[keys[i]] == upPos) {
                switch (keys[i]) {
                    case "lung":
                        if (LungButton != null) {
                            buttonToField.Remove(LungButton);
                            Destroy(LungButton.gameObject);
                            LungButton = null;
                        }
                        break;
                    case "settings":
                        if (SettingsButton != null) {
                            buttonToField.Remove(SettingsButton);
                            Destroy(SettingsButton.gameObject);
                            SettingsButton = null;
                        }
                        break;
                    case "asvgraph":
                        if (ASVButton != null) {
                            buttonToField.Remove(ASVButton);
                            Destroy(ASVButton.gameObject);
                            ASVButton = null;
                        }
                        break;
                    case "monitoring":
                        if (MonitoringButton != null) {
                            buttonToField.Remove(MonitoringButton);
                            Destroy(MonitoringButton.gameObject);
                            MonitoringButton = null;
                        }
                        break;
                }
            }
        }

        // A loop needs both its buffer pair and its object at upPos. The pair entry is removed
        // too, so snapshots and saves stop listing it.
        if (fieldPosToCurrentCurveBufferPair.ContainsKey(upPos) && fieldPosToLoopGameObject.ContainsKey(upPos)) {
            int p1 = upPos;
            int p2 = p1 + 1;
            if (positionToField.ContainsKey(p1) && positionToField.ContainsKey(p2)) {
                positionToField[p1].rt.gameObject.SetActive(true);
                positionToField[p2].rt.gameObject.SetActive(true);
            }
            Button btn = fieldPosToLoopGameObject[upPos].GetComponent<Button>();
            if (btn != null) {
                if (buttonToField.ContainsKey(btn)) {
                    buttonToField.Remove(btn);
                }
            }
            Destroy(fieldPosToLoopGameObject[upPos]);
            fieldPosToLoopGameObject.Remove(p1);
            fieldPosToCurrentCurveBufferPair.Remove(p1);
        }
        // The trend index at upPos is dropped as well, so a later snapshot does not recreate the
        // trend.
        if (fieldPositionToTrendGameObject.ContainsKey(upPos)) {
            int p1 = upPos;
            int p2 = p1 + 1;
            if (positionToField.ContainsKey(p1) && positionToField.ContainsKey(p2)) {
                positionToField[p1].rt.gameObject.SetActive(true);
                positionToField[p2].rt.gameObject.SetActive(true);
            }
            Button btn = fieldPositionToTrendGameObject[upPos].GetComponent<Button>();
            if (btn != null) {
                if (buttonToField.ContainsKey(btn)) {
                    buttonToField.Remove(btn);
                }
            }
            Destroy(fieldPositionToTrendGameObject[upPos]);
            fieldPositionToTrendGameObject.Remove(p1);
            fieldPositionToTrendArrayPosition.Remove(p1); //TRENDS MAINTAIN SAVED ON POSITION SET TO THE UPPER EDGE
        }
    }
    #endregion




    //curDisplayObj.panelString Should be always set to a possible state

    #region Move lung function to normal fields

    public void CreateDynamicLung() {
        // Moves the lung to the selected pair and sends that pair's previous content to where the
        // lung was. Example: lung on 3 and 4, the user selects field 6 and picks the lung. The
        // lung goes to 5 and 6, and the curves that were on 5 and 6 are redrawn at 3 and 4 from
        // curDisplayObj. With no lung shown before, iLung stays -1 and the displaced content is
        // not redrawn.
        if (selectedField != null) {
            if (selectedField.DynamicLungAvailable) {
                int iLung = -1;
                if (LungButton != null) {
                    // The lung button maps to the upper field, so iLung is odd and iLow is the
                    // lower field.
                    iLung = buttonToField[LungButton].position;
                    buttonToField.Remove(LungButton);
                    int iLow = iLung + 1;
                    //go back to waveform i
                    positionToField[iLung].rt.gameObject.SetActive(true);
                    positionToField[iLow].rt.gameObject.SetActive(true);
                        Destroy(LungButton.gameObject);
                        LungButton = null;
                }
                //Then already selected field Pos, create here the lung. 
                CreateDynamicLung(selectedField.position, selectedField.top);
                // curDisplayObj still holds the snapshot FieldClicked took of the selected pair,
                // before the lung covered it.
                SendPanelToPos(iLung);
            }
        }
    }


    /// <summary>
    /// Places the lung view over a pair. With top set, positionToFieldIndex is the upper field;
    /// otherwise it is the lower one. An absent upper position returns a fresh RectTransform after
    /// the teardown steps have already run.
    /// </summary>
    public RectTransform CreateDynamicLung(int positionToFieldIndex, bool top = true) {
        //Top is the position where the lung will be drawn based on position Arrow
        int loopStart, buttonStart;
        // Example: index 4 with top false gives loopStart 3 and buttonStart 4.
        if (top) {
            loopStart = positionToFieldIndex;
            buttonStart = positionToFieldIndex + 1;
        } else {
            loopStart = positionToFieldIndex - 1;
            buttonStart = positionToFieldIndex;
        }

        //Check here before the garbage collector
        CheckAndDestroyOtherPanels(loopStart);
        // Must come after CheckAndDestroyOtherPanels. Recording "lung" at loopStart first would
        // make that call destroy the current LungButton wherever it is.
        CreatePanelFromUpperPos["lung"] = loopStart;

        //Remove Curve Keys
        if (fieldPosToCurrentCurveBuffer.ContainsKey(loopStart)) {
            fieldPosToCurrentCurveBuffer.Remove(loopStart);
        }
        if (fieldPosToCurrentCurveBuffer.ContainsKey(buttonStart)) {
            fieldPosToCurrentCurveBuffer.Remove(buttonStart);
        }

        //Create Main Panel
        if (positionToField.ContainsKey(loopStart)) {

            GraphicPanel parent = positionToField[loopStart].parentGraphicPanel;
            GameObject gameobj = new GameObject();
            gameobj.name = "Dynamic Lung";
            RectTransform calculationObj = gameobj.AddComponent<RectTransform>();
            calculationObj.SetParent(MainArea);
            calculationObj.localPosition = Vector3.zero;
            calculationObj.localScale = Vector3.one;
            calculationObj.localRotation = Quaternion.identity;


            calculationObj.pivot = new Vector2(0, 1);
            calculationObj.anchorMin = new Vector2(0, 1);
            calculationObj.anchorMax = new Vector2(0, 1);


            float fieldHeightScale = 1f;
            float vPosFactor = 0 * fieldHeightScale;

            calculationObj.anchoredPosition = new Vector2(parent.Area.min.x * MainArea.rect.width,
                -(parent.Area.min.y + vPosFactor * parent.Area.height) * MainArea.rect.height);

            calculationObj.sizeDelta = new Vector2(parent.Area.width * MainArea.rect.width, parent.Area.height * MainArea.rect.height * fieldHeightScale);

            // MakeLungTest is given the lung prefab; the settings, monitoring and ASV views reuse
            // the same component with their own prefabs.
            MakeLungTest lungScript = gameobj.AddComponent<MakeLungTest>();
            lungScript.gLung = gLung;

            Button btn = gameobj.AddComponent<Button>();
            btn.onClick.RemoveAllListeners();
            btn.onClick.AddListener(() => { FieldClicked(btn); });
            // The new button replaces any previous LungButton reference and maps to the upper
            // field of the pair.
            buttonToField[btn] = positionToField[loopStart];
            LungButton = btn;
            //Since activeSelf not returning any reliable value, done occasionally
            positionToField[loopStart].rt.gameObject.SetActive(false);
            positionToField[buttonStart].rt.gameObject.SetActive(false);



            return calculationObj;

        } else {
            return new RectTransform();

        }
    }
    #endregion

    #region Make Settings Tab on normal fields
    /// <summary>
    /// Same move-and-swap as CreateDynamicLung, for the settings tab. It needs VentStatusAvailable
    /// on the selected field, and the selected pair's old content goes to where the tab used to be.
    /// </summary>
    public void CreateSettingsTab() {
        if (selectedField != null) {
            if (selectedField.VentStatusAvailable) {
                int iSettings = -1;
                if (SettingsButton != null) {
                    iSettings = buttonToField[SettingsButton].position;
                    buttonToField.Remove(SettingsButton);
                    int iLow = iSettings + 1;
                    //go back to waveform i
                    positionToField[iSettings].rt.gameObject.SetActive(true);
                    positionToField[iLow].rt.gameObject.SetActive(true);
                    Destroy(SettingsButton.gameObject);
                    SettingsButton = null;
                }
                //Then already selected field Pos, create here the settings tab. 
                CreateSettingsTab(selectedField.position, selectedField.top);
                SendPanelToPos(iSettings);
            }
        }
    }

    /// <summary>
    /// Places the settings tab over a pair; top chooses whether positionToFieldIndex is the upper
    /// or lower field. The position is recorded after the teardown, for the same reason as the
    /// lung.
    /// </summary>
    public RectTransform CreateSettingsTab(int positionToFieldIndex, bool top = true) {
        //Top is the position where the panel will be drawn based on position Arrow
        int loopStart, buttonStart;
        if (top) {
            loopStart = positionToFieldIndex;
            buttonStart = positionToFieldIndex + 1;
        } else {
            loopStart = positionToFieldIndex - 1;
            buttonStart = positionToFieldIndex;
        }

        //Check here before the garbage collector
        CheckAndDestroyOtherPanels(loopStart);
        CreatePanelFromUpperPos["settings"] = loopStart;

        //Remove Curve Keys
        if (fieldPosToCurrentCurveBuffer.ContainsKey(loopStart)) {
            fieldPosToCurrentCurveBuffer.Remove(loopStart);
        }
        if (fieldPosToCurrentCurveBuffer.ContainsKey(buttonStart)) {
            fieldPosToCurrentCurveBuffer.Remove(buttonStart);
        }

        //Create Main Panel
        if (positionToField.ContainsKey(loopStart)) {

            GraphicPanel parent = positionToField[loopStart].parentGraphicPanel;
            GameObject gameobj = new GameObject();
            gameobj.name = "Vent Status";
            RectTransform calculationObj = gameobj.AddComponent<RectTransform>();
            calculationObj.SetParent(MainArea);
            calculationObj.localPosition = Vector3.zero;
            calculationObj.localScale = Vector3.one;
            calculationObj.localRotation = Quaternion.identity;


            calculationObj.pivot = new Vector2(0, 1);
            calculationObj.anchorMin = new Vector2(0, 1);
            calculationObj.anchorMax = new Vector2(0, 1);


            float fieldHeightScale = 1f;
            float vPosFactor = 0 * fieldHeightScale;

            calculationObj.anchoredPosition = new Vector2(parent.Area.min.x * MainArea.rect.width,
                -(parent.Area.min.y + vPosFactor * parent.Area.height) * MainArea.rect.height);

            calculationObj.sizeDelta = new Vector2(parent.Area.width * MainArea.rect.width, parent.Area.height * MainArea.rect.height * fieldHeightScale);

            // The tab reuses MakeLungTest with the settings prefab in its gLung slot.
            MakeLungTest lungScript = gameobj.AddComponent<MakeLungTest>();
            lungScript.gLung = gCheckSettings;
            

            Button btn = gameobj.AddComponent<Button>();
            btn.onClick.RemoveAllListeners();
            btn.onClick.AddListener(() => { FieldClicked(btn); });
            buttonToField[btn] = positionToField[loopStart];

            SettingsButton = btn;
            //Since activeSelf not returning any reliable value, done occasionally
            positionToField[loopStart].rt.gameObject.SetActive(false);
            positionToField[buttonStart].rt.gameObject.SetActive(false);

            return calculationObj;

        } else {
            return new RectTransform();

        }
    }
    #endregion
    
    #region Make Monitoring Tab on normal fields

    /// <summary>
    /// Same move-and-swap as CreateDynamicLung, for the monitoring tab. It needs
    /// MonitoringAvailable on the selected field.
    /// </summary>
    public void CreateMonitoringTab() {
        if (selectedField != null) {
            if (selectedField.MonitoringAvailable) {
                int iMonitoring = -1;
                if (MonitoringButton != null) {
                    iMonitoring = buttonToField[MonitoringButton].position;
                    buttonToField.Remove(MonitoringButton);
                    int iLow = iMonitoring + 1;
                    //go back to waveform i
                    positionToField[iMonitoring].rt.gameObject.SetActive(true);
                    positionToField[iLow].rt.gameObject.SetActive(true);
                    Destroy(MonitoringButton.gameObject);
                    MonitoringButton = null;
                }
                //Then already selected field Pos, create here the monitoring tab. 
                CreateMonitoringTab(selectedField.position, selectedField.top);
                SendPanelToPos(iMonitoring);
            }
        }
    }

    /// <summary>
    /// Places the monitoring tab over a pair with the same teardown, recording, sizing and hiding
    /// steps as the other whole-panel views.
    /// </summary>
    public RectTransform CreateMonitoringTab(int positionToFieldIndex, bool top = true) {
        //Top is the position where the panel will be drawn based on position Arrow
        int loopStart, buttonStart;
        if (top) {
            loopStart = positionToFieldIndex;
            buttonStart = positionToFieldIndex + 1;
        } else {
            loopStart = positionToFieldIndex - 1;
            buttonStart = positionToFieldIndex;
        }

        //Check here before the garbage collector
        CheckAndDestroyOtherPanels(loopStart);
        // Recorded after CheckAndDestroyOtherPanels, so the existing MonitoringButton elsewhere is
        // not destroyed by it.
        CreatePanelFromUpperPos["monitoring"] = loopStart;

        //Remove Curve Keys
        if (fieldPosToCurrentCurveBuffer.ContainsKey(loopStart)) {
            fieldPosToCurrentCurveBuffer.Remove(loopStart);
        }
        if (fieldPosToCurrentCurveBuffer.ContainsKey(buttonStart)) {
            fieldPosToCurrentCurveBuffer.Remove(buttonStart);
        }

        //Create Main Panel
        if (positionToField.ContainsKey(loopStart)) {

            GraphicPanel parent = positionToField[loopStart].parentGraphicPanel;
            GameObject gameobj = new GameObject();
            gameobj.name = "Monitoring Status";
            RectTransform calculationObj = gameobj.AddComponent<RectTransform>();
            calculationObj.SetParent(MainArea);
            calculationObj.localPosition = Vector3.zero;
            calculationObj.localScale = Vector3.one;
            calculationObj.localRotation = Quaternion.identity;


            calculationObj.pivot = new Vector2(0, 1);
            calculationObj.anchorMin = new Vector2(0, 1);
            calculationObj.anchorMax = new Vector2(0, 1);


            float fieldHeightScale = 1f;
            float vPosFactor = 0 * fieldHeightScale;

            calculationObj.anchoredPosition = new Vector2(parent.Area.min.x * MainArea.rect.width,
                -(parent.Area.min.y + vPosFactor * parent.Area.height) * MainArea.rect.height);

            calculationObj.sizeDelta = new Vector2(parent.Area.width * MainArea.rect.width, parent.Area.height * MainArea.rect.height * fieldHeightScale);

            MakeLungTest lungScript = gameobj.AddComponent<MakeLungTest>();
            lungScript.gLung = gMonitoring;


            Button btn = gameobj.AddComponent<Button>();
            btn.onClick.RemoveAllListeners();
            btn.onClick.AddListener(() => { FieldClicked(btn); });
            buttonToField[btn] = positionToField[loopStart];

        MonitoringButton = btn;
            //Since activeSelf not returning any reliable value, done occasionally
            positionToField[loopStart].rt.gameObject.SetActive(false);
            positionToField[buttonStart].rt.gameObject.SetActive(false);

            return calculationObj;

        } else {
            return new RectTransform();

        }
    }
    #endregion

    #region ASVGraph on normal fields

    /// <summary>
    /// Moves the ASV graph to the selected pair when ASVGraphAvailable allows it, and sends the
    /// selected pair's old content to the graph's previous position. The snapshot field is reset
    /// first, so CreateASVGraph records only what the new graph covers.
    /// </summary>
    public void CreateASVGraph() {
        int iASV = -1;
        if (selectedField != null) {
            if (selectedField.ASVGraphAvailable) {
                if (ASVButton != null) {
                    //Memorize previous button
                    iASV = buttonToField[ASVButton].position;
                    buttonToField.Remove(ASVButton);
                    int iLow = iASV + 1;
                    //go back to waveform i
                    positionToField[iASV].rt.gameObject.SetActive(true);
                    positionToField[iLow].rt.gameObject.SetActive(true);
                    Destroy(ASVButton.gameObject);
                    ASVButton = null;
                }
                //Then already selected field Pos, create here the ASV graph. 
                displayObjReplacedByASV = new DisplayObject();
                // This overload fills displayObjReplacedByASV before tearing down the pair, which
                // ChangeOptionsOnMode later restores.
                CreateASVGraph(selectedField.position, selectedField.top);
                // With no earlier graph, iASV is -1 and nothing is moved.
                SendPanelToPos(iASV); //Move panel to previous position
            }
        }
    }

    /// <summary>
    /// Places the ASV graph over a pair. It first records everything there (curves, loop pair,
    /// trend index, live panel kind) into displayObjReplacedByASV. That has to happen before
    /// CheckAndDestroyOtherPanels, which nulls panel buttons and drops loop and trend entries.
    /// </summary>
    public RectTransform CreateASVGraph(int positionToFieldIndex, bool top = true) {
        //Top is the position where the panel will be drawn based on position Arrow
        int loopStart, buttonStart;
        if (top) {
            loopStart = positionToFieldIndex;
            buttonStart = positionToFieldIndex + 1;
        } else {
            loopStart = positionToFieldIndex - 1;
            buttonStart = positionToFieldIndex;
        }
        // Fields of the snapshot are only set, never cleared, so values from an earlier call stay
        // unless the caller resets the object first.
        if (fieldPosToCurrentCurveBuffer.ContainsKey(loopStart)) {
            displayObjReplacedByASV.cbTOP = fieldPosToCurrentCurveBuffer[loopStart];
        }
        if (fieldPosToCurrentCurveBuffer.ContainsKey(loopStart + 1)) {
            displayObjReplacedByASV.cbBOT = fieldPosToCurrentCurveBuffer[loopStart + 1];
        }
        if (fieldPosToCurrentCurveBufferPair.ContainsKey(loopStart)) {//For LOOPS
            displayObjReplacedByASV.cbVERTICAL = fieldPosToCurrentCurveBufferPair[loopStart].Key;
            displayObjReplacedByASV.cbHORIZONTAL = fieldPosToCurrentCurveBufferPair[loopStart].Value;
        }
        if (fieldPositionToTrendArrayPosition.ContainsKey(loopStart)) {
            displayObjReplacedByASV.trend = fieldPositionToTrendArrayPosition[loopStart];
        }
        // Only a kind whose button is still live is recorded, as in CreateDisplayObject.
        foreach (string panString in CreatePanelFromUpperPos.Keys) {
            if (loopStart == CreatePanelFromUpperPos[panString]) {
                Button b = null;
                switch (panString) {
                    case "lung":
                        b = LungButton;
                        break;
                    case "settings":
                        b = SettingsButton;
                        break;
                    case "asvgraph":
                        b = ASVButton;
                        break;
                    case "monitoring":
                        b = MonitoringButton;
                        break;
                }
                if (b) {
                    displayObjReplacedByASV.panelString = panString;
                }
            }
        }
        //Check here before the garbage collector
        CheckAndDestroyOtherPanels(loopStart);
        //Then set the current layout asv panel
        CreatePanelFromUpperPos["asvgraph"] = loopStart;
        //Remove Curve Keys
        if (fieldPosToCurrentCurveBuffer.ContainsKey(loopStart)) {
            // Curve entries are removed only after the snapshot took them.
            fieldPosToCurrentCurveBuffer.Remove(loopStart);
        }
        if (fieldPosToCurrentCurveBuffer.ContainsKey(buttonStart)) {
            fieldPosToCurrentCurveBuffer.Remove(buttonStart);
        }

        //Create Main Panel
        if (positionToField.ContainsKey(loopStart)) {

            GraphicPanel parent = positionToField[loopStart].parentGraphicPanel;
            GameObject gameobj = new GameObject();
            gameobj.name = "ASV Graph";
            RectTransform calculationObj = gameobj.AddComponent<RectTransform>();
            calculationObj.SetParent(MainArea);
            calculationObj.localPosition = Vector3.zero;
            calculationObj.localScale = Vector3.one;
            calculationObj.localRotation = Quaternion.identity;


            calculationObj.pivot = new Vector2(0, 1);
            calculationObj.anchorMin = new Vector2(0, 1);
            calculationObj.anchorMax = new Vector2(0, 1);


            float fieldHeightScale = 1f;
            float vPosFactor = 0 * fieldHeightScale;

            calculationObj.anchoredPosition = new Vector2(parent.Area.min.x * MainArea.rect.width,
                -(parent.Area.min.y + vPosFactor * parent.Area.height) * MainArea.rect.height);

            calculationObj.sizeDelta = new Vector2(parent.Area.width * MainArea.rect.width, parent.Area.height * MainArea.rect.height * fieldHeightScale);

            MakeLungTest lungScript = gameobj.AddComponent<MakeLungTest>();
            // The graph view reuses MakeLungTest with the ASV graph prefab in its gLung slot.
            lungScript.gLung = gASVGraph;


            Button btn = gameobj.AddComponent<Button>();
            btn.onClick.RemoveAllListeners();
            btn.onClick.AddListener(() => { FieldClicked(btn); });
            buttonToField[btn] = positionToField[loopStart];

            ASVButton = btn;

            //Since activeSelf not returning any reliable value, done occasionally
            positionToField[loopStart].rt.gameObject.SetActive(false);
            positionToField[buttonStart].rt.gameObject.SetActive(false);

            return calculationObj;

        } else {
            return new RectTransform();

        }
    }
    #endregion

    #region Replace non normal panels with normal one aswell as normal with non normal ones

    /// <summary>
    /// If the selected field is the target of a whole-panel button (checked as settings,
    /// monitoring, lung, ASV), it destroys that view, shows both fields, points selectedField at
    /// the upper field and returns true. Otherwise it removes a loop or trend keyed at the selected
    /// position and returns true. It returns false for a plain field. selectedField must be
    /// non-null.
    /// </summary>
    public bool ChangeFromPanel() {
        //Possible Panels / Variables to check: SettingsButton, LungButton, ASVButton, loop, trend, MonitoringButton
        //With the checks on ifs being also indirectly waveform checks, cause this are the only options for waveform Curves
        if (SettingsButton!=null && buttonToField.ContainsKey(SettingsButton) && selectedField == buttonToField[SettingsButton]){
            // The button maps to the upper field, so intSettings is odd and intLow is the field
            // below it.
            int intSettings = buttonToField[SettingsButton].position;
            buttonToField.Remove(SettingsButton);
            int intLow = intSettings + 1;
            //go back to waveform i
            positionToField[intSettings].rt.gameObject.SetActive(true);
            positionToField[intLow].rt.gameObject.SetActive(true);
            // Selecting the upper field lets the caller place new content at the top of the freed
            // pair.
            selectedField = positionToField[intSettings];
                Destroy(SettingsButton.gameObject);
                SettingsButton = null;
            return true;
        }
        if (MonitoringButton != null && buttonToField.ContainsKey(MonitoringButton) && selectedField == buttonToField[MonitoringButton]) {
            int intMonitoring = buttonToField[MonitoringButton].position;
            buttonToField.Remove(MonitoringButton);
            int intLow = intMonitoring + 1;
            //go back to waveform i
            positionToField[intMonitoring].rt.gameObject.SetActive(true);
            positionToField[intLow].rt.gameObject.SetActive(true);
            selectedField = positionToField[intMonitoring];
                Destroy(MonitoringButton.gameObject);
                MonitoringButton = null;
            return true;
        }
        if (LungButton!=null && buttonToField.ContainsKey(LungButton) && selectedField == buttonToField[LungButton]) {
            int iLung = buttonToField[LungButton].position;
            buttonToField.Remove(LungButton);
            int iLow = iLung + 1;
            //go back to waveform i
            positionToField[iLung].rt.gameObject.SetActive(true);
            positionToField[iLow].rt.gameObject.SetActive(true);
            selectedField = positionToField[iLung];
                Destroy(LungButton.gameObject);
                LungButton = null;
            return true;
        }
        if (ASVButton != null && buttonToField.ContainsKey(ASVButton) && selectedField == buttonToField[ASVButton]) {
            int iASV = buttonToField[ASVButton].position;
            buttonToField.Remove(ASVButton);
            int iLow = iASV + 1;
            //go back to waveform i
            positionToField[iASV].rt.gameObject.SetActive(true);
            positionToField[iLow].rt.gameObject.SetActive(true);
            selectedField = positionToField[iASV];
                Destroy(ASVButton.gameObject);
                ASVButton = null;
            return true;
        }

            //Loop
        if (fieldPosToCurrentCurveBufferPair.ContainsKey(selectedField.position) && fieldPosToLoopGameObject.ContainsKey(selectedField.position)) {
            // Loops are keyed by upper position, so this matches only when the selected field is
            // the loop's upper field, which is what clicking a loop selects.
            int p1 = selectedField.position;
            int p2 = p1+1;
            positionToField[p1].rt.gameObject.SetActive(true);
            positionToField[p2].rt.gameObject.SetActive(true);
            Button btn = fieldPosToLoopGameObject[p1].GetComponent<Button>();
            if (btn != null) {
                if (buttonToField.ContainsKey(btn)) {
                    buttonToField.Remove(btn);
                }
            }
            Destroy(fieldPosToLoopGameObject[p1]);
            fieldPosToLoopGameObject.Remove(p1);
            fieldPosToCurrentCurveBufferPair.Remove(p1);

            return true;
        }

        //Trend object
        if (fieldPositionToTrendGameObject.ContainsKey(selectedField.position)) {
            // The trend's array index is removed along with its object, so it is not restored from
            // snapshots or saves.
            int p1 = selectedField.position;
            int p2 = p1 + 1;
            if (positionToField.ContainsKey(p1) && positionToField.ContainsKey(p2)) {
                positionToField[p1].rt.gameObject.SetActive(true);
                positionToField[p2].rt.gameObject.SetActive(true);
            }

            Button btn = fieldPositionToTrendGameObject[selectedField.position].GetComponent<Button>();
            if (btn != null) {
                if (buttonToField.ContainsKey(btn)) {
                    buttonToField.Remove(btn);
                }
            }
            Destroy(fieldPositionToTrendGameObject[selectedField.position]);
            fieldPositionToTrendGameObject.Remove(p1);
            fieldPositionToTrendArrayPosition.Remove(p1);

            return true;
        }
        // Nothing covered the selected field; the caller treats it as a plain half field.
        return false; // normal panel was false
    


}

#endregion

    /// <summary>
    /// Empty. Unity constructs components itself, so setup lives in the field initializers and
    /// Start.
    /// </summary>
    public LayoutManager() {
    }

    /// <summary>
    /// Snapshot of one field pair: top and bottom waveform buffers, the loop pair, a trend index
    /// where -1 means none, and a whole-panel kind name where empty means none. The predicates
    /// check each part on its own, and SendPanelToPos applies them in a fixed order.
    /// </summary>
    public class DisplayObject {
        public CurveBuffer cbTOP;
        public CurveBuffer cbBOT;
        public CurveBuffer cbHORIZONTAL;
        public CurveBuffer cbVERTICAL;
        public int trend = -1;
        public string panelString = "";

        public DisplayObject() {
        }

        public DisplayObject(CurveBuffer cbTOP, CurveBuffer cbBOT, CurveBuffer cbHORIZONTAL, CurveBuffer cbVERTICAL, int trend, string panelString) {
            this.cbTOP = cbTOP;
            this.cbBOT = cbBOT;
            this.cbHORIZONTAL = cbHORIZONTAL;
            this.cbVERTICAL = cbVERTICAL;
            this.trend = trend;
            this.panelString = panelString;
        }

        // Key tells if it is a waveform, value: 1 only top, 2 only bottom, 3 both
        public KeyValuePair<bool, int> IsWaveForm() {
            // Example: both buffers null gives (false, 0), and SendPanelToPos then tries the other
            // kinds.
            bool isWaveForm = false;
            int curves = 0;
            if (cbTOP != null && cbBOT == null) {
                isWaveForm = true;
                curves = 1;
            } else if (cbBOT != null && cbTOP == null) {
                isWaveForm = true;
                curves = 2;
            } else if (cbBOT != null && cbTOP != null) {
                isWaveForm = true;
                curves = 3;
            }
            return new KeyValuePair<bool, int>(isWaveForm, curves);
        }

        /// <summary>
        /// True when either loop buffer is set. Restoring from a saved layout requires both to be
        /// non-null.
        /// </summary>
        public bool IsLoop() {
            bool isLoop = false;
            if (cbHORIZONTAL != null || cbVERTICAL != null) {
                isLoop = true;
            }
            return isLoop;
        }

        /// <summary>
        /// Any value other than -1 counts, including 0, which is a valid array index.
        /// </summary>
        public bool isTrend() {
            bool isTrendObj = false;
            if (!trend.Equals(-1)) {
                isTrendObj = true;
            }
            return isTrendObj;
        }

        /// <summary>
        /// Any non-empty name counts, not only the four known kinds. SendPanelToPos logs names it
        /// does not recognise.
        /// </summary>
        public bool IsGraphic() {
            bool isGraphic = false;
            if (!string.IsNullOrEmpty(panelString)) {
                isGraphic = true;
            }
            return isGraphic;
        }
    }

    /// <summary>
    /// Serializable record of a button with its name and upper position.
    /// </summary>
    [System.Serializable]
    public class GraphButton {
        public Button btnObj;
        public string btnName = "";
        public int upPos;

        public GraphButton(string btnName, Button btnObj, int upPos) {
            this.btnName = btnName;
            this.btnObj = btnObj;
            this.upPos = upPos;
        }
    }

    /// <summary>
    /// Forwards the time scale to every CurveDisplay attached to a field, including fields hidden
    /// under covering objects. Loops and trends are not touched.
    /// </summary>
    public void ChangeAllFieldTimes(float nTimeScale) {
        foreach(Field f in positionToField.Values) {
            if(f!=null && f.currentCD != null) {
                f.currentCD.ChangeTimeScale(nTimeScale);
            }
        }
    }

    /// <summary>
    /// Pairs a render texture with the Texture2D it is copied into, under the curve id used by
    /// CopyRenderToTarget.
    /// </summary>
    [System.Serializable]
    public class TexturesDuo {
        public RenderTexture rend;
        public Texture2D targetTexture;
        public int id;

        public TexturesDuo(RenderTexture rend, Texture2D targetTexture, int id) {
            this.rend = rend;
            this.targetTexture = targetTexture;
            this.id = id;
        }
    }

    //Returns for the two half curves positions in a boolean Array whether a curve is displayed there
    public bool[] GetHalfCurvesPositions() {
        // Scans positions 1 to Count in order and stops at the first field with a curve. Positions
        // 1 to 4 set the first flag and later ones set the second, so at most one flag is true.
        // Example: curves at 2 and 6 give {true, false}; a curve only at 6 gives {false, true}.
        bool bCase1 = false;
        bool bCase2 = false;
        // Relies on positionToField having keys 1 to Count with no gaps, as CreateLayout numbers
        // them. A gap would throw on the indexer.
        for(int i=1; i<=positionToField.Count;i++) {
            if(positionToField[i].currentCD != null){
                if (i.Equals(1) || i.Equals(2) || i.Equals(3) || i.Equals(4)) {
                    bCase1 = true;
                    break;
                } else {
                    bCase2 = true;
                    break;
                }
            }
        }
        return new bool[] { bCase1, bCase2 };
    }
}
