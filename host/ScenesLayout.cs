// Scene 2, the screen layout: waveforms, loops, trends, the ASV graph, the fields of the layouts and
// the 3D camera, with their inspector values.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// These four colours are shared by two features. Each waveform in the curve manager takes one,
    /// and the first three are also the trend value colours in BuildLayout. Changing one here
    /// changes both the curve and the trend line drawn in it.
    /// </summary>
    static readonly Color PawColor = new Color(1f, 0.85f, 0.2f), FlowColor = new Color(0.4f, 0.9f, 1f),
        VolumeColor = new Color(0.5f, 1f, 0.5f), CO2Color = new Color(1f, 0.6f, 0.9f);

    /// <summary>
    /// Builds one scale with a label at every multiple of step from min up to max. The start is
    /// rounded up to a multiple of step, and the 0.001 tolerance stops float build-up from dropping
    /// the last label. For example, Scale(-10, 20, 10) gives -10, 0, 10, 20, and Scale(0, 250, 125)
    /// gives 0, 125, 250. Step must be positive, since a zero step never moves v forward.
    /// </summary>
    static ScaleDefinition Scale(float min, float max, float step)
    {
        var labels = new List<float>();
        for (float v = Mathf.Ceil(min / step) * step; v <= max + 0.001f; v += step) labels.Add(v);
        // Marker positions and label values come from the same list, so each marker carries its
        // own number. ToArray is called twice, which gives the two fields separate arrays.
        return new ScaleDefinition { MinScale = min, MaxScale = max, ScaleMarkerPositions = labels.ToArray(), ScaleLabels = labels.ToArray() };
    }

    /// <summary>
    /// Wraps one waveform definition. Negative values are hidden only for PositiveOnly, so both
    /// PositiveNegative and Symmetric keep them. Each scale is drawn with four divisions and a
    /// label on every division.
    /// </summary>
    static CurveDefinition Curve(string name, string unit, string id, Color color, CurveScaleType type, int defaultScale, params ScaleDefinition[] scales)
    {
        return new CurveDefinition { DisplayName = name, DisplayUnit = unit, ID = id, CurveColor = color, myCurveScaleType = type,
            ShowNegativeValues = type != CurveScaleType.PositiveOnly, ScaleDefinitions = scales, DefaultScale = defaultScale,
            ScaleDivisions = 4, ScaleLabelsEvery = 1 };
    }

    /// <summary>
    /// Describes one panel of a layout type; every panel has two fields and can show waveforms. The
    /// name argument is not stored. The lung is offered only when the panel allows both graphics
    /// and trends; status, monitoring and the ASV graph need graphics alone.
    /// </summary>
    static GraphicPanel Panel(string name, float x, float y, float w, float h, bool loops, bool trends, bool graphics)
    {
        return new GraphicPanel { Area = new Rect(x, y, w, h), HasTwoFields = true, WaveFormsAvailable = true,
            LoopsAvailable = loops, TrendsAvailable = trends, DynamicLungAvailable = graphics && trends,
            VentStatusAvailable = graphics, MonitoringAvailable = graphics, ASVGraphAvailable = graphics };
    }

    static RectTransform Label(string name, Transform parent, int fontSize)
    {
        // Label prefabs are plain Text objects with a fixed 60 by 20 size; only the font size
        // differs. Names use 16, the extra value uses 14 and axis text uses 12.
        Text t = Add<Text>(name, parent);
        t.fontSize = fontSize;
        RectTransform rt = t.GetComponent<RectTransform>();
        rt.sizeDelta = new Vector2(60, 20);
        return rt;
    }

    /// <summary>The objects of the layout in scene 2, under the canvas.</summary>
    static void BuildLayout(Transform canvas)
    {
        // The main area that the fields fill
        RectTransform mainArea = Add("MainArea", canvas).AddComponent<RectTransform>();
        // With both anchors at zero, the area is pinned to the canvas's lower-left corner. It
        // keeps a fixed 1200 by 560 size rather than stretching with the canvas.
        mainArea.anchorMin = mainArea.anchorMax = Vector2.zero;
        mainArea.sizeDelta = new Vector2(1200, 560);

        // The prefabs the layout manager instantiates; kept inactive, as prefabs are not in the scene.
        GameObject templates = Add("Templates", canvas);
        // In Unity, objects under an inactive parent do not run Awake or Update. So the templates
        // only become live once the layout manager copies them into a field.
        templates.SetActive(false);

        // Label prefabs
        Transform labels = Add("Labels", templates.transform).transform;

        // The loop background with its save button and the panels of loop values at its right
        GameObject loopBackground = Add("LoopBackground", templates.transform);
        // The loop background is itself a template. Its manager gets one right-hand panel per loop
        // kind, in the order of this name array.
        LoopPanelManager loopPanel = loopBackground.AddComponent<LoopPanelManager>();
        string[] loopPanels = { "VolumePaw", "FlowPaw", "FlowVolume", "PCO2Volume", "FCO2Volume", "VolumePes", "VolumePtranspulm" };
        var rightPanels = new GameObject[loopPanels.Length];
        // The array is sized from the name list, so adding a loop kind here adds its panel as
        // well.
        for (int i = 0; i < loopPanels.Length; i++) rightPanels[i] = Add("RightPanel_" + loopPanels[i], loopBackground.transform);
        loopPanel.RightPanelObjects = rightPanels;
        Button saveLoop = Add<Button>("LoopSaveButton", loopBackground.transform);
        saveLoop.targetGraphic = saveLoop.gameObject.AddComponent<Image>();
        LoopSaveButton loopSave = saveLoop.gameObject.AddComponent<LoopSaveButton>();
        // Makes a date text and a time text on the save button. Each keeps itself current through
        // DisplayCurrentDate, using "dd.MM.yyyy" or "HH:mm". Each is also handed to the save
        // component under the matching field name.
        foreach (string part in new[] { "Date", "Time" })
        {
            Text t = Add<Text>("Loop" + part, saveLoop.transform);
            t.gameObject.AddComponent<DisplayCurrentDate>().Set("txt_target", t).Set("format", part == "Date" ? "dd.MM.yyyy" : "HH:mm");
            loopSave.Set(part == "Date" ? "go_dateObject" : "go_timeObject", t.gameObject);
        }

        // Trend prefabs: with data, and the empty trend of a value the monitor does not have
        var trendColors = new List<Color> { PawColor, FlowColor, VolumeColor };
        GameObject trend = Add("Trend", templates.transform);
        trend.AddComponent<TrendUI>().OrderedValueColors = trendColors;
        GameObject trendFacade = Add("TrendFacade", templates.transform);
        trendFacade.AddComponent<EmptyTrendUI>().OrderedValueColors = trendColors;

        // The graphics a field can show instead of waveforms
        GameObject lung = Add("Lung", templates.transform);
        GameObject checkSettings = Add("CheckSettings", templates.transform);
        // The monitoring template holds one text per monitored value. GetParamValueForText gets
        // the same ID the text is named after, so the name and the source of its number always
        // agree.
        GameObject monitoring = Add("Monitoring", templates.transform);
        // the measured values of the monitoring panel, each text named after its monitored value
        foreach (string id in new[] { "MDL_O_PMAX", "MDL_O_P_MEAN", "MDL_O_P_PLAT", "PEEP", "MDL_O_VT", "VTE", "MDL_O_V_EXP_MIN",
            "MDL_O_F_TOTAL", "MDL_O_F_SPONT", "MDL_O_OXYGEN", "MDL_O_ETCO2" })
            Add<Text>(id, monitoring.transform).gameObject.AddComponent<GetParamValueForText>().param = id;
        // The ASV graph and its parts are built under the templates like the other field graphics.
        // The line, images and texts all hang from the 400 by 240 square, so they move with it.
        ASVGraph asvGraph = Add<ASVGraph>("ASVGraphPanel", templates.transform);
        Image blueSquare = Add<Image>("MainField_BlueSquare", asvGraph.transform);
        blueSquare.rectTransform.sizeDelta = new Vector2(400, 240);
        asvGraph.MainField_BlueSquare = blueSquare;
        asvGraph.lineRend = Add<LineRenderer>("MinuteVolumeLine", blueSquare.transform);
        foreach (string image in new[] { "ASVtarget", "ASVcurrent", "RedBox", "GreenTargetHoriz", "GreenTargetVert", "YellowCurrentHoriz", "YellowCurrentVert" })
            asvGraph.Set(image, Add<Image>(image, blueSquare.transform));
        foreach (string text in new[] { "HeightVTString", "WidthRateString", "TargetHorizText", "TargetVertText" })
            asvGraph.Set(text, Add<Text>(text, blueSquare.transform));
        // The big lung is the one graphic placed straight on the canvas rather than under the
        // templates. It starts hidden.
        GameObject bigLung = Add("BigLung", canvas);
        bigLung.SetActive(false);

        // The layout manager; it makes the fields before the curve manager puts the first curves on them.
        LayoutManager layout = Add<LayoutManager>("LayoutManager");
        layout.MainArea = mainArea;
        // Which layout behaviour applies is taken from the IsC6 flag. The same flag picks the time
        // scales, dropdown texts and the Pcuff trend further down.
        layout.bC6WithSavedLayouts = IsC6;
        layout.gLoopBackground = loopBackground;
        layout.gTrend = trend;
        layout.gTrendFacade = trendFacade;
        layout.gLung = lung;
        layout.gCheckSettings = checkSettings;
        layout.gMonitoring = monitoring;
        layout.gASVGraph = asvGraph.gameObject;
        layout.gBigLung = bigLung;
        layout.fieldBackgroundColor = new Color(0.1f, 0.1f, 0.15f);
        layout.pressureTrigColor = new Color(1f, 0.5f, 0f);
        layout.flowTrigColor = new Color(0.3f, 0.6f, 1f);
        // The trigger triangle reuses the flow trigger colour instead of having its own.
        layout.triggerTriColor = layout.flowTrigColor;
        // Hidden/Internal-Colored is a built-in Unity shader that draws with vertex colours. It is
        // found by name at run time.
        layout.LineMaterial = new Material(Shader.Find("Hidden/Internal-Colored"));
        // All axis label prefabs come from the Label helper and sit under the inactive Labels
        // object. That way the manager can copy them without the originals showing.
        layout.Curve_NameYAxis = Label("CurveName", labels, 16);
        layout.Curve_ExtraValueYAxis = Label("CurveExtraValue", labels, 14);
        layout.Curve_LabelXAxis = Label("CurveLabelX", labels, 12);
        layout.Curve_LabelYAxis = Label("CurveLabelY", labels, 12);
        layout.Curve_UnitXAxis = Label("CurveUnitX", labels, 12);
        layout.Curve_UnitYAxis = Label("CurveUnitY", labels, 12);
        layout.Loop_NameYAxis = Label("LoopNameY", labels, 16);
        layout.Loop_NameXAxis = Label("LoopNameX", labels, 16);
        layout.Loop_LabelXAxis = Label("LoopLabelX", labels, 12);
        layout.Loop_LabelYAxis = Label("LoopLabelY", labels, 12);
        layout.Loop_UnitXAxis = Label("LoopUnitX", labels, 12);
        layout.Loop_UnitYAxis = Label("LoopUnitY", labels, 12);
        layout.rect_PVnameXAxis = Label("PVNameX", labels, 16);
        layout.rect_PVunitXAxis = Label("PVUnitX", labels, 12);
        layout.rect_PVlabelXAxis = Label("PVLabelX", labels, 12);
        layout.rect_PVnameYAxis = Label("PVNameY", labels, 16);
        layout.rect_PVunitYAxis = Label("PVUnitY", labels, 12);
        layout.rect_PVlabelYAxis = Label("PVLabelY", labels, 12);
        // Offsets for names, units and the drawing area of a waveform field. The _TL values are
        // measured from the field's top-left corner and the _BR values from its bottom-right
        // corner.
        layout.PositionCurveName_TL = new Vector2(50, 4);
        layout.PositionCurveExtraValue_TL = new Vector2(160, 4);
        layout.PositionCurveUnitY_TL = new Vector2(4, 4);
        layout.PositionCurveUnitX_BR = new Vector2(20, 4);
        layout.PositionCurveTopLeft_TL = new Vector2(45, 26);
        layout.PositionCurveBottomRight_BR = new Vector2(30, 20);
        layout.PositionLoopNameY_TL = new Vector2(50, 4);
        layout.PositionLoopNameX_TL = new Vector2(50, 4);
        layout.PositionLoopUnitY_TL = new Vector2(4, 4);
        layout.PositionLoopUnitX_BR = new Vector2(20, 4);
        layout.PositionLoopTopLeft_TL = new Vector2(45, 26);
        // Loop fields keep 150 free on the right, against 30 for waveform fields. The other loop
        // offsets match the waveform ones.
        layout.PositionLoopBottomRight_BR = new Vector2(150, 20);
        layout.DeltaCurveLabelY = 30; layout.DeltaCurveLabelX = 4;
        layout.DeltaLoopLabelY = 30; layout.DeltaLoopLabelX = 4;
        layout.DeltaTrendLabelY = 30; layout.DeltaTrendLabelX = 4;
        layout.ExtraDrawWidth = 4; layout.ExtraDrawHeight = 2;
        layout.ExtraLoopDrawWidth = 4; layout.ExtraLoopDrawHeight = 2;
        layout.ExtraTrendDrawWidth = 4; layout.ExtraTrendDrawHeight = 2;
        layout.AxisLineLength = 5; layout.AxisLoopLineLength = 5;
        layout.f_bottomOffsetY = 10;

        // Layout 0: four waveforms; 1: two waveforms, the lung, loops and graphics; 2: half-width waveforms and loops
        layout.AvailableLayouts = new[]
        {
            new LayoutType { Name = "Curves", GraphicPanels = new[] {
                    Panel("Upper", 0f, 0f, 1f, 0.5f, false, false, false), Panel("Lower", 0f, 0.5f, 1f, 0.5f, false, false, false) },
                DefLayoutForC6 = new DefaultLayout {
                    CurvesDefaults = new List<CurveDefaultDef> { new CurveDefaultDef { position = 1, idForCurveManager = 0 }, new CurveDefaultDef { position = 2, idForCurveManager = 1 },
                        new CurveDefaultDef { position = 3, idForCurveManager = 2 }, new CurveDefaultDef { position = 4, idForCurveManager = 3 } },
                    LoopsDefaults = new List<LoopDefaultDef>(), TrendsDefaults = new List<TrendDefaultDef>() } },
            new LayoutType { Name = "Default", GraphicPanels = new[] {
                    Panel("UpperLeft", 0f, 0f, 0.6f, 0.5f, false, false, false), Panel("UpperRight", 0.6f, 0f, 0.4f, 0.5f, true, true, true),
                    Panel("LowerLeft", 0f, 0.5f, 0.6f, 0.5f, true, false, true), Panel("LowerRight", 0.6f, 0.5f, 0.4f, 0.5f, true, true, true) },
                DefLayoutForC6 = new DefaultLayout { lungPos = 3, settingsPos = 5,
                    CurvesDefaults = new List<CurveDefaultDef> { new CurveDefaultDef { position = 1, idForCurveManager = 0 }, new CurveDefaultDef { position = 2, idForCurveManager = 1 } },
                    LoopsDefaults = new List<LoopDefaultDef> { new LoopDefaultDef { position = 7, idForCurveManager = 0 } }, TrendsDefaults = new List<TrendDefaultDef>() } },
            new LayoutType { Name = "Half", GraphicPanels = new[] {
                    Panel("UpperLeft", 0f, 0f, 0.5f, 0.5f, false, false, false), Panel("UpperRight", 0.5f, 0f, 0.5f, 0.5f, true, true, true),
                    Panel("LowerLeft", 0f, 0.5f, 0.5f, 0.5f, false, false, false), Panel("LowerRight", 0.5f, 0.5f, 0.5f, 0.5f, true, true, true) },
                DefLayoutForC6 = new DefaultLayout {
                    CurvesDefaults = new List<CurveDefaultDef> { new CurveDefaultDef { position = 1, idForCurveManager = 0 }, new CurveDefaultDef { position = 2, idForCurveManager = 1 },
                        new CurveDefaultDef { position = 5, idForCurveManager = 2 }, new CurveDefaultDef { position = 6, idForCurveManager = 3 } },
                    LoopsDefaults = new List<LoopDefaultDef> { new LoopDefaultDef { position = 3, idForCurveManager = 0 }, new LoopDefaultDef { position = 7, idForCurveManager = 1 } },
                    TrendsDefaults = new List<TrendDefaultDef>() } },
        };

        // The curve manager: pressure, flow, volume and CO2, and the loops made of them
        CurveManager curves = Add<CurveManager>("CurveManager");
        // The two managers hold references to each other, so both must be set before either is
        // used.
        curves.layoutManager = layout;
        layout.myCurveManager = curves;
        // The order of this array matters: the loop pairs below and the waveform buttons of the
        // field selector both refer to curves by their place in it. Here that is 0 Paw, 1 Flow, 2
        // Volume and 3 PCO2.
        curves.CurveDefinitions = new[]
        {
            Curve("Paw", "cmH2O", "PAW", PawColor, CurveScaleType.PositiveNegative, 1, Scale(-10, 20, 10), Scale(-10, 40, 10), Scale(-20, 60, 20), Scale(-20, 80, 20)),
            Curve("Flow", "l/min", "Flow", FlowColor, CurveScaleType.Symmetric, 1, Scale(-30, 30, 15), Scale(-60, 60, 30), Scale(-120, 120, 60), Scale(-180, 180, 90)),
            Curve("Volume", "ml", "Volume", VolumeColor, CurveScaleType.PositiveOnly, 2, Scale(0, 250, 125), Scale(0, 500, 250), Scale(0, 1000, 500), Scale(0, 2000, 1000), Scale(0, 3200, 1600)),
            Curve("PCO2", "mmHg", "PCO2", CO2Color, CurveScaleType.PositiveOnly, 1, Scale(0, 40, 20), Scale(0, 60, 30), Scale(0, 100, 50)),
        };
        // A second PCO2 definition with the same ID, colour and scale type, but in kPa with scales
        // of 0 to 6, 0 to 8 and 0 to 14.
        curves.curveDef_PCO2_kPa = Curve("PCO2", "kPa", "PCO2", CO2Color, CurveScaleType.PositiveOnly, 1, Scale(0, 6, 3), Scale(0, 8, 4), Scale(0, 14, 7));
        // Loops: vertical over horizontal (pressure-volume, flow-volume, flow-pressure, CO2-volume)
        curves.LoopIDArray = new[] { new LoopIDPair { VertCurveDefID = 2, HorizontalDefID = 0 }, new LoopIDPair { VertCurveDefID = 1, HorizontalDefID = 2 },
            new LoopIDPair { VertCurveDefID = 1, HorizontalDefID = 0 }, new LoopIDPair { VertCurveDefID = 3, HorizontalDefID = 2 } };
        curves.LoopColor = Color.white;
        curves.TrendLineColor = Color.white;
        curves.TrendFillColor = Color.grey;
        // The sweep times in seconds for full-width and half-width waveforms. C6 uses multiples of
        // 5.5 and the other variant multiples of 7.
        float[] full = IsC6 ? new[] { 11f, 22f, 33f, 66f } : new[] { 7f, 14f, 21f, 28f, 56f };
        float[] half = IsC6 ? new[] { 5.5f, 11f, 22f, 33f } : new[] { 3.5f, 7f, 14f, 21f, 28f };
        // Each time scale gets a second number: the sweep divided by the variant's base step,
        // rounded, and at least 1. For C6, 11, 22, 33 and 66 give 2, 4, 6 and 12. Otherwise 7, 14,
        // 21, 28 and 56 give 1, 2, 3, 4 and 8.
        foreach (float s in full) curves.list_fullCurvesTimeScales.Add(new CurveManager.CurveTimeScale(s, Mathf.Max(1, Mathf.RoundToInt(s / (IsC6 ? 5.5f : 7f)))));
        // The floor of 1 matters for half widths. On the non-C6 variant, 3.5 / 7 = 0.5, which
        // Mathf.RoundToInt rounds to 0, so Max lifts it to 1.
        foreach (float s in half) curves.list_halfCurvesTimeScales.Add(new CurveManager.CurveTimeScale(s, Mathf.Max(1, Mathf.RoundToInt(s / (IsC6 ? 5.5f : 7f)))));
        // The all-scales list holds only the full-width scales; the half-width ones stay in their
        // own list.
        curves.list_allCurvesTimeScales.AddRange(curves.list_fullCurvesTimeScales);

        // The sweep time of the waveforms
        Dropdown timing = Add<Dropdown>("CurveTiming", canvas);
        timing.captionText = Add<Text>("Label", timing.transform);
        // The option texts follow the order of the full-width sweep times above. Keep both lists
        // in step when one changes.
        timing.AddOptions(IsC6 ? new List<string> { "11 s", "22 s", "33 s", "66 s" } : new List<string> { "7 s", "14 s", "21 s", "28 s", "56 s" });
        ChangeCurveTiming changeTiming = timing.gameObject.AddComponent<ChangeCurveTiming>();
        changeTiming.sceneLayoutManager = layout;
        changeTiming.sceneCurveManager = curves;
        changeTiming.TimeText = timing.captionText;
        changeTiming.MyDropDown = timing;
        changeTiming.parentToCloseForC6 = Add("TimingPopup", canvas);
        // The chosen index is dropped; SetTime is called with no argument, and this component
        // holds the dropdown itself.
        timing.onValueChanged.AddListener(i => changeTiming.SetTime());
        // The layout manager keeps the timing component as well, so it can reach the sweep control
        // from its side.
        layout.ref_changeCurTiming = changeTiming;
        Add<TimeScaleDropDownController>("TimeScaleDropDownController", canvas).CurveTimeControllers =
            new List<TimeScaleControllers> { new TimeScaleControllers { TimeDropDown = timing, CCT = changeTiming } };

        // Trends of monitored values
        TrendManager trends = Add<TrendManager>("TrendManager");
        trends.myLayoutManager = layout;
        layout.myTrendManager = trends;
        // Each trend names up to three monitored IDs. Scales_Def lists the full-scale values to
        // step through, such as 10 to 120 for Pmax.
        var trendDefs = new List<TrendDefinition>
        {
            new TrendDefinition { ControlName = "Pmax", FirstID = "MDL_O_PMAX", SecondID = "", ThirdID = "", Scales_Def = new float[] { 10, 20, 40, 60, 80, 120 } },
            new TrendDefinition { ControlName = "VT", FirstID = "MDL_O_VT", SecondID = "", ThirdID = "", Scales_Def = new float[] { 100, 200, 400, 800, 1600, 3200 } },
        };
        // Pcuff exists only on C6. It has no IDs or scales and comes third, so on C6 every later
        // trend moves one place down in the array and in the Trends tab.
        if (IsC6)
            trendDefs.Add(new TrendDefinition { ControlName = "Pcuff", FirstID = "", SecondID = "", ThirdID = "" });
        trendDefs.Add(new TrendDefinition { ControlName = "ExpMinVol", FirstID = "MDL_O_V_EXP_MIN", SecondID = "MDL_O_V_EXP_MIN_S", ThirdID = "", Scales_Def = new float[] { 2, 5, 10, 20, 40, 80 } });
        trendDefs.Add(new TrendDefinition { ControlName = "fTotal", FirstID = "MDL_O_F_TOTAL", SecondID = "MDL_O_F_SPONT", ThirdID = "", Scales_Def = new float[] { 10, 20, 40, 60, 120 } });
        trendDefs.Add(new TrendDefinition { ControlName = "PetCO2", FirstID = "MDL_O_ETCO2", SecondID = "", ThirdID = "", Scales_Def = new float[] { 20, 40, 60, 100, 150 } });
        trends.trendDefinitions = trendDefs.ToArray();
        // Maps each monitored ID to the name shown for it. This includes the second IDs of
        // ExpMinVol and fTotal, and Pcuff, whose key is its own name.
        trends.ParamIDsToLabels = new List<ParamKeyToLabel>
        {
            new ParamKeyToLabel { key = "MDL_O_PMAX", label = "Pmax" }, new ParamKeyToLabel { key = "MDL_O_VT", label = "VT" },
            new ParamKeyToLabel { key = "MDL_O_V_EXP_MIN", label = "ExpMinVol" }, new ParamKeyToLabel { key = "MDL_O_V_EXP_MIN_S", label = "MVSpont" },
            new ParamKeyToLabel { key = "MDL_O_F_TOTAL", label = "fTotal" }, new ParamKeyToLabel { key = "MDL_O_F_SPONT", label = "fSpont" },
            new ParamKeyToLabel { key = "MDL_O_ETCO2", label = "PetCO2" }, new ParamKeyToLabel { key = "Pcuff", label = "Pcuff" },
        };
        ChangeTrendsTime trendTime = Add<ChangeTrendsTime>("TrendTime", canvas);
        foreach (float hours in new[] { 1f, 6f, 12f, 24f })
        {
            // Converts hours to seconds, so 6 h becomes 21600. Declaring seconds inside the loop
            // gives each button's lambda its own value.
            float seconds = hours * 3600f;
            // Each click first passes the new span and then applies it, in that order. The button
            // name uses the float as text, giving TrendTime_1h to TrendTime_24h.
            AddButton("TrendTime_" + hours + "h", trendTime.transform, () => { trendTime.ChangeTrendTimeToSend(seconds); trendTime.SetTrendTime(); });
        }
        TrendCursorControl cursor = Add<TrendCursorControl>("TrendCursor", canvas);
        // the cursor's arrow buttons: a minute back or forward over the trends, and back to live
        Add<Button>("CursorBack", cursor.transform).onClick.AddListener(() => cursor.MoveCursor(-60f));
        Add<Button>("CursorForward", cursor.transform).onClick.AddListener(() => cursor.MoveCursor(60f));
        Add<Button>("CursorLive", cursor.transform).onClick.AddListener(cursor.SetLive);

        // What a field shows: the selector opened by clicking a field, with its tabs
        GameObject selector = Add("FieldContentSelector", canvas);
        layout.fieldContentSelector = selector;
        LayoutUITabs tabs = selector.AddComponent<LayoutUITabs>();
        tabs.sceneLayoutManager = layout;
        RectPositionChanger selectorPosition = selector.AddComponent<RectPositionChanger>();
        selectorPosition.TopPivotPosy = 0f;
        // A single close action is shared by every choice button, so choosing any content also
        // hides the selector.
        UnityEngine.Events.UnityAction close = () => selector.SetActive(false);
        // The four tab objects and their buttons are set to matching fields. SetActiveTab receives
        // the kind that each button stands for.
        tabs.WaveFormsTab = Add("WaveformsTab", selector.transform);
        tabs.LoopsTab = Add("LoopsTab", selector.transform);
        tabs.TrendsTab = Add("TrendsTab", selector.transform);
        tabs.GraphicsTab = Add("GraphicsTab", selector.transform);
        tabs.WaveFormsButton = AddButton("Tab_Waveforms", selector.transform, () => tabs.SetActiveTab(LayoutUITabs.FieldType.Waveform)).gameObject;
        tabs.LoopsButton = AddButton("Tab_Loops", selector.transform, () => tabs.SetActiveTab(LayoutUITabs.FieldType.Loop)).gameObject;
        tabs.TrendsButton = AddButton("Tab_Trends", selector.transform, () => tabs.SetActiveTab(LayoutUITabs.FieldType.Trend)).gameObject;
        tabs.GraphicsButton = AddButton("Tab_Graphics", selector.transform, () => tabs.SetActiveTab(LayoutUITabs.FieldType.Graphic)).gameObject;
        // One button per curve definition, in array order. The index is copied to id because a for
        // loop's variable is shared by all its lambdas; without the copy, every button would see
        // the final value, 4.
        for (int i = 0; i < curves.CurveDefinitions.Length; i++)
        {
            int id = i;
            AddButton("Curve_" + curves.CurveDefinitions[i].DisplayName, tabs.WaveFormsTab.transform, () => { curves.CreateCurve(id); close(); });
        }
        // Turning a waveform off takes two calls: the layout manager clears the field and the
        // curve manager drops the curve. The button is also given to the layout manager.
        layout.WaveFormOffButton = AddButton("WaveFormOff", tabs.WaveFormsTab.transform, () => { layout.WaveFormOff(); curves.CurveOffForCurveManager(); close(); }).gameObject;
        string[] loopNames = { "PV", "FV", "FP", "CO2V" };
        // The loop indexes 0 to 3 follow the LoopIDArray order, so each name matches the pair it
        // creates.
        for (int i = 0; i < loopNames.Length; i++)
        {
            int id = i;
            AddButton("Loop_" + loopNames[i], tabs.LoopsTab.transform, () => { curves.CreateLoop(id); close(); });
        }
        foreach (TrendDefinition def in trends.trendDefinitions)
        {
            // The caption text is set to the trend's ControlName, and that Text object is what
            // CreateTrendWithTextAsset receives.
            Button b = AddButton("Trend_" + def.ControlName, tabs.TrendsTab.transform, null);
            Text caption = b.GetComponentInChildren<Text>();
            caption.text = def.ControlName;
            b.onClick.AddListener(() => { trends.CreateTrendWithTextAsset(caption); close(); });
        }
        AddButton("Graphic_Lung", tabs.GraphicsTab.transform, () => { layout.CreateDynamicLung(); close(); });
        AddButton("Graphic_VentStatus", tabs.GraphicsTab.transform, () => { layout.CreateSettingsTab(); close(); });
        AddButton("Graphic_Monitoring", tabs.GraphicsTab.transform, () => { layout.CreateMonitoringTab(); close(); });
        AddButton("Graphic_ASV", tabs.GraphicsTab.transform, () => { layout.CreateASVGraph(); close(); });
        AddButton("CloseSelector", selector.transform, close);
        // The vertical layout group is added once all buttons exist. RefreshLayout, set to act on
        // enable, re-lays them out each time the selector opens.
        selector.AddComponent<VerticalLayoutGroup>();
        selector.AddComponent<RefreshLayout>().Set("b_onEnable", true);
        // The selector is hidden only after it is fully built, so it first shows when a field
        // opens it.
        selector.SetActive(false);

        // The layouts to choose from, each marked by its box while chosen
        LayoutBoxManager boxes = Add<LayoutBoxManager>("LayoutBoxes", canvas);
        boxes.LayoutBox = new List<GameObject>();
        // There is one box and one button per layout type, so adding a layout above adds both.
        // Only the box of layout 1, Default, starts visible.
        for (int i = 0; i < layout.AvailableLayouts.Length; i++)
        {
            int index = i;
            GameObject box = Add("LayoutBox_" + i, boxes.transform);
            box.SetActive(i == 1);
            boxes.LayoutBox.Add(box);
            // The copied index sends each button's own layout to both the layout manager and the
            // box manager.
            AddButton("Layout_" + i, canvas, () => { layout.SelectLayout(index); boxes.ActivateLayoutBox(index); });
        }

        // The 3D room: the camera moves between its named positions
        Camera mainCamera = Add<Camera>("Main Camera");
        // The MainCamera tag is what Unity's Camera.main looks for.
        mainCamera.gameObject.tag = "MainCamera";
        CameraController cameraController = mainCamera.gameObject.AddComponent<CameraController>();
        cameraController.duration = 1f;
        cameraController.currentPosition = "Room";
        var positions = new List<CameraPosition>();
        string[] names = { "Room", "Ventilator", "Patient" };
        // The names and places are parallel arrays, read by the same index. Their lengths must
        // stay equal.
        Vector3[] places = { new Vector3(0, 1.7f, -4f), new Vector3(1.2f, 1.3f, -0.8f), new Vector3(-0.6f, 1.5f, -0.5f) };
        for (int i = 0; i < names.Length; i++)
        {
            Transform frame = Add("Frame_" + names[i]).transform;
            frame.position = places[i];
            // Each frame quad is scaled to a 16 by 9 shape, 1.6 by 0.9.
            frame.localScale = new Vector3(1.6f, 0.9f, 1f);
            positions.Add(new CameraPosition { positionName = names[i], frameQuad = frame });
        }
        cameraController.CameraPositions = positions.ToArray();
        // The camera starts at the Room place, which matches the controller's currentPosition of
        // "Room".
        mainCamera.transform.position = places[0];
        Transform cameraButtons = Add("CameraButtons", canvas).transform;
        foreach (string name in names)
        {
            // Each camera button observes the position it leads to. Pointer-click handling is on
            // and the list of extra position names is empty.
            Button b = AddButton("Camera_" + name, cameraButtons, null);
            MoveButtonObserver observer = b.gameObject.AddComponent<MoveButtonObserver>();
            observer.checkPositionString = name;
            observer.checkPositionStrings = new List<string>();
            observer.sceneCamController = cameraController;
            observer.myButton = b;
            observer.bUsePointerClickEvent = true;
            observer.myCamSubStatus = MoveButtonObserver.CamSubStatus.BOTH;
        }
        // The ventilator in the room, clicked to go to it
        GameObject ventilatorModel = Add("VentilatorModel");
        // The box collider gives the model something for a click ray to hit. The observer and the
        // hitable then link that hit to the camera controller.
        ventilatorModel.AddComponent<BoxCollider>();
        // Unlike the camera buttons, this observer gets no button and does not use pointer-click
        // handling.
        MoveButtonObserver modelObserver = ventilatorModel.AddComponent<MoveButtonObserver>();
        modelObserver.checkPositionString = "Ventilator";
        modelObserver.checkPositionStrings = new List<string>();
        modelObserver.sceneCamController = cameraController;
        modelObserver.myCamSubStatus = MoveButtonObserver.CamSubStatus.BOTH;
        ColliderMoveCamerHitable hitable = ventilatorModel.AddComponent<ColliderMoveCamerHitable>();
        hitable.sceneCamController = cameraController;
        hitable.myCanv = canvas.GetComponent<Canvas>();

        AdditionalDisplays displays = Add<AdditionalDisplays>("AdditionalDisplays", canvas);
        // There is one extra display entry, made of the main camera and the canvas's Canvas.
        displays.Set("list_additionalDisplays", new List<AdditionalDisplayElements> { new AdditionalDisplayElements { displayCamera = mainCamera, displayCanvas = canvas.GetComponent<Canvas>() } });
    }
}
