/*
 * Draws the frame of a trend curve panel. It computes axis geometry from the panel's
 * RectTransform, the LayoutManager offsets and the CurveBuffer settings, and creates name, unit
 * and time labels from LayoutManager templates. It backs the panel with a RenderTexture that its
 * own camera clears, shown through a RawImage. StartupCurve must run first, because it caches the
 * RectTransform that CalcValues and CreateLabel read. After that, Update calls Refresh every
 * frame, which rebuilds geometry and labels only when the buffer's scale maximum changes;
 * ChangeTimeScale forces the same rebuild.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


//***************************************************************
//  public  Metohd Description
//  void StartupCurve()
//  void ChangeTimeScale(float nTimeScale)
//  void Shutdown()
//***************************************************************
//  attribute initialization
//***************************************************************
//  void OnDestroy ()
//***************************************************************
//***************************************************************

// The TrendDisplay creates the axis labels and a RenderTexture for the curve panel display area.

public class TrendDisplay : MonoBehaviour, IGraphicPanel
{
    public LayoutManager myLayoutManager;

    private RectTransform myRectTransform;
    /// <summary>
    /// Scale maximum that the current axis and labels were built for; Refresh compares the buffer's
    /// value against it to detect a change.
    /// </summary>
    private float currentScale;
    /// <summary>
    /// Label instances created by CreateLabels and destroyed by DeleteLabels; null whenever no
    /// labels exist.
    /// </summary>
    private List<RectTransform> labels;
    public CurveBuffer MyCurveBuffer;

    #region //! @name attribute initialization
    private	RenderTexture myRenderTexture;
    private Camera myCamera;
    private float myHeight;
    private float myWidth;
    /// <summary>
    /// Corner points in panel units, with the origin at the bottom-left and y growing upward,
    /// derived in CalcValues from the top-left and bottom-right layout offsets.
    /// </summary>
    private Vector3 topleft;
    private Vector3 bottomright;
    private float rightLineX;
    private float baseLineY;
    private float xAxisPosY;
    private int	yAxisLines;
    private float yAxisDelta;
    private int	xAxisLines;
    private float xAxisDelta;
    private float axisLineLength;
    private Vector3 zero; 
	private Vector3 curveXScale;
    private Vector3 curveYScale;

    #endregion

    public void ChangeTimeScale(float nTimeScale)
    {
        // Recomputes geometry and labels from the buffer's current TimeDivisions and TimeScale;
        // nothing is rebuilt while no buffer is assigned.
        if (MyCurveBuffer != null)
        {
            CalcValues();
            CreateLabels();
        }
    }

    void Update()
    {
        Refresh();
    }

    void DeleteLabels()
    {
        if (labels != null) {
            foreach (RectTransform child in labels) {
				Destroy(child.gameObject);
            }
            
            // Clearing the list makes a second call a no-op, so both Shutdown and CreateLabels can
            // call this.
            labels = null;
        }
    }

    void CreateLabels() {
        DeleteLabels();
        labels = new List<RectTransform>();
        RectTransform r = CreateLabel(myLayoutManager.Curve_NameYAxis,myLayoutManager.PositionCurveName_TL, AnchorPos.TL);
        r.GetComponent<Text>().text = MyCurveBuffer.DisplayName;
		labels.Add(r);

        r = CreateLabel(myLayoutManager.Curve_UnitYAxis,myLayoutManager.PositionCurveUnitY_TL, AnchorPos.TL);
        r.GetComponent<Text>().text = MyCurveBuffer.DisplayUnit;
        labels.Add(r);


        r = CreateLabel(myLayoutManager.Curve_UnitXAxis, new Vector2(myLayoutManager.PositionCurveUnitX_BR.x,
                                                 myLayoutManager.PositionCurveUnitX_BR.y + xAxisPosY), AnchorPos.BR);
        labels.Add(r);

        // Time labels go on every TimeLabelsEvery-th vertical division and skip the origin. For
        // example, TimeDivisions 6 gives xAxisLines 7; with TimeLabelsEvery 2 and TimeScale 60,
        // the labels at i = 2, 4 and 6 read 20, 40 and 60.
        for (int i = 0; i < xAxisLines; i += MyCurveBuffer.TimeLabelsEvery) {
            if (i > 0) {
                r = CreateLabel(myLayoutManager.Curve_LabelXAxis, new Vector2(topleft.x + (i * xAxisDelta),
                                                         xAxisPosY - myLayoutManager.DeltaCurveLabelX), AnchorPos.BL);
                r.GetComponent<Text>().text = "" + Mathf.RoundToInt((i * MyCurveBuffer.TimeScale/ (xAxisLines - 1)));
                labels.Add(r);
            }
        }
    }

    private RectTransform CreateLabel(RectTransform orig, Vector2 pos, AnchorPos ap) {
        RectTransform inst = Instantiate(orig);

        inst.SetParent(myRectTransform);
        inst.localPosition = Vector3.zero;
        inst.localRotation = Quaternion.identity;
        inst.localScale = Vector3.one;

        // Offsets are measured inward from the chosen corner, treating the parent's top-left as
        // origin with y negative downward; on a 400 by 200 panel, a BR offset of (10, 5) becomes
        // (390, -195).
        switch (ap) {
            case AnchorPos.TL:
				        inst.anchoredPosition = new Vector2(pos.x, -pos.y);
            	break;
			
			    case AnchorPos.TR:
				        inst.anchoredPosition = new Vector2(myRectTransform.rect.width - pos.x,- pos.y);	
				        break;

			      case AnchorPos.BL:
				        inst.anchoredPosition = new Vector2(pos.x, -myRectTransform.rect.height + pos.y);
				        break;

			      case AnchorPos.BR:
				        inst.anchoredPosition = new Vector2(myRectTransform.rect.width - pos.x, -myRectTransform.rect.height + pos.y);
				        break;
		}

		return inst;
	}

    public void StartupCurve()
    {
        myRectTransform = transform.GetComponent<RectTransform>();

        currentScale = MyCurveBuffer.GetScaleMax();
        CalcValues();
        CreateLabels();

        //---------------------------------------------
        // Create Texture for drawing
        //---------------------------------------------

        int textureWidth = 1;
        int textureHeight = 1;

        int width = Mathf.FloorToInt(myRectTransform.rect.width);
        int height = Mathf.FloorToInt(myRectTransform.rect.height);

        // find the smallest Power2 texture size covering the panel (at most 1024)

        for (int iPow2 = 0; iPow2 < 10; iPow2++) {
            // Doubling stops at the first power of two at least as large as the panel size: a
            // width of 300 ends at 512, and a width of 0 or 1 keeps 1.
            if ((1 << iPow2) >= width) {
                break;
            }

            textureWidth = (1 << (iPow2 + 1));
        }

        for (int iPow2 = 0; iPow2 < 10; iPow2++) {
            if ((1 << iPow2) >= height) {
                break;
            }

            textureHeight = (1 << (iPow2 + 1));
        }

      
        myRenderTexture = new RenderTexture(textureWidth, textureHeight, 0);
		myRenderTexture.useMipMap = true; 
        myRenderTexture.autoGenerateMips = true;
        myRenderTexture.filterMode = FilterMode.Trilinear;
		myRenderTexture.anisoLevel = 8;

        //---------------------------------------------
        // Create Camera->Texture->Draw
        //---------------------------------------------

        myCamera = gameObject.GetComponent<Camera>();

        if (myCamera == null)
        {
            myCamera = gameObject.AddComponent<Camera>();
        }

        // With an empty culling mask the camera draws no objects and only clears the texture to
        // the nearly transparent gray; the single Render call fills the texture once.
        myCamera.cullingMask = 0;
        myCamera.clearFlags = CameraClearFlags.SolidColor;
		
        myCamera.backgroundColor = new Color (0.5f,0.5f,0.5f, 0.01f);
		
        myCamera.targetTexture = myRenderTexture;
        myCamera.Render();

        //---------------------------------------------
        // create 2D image on background
        //---------------------------------------------

        RawImage playerRawImage = gameObject.GetComponent<RawImage>();

        if (playerRawImage == null)
        {
            playerRawImage = gameObject.AddComponent<RawImage>();
        }
    
        playerRawImage.color = new Color(1.0F, 1.0F, 1.0F, 1.0F);
        playerRawImage.texture = myRenderTexture;
        // The UV rectangle shows only the panel-sized part of the larger texture, for example 300
        // / 512 ≈ 0.59 horizontally, so the image is not stretched.
        playerRawImage.uvRect = new Rect(0.0F, 0.0F, width* 1.0F / textureWidth, height * 1.0F / textureHeight );
    }

    void OnDestroy()
    {
        Shutdown();
    }

    public void Shutdown()
    {
        DeleteLabels();

        if (myRenderTexture != null)
        {
            myRenderTexture.Release();
            Destroy(myRenderTexture);
        }

        if (myCamera != null)
        {
            Destroy(myCamera);
            myCamera = null;
        }

        // Removing the component also triggers OnDestroy, which calls Shutdown again; by then the
        // label and camera steps find nothing to free and are skipped.
        Destroy(this);
    }

    // Recalculates the axis and recreates the labels when the scale maximum has changed.
    public void Refresh()
    {
        // Exact float comparison, so any change of the scale maximum, up or down, rebuilds the
        // axis and the labels.
        if (MyCurveBuffer.GetScaleMax() != currentScale) {
            currentScale = MyCurveBuffer.GetScaleMax();
            CalcValues();
            CreateLabels();
        }
    }

    //*********************************************
    // Calculates the Size and lenth of the axis
    //*********************************************
    void CalcValues() {
        myHeight = myRectTransform.rect.height;
        myWidth = myRectTransform.rect.width;

        topleft = new Vector3 (myLayoutManager.PositionCurveTopLeft_TL.x, myHeight - myLayoutManager.PositionCurveTopLeft_TL.y, 1);
        bottomright = new Vector3 (myWidth - myLayoutManager.PositionCurveBottomRight_BR.x, myLayoutManager.PositionCurveBottomRight_BR.y, 1);

        rightLineX = bottomright.x - myLayoutManager.ExtraDrawWidth;
        baseLineY = bottomright.y + myLayoutManager.ExtraDrawHeight;

        yAxisDelta = (topleft.y - xAxisPosY) / (yAxisLines - 1);

        xAxisLines = MyCurveBuffer.TimeDivisions + 1;
        // The span is divided by the line count, not by the division count: with topleft.x 40,
        // rightLineX 390 and TimeDivisions 6, xAxisDelta is 350 / 7 = 50.
        xAxisDelta = (rightLineX - topleft.x) / xAxisLines;
 
        axisLineLength = myLayoutManager.AxisLineLength;
        //---------------------------------------
        zero = new Vector3(topleft.x, xAxisPosY, 0);// pip starting position x-y  at Zero-Axes!!!
        // The curve width runs to the last grid line: (7 - 1) * 350 / 7 = 300, which equals 6 *
        // xAxisDelta and matches the position of the last time label.
        curveXScale = new Vector3(((xAxisLines - 1) * (rightLineX - topleft.x)) / xAxisLines, 0, 0);
        // Pixels per unit of value; for example, a height of 160 over a scale maximum of 80 gives
        // 2.
        curveYScale = new Vector3(0, (topleft.y - xAxisPosY) / MyCurveBuffer.GetScaleMax(), 0);
    }
}
