/*
 * Draws one CurveBuffer waveform into a render texture that a RawImage shows on the field.
 * StartupCurve computes the axis geometry, builds text labels from the layout manager's templates
 * and sets up a camera that renders no objects, so OnPostRender draws the axes, the sweep and the
 * trigger triangles with GL lines. Each frame Refresh compares the buffer's scale maximum and
 * sweep time with the values last used and rebuilds geometry and labels when either changes; a
 * falling sample position means a new sweep and clears the trigger marks. OnSpontBreath records
 * the cursor position of each spontaneous breath. Shutdown removes the listener, labels, texture
 * and camera, then the component itself.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// Shows one waveform of a CurveBuffer on a field of the layout: the curve name, its unit, the
// labels of the active scale on the y-axis and of the sweep time on the x-axis, and the sweep itself.
// Prerequisites:
// LayoutManager myLayoutManager is set by the layout manager before StartupCurve.
// A curve buffer MyCurveBuffer, filled by the CurveManager, is set before StartupCurve.
public class CurveDisplay : MonoBehaviour, IGraphicPanel
{
    // Line quality of all waveforms and loops: 0 (best, four parallel lines) .. 3 (one line)
    public static int curCurveQuality = 0;

    /// <summary>
    /// The layout manager supplies label templates, offsets, line material and trigger colour; it
    /// must be set before StartupCurve, since CalcValues and CreateLabels read it.
    /// </summary>
    public LayoutManager myLayoutManager;
    public CurveBuffer MyCurveBuffer;

    // The field is a half one (next to a loop), so the time axis gets fewer labels
    public bool halfSize = false;
    // Only the upper curve of a panel marks the patient's triggered breaths
    public bool bCanShowTriggerTri = false;

    private RectTransform myRectTransform;
    private float currentScale;
    private float currentTimeScale;
    private List<RectTransform> labels;
    // Buffer positions of the breaths triggered by the patient during the current sweep
    private List<int> triggerPositions = new List<int>();
    /// <summary>
    /// The sample position seen in the previous Refresh; a smaller current position shows that the
    /// sweep has wrapped around.
    /// </summary>
    private int lastSamplePosition = 0;

    private RenderTexture myRenderTexture;
    private Camera myCamera;
    private float myHeight;
    private float myWidth;
    private Vector3 topleft;
    private Vector3 bottomright;
    /// <summary>
    /// Pixel geometry measured from the bottom-left of the texture: rightLineX ends the time axis,
    /// baseLineY is the bottom of the drawing, and xAxisPosY is the zero line.
    /// </summary>
    private float rightLineX;
    private float baseLineY;
    private float xAxisPosY;
    private int xAxisLines;
    private float xAxisDelta;
    private float axisLineLength;
    private Vector3 zero;
    /// <summary>
    /// curveXScale holds pixels per sample along x, and curveYScale holds pixels per unit of value
    /// along y.
    /// </summary>
    private Vector3 curveXScale;
    private Vector3 curveYScale;

    public void StartupCurve()
    {
        // The listener is added here and removed in Shutdown.
        EventSystemExtension.SpontBreath.AddListener(OnSpontBreath);

        myRectTransform = transform.GetComponent<RectTransform>();

        currentScale = MyCurveBuffer.GetScaleMax();
        currentTimeScale = MyCurveBuffer.TimeScale;
        CalcValues();
        CreateLabels();

        int width = Mathf.FloorToInt(myRectTransform.rect.width);
        int height = Mathf.FloorToInt(myRectTransform.rect.height);

        // Smallest power of 2 not below the field size (at most 1024); the UV rect crops the rest
        int textureWidth = 1;
        int textureHeight = 1;
        int i = 0;
        // The loop stops at i = 10, so a side never exceeds 1024; for example, a width of 300
        // gives 512, and a width of 1 or less stays 1.
        while (i < 10 && (1 << i) < width)
        {
            i++;
            textureWidth = (1 << i);
        }
        i = 0;
        while (i < 10 && (1 << i) < height)
        {
            i++;
            textureHeight = (1 << i);
        }

        // A depth of 0 means no depth buffer; only the GL lines are drawn.
        myRenderTexture = new RenderTexture(textureWidth, textureHeight, 0);
        myRenderTexture.useMipMap = true;
        myRenderTexture.autoGenerateMips = true;
        myRenderTexture.filterMode = FilterMode.Trilinear;
        myRenderTexture.anisoLevel = 8;

        myCamera = gameObject.GetComponent<Camera>();
        if (myCamera == null)
        {
            myCamera = gameObject.AddComponent<Camera>();
        }
        // A culling mask of 0 renders no scene objects, so the camera only clears to the almost
        // transparent grey before OnPostRender draws the lines.
        myCamera.cullingMask = 0;
        myCamera.clearFlags = CameraClearFlags.SolidColor;
        myCamera.backgroundColor = new Color(0.5f, 0.5f, 0.5f, 0.01f);
        myCamera.targetTexture = myRenderTexture;
        // Rendering once right away fills the texture with the clear colour before the first
        // frame.
        myCamera.Render();

        RawImage myRawImage = gameObject.GetComponent<RawImage>();
        if (myRawImage == null)
        {
            myRawImage = gameObject.AddComponent<RawImage>();
        }
        myRawImage.color = new Color(1f, 1f, 1f, 1f);
        myRawImage.texture = myRenderTexture;
        // Example: a 300×200 field in a 512×256 texture gives a UV rect of 0.586×0.781, so only
        // the filled part is shown.
        myRawImage.uvRect = new Rect(0f, 0f, width * 1f / textureWidth, height * 1f / textureHeight);
    }

    public void ChangeTimeScale(float nTimeScale)
    {
        if (MyCurveBuffer != null && myRectTransform != null)
        {
            // The sweep time is read from the buffer, and the trigger marks are cleared because
            // their positions belong to the old sweep.
            currentTimeScale = MyCurveBuffer.TimeScale;
            triggerPositions.Clear();
            CalcValues();
            CreateLabels();
        }
    }

    void Update()
    {
        Refresh();
    }

    // Recalculates the axes and recreates the labels when the buffer changed its scale or sweep time
    public void Refresh()
    {
        if (MyCurveBuffer == null || myRectTransform == null)
            return;

        // The exact comparison rebuilds only when the buffer reports a different scale maximum or
        // sweep time.
        if (MyCurveBuffer.GetScaleMax() != currentScale || MyCurveBuffer.TimeScale != currentTimeScale)
        {
            currentScale = MyCurveBuffer.GetScaleMax();
            currentTimeScale = MyCurveBuffer.TimeScale;
            CalcValues();
            CreateLabels();
        }
        // A new sweep has begun: the marks of the old one are gone
        if (MyCurveBuffer.currentSamplePosition < lastSamplePosition)
            triggerPositions.Clear();
        lastSamplePosition = MyCurveBuffer.currentSamplePosition;
    }

    void OnSpontBreath()
    {
        // While a freeze is active, no marks are recorded, even on curves that can show them.
        if (bCanShowTriggerTri && MyCurveBuffer != null && !TrendCursorControl.b_freezeIsActive)
        {
            triggerPositions.Add(MyCurveBuffer.currentSamplePosition);
        }
    }

    void OnDestroy()
    {
        Shutdown();
    }

    public void Shutdown()
    {
        // OnDestroy calls Shutdown, and Shutdown can also be called directly; either way it
        // finishes with Destroy(this).
        EventSystemExtension.SpontBreath.RemoveListener(OnSpontBreath);
        DeleteLabels();

        if (myRenderTexture != null)
        {
            myRenderTexture.Release();
            Destroy(myRenderTexture);
            myRenderTexture = null;
        }

        if (myCamera != null)
        {
            Destroy(myCamera);
            myCamera = null;
        }

        Destroy(this);
    }

    void DeleteLabels()
    {
        if (labels != null)
        {
            foreach (RectTransform rt in labels)
            {
                if (rt != null)
                    Destroy(rt.gameObject);
            }
            labels = null;
        }
    }

    void CreateLabels()
    {
        DeleteLabels();
        // The old labels are destroyed first, so only the labels of the current scale and sweep
        // exist.
        labels = new List<RectTransform>();
        RectTransform rt;

        // Curve name, translated when a language is loaded
        rt = CreateLabel(myLayoutManager.Curve_NameYAxis, myLayoutManager.PositionCurveName_TL, AnchorPos.TL);
        rt.name = "Name";
        LangScript lang = FindObjectOfType<LangScript>();
        // Without a LangScript, the buffer's DisplayName is shown untranslated.
        rt.GetComponent<Text>().text = lang != null ? lang.GetCurveNameTranslation(MyCurveBuffer.DisplayName) : MyCurveBuffer.DisplayName;
        labels.Add(rt);

        // Unit of the y-axis
        rt = CreateLabel(myLayoutManager.Curve_UnitYAxis, myLayoutManager.PositionCurveUnitY_TL, AnchorPos.TL);
        rt.name = "Unit";
        rt.GetComponent<Text>().text = MyCurveBuffer.DisplayUnit;
        labels.Add(rt);

        // Unit of the x-axis
        rt = CreateLabel(myLayoutManager.Curve_UnitXAxis, new Vector2(myLayoutManager.PositionCurveUnitX_BR.x, myLayoutManager.PositionCurveUnitX_BR.y + xAxisPosY), AnchorPos.BR);
        rt.name = "TimeUnit";
        rt.GetComponent<Text>().text = "s";
        labels.Add(rt);

        // Labels of the active scale along the y-axis
        ScaleDefinition scale = MyCurveBuffer.Scales[MyCurveBuffer.ActiveScale];
        if (scale.ScaleLabels != null)
        {
            for (int i = 0; i < scale.ScaleLabels.Length; i++)
            {
                // Example: xAxisPosY 60, a curveYScale.y of 2 and label 20 put the label 100 px
                // above the bottom, shifted left of the axis by DeltaCurveLabelY.
                rt = CreateLabel(myLayoutManager.Curve_LabelYAxis,
                    new Vector2(topleft.x - myLayoutManager.DeltaCurveLabelY, xAxisPosY + scale.ScaleLabels[i] * curveYScale.y),
                    AnchorPos.BL);
                rt.name = "LabelY";
                rt.GetComponent<Text>().text = "" + scale.ScaleLabels[i];
                labels.Add(rt);
            }
        }

        // Seconds along the x-axis
        int labelsEvery = Mathf.Max(1, MyCurveBuffer.TimeLabelsEvery * (halfSize ? 2 : 1));
        // Labels start at labelsEvery, so the origin gets none; with 10 divisions there are 11
        // lines, so i goes up to 10.
        for (int i = labelsEvery; i < xAxisLines; i += labelsEvery)
        {
            rt = CreateLabel(myLayoutManager.Curve_LabelXAxis,
                new Vector2(topleft.x + i * xAxisDelta, xAxisPosY - myLayoutManager.DeltaCurveLabelX), AnchorPos.BL);
            rt.name = "LabelX";
            // Example: i = 2, a TimeScale of 6 and 10 divisions give 1.2, which rounds to the
            // label 1.
            rt.GetComponent<Text>().text = "" + Mathf.RoundToInt(i * MyCurveBuffer.TimeScale / (xAxisLines - 1));
            labels.Add(rt);
        }
    }

    private RectTransform CreateLabel(RectTransform orig, Vector2 pos, AnchorPos ap)
    {
        RectTransform rt = Instantiate(orig);
        rt.SetParent(myRectTransform);
        rt.localPosition = Vector3.zero;
        rt.localRotation = Quaternion.identity;
        rt.localScale = Vector3.one;
        // These offsets assume the templates are anchored at the field's top-left, so each case
        // turns a corner-relative offset into one from that corner.
        switch (ap)
        {
            case AnchorPos.TL:
                rt.anchoredPosition = new Vector2(pos.x, -pos.y);
                break;
            case AnchorPos.TR:
                rt.anchoredPosition = new Vector2(myRectTransform.rect.width - pos.x, -pos.y);
                break;
            case AnchorPos.BL:
                rt.anchoredPosition = new Vector2(pos.x, -myRectTransform.rect.height + pos.y);
                break;
            case AnchorPos.BR:
                rt.anchoredPosition = new Vector2(myRectTransform.rect.width - pos.x, -myRectTransform.rect.height + pos.y);
                break;
        }
        return rt;
    }

    // Sizes of the axes and scale factors, recalculated when the scale or the sweep time changes
    void CalcValues()
    {
        myHeight = myRectTransform.rect.height;
        myWidth = myRectTransform.rect.width;

        // topleft.y is measured up from the bottom, to match the pixel matrix used in
        // OnPostRender.
        topleft = new Vector3(myLayoutManager.PositionCurveTopLeft_TL.x, myHeight - myLayoutManager.PositionCurveTopLeft_TL.y, 0);
        bottomright = new Vector3(myWidth - myLayoutManager.PositionCurveBottomRight_BR.x, myLayoutManager.PositionCurveBottomRight_BR.y, 0);

        rightLineX = bottomright.x - myLayoutManager.ExtraDrawWidth;
        baseLineY = bottomright.y + myLayoutManager.ExtraDrawHeight;

        float max = MyCurveBuffer.GetScaleMax();
        // PositiveOnly curves start at 0, Symmetric curves go down to -max, and other curves use
        // the buffer's negative maximum.
        float min = MyCurveBuffer.myCurveScaleType == CurveScaleType.PositiveOnly ? 0f
            : MyCurveBuffer.myCurveScaleType == CurveScaleType.Symmetric ? -max : MyCurveBuffer.GetNegativeScaleMax();
        // The zero line lies where the range from min to max puts it
        xAxisPosY = baseLineY + (max - min != 0f ? (-min / (max - min)) * (topleft.y - baseLineY) : 0f);

        xAxisLines = MyCurveBuffer.TimeDivisions + 1;
        // The divisor is at least 1, so a single axis line does not cause a division by zero.
        xAxisDelta = (rightLineX - topleft.x) / Mathf.Max(1, xAxisLines - 1);
        axisLineLength = myLayoutManager.AxisLineLength;

        zero = new Vector3(topleft.x, xAxisPosY, 0);
        curveXScale = new Vector3((rightLineX - topleft.x) / Mathf.Max(1, MyCurveBuffer.BufferSize - 1), 0, 0);
        // Continuing the example: (180 - 60) / 60 = 2 px per unit; a maximum of 0 flattens the
        // curve onto the zero line.
        curveYScale = new Vector3(0, max != 0f ? (topleft.y - xAxisPosY) / max : 0f, 0);
    }

    void OnPostRender()
    {
        GL.PushMatrix();
        myLayoutManager.LineMaterial.SetPass(0);
        // The pixel matrix puts the origin at the texture's bottom-left, and all coordinates
        // computed in CalcValues use that origin.
        GL.LoadPixelMatrix();
        GL.Begin(GL.LINES);

        // A quality of 0 draws 4 lines offset by 0.5 px each, and a quality of 3 draws a single
        // line.
        int numberOfParallelLines = 4 - curCurveQuality;

        // Axes
        GL.Color(Color.white);
        GL.Vertex(new Vector3(topleft.x, topleft.y, 0));
        GL.Vertex(new Vector3(topleft.x, baseLineY, 0));
        GL.Vertex(new Vector3(topleft.x, xAxisPosY, 0));
        GL.Vertex(new Vector3(rightLineX, xAxisPosY, 0));
        for (int i = 0; i < xAxisLines; i++)
        {
            GL.Vertex(new Vector3(topleft.x + i * xAxisDelta, xAxisPosY, 0));
            // Ticks at each time division hang axisLineLength below the zero line.
            GL.Vertex(new Vector3(topleft.x + i * xAxisDelta, xAxisPosY - axisLineLength, 0));
        }
        ScaleDefinition scale = MyCurveBuffer.Scales[MyCurveBuffer.ActiveScale];
        if (scale.ScaleMarkerPositions != null)
        {
            foreach (float marker in scale.ScaleMarkerPositions)
            {
                GL.Vertex(new Vector3(topleft.x, xAxisPosY + marker * curveYScale.y, 0));
                GL.Vertex(new Vector3(topleft.x - axisLineLength, xAxisPosY + marker * curveYScale.y, 0));
            }
        }

        // The sweep: the samples up to the cursor, and from the last sweep behind a gap
        GL.Color(MyCurveBuffer.CurveColor);
        // Only samples that the buffer has already filled are drawn.
        int count = Mathf.Min(MyCurveBuffer.availableSamples, MyCurveBuffer.bufferValues.Count);
        for (int i = 1; i < count; i++)
        {
            // Skipping the segment that ends at the cursor leaves a gap between the new sweep and
            // what remains of the old one.
            if (i == MyCurveBuffer.currentSamplePosition)
                continue;
            for (int j = 0; j < numberOfParallelLines; j++)
            {
                Vector3 d = new Vector3(0f, 0.5f * j, 0f);
                GL.Vertex(zero + (i - 1) * curveXScale + MyCurveBuffer.bufferValues[i - 1] * curveYScale + d);
                GL.Vertex(zero + i * curveXScale + MyCurveBuffer.bufferValues[i] * curveYScale + d);
            }
        }

        // Trigger triangles
        if (bCanShowTriggerTri)
        {
            GL.Color(myLayoutManager.triggerTriColor);
            foreach (int p in triggerPositions)
            {
                // Each triangle has its tip on the baseline and a 10 px base 8 px lower, drawn as
                // three line pairs.
                Vector3 tip = new Vector3(zero.x + p * curveXScale.x, baseLineY, 0);
                GL.Vertex(tip);
                GL.Vertex(tip + new Vector3(-5f, -8f, 0));
                GL.Vertex(tip + new Vector3(-5f, -8f, 0));
                GL.Vertex(tip + new Vector3(5f, -8f, 0));
                GL.Vertex(tip + new Vector3(5f, -8f, 0));
                GL.Vertex(tip);
            }
        }

        GL.End();
        GL.PopMatrix();
    }
}
