using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Class to create a single trend curve without data for dark mode style.
/// </summary>
public class EmptyTrendUI : MonoBehaviour {
    /// <summary>
    /// Serialized field to set colors for given labels.
    /// </summary>
    [SerializeField]
    public List<Color> OrderedValueColors;

    public Text TimeLabel;
    private LayoutManager myLayoutManager;

    private float yScaleDivisions = 2f;    // The number of divisions of the y-axis
    public float timeRange = 3600f;   // The time range in seconds to be displayed on the x=axis
    private float heightDivisor = 1f;
    private float widthDivisor = 1f;
    private ParamFacade[] ParamFacades;

    private RectTransform myRectTransform;
    private float currentScale;
    // rendering
    private RenderTexture myRenderTexture;
    private Camera myCamera;
    float YAxisTop;
    float YAxisBottom;
    float myHeight;
    float myWidth;

    Vector3 topleft;        // These are in pixels, relative to the bottom left
    Vector3 bottomright;

    float rightLineX;       // The right limit of the x-axis
    float baseLineY;        // The bottom limit of the y-axis

    float xAxisPosY;        // Default to baseLineY, but can be changed

    int yAxisLines;        // How many lines to draw for the y-axis
    float yAxisDelta;       // The gap between the y-axis lines

    int xAxisLines;     // How many lines to draw for the x-axis
    float xAxisDelta;    // The gap between the x-axis lines
    float axisLineLength;   // The length of the little lines on the axes

    // scale values
    Vector3 zero;
    Vector3 curveXScale;
    Vector3 curveYScale;

    private List<RectTransform> labels;

    void Start() {
        myLayoutManager = GameObject.FindObjectOfType<LayoutManager>();
    }

    public void CreateEmptyTrendUI(ParamFacade[] paramFacades) {
        ParamFacades = paramFacades;

        if (myLayoutManager == null) {
            myLayoutManager = GameObject.FindObjectOfType<LayoutManager>();
        }

        Startup();
        CalcValues();
    }

    void Update() {
        if (TimeLabel != null) {
            DateTime myDateTime = DateTime.Now;
            string sortTime = myDateTime.ToString("HH:mm");
            TimeLabel.text = sortTime;
        }
    }

    void OnDestroy() {
        if (myRenderTexture != null) {
            myRenderTexture.Release();
            Destroy(myRenderTexture);
        }
    }

    void OnPostRender() {
        GL.PushMatrix();    // Push the current data on the stack
        myLayoutManager.LineMaterial.SetPass(0);
        GL.LoadPixelMatrix();   // Pixel positions

        GL.Begin(GL.LINES);
        GL.Color(Color.white);

        // Draw the x-axis
        GL.Vertex(new Vector3(topleft.x, xAxisPosY, 0f));
        GL.Vertex(new Vector3(bottomright.x, xAxisPosY, 0f));
        // Draw x-axis subdivision lines
        for (int i = 0; i < xAxisLines; i++) {
            GL.Vertex(new Vector3(topleft.x + (i * xAxisDelta), xAxisPosY, 0f));
            GL.Vertex(new Vector3(topleft.x + (i * xAxisDelta), xAxisPosY - axisLineLength, 0f));
        }

        GL.Color(Color.white);

        // Draw the y axis
        GL.Vertex(topleft);
        GL.Vertex(new Vector3(topleft.x, xAxisPosY, 0f));
        // Draw y-axis subdivision lines
        for (int i = 0; i < yAxisLines; i++) {
            GL.Vertex(new Vector3(topleft.x, xAxisPosY + (i * yAxisDelta), 0f));
            GL.Vertex(new Vector3(topleft.x - axisLineLength, xAxisPosY + i * yAxisDelta, 0f));
        }

        GL.End();
        GL.PopMatrix(); // Restore the stack to how it was
    }

    /// <summary>
    /// Call first on all new curves to create the basic structures and values
    /// </summary>
    public void Startup() {
        // Prelims
        myRectTransform = this.transform.GetComponent<RectTransform>();
        CalcValues();
        CreateLabels();

        //// Save render texture
        // Grab the rect dims
        int width = Mathf.FloorToInt(myRectTransform.rect.width);
        int height = Mathf.FloorToInt(myRectTransform.rect.height);
        // Make power of 2 for width
        int rendTexWidth = 1;
        int rendTexHeight = 1;
        int w = 0;
        while (w < 10 && ((1 << w) < width)) {
            w += 1;
            rendTexWidth = 1 << w;
        }
        // Make power of 2 for height
        w = 0;
        while (w < 10 && ((1 << w) < height)) {
            w += 1;
            rendTexHeight = 1 << w;
        }

        // Render texture
        if (myRenderTexture != null) {
            myRenderTexture.Release();
            Destroy(myRenderTexture);
        }
        myRenderTexture = new RenderTexture(rendTexWidth, rendTexHeight, 0);
        myRenderTexture.useMipMap = true;
        myRenderTexture.autoGenerateMips = true;
        myRenderTexture.filterMode = FilterMode.Trilinear;
        myRenderTexture.anisoLevel = 8;

        // Camera
        myCamera = this.gameObject.GetComponent<Camera>();
        if (myCamera == null) {
            myCamera = this.gameObject.AddComponent<Camera>();
        }
        myCamera.cullingMask = 0;
        myCamera.clearFlags = CameraClearFlags.SolidColor;
        myCamera.backgroundColor = new Color(0.5f, 0.5f, 0.5f, 0.01f);
        myCamera.targetTexture = myRenderTexture;
        myCamera.Render();

        // Raw image
        RawImage mRawImage = this.gameObject.GetComponent<RawImage>();
        if (mRawImage == null) {
            mRawImage = this.gameObject.AddComponent<RawImage>();
        }
        mRawImage.color = new Color(1f, 1f, 1f, 1f);
        mRawImage.texture = myRenderTexture;
        mRawImage.uvRect = new Rect(0, 0, (width * 1.0f) / (rendTexWidth), (height * 1.0f) / (rendTexHeight));
    }

    /// <summary>
    /// Recalc the dimensions and positions of the various graph features
    /// </summary>
    void CalcValues() {
        myHeight = myRectTransform.rect.height;
        myWidth = myRectTransform.rect.width;

        topleft = new Vector3(myLayoutManager.PositionCurveTopLeft_TL.x, myHeight - myLayoutManager.PositionCurveTopLeft_TL.y, 1f);
        YAxisTop = myHeight - myLayoutManager.PositionCurveTopLeft_TL.y;
        bottomright = new Vector3(myWidth - myLayoutManager.PositionCurveBottomRight_BR.x, myLayoutManager.PositionCurveBottomRight_BR.y, 1f);

        rightLineX = bottomright.x - myLayoutManager.ExtraDrawWidth;

        baseLineY = 0f + myLayoutManager.ExtraDrawHeight;

        xAxisPosY = baseLineY;
        YAxisBottom = xAxisPosY;

        yAxisLines = 3;
        yAxisDelta = (topleft.y - xAxisPosY) / ((float)((yAxisLines - 1)));

        xAxisLines = 13;
        xAxisDelta = (rightLineX - topleft.x) / (float)(xAxisLines);

        axisLineLength = myLayoutManager.AxisLineLength;

        zero = new Vector3(topleft.x, xAxisPosY, 0f);

        curveXScale = new Vector3((rightLineX - topleft.x) / timeRange, 0f, 0f);

        float topExtraCurveYScale = 0f;
        float curveYDivs = 1.0f - topExtraCurveYScale;
        curveYScale = new Vector3(0f, ((topleft.y - xAxisPosY) / curveYDivs), 0f);
    }

    /// <summary>
    /// Delete all labels
    /// </summary>
    void DeleteLabels() {

        if (labels != null) {
            foreach (var label in labels) {
                Destroy(label.gameObject);
            }
            labels = null;
        }
    }

    /// <summary>
    /// Create all labels
    /// </summary>
    void CreateLabels() {
        DeleteLabels();
        labels = new List<RectTransform>();

        RectTransform rt;
        List<string> unitStrings = new List<string>();

        for (int i = 0; i < ParamFacades.Length; i++) {  // ie for each curve, pick points
            if (ParamFacades[i].Label != "") {
                rt = CreateLabel(myLayoutManager.Curve_NameYAxis, new Vector2(myLayoutManager.PositionCurveName_TL.x + i * ((rightLineX - topleft.x) / 2), myLayoutManager.PositionCurveName_TL.y), AnchorPos.TL);
                rt.GetComponent<Text>().text = ParamFacades[i].Label + " : ---";
                rt.GetComponent<Text>().color = OrderedValueColors[i];
                labels.Add(rt);

                rt.GetComponent<Text>().color = OrderedValueColors[i];
                labels.Add(rt);

                unitStrings.Add(ParamFacades[i].Unit);
                if (i == ParamFacades.Length - 1) {
                    bool allSame = true;
                    foreach (string unitString in unitStrings) {
                        if (unitString != unitStrings[0]) {
                            allSame = false;
                        }
                    }
                    if (allSame) {
                        rt = CreateLabel(myLayoutManager.Curve_UnitYAxis, myLayoutManager.PositionCurveUnitY_TL, AnchorPos.TL);
                        rt.GetComponent<Text>().text = unitStrings[0];
                        labels.Add(rt);
                    } else     // do not squish it all into e.g. °C instead of °C/°C
                    {
                        for (int count = 0; count < unitStrings.Count; count++) {
                            rt = CreateLabel(myLayoutManager.Curve_UnitYAxis, myLayoutManager.PositionCurveUnitY_TL, AnchorPos.TL);
                            rt.GetComponent<Text>().text = unitStrings[count];
                            rt.GetComponent<Text>().color = OrderedValueColors[count];
                            labels.Add(rt);
                        }
                    }
                }
            }
        }

        // Unit X-axis
        rt = CreateLabel(myLayoutManager.Curve_UnitXAxis, new Vector2(myLayoutManager.PositionCurveUnitX_BR.x, myLayoutManager.PositionCurveUnitX_BR.y + xAxisPosY), AnchorPos.BR);
        rt.GetComponent<Text>().text = "min";
        labels.Add(rt);

        // X-axis labels
        for (int i = (xAxisLines - 2); i >= 0; i -= 2) {
            if (i > 0) {
                rt = CreateLabel(myLayoutManager.Curve_LabelXAxis, new Vector2(topleft.x + ((i - 1) * xAxisDelta), xAxisPosY - myLayoutManager.DeltaCurveLabelX), AnchorPos.BL);
                rt.GetComponent<Text>().text = "-" + Mathf.RoundToInt((xAxisLines - i) * 60 / (xAxisLines - 1));
                labels.Add(rt);
            }
        }

        // Y-axis labels
        for (int i = 0; i < yAxisLines; i++) {
            rt = CreateLabel(myLayoutManager.Curve_LabelYAxis, new Vector2(topleft.x - myLayoutManager.DeltaCurveLabelY, xAxisPosY + i * yAxisDelta), AnchorPos.BL);
            rt.GetComponent<Text>().text = "" + Mathf.RoundToInt(i * currentScale / (yAxisLines - 1));
            labels.Add(rt);
        }
    }

    /// <summary>
    /// Create a label based on the original supplied, at the given pos, with the given anchor position.
    /// Returns the label
    /// </summary>
    /// <param name="orig"></param>
    /// <param name="pos"></param>
    /// <param name="ap"></param>
    /// <returns></returns>
    RectTransform CreateLabel(RectTransform orig, Vector2 pos, AnchorPos ap) {
        RectTransform result = Instantiate(orig);
        result.SetParent(myRectTransform);
        result.localPosition = Vector3.zero;
        result.localRotation = Quaternion.identity;
        result.localScale = Vector3.one;
        switch (ap) {
            case AnchorPos.TL: result.anchoredPosition = new Vector2(pos.x, -pos.y); break;
            case AnchorPos.TR: result.anchoredPosition = new Vector2(myRectTransform.rect.width - pos.x, -pos.y); break;
            case AnchorPos.BL: result.anchoredPosition = new Vector2(pos.x, -myRectTransform.rect.height + pos.y); break;
            case AnchorPos.BR: result.anchoredPosition = new Vector2(myRectTransform.rect.width - pos.x, -myRectTransform.rect.height + pos.y); break;
        }
        return result;
    }

    /// <summary>
    /// Convert the supplied x value into the pixel width.
    /// </summary>
    /// <param name="x"></param>
    /// <returns></returns>
    float ConvertWidthToPxPerUnit(float x) {
        if (myRectTransform != null) {
            float pixDelta = (rightLineX - topleft.x) / widthDivisor;
            return (x * pixDelta);
        }
        return 0f;
    }

    /// <summary>
    /// Convert the supplied y value into the pixel height.
    /// </summary>
    /// <param name="y"></param>
    /// <returns></returns>
    float ConvertHeightToPxPerUnit(float y) {
        if (myRectTransform != null) {
            float pixDelta = (YAxisTop - YAxisBottom) / heightDivisor;
            return (y * pixDelta);
        }
        return 0f;
    }
}
