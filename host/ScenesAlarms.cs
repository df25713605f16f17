// Scene 2, the alarms part: the alarm bar and alarm log (C6 or C3 style) with the alarm pop-up, the
// event log, the alarm sound with its silence key and loudness layer, the colour and sprite swaps on
// alarms, the alarm-limit, loudness and cuff-pressure controls, the time-scale controls, the blood
// gas analysis, the cuff pressure display, the bug report form and the bitmap converter.
using System.Collections.Generic;
using Interface.Enums;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static readonly Color AlarmLowColor = new Color(1f, 0.85f, 0f), AlarmHighColor = new Color(0.9f, 0f, 0f),
        AlarmNoneColor = Color.white, AlarmTextDark = Color.black;

    static void BuildAlarms(Transform canvas)
    {
        GameObject templates = Add("AlarmTemplates", canvas);
        templates.SetActive(false);
        AlarmPopUp popUp = BuildAlarmLog(canvas, templates.transform);
        BuildEventLog(canvas, templates.transform);
        AudioSource audio = BuildAlarmSound(canvas);
        BuildAlarmIndicators(canvas);
        BuildAlarmControls(canvas, audio);
        BuildTimeControls(canvas);
        BuildBloodGas(canvas, templates.transform);
        if (IsC6) BuildCuffPressure(canvas);
        BuildBugReport(canvas);
        BuildBitmapConverter(canvas);
    }

    // ---------- alarm bar, alarm log, pop-up ----------

    static AlarmPopUp BuildAlarmLog(Transform canvas, Transform templates)
    {
        GameObject log = Add("AlarmLog", canvas);
        AlarmPopUp popUp = log.AddComponent<AlarmPopUp>();
        popUp.BlockObject = Add("AlarmPopUp", canvas);
        popUp.popUpTitle = Add<Text>("Title", popUp.BlockObject.transform);
        popUp.popUpText = Add<Text>("Text", popUp.BlockObject.transform);
        GameObject block = popUp.BlockObject;
        AddButton("Close", block.transform, () => block.SetActive(false));
        block.SetActive(false);

        GameObject buffer = Add("AlarmBuffer", log.transform);
        GameObject info = Add("InfoButton", log.transform);
        info.SetActive(false);
        Button reset = AddButton("Reset", log.transform, null);
        reset.interactable = false;

        if (IsC6)
        {
            DeviceAlarmLogManager manager = log.AddComponent<DeviceAlarmLogManager>();
            reset.onClick.AddListener(manager.OnResetButtonClick);
            Image bar = Add<Image>("AlarmBar", canvas);
            Text barText = Add<Text>("Text", bar.transform);
            bar.gameObject.SetActive(false);
            manager.AlarmTextParent = buffer;
            manager.Set("go_alarmBarTop", bar.gameObject).Set("txt_alarmBarTop", barText).Set("go_infoButton", info)
                .Set("btn_reset", reset).Set("go_BufferEntryPrefab", AlarmEntry(templates, "AlarmEntry", true))
                .Set("f_alarmToggleEvery", 3f)
                .Set("col_lowToMedPrioBG", AlarmLowColor).Set("col_highPrioBG", AlarmHighColor)
                .Set("col_lowToMedPrioText", AlarmTextDark).Set("col_highPrioText", Color.white)
                .Set("col_resetTextEnabled", Color.white).Set("col_resetTextDisabled", Color.grey);
        }
        else
        {
            DeviceAlarmLogManager_C3 manager = log.AddComponent<DeviceAlarmLogManager_C3>();
            reset.onClick.AddListener(manager.OnResetButtonClick);
            manager.AlarmTextParent = buffer;
            manager.LPAlarmBarWindow = Add("LPAlarmBar", canvas);
            manager.LPAlarmBarWindowText = Add<Text>("Text", manager.LPAlarmBarWindow.transform);
            manager.LPAlarmBarWindow.SetActive(false);
            manager.HPAlarmBarWindow = Add("HPAlarmBar", canvas);
            manager.HPAlarmBarWindowText = Add<Text>("Text", manager.HPAlarmBarWindow.transform);
            manager.HPAlarmBarWindow.SetActive(false);
            manager.Set("go_infoButton", info).Set("btn_reset", reset)
                .Set("go_HPBufferEntryPrefab", AlarmEntry(templates, "HPAlarmEntry", false))
                .Set("go_LPBufferEntryPrefab", AlarmEntry(templates, "LPAlarmEntry", false))
                .Set("f_alarmToggleEvery", 3f)
                .Set("col_resetTextEnabled", Color.white).Set("col_resetTextDisabled", Color.grey);
        }
        return popUp;
    }

    /// <summary>The prefab of one row of the alarm log: time stamp and message on a button that opens the pop-up.</summary>
    static GameObject AlarmEntry(Transform templates, string name, bool isC6)
    {
        Button entry = Add<Button>(name, templates);
        Image background = entry.gameObject.AddComponent<Image>();
        entry.targetGraphic = background;
        Text time = Add<Text>("Time", entry.transform), message = Add<Text>("Message", entry.transform);
        if (isC6)
            entry.gameObject.AddComponent<DeviceAlarmLogItem>().Set("txt_timeStamp", time).Set("txt_msg", message)
                .Set("btn_bufferEntryBtn", entry).Set("img_bufferEntryBG", background);
        else
            entry.gameObject.AddComponent<DeviceAlarmLogItem_C3>().Set("txt_timeStamp", time).Set("txt_msg", message)
                .Set("btn_bufferEntryBtn", entry);
        return entry.gameObject;
    }

    // ---------- event log ----------

    static void BuildEventLog(Transform canvas, Transform templates)
    {
        GameObject log = Add("EventLog", canvas);
        DeviceEventLogManager manager = log.AddComponent<DeviceEventLogManager>();
        manager.EventTextParent = Add("Events", log.transform);

        GameObject textEntry = Add("EventEntry", templates);
        DeviceEventTextLogItem item = textEntry.AddComponent<DeviceEventTextLogItem>();
        item.Time_Stamp = Add<Text>("Time", textEntry.transform);
        item.Type = Add<Text>("Type", textEntry.transform);
        item.Value = Add<Text>("Value", textEntry.transform);
        manager.EventTextPrefab = textEntry;

        GameObject alarmEntry = Add("AlarmEventEntry", templates);
        alarmEntry.AddComponent<DeviceEventLogItem>().Set("txt_timeStamp", Add<Text>("Time", alarmEntry.transform))
            .Set("txt_type", Add<Text>("Type", alarmEntry.transform)).Set("txt_msg", Add<Text>("Value", alarmEntry.transform))
            .Set("img_bufferEntryBG", alarmEntry.AddComponent<Image>());
        manager.Set("go_eventEntryPrefab", alarmEntry)
            .Set("col_lowEventBG", AlarmLowColor).Set("col_highEventBG", AlarmHighColor)
            .Set("col_lowEventText", AlarmTextDark).Set("col_highEventText", Color.white);
    }

    // ---------- alarm sound ----------

    static AudioSource BuildAlarmSound(Transform canvas)
    {
        GameObject sound = Add("AlarmSound", canvas);
        AudioSource audio = sound.AddComponent<AudioSource>();
        audio.playOnAwake = false;
        AlarmSoundManager manager = sound.AddComponent<AlarmSoundManager>();
        // clips and timings by priority: none, low, medium, high
        manager.AlarmSoundsByPriority = new[] { null, Clip("AlarmLow", 1.0f), Clip("AlarmMedium", 1.5f), Clip("AlarmHigh", 2.0f) };
        manager.AST_ByPrio = new[]
        {
            new AlarmSoundTiming { firstRate = -1f, firstRatePlayNumber = 0, secondRate = -1f },
            new AlarmSoundTiming { firstRate = 0f, firstRatePlayNumber = 1, secondRate = -1f },
            new AlarmSoundTiming { firstRate = 0f, firstRatePlayNumber = 3, secondRate = 15f },
            new AlarmSoundTiming { firstRate = 0f, firstRatePlayNumber = 5, secondRate = 7.5f },
        };
        manager.col_white = Color.white;
        manager.col_red = Color.red;
        Button silence = AddButton("AlarmSilence", canvas, manager.SilenceAlarms);
        manager.img_hardKey = silence.GetComponent<Image>();
        manager.silenceCountDownText = Add<Text>("CountDown", silence.transform);
        manager.silenceCountDownText.gameObject.SetActive(false);
        GameObject sounding = Add("AlarmSounding", canvas);
        sounding.SetActive(false);
        manager.Set("go_alarmButton", sounding);
        return audio;
    }

    static AudioClip Clip(string name, float length) { return new AudioClip { name = name, length = length }; }

    // ---------- colour and sprite swaps ----------

    static void BuildAlarmIndicators(Transform canvas)
    {
        Transform indicators = Add("AlarmIndicators", canvas).transform;
        Color[] colors = { AlarmNoneColor, AlarmLowColor, AlarmLowColor, AlarmHighColor };
        ColorIndicator(indicators, "PressureValue", colors, DeviceAlarmData.AlarmID.PAW_HIGH, DeviceAlarmData.AlarmID.PAW_LOW);
        ColorIndicator(indicators, "VolumeValue", colors, DeviceAlarmData.AlarmID.VT_HIGH, DeviceAlarmData.AlarmID.VT_LOW,
            DeviceAlarmData.AlarmID.MINVOL_HIGH, DeviceAlarmData.AlarmID.MINVOL_LOW);
        ColorIndicator(indicators, "RateValue", colors, DeviceAlarmData.AlarmID.RATE_HIGH, DeviceAlarmData.AlarmID.RATE_LOW,
            DeviceAlarmData.AlarmID.APNEA);

        Sprite[] sprites = { new Sprite { name = "bell" }, new Sprite { name = "bell_low" }, new Sprite { name = "bell_medium" }, new Sprite { name = "bell_high" } };
        SpriteIndicator(indicators, "PressureIcon", sprites, DeviceAlarmData.AlarmID.PAW_HIGH, DeviceAlarmData.AlarmID.PAW_LOW);
        SpriteIndicator(indicators, "VolumeIcon", sprites, DeviceAlarmData.AlarmID.VT_HIGH, DeviceAlarmData.AlarmID.VT_LOW,
            DeviceAlarmData.AlarmID.MINVOL_HIGH, DeviceAlarmData.AlarmID.MINVOL_LOW);
        SpriteIndicator(indicators, "ApneaIcon", sprites, DeviceAlarmData.AlarmID.APNEA, DeviceAlarmData.AlarmID.APNEAVENT);
    }

    static void ColorIndicator(Transform parent, string name, Color[] colors, params DeviceAlarmData.AlarmID[] alarms)
    {
        Text text = Add<Text>(name, parent);
        text.text = name;
        ColorChangeOnAlarm swap = text.gameObject.AddComponent<ColorChangeOnAlarm>();
        swap.myMG = text;
        swap.prioritizedColors = colors;
        swap.mySubscribedAlarms = alarms;
    }

    static void SpriteIndicator(Transform parent, string name, Sprite[] sprites, params DeviceAlarmData.AlarmID[] alarms)
    {
        Image image = Add<Image>(name, parent);
        image.sprite = sprites[0];
        SpriteSwapOnMyAlarmEvent swap = image.gameObject.AddComponent<SpriteSwapOnMyAlarmEvent>();
        swap.myImage = image;
        swap.prioritizedSprites = sprites;
        swap.mySubscribedAlarms = alarms;
    }

    // ---------- alarm limits, loudness, cuff pressure: the controls ----------

    static void BuildAlarmControls(Transform canvas, AudioSource audio)
    {
        ControlEditor(canvas);
        Transform limits = Add("AlarmLimits", canvas).transform;
        string[] ids = { "Pressure_high", "Pressure_low", "Vt_high", "Vt_low", "ExpMinVol_high", "ExpMinVol_low", "fTotal_high", "fTotal_low", "Apnea_time" };
        foreach (string id in ids) ControlRow(limits, id);
        // the bars of the limits, each showing the measured value between its high and low limit
        foreach (var (limit, measured) in new[] { ("Pressure", "MDL_O_PMAX"), ("Vt", "MDL_O_VT"), ("ExpMinVol", "MDL_O_V_EXP_MIN"), ("fTotal", "MDL_O_F_TOTAL") })
            foreach (string end in new[] { "_high", "_low" })
            {
                ButtonRefHolder row = limits.Find(limit + end).GetComponent<ButtonRefHolder>();
                BarView bar = Add<BarView>("Bar", row.transform);
                bar.unity_ID_Max = limit + "_high";
                bar.unity_ID_Min = limit + "_low";
                row.bar = bar.gameObject;
                row.sParamCurrentForBar = measured;
            }

        // the loudness layer: the loudness control with its value and triangle
        GameObject layer = Add("LoudnessLayer", canvas);
        ControlRow(layer.transform, "Loudness_Control");
        LoudnessController loudness = layer.AddComponent<LoudnessController>();
        loudness.AlarmAudioSource = audio;
        loudness.myLoudnessVal = Add<Text>("LoudnessValue", layer.transform);
        RectTransform track = Add("Track", layer.transform).AddComponent<RectTransform>();
        track.sizeDelta = new Vector2(100, 10);
        loudness.myTriView = Add<TriView>("Tri", track);
        loudness.myTriView.gameObject.AddComponent<RectTransform>();
        layer.SetActive(false);
        AddButton("Volume", canvas, () => layer.SetActive(!layer.activeSelf));

        if (IsC6) ControlRow(canvas.Find("AlarmLimits"), "Cuff_Pressure_max");
    }

    /// <summary>A control of the active mode: a parameter button with its value, made hot by a click
    /// and turned with the editor (the scene's hot-control editor, or one built here when there is none).</summary>
    static ButtonRefHolder ControlRow(Transform parent, string unityId)
    {
        GameObject row = Add(unityId, parent);
        row.AddComponent<Image>();
        row.AddComponent<Button>().targetGraphic = row.GetComponent<Image>();
        row.AddComponent<ActiveStateSpriteSwap>();
        ButtonRefHolder holder = row.AddComponent<ButtonRefHolder>();
        holder.unity_ID = unityId;
        holder.Value = Add<Text>("Value", row.transform);
        holder.minValue = Add<Text>("Min", row.transform);
        holder.maxValue = Add<Text>("Max", row.transform);
        RectTransform track = Add("Track", row.transform).AddComponent<RectTransform>();
        track.sizeDelta = new Vector2(100, 10);
        holder.tri = Add("Tri", track).AddComponent<RectTransform>().gameObject;
        holder.tri.AddComponent<Image>();
        holder.tri.AddComponent<TriView>();
        row.AddComponent<ParamControl>().myBRef = holder;
        return holder;
    }

    /// <summary>The hot-control editor with its minus, plus, confirm and cancel buttons, when the scene has none yet.</summary>
    static void ControlEditor(Transform canvas)
    {
        if (Object.FindObjectOfType<HotButtonControl>() != null) return;
        GameObject editor = Add("ControlEditor", canvas);
        HotButtonControl hot = editor.AddComponent<HotButtonControl>();
        hot.Set("sld_hotValue", Add<Slider>("Slider", editor.transform));
        AddButton("Minus", editor.transform, hot.Decrease);
        AddButton("Plus", editor.transform, hot.Increase);
        AddButton("Confirm", editor.transform, hot.Confirm);
        AddButton("Cancel", editor.transform, hot.Cancel);
    }

    // ---------- time scale ----------

    static void BuildTimeControls(Transform canvas)
    {
        Transform time = Add("TimeControls", canvas).transform;
        ApplicationManager app = Object.FindObjectOfType<ApplicationManager>();

        Text scaleText = Add<Text>("TimeScaleText", time);
        ChangeTextWithTimeScale textScale = scaleText.gameObject.AddComponent<ChangeTextWithTimeScale>();
        textScale.preString = "x";

        var speedToggles = new List<Toggle>();
        foreach (float scale in new[] { 1f, 2f, 4f, 8f })
        {
            GameObject speed = Add("Speed_" + scale, time);
            ChangeTimeScale change = speed.AddComponent<ChangeTimeScale>();
            change.nTimeScale = scale;
            Button b = speed.AddComponent<Button>();
            b.onClick.AddListener(change.ChangeToNewTimeScale);
            Add<Text>("Text", speed.transform).text = "x" + scale;
        }

        GameObject pauseObject = Add("Pause", time);
        Toggle pauseToggle = pauseObject.AddComponent<Toggle>();
        Pause pause = pauseObject.AddComponent<Pause>();
        pause.Set("ref_timeToggles", speedToggles.ToArray());
        pauseObject.AddComponent<Button>().onClick.AddListener(pause.OnClick);
        pauseToggle.onValueChanged.AddListener(textScale.ChangeTextWithPauseToggle);
        Add<Text>("Text", pauseObject.transform).text = "Pause";

        // the play symbol: a click resumes at normal speed
        GameObject resume = Add("Resume", time);
        resume.AddComponent<Image>();
        resume.AddComponent<UnPauseOnClick>().nTimeScale = 1f;

        Slider slider = Add<Slider>("TimeSlider", time);
        slider.minValue = 1;
        slider.maxValue = 10;
        slider.wholeNumbers = true;
        slider.value = 1;
        ChangeTimeSlider timeSlider = slider.gameObject.AddComponent<ChangeTimeSlider>();
        timeSlider.mySlider = slider;
        if (app != null) slider.onValueChanged.AddListener(app.EditTimeScale);
        slider.onValueChanged.AddListener(v => timeSlider.ChangeTimeScaleWithSlider());

        Text warning = Add<Text>("HighSpeedWarning", canvas);
        warning.text = "High speed: the simulation runs faster than real time";
        warning.enabled = false;
        warning.gameObject.AddComponent<SpeedText>().SpeedDisplayWarning = warning;
    }

    // ---------- blood gas analysis ----------

    static void BuildBloodGas(Transform canvas, Transform templates)
    {
        GameObject panel = Add("BloodGas", canvas);
        BloodGasAnalysis analysis = panel.AddComponent<BloodGasAnalysis>();
        GameObject content = Add("Content", panel.transform);
        GameObject header = Add("Header", content.transform);
        foreach (string h in new[] { "Date", "Time", "PaO2", "PaCO2" }) Add<Text>(h, header.transform).text = h;

        GameObject row = Add("Row", templates);
        row.AddComponent<BloodGasAnalysis_Row>().Set("txt_date", Add<Text>("Date", row.transform)).Set("txt_time", Add<Text>("Time", row.transform))
            .Set("txt_PaO2", Add<Text>("PaO2", row.transform)).Set("txt_PaCO2", Add<Text>("PaCO2", row.transform));
        analysis.Set("go_bloodGasRowPrefab", row).Set("go_contentObject", content);
        AddButton("Analyze", panel.transform, analysis.Analyze);
    }

    // ---------- cuff pressure ----------

    static void BuildCuffPressure(Transform canvas)
    {
        GameObject cuff = Add("CuffPressure", canvas);
        Add<Text>("Label", cuff.transform).text = "Pcuff";
        Text value = Add<Text>("Value", cuff.transform);
        value.text = "-";
        value.gameObject.AddComponent<PcuffCalculator>().Set("i_minPressure", 20);
        // the monitoring value that PcuffCalculator reads Ppeak from
        Add<Text>("MDL_O_PMAX", cuff.transform).gameObject.AddComponent<GetParamValueForText>().param = "MDL_O_PMAX";
    }

    // ---------- bug report ----------

    static void BuildBugReport(Transform canvas)
    {
        BugReport report = s_bugReport ?? Object.FindObjectOfType<BugReport>() ?? Add<BugReport>("BugReport", canvas);
        Transform t = report.transform;
        CanvasGroup form = Add<CanvasGroup>("Form", t), loading = Add<CanvasGroup>("Loading", t), thanks = Add<CanvasGroup>("ThankYou", t);
        foreach (CanvasGroup g in new[] { form, loading, thanks }) { g.alpha = 0f; g.interactable = g.blocksRaycasts = false; g.gameObject.SetActive(false); }
        report.Set("cgr_bugReport", form).Set("cgr_loading", loading).Set("cgr_thankYou", thanks)
            .Set("if_email", Add<InputField>("Email", form.transform)).Set("if_intended", Add<InputField>("Intended", form.transform))
            .Set("if_actual", Add<InputField>("Actual", form.transform)).Set("if_comments", Add<InputField>("Comments", form.transform))
            .Set("f_fadeDuration", 0.35f);
        AddButton("Send", form.transform, report.SendReport);
        AddButton("Cancel", form.transform, report.CloseWindow);
        Add<Text>("Text", loading.transform).text = "Sending the report...";
        Add<Text>("Text", thanks.transform).text = "Thank you! Your report was sent.";
        AddButton("Close", thanks.transform, report.HideThankYou);
        AddButton("OpenBugReport", canvas, () => report.DisplayBugReportWindow(true));
    }

    // ---------- bitmap conversion ----------

    static void BuildBitmapConverter(Transform canvas)
    {
        GameObject converter = Add("BitmapConverter", canvas);
        Convert_Bitmaps convert = converter.AddComponent<Convert_Bitmaps>();
        convert.folder = "Resources";
        convert.ForC6 = IsC6;
        converter.SetActive(false);
        AddButton("ConvertBitmaps", canvas, () => converter.SetActive(true));
    }
}
