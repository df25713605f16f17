/*
 * Draws an x–y loop graph inside a UI panel, plotting each value of the horizontal curve buffer
 * against the vertical buffer value at the same index. StartupCurve must run before anything else
 * works: it caches the panel geometry through CalcValues, builds the axis labels, and creates a
 * power-of-two render texture. It also creates a camera that renders no scene objects into that
 * texture, and shows the result through a RawImage. Update calls Refresh each frame, which redoes
 * the geometry and labels only when either buffer's scale maximum changes. OnPostRender then draws
 * axes, ticks, reference lines and either the live loop, the grey stored reference loop, or a
 * frozen trend copy, all as GL line pairs in pixel coordinates.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;


// This class is responsible for showing the the loop curve graphs
// Prerequisites:
// LayoutManager myLayoutManger is referenced here. Set it in the editor.
// Shader myLayoutManger.LineMaterial is referenced here. Set it in the editor.
// A curve buffer myCurveBuffer is referenced here, created by a derivative of CurveBuffer abstract class
public class LoopsDisplay : MonoBehaviour, IGraphicPanel
{
    // ref to the Layout Manager
    public LayoutManager myLayoutManager;

    // rect transformation, we'll use the containing panel's size
    private RectTransform myRectTransform;
    // current Y scale
    private float currentYScale;
    /// <summary>
    /// Last horizontal scale maximum seen; Refresh compares it with the buffer to decide whether
    /// geometry and labels must be rebuilt.
    /// </summary>
    private float currentXScale;

    /// <summary>
    /// Label instances made by CreateLabels; null whenever no labels exist, which lets DeleteLabels
    /// run more than once.
    /// </summary>
    private List<RectTransform> labels;

    // Curve motion description
    public CurveBuffer MyVerticalCurveBuffer;

    /// <summary>
    /// Supplies the x value of each loop point; MyVerticalCurveBuffer supplies the y value at the
    /// same index.
    /// </summary>
    public CurveBuffer MyHorizontalCurveBuffer;

    // the texture we'll use to render to and then draw the UI with
    private RenderTexture myRenderTexture;

    // we'll digitally draw the window using our own camera, negative axis
    private Camera myCamera;

    // calculated values for convenience
    private float myHeight;
    private float myWidth;
    /// <summary>
    /// Plot corner in bottom-up pixel space: the layout gives y measured from the top, so it is
    /// subtracted from the panel height (height 300, offset 20 gives y 280).
    /// </summary>
    private Vector3 topleft;
    /// <summary>
    /// Same as topleft, except for pressure buffers, where CalcValues stretches the x offset by a
    /// factor that depends on the active scale.
    /// </summary>
    private Vector3 pressureTopLeft;
    private Vector3 bottomright;
    /// <summary>
    /// Pixel x that the horizontal scale maximum maps to; curveXScale is derived from it.
    /// </summary>
    private float rightLineX;
    /// <summary>
    /// Pixel y of the bottom axis line, raised above bottomright by ExtraLoopDrawHeight.
    /// </summary>
    private float baseLineY;
    private float baseLineX;
    /// <summary>
    /// Pixel y of vertical value 0; it is mid-height for symmetric scales, otherwise on the
    /// baseline.
    /// </summary>
    private float xAxisPosY;
    /// <summary>
    /// Pixel x of horizontal value 0.
    /// </summary>
    private float yAxisPosX;
    private float axisLineLength;
    /// <summary>
    /// Pixel origin of the loop; every point is drawn as zero + x * curveXScale + y * curveYScale.
    /// </summary>
    private Vector3 zero;
    /// <summary>
    /// Pixels per horizontal unit, kept as a vector with only x set, so multiplying a value by it
    /// yields a pure x offset.
    /// </summary>
    private Vector3 curveXScale;
    private Vector3 curveYScale;
    /// <summary>
    /// Set by OnEnableReferenceLoop; the grey stored loop is drawn only while it is true.
    /// </summary>
    private bool b_displayReferenceLoop;
    /// <summary>
    /// -1000000 means live mode; any other value makes OnPostRender draw the saved trend values
    /// instead of the live buffers.
    /// </summary>
    private float trendCursorPosition = -1000000.0f;

    /// <summary>
    /// Copy of the point pairs drawn in the last live frame, rebuilt every live frame and drawn
    /// while the trend cursor is active.
    /// </summary>
    List<float> vertTrendVals = new List<float>();
    List<float> horizTrendVals = new List<float>();

    // Update is called once per frame
    void Update()
    {
        // Checks the content of the low rate buffer. Independent of the sampling frequency. 
        // "refreshes" the saved and current bufferscalemaximum
        Refresh();
    }

    /// <summary>
    /// Takes the curve manager's stored loop (values, date, time) when both stored buffers exist
    /// and their display names match these buffers. If the names differ, it clears the local stored
    /// values. If the manager holds no stored buffers, the local values are left as they were.
    /// Returns true only when both local stored value lists are non-null.
    /// </summary>
    public bool HasStoredBuffer()
    {

        if (myLayoutManager.myCurveManager.ref_storedHorBuffer != null && myLayoutManager.myCurveManager.ref_storedVERBuffer != null)
        {
            if (MyHorizontalCurveBuffer.DisplayName.Equals(myLayoutManager.myCurveManager.ref_storedHorBuffer.DisplayName) && MyVerticalCurveBuffer.DisplayName.Equals(myLayoutManager.myCurveManager.ref_storedVERBuffer.DisplayName))
            {

                MyHorizontalCurveBuffer.storedBufferValues = myLayoutManager.myCurveManager.ref_storedHorBuffer.storedBufferValues;
                MyHorizontalCurveBuffer.storedBufferDate = myLayoutManager.myCurveManager.ref_storedHorBuffer.storedBufferDate;
                MyHorizontalCurveBuffer.storedBufferTime = myLayoutManager.myCurveManager.ref_storedHorBuffer.storedBufferTime;

                MyVerticalCurveBuffer.storedBufferValues = myLayoutManager.myCurveManager.ref_storedVERBuffer.storedBufferValues;
                MyVerticalCurveBuffer.storedBufferDate = myLayoutManager.myCurveManager.ref_storedVERBuffer.storedBufferDate;
                MyVerticalCurveBuffer.storedBufferTime = myLayoutManager.myCurveManager.ref_storedVERBuffer.storedBufferTime;
            }
            else
            {
                MyVerticalCurveBuffer.storedBufferValues = null;
                MyHorizontalCurveBuffer.storedBufferValues = null;
            }
        }
     
        // Result depends only on the local buffers, so values stored earlier still count when the
        // manager has none.
        return MyVerticalCurveBuffer.storedBufferValues != null && MyHorizontalCurveBuffer.storedBufferValues != null;
    }

    /// <summary>
    /// Only the vertical buffer carries the date and time; GetDateAndTime reads them back from the
    /// same buffer.
    /// </summary>
    public void SetDateAndTime(string date, string time)
    {
        MyVerticalCurveBuffer.storedBufferDate = date;
        MyVerticalCurveBuffer.storedBufferTime = time;
    }

    public string[] GetDateAndTime()
    {
        // Order is fixed: index 0 is the date, index 1 is the time.
        string[] dnT = new string[2] { MyVerticalCurveBuffer.storedBufferDate, MyVerticalCurveBuffer.storedBufferTime };

        return dnT;
    }

    /// <summary>
    /// The save flag follows the toggle and the delete flag is its opposite on both buffers. Each
    /// buffer is also marked with its orientation.
    /// </summary>
    public void OnEnableReferenceLoop(bool toggle)
    {
        this.b_displayReferenceLoop = toggle;
        this.MyHorizontalCurveBuffer.b_saveRefBuffer = toggle;
        this.MyHorizontalCurveBuffer.b_deleteRefBuffer = !toggle;
        this.MyHorizontalCurveBuffer.b_isVertical = false;
        this.MyVerticalCurveBuffer.b_saveRefBuffer = toggle;
        this.MyVerticalCurveBuffer.b_deleteRefBuffer = !toggle;
        this.MyVerticalCurveBuffer.b_isVertical = true;
    }

    /// <summary>
    /// Destroys each label's GameObject, then drops the list so a second call does nothing.
    /// </summary>
    private void DeleteLabels()
    {
        if (labels != null)
        {
            foreach (RectTransform rt in labels)
            {
                Destroy(rt.gameObject);
            }
            labels = null;
        }
    }

    /// <summary>
    /// Rebuilds all labels from scratch. It reads bottomright, baseLineY, yAxisPosX, xAxisPosY and
    /// the curve scales, so CalcValues must have run first; StartupCurve and Refresh keep that
    /// order.
    /// </summary>
    private void CreateLabels()
    {
        DeleteLabels();

        labels = new List<RectTransform>();
        RectTransform rt;

        rt = CreateLabel(myLayoutManager.Loop_NameYAxis, myLayoutManager.PositionLoopNameY_TL, AnchorPos.TL);
        // Axis names are translated through the LangScript found in the scene; units are shown as
        // stored.
        LangScript lang = FindObjectOfType<LangScript>();
        rt.GetComponent<UnityEngine.UI.Text>().text = lang.GetCurveNameTranslation(MyVerticalCurveBuffer.DisplayName);
        labels.Add(rt);

        // Unit Text y-Axis
        rt = CreateLabel(myLayoutManager.Loop_UnitYAxis, myLayoutManager.PositionLoopUnitY_TL, AnchorPos.TL);
        rt.GetComponent<UnityEngine.UI.Text>().text = MyVerticalCurveBuffer.DisplayUnit;
        labels.Add(rt);

        // Name Text x-Axis
        rt = CreateLabel(myLayoutManager.Loop_NameXAxis, new Vector2(bottomright.x - myLayoutManager.Loop_NameXAxis.rect.width + 15, baseLineY + myLayoutManager.Loop_NameXAxis.rect.height + myLayoutManager.Loop_UnitXAxis.rect.height * 0.5f), AnchorPos.BL);
        // The x-axis name sits at the right end of the axis, half a unit label's height above the
        // unit label.
        rt.GetComponent<UnityEngine.UI.Text>().text = lang.GetCurveNameTranslation(MyHorizontalCurveBuffer.DisplayName);
        labels.Add(rt);

        // Unit Text x-Axis
        rt = CreateLabel(myLayoutManager.Loop_UnitXAxis, new Vector2(bottomright.x - myLayoutManager.Loop_UnitXAxis.rect.width + 15, baseLineY + myLayoutManager.Loop_UnitXAxis.rect.height), AnchorPos.BL);
        rt.GetComponent<UnityEngine.UI.Text>().text = MyHorizontalCurveBuffer.DisplayUnit;
        labels.Add(rt);

        // Labels along the x-axis, to be created from the Scales and the Buffer object
        float scale = curveXScale.x;
        // One label per scale value at yAxisPosX + value * pixels-per-unit; for example, yAxisPosX
        // 40, scale 2 and label 50 give x 140, placed DeltaLoopLabelX below the baseline.
        for (int i = 0; i < MyHorizontalCurveBuffer.Scales[MyHorizontalCurveBuffer.ActiveScale].ScaleLabels.Length; i++)
        {
            rt = CreateLabel(myLayoutManager.Loop_LabelXAxis,
                new Vector2(
                    yAxisPosX + MyHorizontalCurveBuffer.Scales[MyHorizontalCurveBuffer.ActiveScale].ScaleLabels[i] * scale,
                    baseLineY - myLayoutManager.DeltaLoopLabelX),
                AnchorPos.BL);
            rt.GetComponent<UnityEngine.UI.Text>().text = "" + MyHorizontalCurveBuffer.Scales[MyHorizontalCurveBuffer.ActiveScale].ScaleLabels[i];
            labels.Add(rt);
        }

        // Same for the vertical axis...
        scale = curveYScale.y;
        // Vertical labels sit DeltaCurveLabelY left of the axis at xAxisPosY + value *
        // curveYScale.y, using the Curve_ template rather than the Loop_ one.
        for (int i = 0; i < MyVerticalCurveBuffer.Scales[MyVerticalCurveBuffer.ActiveScale].ScaleLabels.Length; i++)
        {
            rt = CreateLabel(myLayoutManager.Curve_LabelYAxis,
                new Vector2(
                    topleft.x - myLayoutManager.DeltaCurveLabelY,
                    xAxisPosY + MyVerticalCurveBuffer.Scales[MyVerticalCurveBuffer.ActiveScale].ScaleLabels[i] * scale),
                AnchorPos.BL);
            rt.GetComponent<UnityEngine.UI.Text>().text = "" + MyVerticalCurveBuffer.Scales[MyVerticalCurveBuffer.ActiveScale].ScaleLabels[i];
            labels.Add(rt);
        }
    }

    /// <summary>
    /// Clones a template under the panel, resets its local transform, then turns a position given
    /// relative to a chosen panel corner into an anchoredPosition measured from the top-left with y
    /// upward. For example, with a panel height of 300, BL (40, 20) becomes (40, -280).
    /// </summary>
    private RectTransform CreateLabel(RectTransform orig, Vector2 pos, AnchorPos ap)
    {
        RectTransform rt = Instantiate(orig);
        rt.SetParent(myRectTransform);
        rt.localPosition = Vector3.zero;
        rt.localRotation = Quaternion.identity;
        rt.localScale = Vector3.one;
        switch (ap)
        {
            case AnchorPos.TL:
                rt.anchoredPosition = new Vector2(pos.x, -pos.y);
                break;

            case AnchorPos.TR:
                // Right-anchored cases measure x leftward from the panel width.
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

    /// <summary>
    /// Startup order matters: the rect transform must be set before CalcValues, and CalcValues
    /// before CreateLabels. The texture size uses the panel size read afterwards.
    /// </summary>
    public void StartupCurve()
    {
        // Paired with the RemoveListener in OnDestroy.
        EventSystemExtension.ChangeTrendCursorMode.AddListener(IncrementTrendCursorPosition);
        // get our panel's transform
        myRectTransform = transform.GetComponent<RectTransform>();

        // save our current panel setting
        currentYScale = MyVerticalCurveBuffer.GetScaleMax();
        // Snapshots of both maxima, so Refresh rebuilds only after a change.
        currentXScale = MyHorizontalCurveBuffer.GetScaleMax();

        // setup all our values so we don't have to fetch them every OnPostRender
        // values will be recalculated when our panel changes size
        CalcValues();

        // Labels are children of the panel, not part of the render texture, so GL drawing does not
        // redraw them.
        CreateLabels();

        // I do this because I don't want to fetch myRectTransform.rect.width/height all the time on Render
        int ownerWidth = Mathf.FloorToInt(myRectTransform.rect.width);
        int ownerHeight = Mathf.FloorToInt(myRectTransform.rect.height);

        // Pick the smallest power of 2 that is not below the panel size (at most 1024).
        // The UV rect set further down crops the extra empty space of the texture.
        int width = 1;
        int height = 1;
        int i = 0;
        // The loop stops at i = 10, so the size never exceeds 1024; a width of 300 gives 512, and
        // a width of 600 gives 1024.
        while (i < 10 && (1 << i) < ownerWidth)
        {
            i++;
            width = (1 << i);
        }
        i = 0;
        while (i < 10 && (1 << i) < ownerHeight)
        {
            i++;
            height = (1 << i);
        }

        // create our render texture
        myRenderTexture = new RenderTexture(width, height, 0);

        // optional - enable mipmaps and anisotropic on the render texture
        myRenderTexture.useMipMap = true;
        // Mipmaps are regenerated automatically after each render into the texture.
        myRenderTexture.autoGenerateMips = true;
        myRenderTexture.filterMode = FilterMode.Trilinear;
        myRenderTexture.anisoLevel = 8;

        // create a camera to render to this render texture
        // we'll use the extra camera parameters to ensure nothing is rendered
        // and no other objects are changed
        myCamera = gameObject.GetComponent<Camera>();
        if (myCamera == null)
        {
            myCamera = gameObject.AddComponent<Camera>();
        }
        // A culling mask of 0 makes the camera draw no scene objects; only the clear colour and
        // the GL lines from OnPostRender reach the texture.
        myCamera.cullingMask = 0;
        myCamera.clearFlags = CameraClearFlags.SolidColor;
        myCamera.backgroundColor = new Color(0.5f, 0.5f, 0.5f, 0.01f);
        myCamera.targetTexture = myRenderTexture;
        // One immediate render so the texture has content before the first regular frame.
        myCamera.Render();

        // add a raw image component to actually display our image
        var myRawImage = gameObject.GetComponent<RawImage>();
        if (myRawImage == null)
        {
            myRawImage = gameObject.AddComponent<RawImage>();
        }

        // configure it with our just rendered image
        // the UVRect will ensure that we only see the texture and not any extra black space/garbage
        myRawImage.color = new Color(1, 1, 1, 1);
        myRawImage.texture = myRenderTexture;
        // Shows only the part of the texture the panel covers: a panel of 300×200 in a 512×256
        // texture gives a uv size of about 0.586×0.781.
        myRawImage.uvRect = new Rect(0, 0, ownerWidth * 1.0f / width, ownerHeight * 1.0f / height);
    }

    void OnDestroy()
    {
        EventSystemExtension.ChangeTrendCursorMode.RemoveListener(IncrementTrendCursorPosition);
        // release resources, that sort of stuff
        Shutdown();
    }

    /// <summary>
    /// Frees the labels and the render texture; the camera and RawImage components stay on the
    /// object.
    /// </summary>
    public void Shutdown()
    {
        // clear up all the resources we allocated
        DeleteLabels();
        if (myRenderTexture != null)
        {
            myRenderTexture.Release();
            Destroy(myRenderTexture);
        }
    }

    // used to check for changes to the buffer upper value
    // and recalculate related settings, but will also check
    // our panel size to preserve our values correctly
    public void Refresh()
    {
        // Exact float comparison, so any change in either maximum triggers a full CalcValues and
        // CreateLabels.
        if (MyVerticalCurveBuffer.GetScaleMax() != currentYScale
            || MyHorizontalCurveBuffer.GetScaleMax() != currentXScale)
        {
            currentYScale = MyVerticalCurveBuffer.GetScaleMax();
            currentXScale = MyHorizontalCurveBuffer.GetScaleMax();
            CalcValues();
            CreateLabels();
        }
    }

    // separate function to compute all these, saves us having to do this when we repaint
    private void CalcValues()
    {
        // All positions are computed in bottom-up pixel space to match the GL.LoadPixelMatrix
        // drawing in OnPostRender.
        myHeight = myRectTransform.rect.height;
        myWidth = myRectTransform.rect.width;
        topleft = new Vector3(myLayoutManager.PositionLoopTopLeft_TL.x, myHeight - myLayoutManager.PositionLoopTopLeft_TL.y, 0);

        // For pressure buffers the left edge moves right: active scales 0, 1 and 2 multiply the x
        // offset by 2.5, 1.85 and 1.25 (40 becomes 100, 74 or 50). Any other scale leaves the
        // factor at 0, which puts pressureTopLeft.x at 0.
        if (MyHorizontalCurveBuffer.ID.Equals("PAW") || MyHorizontalCurveBuffer.ID.Equals("Peso") || MyHorizontalCurveBuffer.ID.Equals("Ptranspulm"))
        {
            float sizeXScale = 0.0f;
            if (MyHorizontalCurveBuffer.ActiveScale.Equals(0))
            {
                sizeXScale = 2.5f;
            }
            else if (MyHorizontalCurveBuffer.ActiveScale.Equals(1))
            {
                sizeXScale = 1.85f;
            }
            else if (MyHorizontalCurveBuffer.ActiveScale.Equals(2))
            {
                sizeXScale = 1.25f;
            }
            pressureTopLeft = new Vector3(myLayoutManager.PositionLoopTopLeft_TL.x * sizeXScale, myHeight - myLayoutManager.PositionLoopTopLeft_TL.y, 0);
        }
        else
        {
            pressureTopLeft = topleft;
        }
        // The right margin is subtracted from the panel width, while the bottom margin is used
        // directly as a y value.
        bottomright = new Vector3(myWidth - myLayoutManager.PositionLoopBottomRight_BR.x, myLayoutManager.PositionLoopBottomRight_BR.y, 0);
        rightLineX = bottomright.x - myLayoutManager.ExtraLoopDrawWidth;
        baseLineY = bottomright.y + myLayoutManager.ExtraLoopDrawHeight;
        // The horizontal start of the data area follows the shifted pressure edge when one
        // applies.
        if (MyHorizontalCurveBuffer.ID.Equals("PAW") || MyHorizontalCurveBuffer.ID.Equals("Peso") || MyHorizontalCurveBuffer.ID.Equals("Ptranspulm"))
        {
            baseLineX = pressureTopLeft.x + myLayoutManager.ExtraLoopDrawWidth;
        }
        else
        {
            baseLineX = topleft.x + myLayoutManager.ExtraLoopDrawWidth;
        }
        // Example: with a symmetric scale, topleft.y 280 and baseLineY 30, the zero line is at
        // 155.
        xAxisPosY = MyVerticalCurveBuffer.myCurveScaleType == CurveScaleType.Symmetric ? 0.5f * (topleft.y + baseLineY) : baseLineY;
        // Example: with a symmetric scale, bottomright.x 500, baseLineX 60 and ExtraLoopDrawWidth
        // 20, this gives 20 + 220 = 240.
        yAxisPosX = MyHorizontalCurveBuffer.myCurveScaleType == CurveScaleType.Symmetric ? myLayoutManager.ExtraLoopDrawWidth + 0.5f * (bottomright.x - baseLineX) : baseLineX;
        axisLineLength = myLayoutManager.AxisLineLength;
        zero = new Vector3(yAxisPosX, xAxisPosY, 0);
        // Maps the scale maximum onto rightLineX: rightLineX 480, yAxisPosX 60 and a maximum of 40
        // give 10.5 pixels per unit.
        curveXScale = new Vector3((rightLineX - yAxisPosX) / MyHorizontalCurveBuffer.GetScaleMax(), 0, 0);
        // Likewise, the vertical maximum lands on topleft.y.
        curveYScale = new Vector3(0, (topleft.y - xAxisPosY) / MyVerticalCurveBuffer.GetScaleMax(), 0);
    }

    /// <summary>
    /// Any value other than the sentinel switches to trend mode; the sentinel returns to live
    /// drawing.
    /// </summary>
    public void IncrementTrendCursorPosition(float increment)
    {
        if (increment != -1000000.0f)
        {
            trendCursorPosition = 0.0f;
            return;
        }
        trendCursorPosition = -1000000.0f;
    }

    /// <summary>
    /// Unity calls this after the camera on this object has rendered, so the GL lines go into
    /// myRenderTexture. Every vertex pair below becomes one line segment.
    /// </summary>
    void OnPostRender()
    {
        // do all our rendering within a push/pop matrix call
        GL.PushMatrix();

        // set the material to be the current pass
        myLayoutManager.LineMaterial.SetPass(0);

        // load our pixel matrix so it's easier to draw
        GL.LoadPixelMatrix();

        // start drawing stuff!
        GL.Begin(GL.LINES);

        // Each line is drawn this many times, shifted by 0.5 pixel steps, to thicken it; a value
        // of 3 gives offsets 0, 0.5 and 1.0.
        int numberOfParallelLines =  4 - (int) CurveDisplay.curCurveQuality;

        // horizontal reference element
        GL.Color(Color.white);
        // Bottom axis line, repeated downward in half-pixel steps.
        for (int i = 0; i < numberOfParallelLines; ++i)
        {
            GL.Vertex(new Vector3(topleft.x, baseLineY - ((float) 0.5 * i), 0));
            GL.Vertex(new Vector3(bottomright.x + topleft.x - 35, baseLineY - ((float) 0.5 * i), 0));
        }

        // This writes a horizontal reference curve, if we have curves above and below x-axis
        if (MyVerticalCurveBuffer.myCurveScaleType.Equals(CurveScaleType.Symmetric))
        {
            // Extra zero line across the middle for symmetric vertical scales.
            GL.Vertex(new Vector3(topleft.x, xAxisPosY, 0));
            GL.Vertex(new Vector3(bottomright.x + topleft.x, xAxisPosY, 0));
        }
        // Marks on the x-axis
        float scaleX = curveXScale.x;
        // Ticks hang below the baseline by axisLineLength plus the number of copies, each copy
        // shifted right by half a pixel.
        for (int i = 0; i < MyHorizontalCurveBuffer.Scales[MyHorizontalCurveBuffer.ActiveScale].ScaleMarkerPositions.Length; i++)
        {
            for (int j = 0; j < numberOfParallelLines; ++j)
            {
                Vector3 parallelLineDisplacement = new Vector3((float) 0.5 * j, 0f, 0f);

                if(MyHorizontalCurveBuffer.ID.Equals("PAW") || MyHorizontalCurveBuffer.ID.Equals("Peso") || MyHorizontalCurveBuffer.ID.Equals("Ptranspulm"))
                {
                    GL.Vertex(new Vector3(yAxisPosX + MyHorizontalCurveBuffer.Scales[MyHorizontalCurveBuffer.ActiveScale].ScaleMarkerPositions[i] * scaleX, baseLineY, 0) + parallelLineDisplacement);
                    GL.Vertex(new Vector3(yAxisPosX + MyHorizontalCurveBuffer.Scales[MyHorizontalCurveBuffer.ActiveScale].ScaleMarkerPositions[i] * scaleX, baseLineY - axisLineLength - numberOfParallelLines, 0) + parallelLineDisplacement);
                }
                else
                {
                    GL.Vertex(new Vector3(yAxisPosX + MyHorizontalCurveBuffer.Scales[MyHorizontalCurveBuffer.ActiveScale].ScaleMarkerPositions[i] * scaleX, baseLineY, 0) + parallelLineDisplacement);
                    GL.Vertex(new Vector3(yAxisPosX + MyHorizontalCurveBuffer.Scales[MyHorizontalCurveBuffer.ActiveScale].ScaleMarkerPositions[i] * scaleX, baseLineY - axisLineLength - numberOfParallelLines, 0) + parallelLineDisplacement);
                }
            }
        }

        // vertical reference element
        GL.Color(Color.white);
        // Vertical axis from 10 pixels above the top down to the bottom offset for symmetric
        // scales, otherwise down to the zero line. Pressure buffers get a second vertical line at
        // the shifted left edge.
        for (int i = 0; i < numberOfParallelLines; ++i)
        {
            GL.Vertex(new Vector3(topleft.x + (float) 0.5 * i, topleft.y + 10, 0));
            GL.Vertex(new Vector3(topleft.x + (float) 0.5 * i, MyVerticalCurveBuffer.myCurveScaleType.Equals(CurveScaleType.Symmetric) ? bottomright.y + myLayoutManager.f_bottomOffsetY : xAxisPosY, 0));

            if (MyHorizontalCurveBuffer.ID.Equals("PAW") || MyHorizontalCurveBuffer.ID.Equals("Peso") || MyHorizontalCurveBuffer.ID.Equals("Ptranspulm"))
            {
                GL.Vertex(new Vector3(pressureTopLeft.x + (float)0.5 * i, topleft.y + 10, 0));
                GL.Vertex(new Vector3(pressureTopLeft.x + (float)0.5 * i, MyVerticalCurveBuffer.myCurveScaleType.Equals(CurveScaleType.Symmetric) ? bottomright.y + myLayoutManager.f_bottomOffsetY : xAxisPosY, 0));
            }
        }

        // Marks on the y-axis
        float scaleY = curveYScale.y;
        // Ticks point left from the axis, and the copies shift downward.
        for (int i = 0; i < MyVerticalCurveBuffer.Scales[MyVerticalCurveBuffer.ActiveScale].ScaleMarkerPositions.Length; i++)
        {
            for (int j = 0; j < numberOfParallelLines; ++j)
            {
                Vector3 parallelLineDisplacement = new Vector3(0f,(float) 0.5 * j, 0f);

                GL.Vertex(new Vector3(topleft.x, xAxisPosY + MyVerticalCurveBuffer.Scales[MyVerticalCurveBuffer.ActiveScale].ScaleMarkerPositions[i] * scaleY, 0) - parallelLineDisplacement);
                GL.Vertex(new Vector3(topleft.x - axisLineLength, xAxisPosY + MyVerticalCurveBuffer.Scales[MyVerticalCurveBuffer.ActiveScale].ScaleMarkerPositions[i] * scaleY, 0) - parallelLineDisplacement);
            }
        }

        // Additional reference lines:
        if (MyHorizontalCurveBuffer.AdditionalLines != null && MyHorizontalCurveBuffer.AdditionalLines.Length > 0)
        {
            // Each extra line is vertical at the x pixel of its value, in its own colour. The
            // default yValue is replaced by the parameter's new value while that parameter is
            // active.
            foreach (AdditionalLine line in MyHorizontalCurveBuffer.AdditionalLines)
            {
                GL.Color(line.lineColor);
                float value = line.yValue;
                if (VentilatorLogic.Instance.SingletonsModeManager.IsParamActive(line.id, false))
                {
                    // If parsing fails, TryParse sets value to 0, so the line is drawn at the zero
                    // x position.
                    float.TryParse(VentilatorLogic.Instance.SingletonsModeManager.ReturnNewValue(line.id, false), out value);
                }

                float wedgeHeight = MyVerticalCurveBuffer.myCurveScaleType.Equals(CurveScaleType.Symmetric) ? baseLineY : baseLineY;
                bool drawLine = true;
                // The Pasvlimit line is hidden in (S)CMV and keeps its value in ASV. In other
                // modes it sits 10 below Pressure_high, so a Pressure_high of "30" draws it at 20.
                if (line.id.Equals("Pasvlimit"))
                {
                    if (VentilatorLogic.Instance.activeModeName.Equals("(S)CMV"))
                    {
                        drawLine = false;
                    }
                    else if (!VentilatorLogic.Instance.activeModeName.Equals("ASV"))
                    {
                        float.TryParse(VentilatorLogic.Instance.SingletonsModeManager.ReturnNewValue("Pressure_high", false), out value);
                        value -= 10;
                    }
                }

                // Lines whose pixel x lies beyond rightLineX + 50 are skipped.
                if (drawLine && curveXScale.x * value + yAxisPosX < rightLineX + 50)
                {
                    for (int i = 0; i < numberOfParallelLines; ++i)
                    {
                        GL.Vertex(new Vector3(curveXScale.x * value + yAxisPosX, topleft.y, 0));
                        GL.Vertex(new Vector3(curveXScale.x * value + yAxisPosX, wedgeHeight, 0));

                        GL.Vertex(new Vector3(curveXScale.x * value + yAxisPosX + (float) 0.5 * i, topleft.y, 0));
                        GL.Vertex(new Vector3(curveXScale.x * value + yAxisPosX + (float) 0.5 * i, wedgeHeight, 0));
                    }
                }
            }
        }

        // The curve itself
        GL.Color(MyVerticalCurveBuffer.CurveColor);
        // At time scales of 5.5 or more, only axes and reference lines are drawn, not the loop.
        if (Time.timeScale < 5.5f)
        {
            bool drawMoreThanOneCurve = true;
            // For VTE against PCO2 or FCO2, the loop is drawn only while the monitor reports
            // expiration.
            if ((MyHorizontalCurveBuffer.ID.Equals("VTE") && MyVerticalCurveBuffer.ID.Equals("PCO2")) || (MyHorizontalCurveBuffer.ID.Equals("VTE") && MyVerticalCurveBuffer.ID.Equals("FCO2")))
            {
                if (!MyHorizontalCurveBuffer.MonitorLogicRef.IsExpiring)
                {
                    drawMoreThanOneCurve = false;
                }
            }

            if (Mathf.Approximately(trendCursorPosition, -1000000.0f))
            {
                if (drawMoreThanOneCurve)
                {
                    if ((MyHorizontalCurveBuffer.ID.Equals("VTE") && MyVerticalCurveBuffer.ID.Equals("PCO2")) || (MyHorizontalCurveBuffer.ID.Equals("VTE") && MyVerticalCurveBuffer.ID.Equals("FCO2")))
                    {
                        // Overwrites the buffer in place: leading vertical values above 0.1 become
                        // 0 until the first value at or below 0.1, so [0.5, 0.3, 0.05, 0.4]
                        // becomes [0, 0, 0.05, 0.4].
                        for (int i = 0; i < MyHorizontalCurveBuffer.bufferValues.Count && i < MyVerticalCurveBuffer.bufferValues.Count; i++)
                        {
                            var d = MyVerticalCurveBuffer.bufferValues[i];
                            if (d > 0.1f)
                            {
                                MyVerticalCurveBuffer.bufferValues[i] = 0.00f;
                            }
                            else
                            {
                                break;
                            }
                        }
                    }

                    // stored values for trend
                    vertTrendVals.Clear();
                    // The trend copy is refilled every live frame, so entering trend mode freezes
                    // the loop drawn last.
                    horizTrendVals.Clear();
                    // Uses the shorter buffer length so index i is valid in both buffers.
                    int vX = MyVerticalCurveBuffer.bufferValues.Count;
                    if (vX > MyHorizontalCurveBuffer.bufferValues.Count)
                    {
                        vX = MyHorizontalCurveBuffer.bufferValues.Count;
                    }

                    // write the live curve
                    for (int i = 1; i < vX; i++)
                    {
                        // Each segment joins point i-1 to point i. Copy j is shifted right by
                        // 0.5*j, and for j > 0 it is also drawn shifted up by 0.5*j, thickening
                        // the line in both directions.
                        for (int j = 0; j < numberOfParallelLines; ++j)
                        {
                            Vector3 parallelLineDisplacement = new Vector3((float) 0.5 * j, 0f, 0f);

                            var prevBufferValue = MyHorizontalCurveBuffer.bufferValues[i - 1];
                            var currBufferValue = MyHorizontalCurveBuffer.bufferValues[i];
                            GL.Vertex(zero + prevBufferValue * curveXScale + MyVerticalCurveBuffer.bufferValues[i - 1] * curveYScale + parallelLineDisplacement);
                            GL.Vertex(zero + currBufferValue * curveXScale + MyVerticalCurveBuffer.bufferValues[i] * curveYScale + parallelLineDisplacement);

                            if (!Mathf.Approximately(0.0f, j))
                            {
                                parallelLineDisplacement = new Vector3(0f, (float) 0.5 * j, 0f);

                                GL.Vertex(zero + prevBufferValue * curveXScale + MyVerticalCurveBuffer.bufferValues[i - 1] * curveYScale + parallelLineDisplacement);
                                GL.Vertex(zero + currBufferValue * curveXScale + MyVerticalCurveBuffer.bufferValues[i] * curveYScale + parallelLineDisplacement);
                            }
                        }

                        // Only for the first iteration, store the bufferValues
                        if (i == 1)
                        {
                            // The loop starts at 1, so point 0 is added only once, on the first
                            // pass; with fewer than two points the trend lists stay empty.
                            float prevBufferValuesX = MyVerticalCurveBuffer.bufferValues[i - 1];
                            vertTrendVals.Add(prevBufferValuesX);

                            float bufferValuesX = MyHorizontalCurveBuffer.bufferValues[i - 1];
                            horizTrendVals.Add(bufferValuesX);
                        }

                        float v = MyVerticalCurveBuffer.bufferValues[i];
                        vertTrendVals.Add(v);

                        float hor = MyHorizontalCurveBuffer.bufferValues[i];
                        horizTrendVals.Add(hor);
                    }

                    // Shows the Reference loop while arrow button is pressed
                    if (MyVerticalCurveBuffer.storedBufferValues != null && MyHorizontalCurveBuffer.storedBufferValues != null && this.b_displayReferenceLoop == true)
                    {
                        GL.Color(Color.grey);
                        // The stored loop is drawn single-width in grey, over the shorter of the
                        // two stored lengths.
                        int sX = MyVerticalCurveBuffer.storedBufferValues.Count;
                        if (sX > MyHorizontalCurveBuffer.storedBufferValues.Count)
                        {
                            sX = MyHorizontalCurveBuffer.storedBufferValues.Count;
                        }
                        // write the referenced curve
                        for (int i = 1; i < sX; i++)
                        {
                            GL.Vertex(zero + MyHorizontalCurveBuffer.storedBufferValues[i - 1] * curveXScale + MyVerticalCurveBuffer.storedBufferValues[i - 1] * curveYScale);
                            GL.Vertex(zero + MyHorizontalCurveBuffer.storedBufferValues[i] * curveXScale + MyVerticalCurveBuffer.storedBufferValues[i] * curveYScale);
                        }
                        // The curve colour is restored after the grey reference loop.
                        GL.Color(MyVerticalCurveBuffer.CurveColor);
                    }
                }
            }
            else
            {
                // Trend mode draws the frozen pairs single-width, without the thickening copies.
                if(drawMoreThanOneCurve)
                {
                    int tV = vertTrendVals.Count;
                    if (tV > horizTrendVals.Count)
                    {
                        tV = horizTrendVals.Count;
                    }
                    for (int i = 1; i < tV; i++)
                    {
                        GL.Vertex(zero + horizTrendVals[i - 1] * curveXScale + vertTrendVals[i - 1] * curveYScale);
                        GL.Vertex(zero + horizTrendVals[i] * curveXScale + vertTrendVals[i] * curveYScale);
                    }
                }
            }
        }

        // Closes the GL.LINES batch; the following pop undoes the PushMatrix from the start.
        GL.End();

        // the matrix must be popped to avoid bad things happening
        GL.PopMatrix();
    }
}
