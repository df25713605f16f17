/*
 * Draws one trend panel into its own render texture. StartTrend finds the LayoutManager and
 * TrendManager and builds the trend key from the first two parameter ids. It then subscribes to
 * trend data, axis redraws, time-range and cursor events, lays out the axes and labels, and
 * creates a camera that renders into a power-of-two texture shown by a RawImage. On each camera
 * render, OnPostRender draws axes and curves as GL lines from the geometry cached by CalcValues.
 * StartTrend must run before any event arrives, since it sets the rect, managers and labels the
 * handlers use.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the trend of one or two monitored values over the chosen time range: a name label with
/// the value at the trend cursor for each (the latest while live), the unit, the y-axis scale of the
/// trend and the minutes on the x-axis.
/// The points come from the TrendManager, one a second, whenever the monitor has a new trend value.
/// </summary>
public class TrendUI : MonoBehaviour
{
    /// <summary>
    /// Serialized field to set colors for the values, in the order of the parameters.
    /// </summary>
    [SerializeField]
    public List<Color> OrderedValueColors;

    /// <summary>
    /// Optional; when set it shows the trend's time string.
    /// </summary>
    public Text TimeLabel;

    /// <summary>
    /// Also fixes how many points ReadData keeps, one per second: 3600 keeps the last 3600 points.
    /// </summary>
    public float timeRange = 3600f;   // The time range in seconds shown on the x-axis
    /// <summary>
    /// Has to be set before StartTrend. While it is null the key stays empty and no data, value
    /// labels or time are shown.
    /// </summary>
    public IMonitorTrend m_trend;

    // The points of each parameter (one a second), their x value (seconds before the latest point)
    // and the time of each trend update. Trends of the same parameters share these lists.
    public List<List<float>> valueDataPoints = new List<List<float>>();
    /// <summary>
    /// Runs from -(count-1) up to 0, so 4 points give -3, -2, -1, 0, and the latest point is at x
    /// 0.
    /// </summary>
    public List<float> valueXVals = new List<float>();
    public List<string> valueXValTimes = new List<string>();

    private LayoutManager myLayoutManager;
    private TrendManager myTrendManager;
    private Dictionary<string, string> paramKeyToLabel = new Dictionary<string, string>();
    private string trendKey = "";
    /// <summary>
    /// Kept between 0 and valueXVals.Count-1 by OnChangeTrendCursor.
    /// </summary>
    private int cursorPoints = 0;   // the trend cursor: points before the latest one (0 while live)

    /// <summary>
    /// The range 0..1 is used until the trend reports one with max greater than min.
    /// </summary>
    private float yMin = 0f;
    private float yMax = 1f;
    /// <summary>
    /// Two divisions give three y labels: bottom, middle and top.
    /// </summary>
    private float yScaleDivisions = 2f;

    private RectTransform myRectTransform;
    private RenderTexture myRenderTexture;
    private Camera myCamera;
    private List<RectTransform> labels;
    private List<Text> valueLabels = new List<Text>();

    float myHeight;
    float myWidth;
    Vector3 topleft;
    Vector3 bottomright;
    float rightLineX;
    float baseLineY;
    float xAxisPosY;
    /// <summary>
    /// Thirteen ticks divide the x-axis into twelve equal intervals.
    /// </summary>
    int xAxisLines = 13;
    float xAxisDelta;
    float axisLineLength;
    Vector3 zero;
    Vector3 curveXScale;
    Vector3 curveYScale;

    /// <summary>
    /// Labels to show for the parameters, by their UnityID.
    /// </summary>
    public void InititializeDict(ParamKeyToLabel[] keysToLabels)
    {
        // Clearing first makes a second call replace the map; with duplicate keys, the later label
        // wins.
        paramKeyToLabel.Clear();
        if (keysToLabels == null)
            return;
        foreach (ParamKeyToLabel pair in keysToLabels)
        {
            paramKeyToLabel[pair.key] = pair.label;
        }
    }

    public void StartTrend()
    {
        myLayoutManager = FindObjectOfType<LayoutManager>();
        myTrendManager = FindObjectOfType<TrendManager>();
        myRectTransform = transform.GetComponent<RectTransform>();

        trendKey = "";
        if (m_trend != null)
        {
            // For parameters with ids A, B and C the key is "AB", which must match the key the
            // TrendManager stores the data under.
            MonitoredParameter[] ps = m_trend.getParameters();
            // Same key as the TrendManager: the first two parameters
            for (int i = 0; i < ps.Length && i < 2; i++)
                trendKey += ps[i].UnityID;
        }

        if (myTrendManager != null)
        {
            // Removing before adding keeps a single subscription even if StartTrend runs again.
            myTrendManager.OnUpdateTrendData -= OnUpdateTrendData;
            myTrendManager.OnUpdateTrendData += OnUpdateTrendData;
            myTrendManager.OnRedrawAxis -= OnRedrawAxis;
            myTrendManager.OnRedrawAxis += OnRedrawAxis;
        }
        EventSystemExtension.ChangeTrendTimeRange.AddListener(OnChangeTimeRange);
        EventSystemExtension.ChangeTrendCursorMode.AddListener(OnChangeTrendCursor);

        // The order matters. CalcValues uses yMin and yMax from ReadRange, CreateLabels uses
        // CalcValues' axis positions, and ReadData fills the value labels CreateLabels made.
        ReadRange();
        CalcValues();
        CreateLabels();
        ReadData();

        // Each texture side is the smallest power of two not below the rect size, capped at 1024.
        // A width of 300 stops at 512, and a width of 1 or less stays 1.
        int width = Mathf.FloorToInt(myRectTransform.rect.width);
        int height = Mathf.FloorToInt(myRectTransform.rect.height);
        int rendTexWidth = 1;
        int rendTexHeight = 1;
        int w = 0;
        while (w < 10 && ((1 << w) < width))
        {
            w += 1;
            rendTexWidth = 1 << w;
        }
        w = 0;
        while (w < 10 && ((1 << w) < height))
        {
            w += 1;
            rendTexHeight = 1 << w;
        }

        myRenderTexture = new RenderTexture(rendTexWidth, rendTexHeight, 0);
        myRenderTexture.useMipMap = true;
        myRenderTexture.autoGenerateMips = true;
        myRenderTexture.filterMode = FilterMode.Trilinear;
        myRenderTexture.anisoLevel = 8;

        myCamera = gameObject.GetComponent<Camera>();
        if (myCamera == null)
        {
            myCamera = gameObject.AddComponent<Camera>();
        }
        // A culling mask of 0 renders no scene objects: the camera clears to an almost transparent
        // grey, and OnPostRender on this object adds the GL lines.
        myCamera.cullingMask = 0;
        myCamera.clearFlags = CameraClearFlags.SolidColor;
        myCamera.backgroundColor = new Color(0.5f, 0.5f, 0.5f, 0.01f);
        myCamera.targetTexture = myRenderTexture;
        myCamera.Render();

        RawImage mRawImage = gameObject.GetComponent<RawImage>();
        if (mRawImage == null)
        {
            mRawImage = gameObject.AddComponent<RawImage>();
        }
        mRawImage.color = new Color(1f, 1f, 1f, 1f);
        mRawImage.texture = myRenderTexture;
        // Only the part of the texture that matches the rect is shown; 300 of 512 pixels gives a
        // width of about 0.586.
        mRawImage.uvRect = new Rect(0, 0, (width * 1.0f) / rendTexWidth, (height * 1.0f) / rendTexHeight);
    }

    void OnDestroy()
    {
        if (myTrendManager != null)
        {
            myTrendManager.OnUpdateTrendData -= OnUpdateTrendData;
            myTrendManager.OnRedrawAxis -= OnRedrawAxis;
        }
        EventSystemExtension.ChangeTrendTimeRange.RemoveListener(OnChangeTimeRange);
        EventSystemExtension.ChangeTrendCursorMode.RemoveListener(OnChangeTrendCursor);
        DeleteLabels();
        if (myRenderTexture != null)
        {
            myRenderTexture.Release();
            Destroy(myRenderTexture);
        }
    }

    void OnUpdateTrendData()
    {
        if (m_trend == null)
            return;
        // Trends of the same parameters share the list: the first of them notes the update
        string time = m_trend.getTime();
        // A time is added only when it differs from the last one, so panels sharing these lists
        // add it once per update.
        if (valueXValTimes.Count == 0 || valueXValTimes[valueXValTimes.Count - 1] != time)
            valueXValTimes.Add(time);
        ReadData();
    }

    void OnRedrawAxis()
    {
        ReadRange();
        CalcValues();
        CreateLabels();
        ReadData();
    }

    void OnChangeTimeRange(float nTimeRange)
    {
        timeRange = nTimeRange;
        CalcValues();
        CreateLabels();
        ReadData();
    }

    // The cursor step in seconds, one point a second; LIVE takes the cursor back to the latest point
    void OnChangeTrendCursor(float increment)
    {
        // The step counts seconds, and each point is one second. From 0, an increment of -5 moves
        // five points back. The result is clamped to the points held, and LIVE returns it to 0.
        cursorPoints = increment == TrendCursorControl.LIVE ? 0 : Mathf.Clamp(cursorPoints - Mathf.RoundToInt(increment), 0, Mathf.Max(0, valueXVals.Count - 1));
        UpdateValueLabels();
    }

    void ReadRange()
    {
        if (m_trend != null)
        {
            float min, max;
            m_trend.getYRange(out min, out max);
            // A range with max not above min is ignored and the previous one kept, so CalcValues'
            // y scale never divides by zero.
            if (max > min)
            {
                yMin = min;
                yMax = max;
            }
        }
    }

    // Takes the points of the TrendManager into the shared lists, keeping the last timeRange seconds
    void ReadData()
    {
        if (myTrendManager == null || m_trend == null)
            return;

        // When the manager has nothing for the key, the lists keep their previous points.
        List<List<float>> data = myTrendManager.GetTrendData(trendKey);
        if (data == null)
            return;

        int count = 0;
        for (int p = 0; p < data.Count; p++)
        {
            // The lists grow to the number of data lists and never shrink.
            if (valueDataPoints.Count <= p)
                valueDataPoints.Add(new List<float>());
            List<float> src = data[p];
            // Keeps the last RoundToInt(timeRange) points: with 5000 points and a range of 3600,
            // first is 1400 and 3600 points stay.
            int first = Mathf.Max(0, src.Count - Mathf.RoundToInt(timeRange));
            valueDataPoints[p].Clear();
            valueDataPoints[p].AddRange(src.GetRange(first, src.Count - first));
            count = Mathf.Max(count, valueDataPoints[p].Count);
        }

        valueXVals.Clear();
        for (int i = 0; i < count; i++)
        {
            // count is the length of the longest list, so x values are laid out for it.
            valueXVals.Add(i - (count - 1));
        }

        UpdateValueLabels();
    }

    void UpdateValueLabels()
    {
        if (m_trend == null)
            return;
        MonitoredParameter[] ps = m_trend.getParameters();
        for (int i = 0; i < valueLabels.Count && i < ps.Length; i++)
        {
            // A parameter without points shows the invalid-value text.
            string value = Parameter.INVALID_VALUE_DISPLAY;
            if (i < valueDataPoints.Count && valueDataPoints[i].Count > 0)
                value = ps[i].formatValue(valueDataPoints[i][Mathf.Max(0, valueDataPoints[i].Count - 1 - cursorPoints)]);
            valueLabels[i].text = GetLabel(ps[i]) + " : " + value;
        }
        if (TimeLabel != null)
            TimeLabel.text = m_trend.getTime();
    }

    string GetLabel(MonitoredParameter p)
    {
        string label;
        if (paramKeyToLabel.TryGetValue(p.UnityID, out label))
            return label;
        return p.Name;
    }

    void CalcValues()
    {
        myHeight = myRectTransform.rect.height;
        myWidth = myRectTransform.rect.width;

        // Layout offsets are taken from the top-left and bottom-right edges and turned into
        // bottom-up pixel coordinates, which is the space GL.LoadPixelMatrix uses.
        topleft = new Vector3(myLayoutManager.PositionCurveTopLeft_TL.x, myHeight - myLayoutManager.PositionCurveTopLeft_TL.y, 1f);
        bottomright = new Vector3(myWidth - myLayoutManager.PositionCurveBottomRight_BR.x, myLayoutManager.PositionCurveBottomRight_BR.y, 1f);
        rightLineX = bottomright.x - myLayoutManager.ExtraTrendDrawWidth;
        baseLineY = bottomright.y + myLayoutManager.ExtraTrendDrawHeight;
        xAxisPosY = baseLineY;
        xAxisDelta = (rightLineX - topleft.x) / (xAxisLines - 1);
        axisLineLength = myLayoutManager.AxisLineLength;

        // The right end of the x-axis is where x value 0, the latest point, sits; earlier points
        // have negative x values and lie to its left.
        zero = new Vector3(rightLineX, xAxisPosY, 0f);
        // Pixels per second, and so per point: an axis 600 pixels wide over 3600 seconds gives 1/6
        // pixel per point.
        curveXScale = new Vector3((rightLineX - topleft.x) / timeRange, 0f, 0f);
        // Pixels per y unit between the x-axis and the top edge; a value of yMin lands on the
        // axis.
        curveYScale = new Vector3(0f, (topleft.y - xAxisPosY) / (yMax - yMin), 0f);
    }

    void DeleteLabels()
    {
        if (labels != null)
        {
            foreach (RectTransform label in labels)
            {
                if (label != null)
                    Destroy(label.gameObject);
            }
            labels = null;
        }
        valueLabels.Clear();
    }

    void CreateLabels()
    {
        DeleteLabels();
        labels = new List<RectTransform>();
        RectTransform rt;

        MonitoredParameter[] ps = m_trend != null ? m_trend.getParameters() : new MonitoredParameter[0];
        List<string> units = new List<string>();
        for (int i = 0; i < ps.Length; i++)
        {
            // Each name label is shifted right by half the axis width per parameter.
            rt = CreateLabel(myLayoutManager.Curve_NameYAxis, new Vector2(myLayoutManager.PositionCurveName_TL.x + i * ((rightLineX - topleft.x) / 2), myLayoutManager.PositionCurveName_TL.y), AnchorPos.TL);
            rt.name = "Name";
            Text t = rt.GetComponent<Text>();
            t.text = GetLabel(ps[i]) + " : " + Parameter.INVALID_VALUE_DISPLAY;
            if (OrderedValueColors != null && i < OrderedValueColors.Count)
                t.color = OrderedValueColors[i];
            labels.Add(rt);
            valueLabels.Add(t);
            // Each distinct unit is listed once, so two parameters in the same unit share one
            // label.
            if (!units.Contains(ps[i].Unit))
                units.Add(ps[i].Unit);
        }

        // One unit when all are the same, else each in the color of its value
        for (int i = 0; i < units.Count; i++)
        {
            rt = CreateLabel(myLayoutManager.Curve_UnitYAxis, myLayoutManager.PositionCurveUnitY_TL, AnchorPos.TL);
            rt.name = "Unit";
            Text t = rt.GetComponent<Text>();
            t.text = units[i];
            if (units.Count > 1 && OrderedValueColors != null && i < OrderedValueColors.Count)
                t.color = OrderedValueColors[i];
            labels.Add(rt);
        }

        // Unit of the x-axis
        rt = CreateLabel(myLayoutManager.Curve_UnitXAxis, new Vector2(myLayoutManager.PositionCurveUnitX_BR.x, myLayoutManager.PositionCurveUnitX_BR.y + xAxisPosY), AnchorPos.BR);
        rt.name = "TimeUnit";
        rt.GetComponent<Text>().text = "min";
        labels.Add(rt);

        // Minutes before now along the x-axis
        float minutes = timeRange / 60f;
        // i runs 11, 9, 7, 5, 3, 1, and the label sits at tick i-1. For 3600 seconds, i=11 gives
        // "-10" at tick 10, and i=1 gives "-60" at the left end.
        for (int i = (xAxisLines - 2); i >= 0; i -= 2)
        {
            if (i > 0)
            {
                rt = CreateLabel(myLayoutManager.Curve_LabelXAxis, new Vector2(topleft.x + ((i - 1) * xAxisDelta), xAxisPosY - myLayoutManager.DeltaTrendLabelX), AnchorPos.BL);
                rt.name = "LabelX";
                rt.GetComponent<Text>().text = "-" + Mathf.RoundToInt((xAxisLines - i) * minutes / (xAxisLines - 1));
                labels.Add(rt);
            }
        }

        // The range of the trend along the y-axis
        int yAxisLines = Mathf.RoundToInt(yScaleDivisions) + 1;
        for (int i = 0; i < yAxisLines; i++)
        {
            rt = CreateLabel(myLayoutManager.Curve_LabelYAxis, new Vector2(topleft.x - myLayoutManager.DeltaTrendLabelY, xAxisPosY + i * (topleft.y - xAxisPosY) / (yAxisLines - 1)), AnchorPos.BL);
            rt.name = "LabelY";
            float v = yMin + i * (yMax - yMin) / (yAxisLines - 1);
            rt.GetComponent<Text>().text = Mathf.Approximately(v, Mathf.Round(v)) ? "" + Mathf.RoundToInt(v) : v.ToString("0.#");
            labels.Add(rt);
        }

        UpdateValueLabels();
    }

    RectTransform CreateLabel(RectTransform orig, Vector2 pos, AnchorPos ap)
    {
        // pos is measured inward from the named corner: x from the left or right edge, y from the
        // top or bottom edge.
        RectTransform result = Instantiate(orig);
        result.SetParent(myRectTransform);
        result.localPosition = Vector3.zero;
        result.localRotation = Quaternion.identity;
        result.localScale = Vector3.one;
        switch (ap)
        {
            case AnchorPos.TL: result.anchoredPosition = new Vector2(pos.x, -pos.y); break;
            case AnchorPos.TR: result.anchoredPosition = new Vector2(myRectTransform.rect.width - pos.x, -pos.y); break;
            case AnchorPos.BL: result.anchoredPosition = new Vector2(pos.x, -myRectTransform.rect.height + pos.y); break;
            case AnchorPos.BR: result.anchoredPosition = new Vector2(myRectTransform.rect.width - pos.x, -myRectTransform.rect.height + pos.y); break;
        }
        return result;
    }

    void OnPostRender()
    {
        GL.PushMatrix();
        // The pass is set before GL.Begin, so the lines are drawn with the layout's line material.
        myLayoutManager.LineMaterial.SetPass(0);
        GL.LoadPixelMatrix();
        GL.Begin(GL.LINES);

        GL.Color(Color.white);
        GL.Vertex(new Vector3(topleft.x, xAxisPosY, 0f));
        GL.Vertex(new Vector3(rightLineX, xAxisPosY, 0f));
        // Each tick drops axisLineLength below the x-axis.
        for (int i = 0; i < xAxisLines; i++)
        {
            GL.Vertex(new Vector3(topleft.x + i * xAxisDelta, xAxisPosY, 0f));
            GL.Vertex(new Vector3(topleft.x + i * xAxisDelta, xAxisPosY - axisLineLength, 0f));
        }
        // The y-axis runs from the top-left corner down to the x-axis.
        GL.Vertex(topleft);
        GL.Vertex(new Vector3(topleft.x, xAxisPosY, 0f));

        // The points, the latest at the right end of the x-axis
        for (int p = 0; p < valueDataPoints.Count; p++)
        {
            // A curve beyond the color list keeps the color drawn before it, since GL.Color stays
            // in force.
            if (OrderedValueColors != null && p < OrderedValueColors.Count)
                GL.Color(OrderedValueColors[p]);
            List<float> points = valueDataPoints[p];
            // Taking the shorter length keeps both indexes in range. Each pair of neighbouring
            // points draws one segment, so a list with a single point draws nothing.
            int n = Mathf.Min(points.Count, valueXVals.Count);
            for (int i = 1; i < n; i++)
            {
                GL.Vertex(zero + valueXVals[i - 1] * curveXScale + (points[i - 1] - yMin) * curveYScale);
                GL.Vertex(zero + valueXVals[i] * curveXScale + (points[i] - yMin) * curveYScale);
            }
        }

        GL.End();
        GL.PopMatrix();
    }
}
