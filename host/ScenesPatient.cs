// Scene 2, the patient part: the patient settings (resistance, compliance, effort, activity) in the
// standby menu ("initial") and in the patient tab shown while ventilating ("scene"), the scenario
// player with its scenario and chapter lists, and the scenario catalogue.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Builds the patient controls in a fixed order. The shared singletons come first because later
    /// builders read s_bugReport and the message. s_paramRows is reset before the three row
    /// builders because AddParamRow appends to it. The wiring loop runs only after resistance,
    /// compliance and effort exist, so all six rows (two per builder) get all three updaters. The
    /// compliance editor and the activity switch add no rows, so they are left out of that loop.
    /// </summary>
    static void BuildPatient(Transform canvas)
    {
        // The translation table is made only when none is found, so running this build again does
        // not add a second one.
        if (Object.FindObjectOfType<GUITranslationTable>() == null)
            Add<GUITranslationTable>("GUITranslationTable");
        // s_bugReport must be set here, before BuildResistance, BuildComplianceEditor and
        // BuildScenarios pass it on. An existing BugReport is reused; otherwise a new one is made
        // on the canvas.
        s_bugReport = Object.FindObjectOfType<BugReport>() ?? Add<BugReport>("BugReport", canvas);
        UserMessage message = Object.FindObjectOfType<UserMessage>();
        if (message == null)
        {
            // Only a newly made UserMessage gets a message box. An existing one keeps the text it
            // already has.
            message = Add<UserMessage>("UserMessage", canvas);
            message.myText = AddMessageBox(message.transform);
        }

        // The standby menu and patient tab are reused when the canvas already has a child of that
        // name, and made otherwise.
        Transform standbyMenu = canvas.Find("StandbyMenu") ?? Add("StandbyMenu", canvas).transform;
        Transform patientTab = canvas.Find("PatientTab") ?? Add("PatientTab", canvas).transform;
        // Each tab gets its own fresh PatientSettings holder. Every builder below adds one copy of
        // its control to each, so the standby copy ("initial") and the ventilating copy ("scene")
        // mirror each other.
        Transform initial = Add("PatientSettings", standbyMenu).transform;
        Transform scene = Add("PatientSettings", patientTab).transform;
        // The updaters, editor, activity switch and debug speed row hang here, apart from either
        // tab, so one component can drive both copies of a control.
        Transform updaters = Add("PatientUpdaters", canvas).transform;

        // The list is made anew on each build and filled by AddParamRow. If it were still null
        // when a row builder ran, Add would throw.
        s_paramRows = new List<ModifyCustomModeParamDirect>();
        ResistanceUpdater resistance = BuildResistance(initial, scene, updaters);
        ComplianceUpdater compliance = BuildCompliance(initial, scene, updaters);
        BuildComplianceEditor(initial, scene, updaters);
        PatientEffortUpdater effort = BuildEffort(initial, scene, updaters);
        // each row holds all three updaters, as the scene's rows do
        foreach (ModifyCustomModeParamDirect row in s_paramRows)
            row.Set("ref_resistanceUpdater", resistance).Set("ref_complianceUpdater", compliance).Set("ref_effortUpdater", effort);
        // Activity, the debug values and the scenarios need none of the three updaters, so they
        // come after the wiring loop.
        BuildActivity(initial, scene, updaters);
        BuildDebugValues(canvas);
        BuildScenarios(canvas, message);
    }

    /// <summary>
    /// Shared by the builders of this class, and set in BuildPatient before any of them run.
    /// </summary>
    static BugReport s_bugReport;
    /// <summary>
    /// Collects the custom-setting component of every row AddParamRow makes, so BuildPatient can
    /// give each one the three updaters afterwards.
    /// </summary>
    static List<ModifyCustomModeParamDirect> s_paramRows;

    /// <summary>Child 0 of a message holder: the box that shows, with its text.</summary>
    static Text AddMessageBox(Transform holder)
    {
        // The box is inactive when made. The returned Text is its child, so a caller can set the
        // text while the box stays hidden until something activates it.
        GameObject box = Add("Message", holder);
        Text text = Add<Text>("Text", box.transform);
        box.SetActive(false);
        return text;
    }

    /// <summary>A row of a custom patient setting: label, value text, slider (fill, handle, ghost handle), minus and plus.</summary>
    class ParamRow
    {
        /// <summary>
        /// The custom-setting component that sits on the slider's object and handles this row's
        /// value changes and button presses.
        /// </summary>
        public ModifyCustomModeParamDirect param;
        public Slider slider;
        public Text value;
        public SliderVirtualValue virtualValue;
        public GameObject handle, ghostHandle, blocker;
        public Image fill;
    }

    /// <summary>
    /// min, max and increment go to the custom-setting component, while sliderMin and sliderMax set
    /// the slider itself; the two ranges can differ. Compliance, for example, passes 0.3 to 2 with
    /// step 0.05 for the setting but -50 to 50 for the slider. flag names a bool field to set true,
    /// or is null for none. Each row's component is appended to s_paramRows.
    /// </summary>
    static ParamRow AddParamRow(Transform parent, string name, ModifyCustomModeParamDirect.CustomModifiableParams id,
        string flag, float min, float max, float increment, string format, float sliderMin, float sliderMax, bool wholeNumbers)
    {
        var row = new ParamRow();
        Transform t = Add(name, parent).transform;
        Add<Text>("Label", t).text = name;
        row.value = Add<Text>("Value", t);
        row.virtualValue = Add<SliderVirtualValue>("VirtualValue", t);
        // The virtual value is given the row's real value text, and on the next line a Text of its
        // own on its own object, so the two texts are separate.
        row.virtualValue.Set("txt_realValue", row.value);
        Text virtualText = row.virtualValue.gameObject.AddComponent<Text>();
        row.slider = Add<Slider>("Slider", t);
        row.slider.minValue = sliderMin;
        row.slider.maxValue = sliderMax;
        row.slider.wholeNumbers = wholeNumbers;
        row.fill = Add<Image>("Fill", row.slider.transform);
        row.handle = Add("Handle", row.slider.transform);
        row.ghostHandle = Add("GhostHandle", row.slider.transform);
        // The ghost handle starts hidden. The updaters receive it through SetUpdaterRows.
        row.ghostHandle.SetActive(false);
        // Linking the fill and handle to the slider lets the slider move them itself. The cast
        // needs the handle's transform to be a RectTransform; a plain Transform would throw
        // InvalidCastException.
        row.slider.fillRect = row.fill.rectTransform;
        row.slider.handleRect = (RectTransform)row.handle.transform;
        // Each row has its own blocker, which starts hidden. SetUpdaterRows hands it to the
        // updater as the loading blocker for that tab.
        row.blocker = Add("LoadingBlocker", t);
        Add<Text>("Text", row.blocker.transform);
        row.blocker.SetActive(false);

        row.param = row.slider.gameObject.AddComponent<ModifyCustomModeParamDirect>();
        row.param.myModifiableParam = id;
        row.param.mySlider = row.slider;
        row.param.currentValText = row.value;
        row.param.minValText = Add<Text>("Min", t);
        row.param.maxValText = Add<Text>("Max", t);
        // The range labels show the slider's range, not min and max. For compliance they would
        // read "-50" and "50", which BuildCompliance then overwrites with percent texts.
        row.param.minValText.text = sliderMin.ToString();
        row.param.maxValText.text = sliderMax.ToString();
        row.param.min = min;
        row.param.max = max;
        row.param.fIncrement = increment;
        row.param.currentValFormat = format;
        // A null flag leaves every flag at its default. The three row builders each pass their own
        // flag name.
        if (flag != null) row.param.Set(flag, true);
        s_paramRows.Add(row.param);
        ModifyCustomModeParamDirect p = row.param;
        // Dragging calls OnValueChanged on every slider change. Releasing calls OnValueChangeEnded
        // through the SliderExtension's onUp list. Its onDown list is given empty, so pressing
        // alone triggers nothing here.
        row.slider.onValueChanged.AddListener(p.OnValueChanged);
        UnityEngine.Events.UnityEvent release = new UnityEngine.Events.UnityEvent();
        release.AddListener(p.OnValueChangeEnded);
        row.slider.gameObject.AddComponent<SliderExtension>().Set("onUp", new[] { release }).Set("onDown", new UnityEngine.Events.UnityEvent[0]);
        // The minus and plus buttons step the value through the same component, using its
        // increment.
        AddButton("Minus", t, p.Decrease);
        AddButton("Plus", t, p.Increase);
        return row;
    }

    /// <summary>
    /// a must be the standby row and b the scene row, because each a field is stored under an
    /// "initial" or plain name and each b field under a "scene" name. Swapping the arguments would
    /// swap the two tabs in the updater.
    /// </summary>
    static void SetUpdaterRows(Component updater, ParamRow a, ParamRow b)
    {
        updater.Set("go_initial_loadingBlocker", a.blocker).Set("go_scene_loadingBlocker", b.blocker)
            .Set("sli_initial_slider", a.slider).Set("sli_scene_slider", b.slider)
            .Set("ref_initial", a.param).Set("ref_scene", b.param)
            .Set("go_sliderHandle", a.handle).Set("go_sceneSliderHandle", b.handle)
            .Set("go_sliderGhostHandle", a.ghostHandle).Set("go_sceneSliderGhostHandle", b.ghostHandle)
            .Set("img_sliderFill", a.fill).Set("img_sceneSliderFill", b.fill);
    }

    /// <summary>
    /// Both resistance rows get the same setting: 5 to 50 in steps of 5, whole numbers, with a
    /// slider of the same range. That gives ten positions, 5, 10, … 50. The updater is bound to
    /// keys R, Up and Down.
    /// </summary>
    static ResistanceUpdater BuildResistance(Transform initial, Transform scene, Transform updaters)
    {
        var id = ModifyCustomModeParamDirect.CustomModifiableParams.r_mech;
        ParamRow a = AddParamRow(initial, "Resistance", id, "b_isResistance", 5, 50, 5, "0", 5, 50, true);
        ParamRow b = AddParamRow(scene, "Resistance", id, "b_isResistance", 5, 50, 5, "0", 5, 50, true);
        ResistanceUpdater updater = Add<ResistanceUpdater>("ResistanceUpdater", updaters);
        SetUpdaterRows(updater, a, b);
        updater.Set("txt_initial_value", a.value).Set("txt_scene_value", b.value)
            .Set("ref_sliderVirtValue", a.virtualValue).Set("ref_sceneSliderVirtValue", b.virtualValue)
            .Set("key_base", KeyCode.R).Set("key_increase", KeyCode.UpArrow).Set("key_decrease", KeyCode.DownArrow);
        updater.Set("ref_bugReport", s_bugReport);
        // Only the scene row is flagged as a scene setting. The standby row keeps the default,
        // which is how the two otherwise identical rows are told apart.
        b.param.Set("b_isSceneSetting", true);
        return updater;
    }

    /// <summary>
    /// The compliance setting runs from 0.3 to 2 in steps of 0.05. The slider, though, runs from
    /// -50 to 50 in whole numbers and is labelled in percent. The updater gets its own text fields
    /// for the value and the range labels, and is bound to keys C, Up and Down.
    /// </summary>
    static ComplianceUpdater BuildCompliance(Transform initial, Transform scene, Transform updaters)
    {
        var id = ModifyCustomModeParamDirect.CustomModifiableParams.frc_mod;
        ParamRow a = AddParamRow(initial, "Compliance", id, "b_isCompliance", 0.3f, 2f, 0.05f, "0", -50, 50, true);
        ParamRow b = AddParamRow(scene, "Compliance", id, "b_isCompliance", 0.3f, 2f, 0.05f, "0", -50, 50, true);
        // Both value texts start at "+0%", matching the middle of the -50 to 50 slider.
        a.value.text = b.value.text = "+0%";
        ComplianceUpdater updater = Add<ComplianceUpdater>("ComplianceUpdater", updaters);
        SetUpdaterRows(updater, a, b);
        // These labels were first set by AddParamRow from the slider range, and are replaced here
        // with percent texts.
        Text aMin = a.param.minValText, aMax = a.param.maxValText, bMin = b.param.minValText, bMax = b.param.maxValText;
        aMin.text = bMin.text = "-50%";
        aMax.text = bMax.text = "+50%";
        // The Cstat texts go on the row object itself, the slider's parent, beside the row's other
        // texts.
        updater.Set("txt_initial_valText", Add<Text>("Cstat", a.slider.transform.parent)).Set("txt_scene_valText", Add<Text>("Cstat", b.slider.transform.parent))
            .Set("txt_initial_minValText", aMin).Set("txt_initial_maxValText", aMax)
            .Set("txt_scene_minValText", bMin).Set("txt_scene_maxValText", bMax)
            .Set("txt_initial_loadingMsg", a.blocker.GetComponentInChildren<Text>(true))
            .Set("ref_sliderVirtValue", a.virtualValue).Set("ref_sceneSliderVirtValue", b.virtualValue)
            .Set("key_base", KeyCode.C).Set("key_increase", KeyCode.UpArrow).Set("key_decrease", KeyCode.DownArrow);
        b.param.Set("b_isSceneSetting", true);
        return updater;
    }

    /// <summary>The compliance editor: a percent slider with plus and minus on each tab.</summary>
    static void BuildComplianceEditor(Transform initial, Transform scene, Transform updaters)
    {
        ComplianceEditor editor = Add<ComplianceEditor>("ComplianceEditor", updaters);
        // Since C# 5, each foreach iteration has its own isScene. The lambdas below therefore pass
        // false for the standby copy's buttons and true for the scene copy's.
        foreach (bool isScene in new[] { false, true })
        {
            string pre = isScene ? "_scene" : "";
            Transform t = Add("ComplianceEditor", isScene ? scene : initial).transform;
            Text value = Add<Text>("Value", t);
            Text virtualValue = Add<Text>("VirtualValue", t);
            // The virtual value text starts hidden, and only its reference is handed to the
            // editor.
            virtualValue.gameObject.SetActive(false);
            Text percent = Add<Text>("Percent", t);
            Text min = Add<Text>("Min", t);
            Text max = Add<Text>("Max", t);
            min.text = "-50%";
            max.text = "+50%";
            Slider slider = Add<Slider>("Slider", t);
            slider.minValue = -50;
            slider.maxValue = 50;
            slider.wholeNumbers = true;
            GameObject handle = Add("Handle", slider.transform);
            GameObject ghost = Add("GhostHandle", slider.transform);
            ghost.SetActive(false);
            slider.handleRect = (RectTransform)handle.transform;
            GameObject blocker = Add("Blocker", t);
            // Both the blocker and the waiting blocker start hidden. The editor receives them as
            // go_blocker and go_blockerWait, with the suffix for each tab.
            blocker.SetActive(false);
            GameObject blockerWait = Add("BlockerWait", t);
            Add<Text>("Text", blockerWait.transform).text = "custom_param_update_standby";
            blockerWait.SetActive(false);
            editor.Set("txt" + pre + "_curValue", value).Set("txt" + pre + "_curVirtualValue", virtualValue)
                .Set("txt" + pre + "_curPercentValue", percent).Set("txt" + pre + "_minSliderValue", min)
                .Set("txt" + pre + "_maxSliderValue", max).Set("sli" + pre + "_mySlider", slider)
                .Set("go" + pre + "_sliHandle", handle).Set("go" + pre + "_sliGhostHandle", ghost)
                .Set("go" + pre + "_blocker", blocker).Set("go" + pre + "_blockerWait", blockerWait);
            // Each tab's slider reports to its own handler, so the editor can tell which copy was
            // moved.
            if (isScene) slider.onValueChanged.AddListener(editor.OnSlider_Changing_Scene);
            else slider.onValueChanged.AddListener(editor.OnSlider_Changing);
            AddButton("Minus", t, () => editor.OnClick_Minus(isScene));
            AddButton("Plus", t, () => editor.OnClick_Plus(isScene));
        }
        // Each step is a separate field: +5 up, -5 down. On the whole-number slider from -50 to
        // 50, going from 0 to +50 takes ten plus presses. The editor is bound to keys E, Up and
        // Down.
        editor.Set("str_virtValueFormat", "0").Set("f_increaseIncrement", 5f).Set("f_decreaseIncrement", -5f)
            .Set("f_delayBeforeApply", 2f).Set("f_stepTime", 2f).Set("ref_bugReport", s_bugReport)
            .Set("key_base", KeyCode.E).Set("key_increase", KeyCode.UpArrow).Set("key_decrease", KeyCode.DownArrow);
    }

    /// <summary>
    /// Effort runs from 0 to 10 in steps of 1, and the slider uses the same range. Each row also
    /// gets a PatientRate object and a Passive text on its row object.
    /// </summary>
    static PatientEffortUpdater BuildEffort(Transform initial, Transform scene, Transform updaters)
    {
        var id = ModifyCustomModeParamDirect.CustomModifiableParams.pt_motiv;
        ParamRow a = AddParamRow(initial, "Effort", id, "b_isPatientEffort", 0, 10, 1, "0", 0, 10, true);
        ParamRow b = AddParamRow(scene, "Effort", id, "b_isPatientEffort", 0, 10, 1, "0", 0, 10, true);
        PatientEffortUpdater updater = Add<PatientEffortUpdater>("PatientEffortUpdater", updaters);
        SetUpdaterRows(updater, a, b);
        GameObject aRate = Add("PatientRate", a.slider.transform.parent), bRate = Add("PatientRate", b.slider.transform.parent);
        updater.Set("go_initial_patientRate", aRate).Set("go_scene_patientRate", bRate)
            .Set("txt_initial_passive", Add<Text>("Passive", a.slider.transform.parent))
            .Set("txt_scene_passive", Add<Text>("Passive", b.slider.transform.parent));
        // Each custom-setting component gets its own tab's rate object, while the updater holds
        // both of them. Only the scene row is flagged as a scene setting.
        a.param.Set("go_patientRate", aRate);
        b.param.Set("go_patientRate", bRate).Set("b_isSceneSetting", true);
        return updater;
    }

    /// <summary>
    /// Builds one step of an activity change. When timeThreshold is reached, pt_motiv and otis_mod
    /// are set to the given values. The two arrays are paired by index, so ptMotiv belongs with
    /// pt_motiv and otis with otis_mod.
    /// </summary>
    static PatientActivitySwitch.UpdateTick Tick(int time, float ptMotiv, float otis)
    {
        return new PatientActivitySwitch.UpdateTick
        {
            timeThreshold = time,
            valuesToEdit = new[] { ModifyCustomModeParamDirect.CustomModifiableParams.pt_motiv, ModifyCustomModeParamDirect.CustomModifiableParams.otis_mod },
            values = new[] { ptMotiv, otis },
        };
    }

    /// <summary>
    /// Builds one PatientActivitySwitch with a copy of its controls on each tab. Field names get a
    /// "_scene" suffix for the scene copy. Each copy's Active and Passive buttons call SwitchTo
    /// with "active" or "passive".
    /// </summary>
    static void BuildActivity(Transform initial, Transform scene, Transform updaters)
    {
        PatientActivitySwitch activity = Add<PatientActivitySwitch>("PatientActivitySwitch", updaters);
        foreach (bool isScene in new[] { false, true })
        {
            string post = isScene ? "_scene" : "";
            Transform t = Add("Activity", isScene ? scene : initial).transform;
            Button active = AddButton("Active", t, () => activity.SwitchTo("active"));
            Button passive = AddButton("Passive", t, () => activity.SwitchTo("passive"));
            // The passive button starts non-interactable on both copies, so at first only the
            // active button can be pressed.
            passive.interactable = false;
            GameObject blocker = Add("LoadingBlocker", t);
            blocker.SetActive(false);
            activity.Set("go_loadingBlocker" + post, blocker).Set("btn_active" + post, active).Set("btn_passive" + post, passive)
                .Set("txt_secondsRemaining" + post, Add<Text>("SecondsRemaining", blocker.transform))
                .Set("txt_currentStatus" + post, Add<Text>("Status", t))
                .Set("txt_metabolicRate" + post, Add<Text>("MetabolicRate", t));
        }
        // Going from passive to active sets pt_motiv to 1, 3 and then 5 at thresholds 0, 10 and
        // 20, and otis_mod to 0.5, 0.8 and 1. Going back sets pt_motiv to 3, 1 and then 0, with
        // otis_mod held at 1. All these values lie inside the 0 to 10 effort range.
        activity.Set("list_passiveToActive", new List<PatientActivitySwitch.UpdateTick> { Tick(0, 1, 0.5f), Tick(10, 3, 0.8f), Tick(20, 5, 1f) })
            .Set("list_activeToPassive", new List<PatientActivitySwitch.UpdateTick> { Tick(0, 3, 1f), Tick(10, 1, 1f), Tick(20, 0, 1f) })
            .Set("key_base", KeyCode.A).Set("key_increase", KeyCode.UpArrow).Set("key_decrease", KeyCode.DownArrow);

        // the debug row of the switch speed
        Transform debug = Add("ActivitySpeed", updaters).transform;
        // The speed row holds the same switch instance built above. Its Confirm button calls
        // ConfirmValue.
        CustomDebugParam_PatientActivity speed = debug.gameObject.AddComponent<CustomDebugParam_PatientActivity>();
        speed.ref_patientActivitySwitch = activity;
        speed.txt_value = Add<Text>("Value", debug);
        speed.if_value = Add<InputField>("Input", debug);
        AddButton("Confirm", debug, speed.ConfirmValue);
    }

    /// <summary>The debug rows: each shows a patient setting and takes a new value.</summary>
    static void BuildDebugValues(Transform canvas)
    {
        Transform panel = Add("DebugValues", canvas).transform;
        foreach (string key in new[] { "r_mech", "frc_mod", "pt_motiv", "otis_mod", "rc_mod", "xm" })
        {
            Transform t = Add(key, panel).transform;
            DebugValue value = Add<DebugValue>("Value", t);
            value.gameObject.AddComponent<Text>();
            InputField input = Add<InputField>("Input", t);
            value.Set("str_modToDebug", key).Set("txt_input", input).Set("txt_titleText", Add<Text>("Title", t));
            // onEndEdit passes the entered string to AdjustValue once editing ends, not on every
            // keystroke.
            input.onEndEdit.AddListener(value.AdjustValue);
        }
    }

    /// <summary>A list of a CreateScrollList: its content, its entry template and the radio manager that reports the clicked index.</summary>
    static CreateScrollList AddScrollList(string name, Transform parent, GameObject listener, string message, Transform templates, bool withChapter)
    {
        CreateScrollList list = Add<CreateScrollList>(name, parent);
        RadioManagerActivables radio = list.gameObject.AddComponent<RadioManagerActivables>();
        radio.Listener = listener;
        radio.Message = message;
        list.itemList = new List<Item>();
        list.contentPanel = Add("Content", list.transform).transform;

        GameObject entry = Add(name + "Entry", templates);
        Button button = entry.AddComponent<Button>();
        Image image = entry.AddComponent<Image>();
        button.targetGraphic = image;
        ElementButton element = entry.AddComponent<ElementButton>();
        element.readThisName = Add<Text>("Text", entry.transform);
        element.myImage = image;
        element.myScrollList = list;
        ScenarioActiveButton active = entry.AddComponent<ScenarioActiveButton>();
        // Only the entry text changes colour: white when inactive, green when activated. Both
        // sprites and the list's active sprite are null.
        active.graphicsToColorChange = new MaskableGraphic[] { element.readThisName };
        active.cInactiveColor = Color.white;
        active.cActivatedColor = Color.green;
        active.iSpriteChange = image;
        if (withChapter)
        {
            ChangeScenarioChapter chapter = entry.AddComponent<ChangeScenarioChapter>();
            chapter.myChap = new Chapter();
        }
        active.parentRadioButtonManager = radio;
        active.sInactiveSprite = active.sActiveSprite = null;
        list.sampleElementButton = list.hiddenFirstElementButton = entry;
        list.activeSprite = null;
        return list;
    }

    static Sprite NamedSprite(string name)
    {
        // Makes a 1×1 sprite with no texture whose name is its only distinguishing data.
        // BuildScenarios uses it for the male and female sprites.
        Sprite sprite = Sprite.Create(null, new Rect(0, 0, 1, 1), Vector2.zero);
        sprite.name = name;
        return sprite;
    }

    /// <summary>
    /// Builds the scenario panel: the player and its GUI manager, the scenario and chapter lists,
    /// the chapter and run controls, the scenario buttons that are made once a scene is loaded, the
    /// messages, the gender image, the patient info panel, and finally the catalogue.
    /// </summary>
    static void BuildScenarios(Transform canvas, UserMessage message)
    {
        Transform panel = Add("Scenarios", canvas).transform;
        Transform templates = Add("Templates", panel).transform;
        // The holder is deactivated so the templates placed under it stay hidden. These are the
        // list entries, the note field, and the catalogue header and entry.
        templates.gameObject.SetActive(false);

        DummyScenarioImplementor player = Add<DummyScenarioImplementor>("ScenarioPlayer", panel);
        ScenarioGUIManager gui = Add<ScenarioGUIManager>("ScenarioGUI", panel);
        player.Set("ref_bugReport", s_bugReport);
        gui.myDummyScenarioImplementor = player;
        gui.CustomScenarioKeysToTranslate = new List<string>();
        // The scenario list reports the clicked index to the GUI manager as SetScenarioIndex, and
        // the chapter list does the same as SetChapterIndex. Each radio manager is read back from
        // its own list object, where AddScrollList put it.
        gui.ScenarioScrollView = AddScrollList("ScenarioList", panel, gui.gameObject, "SetScenarioIndex", templates, false);
        gui.ScenarioRMA = gui.ScenarioScrollView.GetComponent<RadioManagerActivables>();
        gui.ChapterScrollView = AddScrollList("ChapterList", panel, gui.gameObject, "SetChapterIndex", templates, true);
        gui.ChapterRMA = gui.ChapterScrollView.GetComponent<RadioManagerActivables>();
        gui.currentChapterText = Add<Text>("CurrentChapter", panel);
        gui.currentChapterTimeText = Add<Text>("CurrentChapterTime", panel);

        AddButton("PreviousChapter", panel, gui.LastChapter);
        AddButton("NextChapter", panel, gui.NextChapter);
        AddButton("ToggleProgression", panel, gui.ToggleScenarioProgression);
        PlayRunStopScenario prs = Add<PlayRunStopScenario>("PlayRunStop", panel);
        prs.myDummy = player;
        // All three buttons call the same method, each with its own index: 0 for Run, 1 for Pause,
        // 2 for Stop.
        AddButton("Run", prs.transform, () => prs.ChangeToPlaySwapOrRun(0));
        AddButton("Pause", prs.transform, () => prs.ChangeToPlaySwapOrRun(1));
        AddButton("Stop", prs.transform, () => prs.ChangeToPlaySwapOrRun(2));

        // one button per scenario of the program's patient model (made in VentilatorLogic's Awake, so
        // once the scene is loaded), chosen by its key; the current scenario's button is disabled
        Transform keys = Add("ScenarioButtons", panel).transform;
        // The handler removes itself first, so the buttons are made only on the first sceneLoaded
        // after this build. If no scene loads afterwards, no buttons are made. The key is copied
        // into a local because the for loop's i is a single shared variable, so every lambda
        // capturing it would see its last value.
        void AddButtons(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode mode)
        {
            UnityEngine.SceneManagement.SceneManager.sceneLoaded -= AddButtons;
            List<string> names = player.GetScenarioKeys();
            for (int i = 0; i < names.Count; i++)
            {
                string key = names[i];
                Button b = AddButton("ScenarioButton" + i, keys, () => gui.SetScenarioIndexByKey(key));
                b.GetComponentInChildren<Text>().text = key;
                CheckButtonForScenarioNum check = b.gameObject.AddComponent<CheckButtonForScenarioNum>();
                // Each check component gets both the key and its index in the key list, for
                // example index 0 for the first key returned.
                check.Key = key;
                check.MyScenarioIndex = i;
            }
        }
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += AddButtons;
        Add<DefaultScenarioOnClick>("DefaultScenario", panel).SceneScenarioImplementor = player;

        // Chapter change messages go to the main UserMessage passed in from BuildPatient. The
        // scenario canvas holder gets its own new message box.
        ChapterChangeMessage chapterMessage = Add<ChapterChangeMessage>("ChapterMessage", panel);
        chapterMessage.myUM = message;
        UserMessage_ScenarioCanvasHolder canvasMessage = Add<UserMessage_ScenarioCanvasHolder>("ScenarioCanvasMessage", panel);
        canvasMessage.myText = AddMessageBox(canvasMessage.transform);

        SetGenderSprite gender = Add<SetGenderSprite>("PatientGender", panel);
        gender.gameObject.AddComponent<Image>();
        gender.MaleSprite = NamedSprite("Male");
        gender.FemaleSprite = NamedSprite("Female");

        // the patient info panel: opened by its button, closed by a scenario change or its close button
        PatientInfoEventSender sender = Add<PatientInfoEventSender>("PatientInfoButton", panel);
        // The info button opens the panel through the sender. The Close button inside the view
        // calls the same sender's deactivate method.
        Button infoButton = sender.gameObject.AddComponent<Button>();
        infoButton.onClick.AddListener(sender.TrigPatientInfo);
        PatientInfoEventCatch infoCatch = Add<PatientInfoEventCatch>("PatientInfo", panel);
        infoCatch.PatientInfoView = Add("PatientInfoView", infoCatch.transform);
        AddButton("Close", infoCatch.PatientInfoView.transform, sender.TrigDeActivatePatientInfo);
        Transform notes = Add("Notes", infoCatch.PatientInfoView.transform).transform;
        Add<Text>("Header", notes).text = "Notes";
        // Each click on the AddNote button instantiates the hidden Note input field template under
        // the Notes holder.
        CreateContentItemFromPrefab addNote = Add<CreateContentItemFromPrefab>("AddNote", infoCatch.PatientInfoView.transform);
        addNote.Parent = notes;
        addNote.childPrefab = Add<InputField>("Note", templates).gameObject;
        addNote.gameObject.AddComponent<Button>().onClick.AddListener(addNote.InstantiateChild);
        // The view is hidden only after its children are added, so it starts closed.
        infoCatch.PatientInfoView.SetActive(false);

        BuildCatalogue(panel, templates, gui);
    }

    /// <summary>
    /// Builds the catalogue: a hidden, non-interactable open button with no action, handled by a
    /// ScenarioModeEnabler with a one-unit cooldown; a header template and an entry template under
    /// the hidden templates; and a description panel. The ScenarioModeManager is then given all of
    /// these together with the GUI manager.
    /// </summary>
    static void BuildCatalogue(Transform panel, Transform templates, ScenarioGUIManager gui)
    {
        Transform catalogueButtons = Add("ScenarioMode", panel).transform;
        Button open = AddButton("OpenCatalogue", catalogueButtons, null);
        open.gameObject.SetActive(false);
        open.interactable = false;
        ScenarioModeEnabler enabler = catalogueButtons.gameObject.AddComponent<ScenarioModeEnabler>();
        enabler.Set("btn_myButton", open).Set("f_cooldown", 1f);

        ScenarioModeManager catalogue = Add<ScenarioModeManager>("ScenarioCatalogue", panel);
        Transform content = Add("Content", catalogue.transform).transform;

        ScenarioHeader header = Add<ScenarioHeader>("ScenarioHeader", templates);
        Button main = header.gameObject.AddComponent<Button>();
        header.Set("txt_header", Add<Text>("Text", header.transform)).Set("btn_mainButton", main)
            .Set("go_foldin", Add("FoldIn", header.transform)).Set("go_foldout", Add("FoldOut", header.transform));

        ScenarioEntry entry = Add<ScenarioEntry>("ScenarioEntry", templates);
        GameObject loading = Add("Loading", entry.transform);
        loading.SetActive(false);
        // The loading object and the test image both start hidden inside each entry made from the
        // template.
        Image test = Add<Image>("Test", entry.transform);
        test.gameObject.SetActive(false);
        // An entry's main Image doubles as its selection image, using white for normal and cyan
        // for selected.
        entry.Set("txt_title", Add<Text>("Title", entry.transform)).Set("txt_subtitle", Add<Text>("Subtitle", entry.transform))
            .Set("btn_description", AddButton("Description", entry.transform, null)).Set("btn_play", AddButton("Play", entry.transform, null))
            .Set("btn_download", AddButton("Download", entry.transform, null)).Set("btn_update", AddButton("Update", entry.transform, null))
            .Set("go_loading", loading).Set("img_selected", entry.gameObject.AddComponent<Image>()).Set("img_test", test)
            .Set("col_normal", Color.white).Set("col_selected", Color.cyan);

        Transform description = Add("Description", catalogue.transform).transform;
        SetScenarioText text = description.gameObject.AddComponent<SetScenarioText>();
        text.TitleText = Add<Text>("Title", description);
        text.ScenarioText = Add<Text>("Text", description);
        // Both TEMP asset fields are left null, and no title or description asset is given here.
        text.scenarioTextTITLEAssetTEMP = null;
        text.scenarioTextDESCRIPTIONAssetTEMP = null;

        catalogue.Set("tra_content", content).Set("ref_headerPrefab", header).Set("ref_entryPrefab", entry)
            .Set("ref_scenarioGUIManager", gui).Set("go_description", description.gameObject)
            .Set("ref_scenarioText", text)
            .Set("txt_descSubtitle", Add<Text>("Subtitle", description)).Set("txt_descVersion", Add<Text>("Version", description))
            .Set("txt_descAuthor", Add<Text>("Author", description)).Set("txt_descAccessLevel", Add<Text>("AccessLevel", description))
            .Set("txt_descPatchNotes", Add<Text>("PatchNotes", description));
    }
}
