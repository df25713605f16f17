// Scene 2, modes and controls: the mode window (preview of a mode and its controls, confirm, cancel),
// the controls of the active mode with the hot-control editor, the apnea backup, the hold and P/V tool
// buttons, and the weaning display (vent status with its percent sliders).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using VentBackend;

public static partial class Scenes
{
    /// <summary>The modes on the mode window, in its order.</summary>
    static readonly string[] ModeButtons = { "APVcmv", "APVsimv", "(S)CMV", "SIMV", "PCV+", "PSIMV+", "SPONT", "DuoPAP", "APRV", "ASV", "NIV", "NIV-ST" };

    /// <summary>
    /// The parameter buttons: unity ID, unit label id and the modes that show the button, as the bit
    /// mask of VentModeID (the masks of the variants' setting tables).
    /// </summary>
    static readonly (string id, string unit, uint modes)[] ControlButtons =
    {
        ("Oxygen", "LM_LanguageID_Label_PtUnitPercent", 32766u),
        ("PEEP", "LM_LanguageID_Label_PtUnitPressurecmH20", 30718u),
        ("Pcontrol", "LM_LanguageID_Label_PtUnitPressurecmH20", 4u | 24592u),
        ("Psupport", "LM_LanguageID_Label_PtUnitPressurecmH20", 13480u),
        ("Rate", "LM_LanguageID_Label_PtUnitRate", 32766u),
        ("VT", "LM_LanguageID_Label_PtUnitml", 202u),
        ("TI", "LM_LanguageID_Label_PtUnitSeconds", 24798u),
        ("I_2_E", "", 78u),
        ("Peak_flow", "LM_LanguageID_Label_PtUnitFlow", 10u),
        ("Tip", "LM_LanguageID_Label_PtUnitSeconds", 10u),
        ("Percent_MinVol", "LM_LanguageID_Label_PtUnitPercent", 768u),
        ("Pasvlimit", "LM_LanguageID_Label_PtUnitPressurecmH20", 768u),
        ("Phigh_APRV", "LM_LanguageID_Label_PtUnitPressurecmH20", 2048u),
        ("Plow APRV", "LM_LanguageID_Label_PtUnitPressurecmH20", 2048u),
        ("T_high", "LM_LanguageID_Label_PtUnitSeconds", 3072u),
        ("T_low", "LM_LanguageID_Label_PtUnitSeconds", 2048u),
        ("Phigh_DuoPAP", "LM_LanguageID_Label_PtUnitPressurecmH20", 1024u),
        ("P_trigger", "LM_LanguageID_Label_PtUnitPressurecmH20", 32766u),
        ("ETS", "LM_LanguageID_Label_PtUnitPercent", 30648u),
        ("PetCO2_high", "LM_LanguageID_Label_PtUnitmmHg", 32766u),
        ("Apnea_time", "LM_LanguageID_Label_PtUnitSeconds", 32766u),
    };

    /// <summary>
    /// Maps a parameter's ID to the language ID of its caption. Phigh_APRV and Phigh_DuoPAP share
    /// one caption. Any other ID is returned as it is, so "Ramp_speed", "Tpause" and "Gender" are
    /// their own captions.
    /// </summary>
    static string CaptionId(string unityId)
    {
        switch (unityId)
        {
            case "Oxygen": return "LM_LanguageID_Label_PtCapOxygen";
            case "PEEP": return "LM_LanguageID_Label_PtCapPEEPCPAP";
            case "Pcontrol": return "LM_LanguageID_Label_PtCapPcontrol";
            case "Psupport": return "LM_LanguageID_Label_PtCapPsupport";
            case "Rate": return "LM_LanguageID_Label_PtCapRate";
            case "VT": return "LM_LanguageID_Label_PtCapVT";
            case "TI": return "LM_LanguageID_Label_PtCapTinsp";
            case "I_2_E": return "LM_LanguageID_Label_PtCapIE";
            case "Peak_flow": return "LM_LanguageID_Label_PtCapPeakFlow";
            case "Tip": return "LM_LanguageID_Label_PtCapTip";
            case "Percent_MinVol": return "LM_LanguageID_Label_PtCapPrentageMinVol";
            case "Pasvlimit": return "LM_LanguageID_Label_PtCapPASVLimit";
            case "Phigh_APRV": case "Phigh_DuoPAP": return "LM_LanguageID_Label_PtCapPhigh";
            case "Plow APRV": return "LM_LanguageID_Label_PtCapPlow";
            case "T_high": return "LM_LanguageID_Label_PtCapThigh";
            case "T_low": return "LM_LanguageID_Label_PtCapTlow";
            case "P_trigger": return "LM_LanguageID_Label_Ptrigger";
            case "ETS": return "LM_LanguageID_Label_PtCapETS";
            case "PetCO2_high": return "LM_LanguageID_Label_PetCO2";
            case "Apnea_time": return "LM_LanguageID_Label_PtCapApneaTime";
            case "Height_cm": return "LM_LanguageID_Label_PtCapBodyHeight";
            case "Pstart": return "LM_LanguageID_Label_Pstart";
            case "Ptop": return "LM_LanguageID_Label_Ptop";
            case "End PEEP": return "LM_LanguageID_Label_EndPEEP";
            default: return unityId;
        }
    }

    /// <summary>
    /// Bit i of the mask selects MODE_NAMES[i], and every mode found is marked active. Counting
    /// starts at 1, so bit 0 is never read. For example, a mask of 6 (bits 1 and 2) gives
    /// MODE_NAMES[1] and MODE_NAMES[2].
    /// </summary>
    static ActiveMode[] ModesOf(uint mask)
    {
        var modes = new List<ActiveMode>();
        for (int i = 1; i < UnityID.MODE_NAMES.Length; i++)
            if ((mask & (1u << i)) != 0)
                modes.Add(new ActiveMode { mode = UnityID.MODE_NAMES[i], active = true });
        return modes.ToArray();
    }

    /// <summary>
    /// A parameter button: caption and unit (translated ids), value, min and max texts, the bar, the
    /// triangle (whose copies become the limit dots) and the sprite swap that marks it while edited.
    /// </summary>
    static ButtonRefHolder AddParamButton(Transform parent, string unityId, string unitId, uint modes, bool isVirtual)
    {
        Button b = Add<Button>(unityId, parent);
        b.targetGraphic = b.gameObject.AddComponent<Image>();
        b.GetComponent<RectTransform>().sizeDelta = new Vector2(100, 60);
        Text caption = Add<Text>("Caption", b.transform);
        Text unit = Add<Text>("Unit", b.transform);
        ButtonRefHolder br = b.gameObject.AddComponent<ButtonRefHolder>();
        br.unity_ID = unityId;
        br.bIsVirtual = isVirtual;
        br.Value = Add<Text>("Value", b.transform);
        br.minValue = Add<Text>("Min", b.transform);
        br.maxValue = Add<Text>("Max", b.transform);
        // The unit and caption texts get language IDs rather than fixed text. The caption ID comes
        // from CaptionId.
        br.idTexts = new List<IdText> { new IdText { id = unitId, T = unit }, new IdText { id = CaptionId(unityId), T = caption } };
        Image bar = Add<Image>("Bar", b.transform);
        // Filled is the Image mode that shows only part of the image, set by its fill amount.
        bar.type = Image.Type.Filled;
        br.bar = bar.gameObject;
        Image tri = Add<Image>("Tri", b.transform);
        tri.gameObject.AddComponent<TriView>();
        br.tri = tri.gameObject;
        // The modes that show this button are worked out from the bit mask when the button is
        // built.
        br.validAndActiveForModes = ModesOf(modes);
        ActiveStateSpriteSwap swap = b.gameObject.AddComponent<ActiveStateSpriteSwap>();
        swap.myButton = b;
        return br;
    }

    /// <summary>
    /// Builds one button per ControlButtons entry, in table order, as children of the list. The
    /// list gets the same virtual flag as its buttons.
    /// </summary>
    static ButtonRefList AddControls(string name, Transform parent, bool isVirtual)
    {
        ButtonRefList list = Add<ButtonRefList>(name, parent);
        list.ModeIsVirtual = isVirtual;
        var holders = new List<ButtonRefHolder>();
        foreach (var c in ControlButtons)
        {
            // On non-C6, Rate uses the mask 25822u instead of its table mask; every other button
            // keeps its table mask.
            uint modes = c.id == "Rate" && !IsC6 ? 25822u : c.modes;
            holders.Add(AddParamButton(list.transform, c.id, c.unit, modes, isVirtual));
        }
        list.Set("buttonRefHolders", holders);
        return list;
    }

    /// <summary>The apnea backup switch of a control window: enable and disable, and what shows while enabled.</summary>
    static CanvasGroup AddBackupSwitch(Transform parent, ModeManager manager, bool isVirtual)
    {
        // One switch per window. The virtual flag tells the mode manager which side to change: the
        // mode being previewed or the active mode.
        Transform t = Add("ApneaBackup", parent).transform;
        GetBackUpMode hasBackup = t.gameObject.AddComponent<GetBackUpMode>();
        hasBackup.bIsVirtual = isVirtual;
        GameObject buttons = Add("Buttons", t);
        t.gameObject.AddComponent<BackUpModeCheck>().Set("myGetBackUpMode", hasBackup).Set("ApneaButton", buttons);
        Button enable = AddButton("EnableBackup", buttons.transform, () => manager.EnableBackupForMode(isVirtual));
        // The enable and disable buttons carry the same component. Only the disable one sets
        // b_isDisableBtn.
        enable.gameObject.AddComponent<BackupEnableBtn>().Set("b_isVirtual", isVirtual);
        Button disable = AddButton("DisableBackup", buttons.transform, () => manager.DisableBackupForMode(isVirtual));
        disable.gameObject.AddComponent<BackupEnableBtn>().Set("b_isDisableBtn", true).Set("b_isVirtual", isVirtual);
        CanvasGroup enabled = Add<CanvasGroup>("BackupEnabled", t);
        // The enabled indicator starts transparent. The mode manager gets this group in its toggle
        // lists further down.
        enabled.alpha = 0f;
        Add<Text>("Text", enabled.transform).text = "Apnea backup";
        return enabled;
    }

    static void BuildModes(Transform canvas)
    {
        // This needs an ApplicationManager already in the scene. FindObjectOfType returns null
        // otherwise, and the next assignment would throw.
        ApplicationManager app = Object.FindObjectOfType<ApplicationManager>();

        // The main buttons of the screen and the windows they open
        ModeManager manager = Add<ModeManager>("ModeManager", canvas);
        app.mainModeManager = manager;
        Button modesButton = AddButton("Button Main Top Modes", canvas, null);
        modesButton.gameObject.AddComponent<ActiveStateSpriteSwap>().myButton = modesButton;
        modesButton.onClick.AddListener(() => manager.Refresh(modesButton));
        Button controlsButton = AddButton("Button Main Bottom Controls", canvas, null);
        controlsButton.gameObject.AddComponent<ActiveStateSpriteSwap>().myButton = controlsButton;
        controlsButton.onClick.AddListener(() => manager.Refresh(controlsButton));
        GameObject modesWindow = Add("ModesWindow", canvas);
        GameObject controlsWindow = Add("ControlsWindow", canvas);
        // Each main button is paired with the window it opens, which is how Refresh(button) can
        // tell which window was asked for.
        manager.gModeKeyVal = new[] { new ModeKeyValue { bButton = modesButton, gMode = modesWindow }, new ModeKeyValue { bButton = controlsButton, gMode = controlsWindow } };
        var tabs = new List<TabsPerMode>();
        var backups = new List<ModeBackupEnabled>();
        // Every mode gets a tab entry. Only modes whose backup is not VOID get a backup entry, and
        // that entry starts enabled.
        foreach (string mode in UnityID.MODE_NAMES)
        {
            tabs.Add(new TabsPerMode { modeName = mode, enabled_more = true });
            // UnityID is initialised on first need, before ModesHash is read.
            if (UnityID.ModesHash == null) UnityID.Initialize();
            if (UnityID.ModesHash[mode].BackupMode() != VentModeID.VOID)
                backups.Add(new ModeBackupEnabled { modeName = mode, isEnabled = true });
        }
        manager.Set("list_tabsPerModes", tabs).Set("list_backupStatusForModes", backups);

        // The active mode's name, in the backup colour while the backup mode ventilates
        Text activeMode = Add<Text>("ActiveModeName", canvas);
        // This text is only the starting content. Confirming a mode replaces it, and
        // BackupModeSwitch recolours it.
        activeMode.text = "APVsimv";
        activeMode.gameObject.AddComponent<ActiveModeTextDisplay>();
        BackupModeSwitch backupSwitch = Add<BackupModeSwitch>("BackupModeSwitch", canvas);
        backupSwitch.TextToChange = new[] { activeMode };
        backupSwitch.altTextToChange = new TMPro.TextMeshProUGUI[0];
        backupSwitch.col_regular = Color.white;
        backupSwitch.col_backup = new Color(1f, 0.8f, 0f);

        // The mode window: a mode button previews the mode and its controls; Confirm activates it, Cancel returns
        ButtonRefList activeControls = AddControls("Controls", controlsWindow.transform, false);
        var modeButtons = new List<Button>();
        Transform modeList = Add("Modes", modesWindow.transform).transform;
        foreach (string mode in ModeButtons) modeButtons.Add(AddButton(mode, modeList, null));
        Text virtualMode = Add<Text>("VirtualModeName", modesWindow.transform);
        ButtonRefList virtualControls = AddControls("Controls", modesWindow.transform, true);
        // Each mode button is paired with its object's name. Both ConfirmMode components get the
        // same pairs to turn a clicked button into a mode.
        var bs = new List<ButtonToString>();
        foreach (Button b in modeButtons) bs.Add(new ButtonToString { b = b, s = b.name });
        ConfirmMode preview = Add<ConfirmMode>("ModePreview", modesWindow.transform);
        preview.BS = bs.ToArray();
        preview.tToChange = virtualMode;
        preview.myBRL = virtualControls;
        // The preview updates the virtual mode name and controls; the Confirm component below
        // writes the active ones.
        preview.changesVirtual = true;
        foreach (Button b in modeButtons)
        {
            Button mb = b;
            // The clicked button is recorded first, because CatchButtonClick acts on the button
            // last set.
            mb.onClick.AddListener(() => { preview.SetLastButtonClicked(mb); preview.CatchButtonClick(); });
        }
        Button confirm = AddButton("Confirm", modesWindow.transform, null);
        ConfirmMode confirmMode = confirm.gameObject.AddComponent<ConfirmMode>();
        confirmMode.BS = bs.ToArray();
        confirmMode.tToChange = activeMode;
        confirmMode.myBRL = activeControls;
        confirmMode.changesVirtual = false;
        // Only the confirming component gets the C6 flag.
        confirmMode.C6_ModeManager = IsC6;
        RadioButtonManager radio = confirm.gameObject.AddComponent<RadioButtonManager>();
        radio.MyRadioButtons = modeButtons.ToArray();
        radio.bDefaultSet = false;
        CloseOrCancel closer = Add<CloseOrCancel>("Closer", modesWindow.transform);
        closer.gParentToClose = modesWindow;
        closer.aButtonToRestore = modesButton.GetComponent<ActiveStateSpriteSwap>();
        // UnityEvent calls listeners in the order they were added, so the mode is confirmed before
        // the window closes.
        confirm.onClick.AddListener(confirmMode.CatchButtonClick);
        confirm.onClick.AddListener(closer.Close);
        // Cancel first drops the previewed mode and then closes, in the same order as Confirm.
        Button cancel = AddButton("Cancel", modesWindow.transform, closer.CancelVirtualMode);
        cancel.onClick.AddListener(closer.Close);
        CanvasGroup virtualBackup = AddBackupSwitch(modesWindow.transform, manager, true);
        CanvasGroup activeBackup = AddBackupSwitch(controlsWindow.transform, manager, false);
        // Each backup indicator goes to the list of its side: the controls window for the active
        // mode, the mode window for the virtual one.
        manager.Set("list_cgrToToggle", new List<CanvasGroup> { activeBackup }).Set("list_cgrToToggleVirtual", new List<CanvasGroup> { virtualBackup });
        AdditionalControlsInfo info = Add<AdditionalControlsInfo>("AdditionalInfo", controlsWindow.transform);
        var infoItems = new List<AdditionalControlsInfo.ControlsInfoItem>();
        // Each of the four info kinds gets a row with a value text under Row/Field. Every mode in
        // MODE_NAMES is set to support all four.
        foreach (AdditionalControlsInfo.AdditionalInfo kind in new[] { AdditionalControlsInfo.AdditionalInfo.AF_TI, AdditionalControlsInfo.AdditionalInfo.AF_TE,
            AdditionalControlsInfo.AdditionalInfo.AF_IE, AdditionalControlsInfo.AdditionalInfo.AF_MINVOL })
        {
            Transform row = Add(kind.ToString(), info.transform).transform;
            infoItems.Add(new AdditionalControlsInfo.ControlsInfoItem { infoType = kind, txt_myText = Add<Text>("Value", Add("Field", row).transform) });
        }
        var infoModes = new List<AdditionalControlsInfo.ControlsInfoMode>();
        foreach (string mode in UnityID.MODE_NAMES)
            infoModes.Add(new AdditionalControlsInfo.ControlsInfoMode { modeName = mode, supportedInfoType = new List<AdditionalControlsInfo.AdditionalInfo> {
                AdditionalControlsInfo.AdditionalInfo.AF_TI, AdditionalControlsInfo.AdditionalInfo.AF_TE, AdditionalControlsInfo.AdditionalInfo.AF_IE, AdditionalControlsInfo.AdditionalInfo.AF_MINVOL } });
        info.Set("list_controlsInfo", infoItems).Set("list_controlsModes", infoModes);
        // Both windows are hidden only after everything in them has been built.
        modesWindow.SetActive(false);
        controlsWindow.SetActive(false);

        // The hot-control editor (one in the scene, the other parts use it too): slider, plus and minus (held they repeat), confirm and cancel
        HotButtonControl hot = Add<HotButtonControl>("ControlEditor", canvas);
        Slider hotSlider = Add<Slider>("Slider", hot.transform);
        hot.Set("sld_hotValue", hotSlider);
        Button hotConfirm = AddButton("Confirm", hot.transform, hot.Confirm);
        hotConfirm.gameObject.AddComponent<ConfirmHotBControl>().myHBC = hot;
        AddButton("Cancel", hot.transform, hot.Cancel);
        foreach (Button step in new[] { AddButton("Plus", hot.transform, hot.Increase), AddButton("Minus", hot.transform, hot.Decrease) })
            step.gameObject.AddComponent<OnHoldButtonActivateOnClicks>().myButton = step;
        hot.gameObject.AddComponent<SliderInterface>().Set("myHotBtnControl", hot);
        // While the editor is in use, the Modes button is turned off through
        // InactiveButtonWhenHotControl.
        hot.gameObject.AddComponent<InactiveButtonWhenHotControl>().buttonToDeactivate = modesButton;

        // Patient height and gender in the standby menu, stepped by their plus and minus buttons
        Transform standby = canvas.Find("StandbyMenu");
        foreach (string id in new[] { "Height_cm", "Gender" })
        {
            // A full mask makes the patient buttons show in every mode that ModesOf tests.
            ButtonRefHolder patient = AddParamButton(standby, id, id == "Gender" ? "" : "LM_LanguageID_Label_PtUnitscm", uint.MaxValue, false);
            ParamControl patientControl = patient.gameObject.AddComponent<ParamControl>();
            foreach (string step in new[] { "Plus", "Minus" })
            {
                // The step objects are named from the part before the underscore, giving
                // HeightPlus, HeightMinus, GenderPlus and GenderMinus.
                ChangePatientParamByID change = Add<ChangePatientParamByID>(id.Split('_')[0] + step, standby);
                change.myBRH = patient;
                change.myPM = patientControl;
                Button b = change.gameObject.AddComponent<Button>();
                // The UnityAction cast gives the conditional one type for both method groups.
                b.onClick.AddListener(step == "Plus" ? (UnityAction)change.IncreaseByID : change.DecreaseByID);
            }
        }

        // Tools: inspiratory and expiratory hold (held down they hold, released they end) and the P/V tool
        Transform tools = Add("Tools", canvas).transform;
        // The ventilator logic is looked up on each click, not while the scene is built, so
        // VentilatorLogic.Instance only needs to exist when a tool is used.
        ParameterLogic Logic() { return VentilatorLogic.Instance.parameterLogic; }
        foreach (string hold in new[] { "InspHold", "ExpHold" })
        {
            // A click starts the matching hold. The cast gives the two lambdas one delegate type.
            Button b = AddButton(hold, tools, hold == "InspHold" ? (UnityAction)(() => Logic().StartManeuver_InspHold()) : () => Logic().StartManeuver_ExpHold());
            b.gameObject.AddComponent<OnHoldButtonActivateOnClicks>().myButton = b;
            b.gameObject.AddComponent<ButtonInteractableVentRunning>();
            UnityEvent release = new UnityEvent();
            release.AddListener(() => Logic().CancelManeuver());
            // Releasing the button cancels the manoeuvre through the onUp event. There are no
            // onDown events, because the click has already started it.
            b.gameObject.AddComponent<SliderExtension>().Set("onUp", new[] { release }).Set("onDown", new UnityEvent[0]);
        }
        Transform pvTool = Add("PVTool", tools).transform;
        Button pvButton = AddButton("PVManeuver", pvTool, null);
        CustomUIButton_PVManeuver pv = pvButton.gameObject.AddComponent<CustomUIButton_PVManeuver>();
        pv.Set("btn_mainButton", pvButton).Set("img_main", pvButton.GetComponent<Image>()).Set("txt_btn", pvButton.GetComponentInChildren<Text>())
            .Set("col_active_img", new Color(1f, 0.8f, 0f)).Set("col_active_txt", Color.black);
        // The PV tool starts its manoeuvre on entering the active state and cancels on returning
        // to the regular state; pv.OnClick handles the click.
        pv.ToExecuteOnSetActive = new UnityEvent();
        pv.ToExecuteOnSetActive.AddListener(() => Logic().StartManeuver_PVTool());
        pv.ToExecuteOnSetRegular = new UnityEvent();
        pv.ToExecuteOnSetRegular.AddListener(() => Logic().CancelManeuver());
        pvButton.onClick.AddListener(pv.OnClick);
        pvButton.gameObject.AddComponent<ButtonInteractableVentRunning>();
        ButtonRefList pvSettings = Add<ButtonRefList>("PVSettings", pvTool);
        pvSettings.ModeIsVirtual = false;
        var pvHolders = new List<ButtonRefHolder>();
        // The five P/V settings are built in this order, so pvHolders[1] below is Ptop.
        foreach (var c in new[] { ("Pstart", "LM_LanguageID_Label_PtUnitPressurecmH20"), ("Ptop", "LM_LanguageID_Label_PtUnitPressurecmH20"),
            ("End PEEP", "LM_LanguageID_Label_PtUnitPressurecmH20"), ("Ramp_speed", "LM_LanguageID_Label_UnitcmH2OPers"), ("Tpause", "LM_LanguageID_Label_PtUnitSeconds") })
            pvHolders.Add(AddParamButton(pvSettings.transform, c.Item1, c.Item2, 32766u, false));
        // Ptop stops at 40 until the user confirms it there; then it may go higher
        pvHolders[1].Set("b_hasSoftLimit", true).Set("b_downToUp", true).Set("b_isSoftLimitActive", true).Set("f_softLimit", 40f);
        pvSettings.Set("buttonRefHolders", pvHolders);

        // Weaning: the vent status keeps the time that every value of its percent sliders stays in its range
        Add<VentStatus>("VentStatusManager", canvas).Set("f_checkUpdateRate", 1f);
        // This finds the VentStatus just added, by its name under the canvas, to parent the slider
        // entries.
        Transform statusManager = canvas.Find("VentStatusManager");
        // One child per listed parameter, named after its enum value.
        foreach (VentStatus.PercentSliderParams p in new[] { VentStatus.PercentSliderParams.PARAM_OXYGEN, VentStatus.PercentSliderParams.PARAM_PEEP,
            VentStatus.PercentSliderParams.PARAM_MINVOL, VentStatus.PercentSliderParams.PARAM_PINSP, VentStatus.PercentSliderParams.PARAM_RSB, VentStatus.PercentSliderParams.PARAM_SPONT })
            Add(p.ToString(), statusManager);
        GameObject ventStatus = Add("VentStatus", canvas);
        // A tag must be listed in the project's tags before it can be set.
        ventStatus.tag = "VentStatus";
        Add("G-Frame", ventStatus.transform).SetActive(false);
        Add<Text>("T-Timer", ventStatus.transform).gameObject.SetActive(false);
        // Only Oxygen, PEEP and MinVol get sliders. Their ranges are 21 to 40, 0 to 8 and 4 to 12.
        AddPercentSlider(ventStatus.transform, "Oxygen", "MDL_O_OXYGEN", VentStatus.PercentSliderParams.PARAM_OXYGEN, 21f, 40f);
        AddPercentSlider(ventStatus.transform, "PEEP", "PEEP", VentStatus.PercentSliderParams.PARAM_PEEP, 0f, 8f);
        AddPercentSlider(ventStatus.transform, "MinVol", "MDL_O_V_EXP_MIN", VentStatus.PercentSliderParams.PARAM_MINVOL, 4f, 12f);
    }

    /// <summary>
    /// Builds one slider. The value moves between -50 and 50, and its range band is drawn from -30
    /// to 30. The min and max texts show the range limits as numbers, so 21f prints as "21".
    /// </summary>
    static PercentSlider AddPercentSlider(Transform parent, string name, string param, VentStatus.PercentSliderParams kind, float min, float max)
    {
        Transform t = Add(name, parent).transform;
        Text minText = Add<Text>("Min", t), maxText = Add<Text>("Max", t);
        minText.text = min.ToString();
        maxText.text = max.ToString();
        GameObject timeHolder = Add("Time", t);
        Text time = Add<Text>("Text", timeHolder.transform);
        // The time text starts hidden inside its holder, and the slider gets the holder to show or
        // hide.
        timeHolder.SetActive(false);
        PercentSlider slider = Add<PercentSlider>("Value", t);
        slider.gameObject.AddComponent<Image>();
        slider.param = param;
        slider.myParam = kind;
        slider.MinY = -50f;
        slider.MaxY = 50f;
        slider.fLBMin = min;
        slider.fLBMax = max;
        slider.fLBMinPosition = -30f;
        slider.fLBMaxPosition = 30f;
        slider.fLBMinUIText = minText;
        slider.fLBMaxUIText = maxText;
        slider.timeTextHolder = timeHolder;
        slider.timeText = time;
        return slider;
    }
}
