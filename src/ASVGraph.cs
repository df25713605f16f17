/*
 * Draws a two-axis plot on a UI panel from status callbacks. Rate maps to horizontal pixel
 * positions and volume to vertical ones inside MainField_BlueSquare. onRender receives an
 * IASVStatus sender and a set of event flags. For each flag it rescales the axes, redraws the
 * minute-volume curve on the LineRenderer, stretches the red protection box, or moves the green
 * target and yellow current markers with their guide lines. Every position goes through the two
 * Convert methods, which read heightDivisor and widthDivisor, so the AXIS branch must set those
 * before anything else in the same callback is placed.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ASVGraph : MonoBehaviour {

    public Image ASVtarget;
    public Image ASVcurrent;
    public Image MainField_BlueSquare;
    public LineRenderer lineRend;
    public Image RedBox;

    public Text HeightVTString;
    public Text WidthRateString;

    public Image GreenTargetHoriz;
    public Text TargetHorizText;

    public Image GreenTargetVert;
    public Text TargetVertText;

    public Image YellowCurrentHoriz;
    public Image YellowCurrentVert;

    /// <summary>
    /// Axis maxima from the last AXIS event; dividing the blue field's pixel size by these gives
    /// pixels per data unit.
    /// </summary>
    private float heightDivisor;
    private float widthDivisor;

    /// <summary>
    /// Last protection limits in data units; they are only updated when RedBox is assigned.
    /// </summary>
    public float x1_limits = 1;
    public float x2_limits = 2;
    public float y1_limits = 1;
    public float y2_limits = 2;

    public float targetYValue = 1;
    public float actualYValue = 1;

    /// <summary>
    /// Divisors seen at the previous AXIS event; both start at 1, and while both still hold 1 an
    /// axis change does not redraw the target or the curve.
    /// </summary>
    public float previousHeightDivisor = 1;
    public float previousWidthDivisor = 1;

    /// <summary>
    /// Mirror the visibility of the green and yellow marker groups so SetActive is called only when
    /// the state flips.
    /// </summary>
    bool targetGreenActive = true;
    bool currentYellowActive = true;

    // methods

    void Start()
    {
        // From here on the monitor logic calls onRender; OnDestroy removes the same delegate so no
        // callback reaches a destroyed component.
        VentilatorLogic.Instance.monitorLogic.registerASVStatusCallback(onRender);
        // Child Text elements that use best fit and have a maximum size of exactly 14 get their
        // maximum raised to 20; all others are left unchanged.
        var list = GetComponentsInChildren<Text>().ToList();
        foreach (var txt in list)
        {
            if(txt.resizeTextForBestFit)
            {
                if(txt.resizeTextMaxSize.Equals(14))
                {
                    txt.resizeTextMaxSize = 20;
                }
            }
        }
    }
    void OnDestroy()
    {
        VentilatorLogic.Instance.monitorLogic.removeASVStatusCallback(onRender);
    }

    /// <summary>
    /// Scales a rate into pixels as x times width/widthDivisor: a 300 px wide field with a maximum
    /// rate of 60 gives 5 px per unit, so 12 maps to 60 px. Without a field it returns 0.
    /// </summary>
    private float ConvertWidthToPxPerUnit(float x)
    {
        if(MainField_BlueSquare != null)
        {
            float widthScaleOnMonitor = MainField_BlueSquare.rectTransform.rect.width / widthDivisor;
            
            return x * widthScaleOnMonitor;
        }        
        return 0;
    }

    /// <summary>
    /// Same scaling on the vertical axis, using the field's height and the volume maximum.
    /// </summary>
    private float ConvertHeightToPxPerUnit(float y)
    {
        if(MainField_BlueSquare != null)
        {
            float heightScaleOnMonitor = MainField_BlueSquare.rectTransform.rect.height / heightDivisor;

            return y * heightScaleOnMonitor;
        }        
        return 0;
    }

    /// <summary>
    /// Each flag in events is tested separately, so one call can handle several; AXIS is handled
    /// first so later branches in the same call already use the new scale.
    /// </summary>
    private void onRender(IASVStatus sender, ASVStatusEvents events)
    {           
        if (events.contains(ASVStatusEvents.AXIS))
        {
            float maxRate = sender.getRateAxisMax();
            float maxVol = sender.getVolumeAxisMax();

            string strHeightVT = sender.getVolumeAxisMaxString();
            string strWidthRate = sender.getRateAxisMaxString();


            heightDivisor = maxVol;
            widthDivisor = maxRate;

            // When the scale changes, the target and curve are recomputed from the sender, because
            // their pixel positions depend on the divisors.
            if(previousHeightDivisor != heightDivisor || previousWidthDivisor != widthDivisor)
            {

                if(previousHeightDivisor != 1 || previousWidthDivisor != 1)
                {
                    CalculateTargetValue(sender, events);
                    CalculateMinuteValLineValues(sender, events);
                }
                previousHeightDivisor = heightDivisor;
                previousWidthDivisor = widthDivisor;
            }


            if (HeightVTString != null)
            {
                HeightVTString.text = strHeightVT;
            }
            if (WidthRateString != null)
            {
                WidthRateString.text = strWidthRate;
            }
        }
        if(events.contains(ASVStatusEvents.MINUTEVOLUME))
        {
            CalculateMinuteValLineValues(sender, events);
        }
        if(events.contains(ASVStatusEvents.PROTECTIONLIMITS))
        {
            // x?? = widht, y?? = height
            float x_Limit1, x_Limit2, y_Limit1, y_Limit2;
            sender.getProtectionLimits(out x_Limit1, out x_Limit2, out y_Limit1, out y_Limit2);

            if(RedBox != null)
            {
                x1_limits = x_Limit1;
                x2_limits = x_Limit2;
                y1_limits = y_Limit1;
                y2_limits = y_Limit2;

                // Anchors are fractions of the field: converting to pixels and dividing by the
                // field size gives limit/maximum, so a lower rate limit of 10 on a maximum of 60
                // anchors the box at about 0.167.
                RedBox.rectTransform.anchorMin = new Vector2(ConvertWidthToPxPerUnit(x1_limits) / MainField_BlueSquare.rectTransform.rect.width,
                    ConvertHeightToPxPerUnit(y1_limits) / MainField_BlueSquare.rectTransform.rect.height);

                RedBox.rectTransform.anchorMax = new Vector2(ConvertWidthToPxPerUnit(x2_limits) / MainField_BlueSquare.rectTransform.rect.width,
                    ConvertHeightToPxPerUnit(y2_limits) / MainField_BlueSquare.rectTransform.rect.height);
            }            
        }
        if(events.contains(ASVStatusEvents.TARGET))
        {
            CalculateTargetValue(sender, events);
        }

        if(events.contains(ASVStatusEvents.ACTUAL))
        {
            float actualX = sender.getActualRate();
            float actualY = sender.getActualVolume();
            string strRate = sender.getActualRateString();
            string strV = sender.getActualVolumeString();
            string strPIntsp = sender.getPinspString();

            actualYValue = actualY;

            // The yellow group is hidden only when both values are -10000; the marker is still
            // positioned below, so it appears in the right place once shown again.
            if(actualX == -10000 && actualY == -10000)
            {
                if(currentYellowActive)
                {
                    SetCurrentYellowActive(false);
                }
            }
            else if(!currentYellowActive)
            {
                SetCurrentYellowActive(true);
            }
            
            if (ASVcurrent != null)
            {
                ASVcurrent.rectTransform.anchoredPosition = new Vector2(ConvertWidthToPxPerUnit(actualX), ConvertHeightToPxPerUnit(actualYValue));
                if (YellowCurrentHoriz != null)
                {
                    // The horizontal guide keeps its own y and follows only the rate; the vertical
                    // guide keeps its x and follows only the volume.
                    YellowCurrentHoriz.rectTransform.anchoredPosition = new Vector2(ConvertWidthToPxPerUnit(actualX), YellowCurrentHoriz.rectTransform.anchoredPosition.y);
                }
                if (YellowCurrentVert != null)
                {
                    YellowCurrentVert.rectTransform.anchoredPosition = new Vector2(YellowCurrentVert.rectTransform.anchoredPosition.x, ConvertHeightToPxPerUnit(actualYValue));
                }
            }            
        }
    }

    /// <summary>
    /// Rebuilds the minute-volume curve from the sender's plot iterator, converting each (rate,
    /// volume) pair to pixels in order; both branches add the point the same way.
    /// </summary>
    private void CalculateMinuteValLineValues(IASVStatus sender, ASVStatusEvents events)
    {
        string str = sender.getTargetMinuteVolumeString();
        IASVMinVolPlot list = sender.getTargetMinuteVolumePlot();

        bool IsFirstInList = true;

        float x, y;
        List<Vector3> pointsToShow = new List<Vector3>();
        while (list.hasNext())
        {
            list.next(out x, out y);
            if (IsFirstInList)
            {
                // display Rate-x and Volume-y
                Vector3 vecFirstPoint = new Vector3(ConvertWidthToPxPerUnit(x), ConvertHeightToPxPerUnit(y));
                pointsToShow.Add(vecFirstPoint);
                IsFirstInList = false;
            }
            else
            {
                Vector3 vec = new Vector3(ConvertWidthToPxPerUnit(x), ConvertHeightToPxPerUnit(y));
                pointsToShow.Add(vec);
            }            
        }

        if(lineRend != null)
        {
            // positionCount is set before SetPositions so the renderer holds exactly the collected
            // points; an empty plot leaves a line with no positions.
            lineRend.positionCount = pointsToShow.Count;
            lineRend.SetPositions(pointsToShow.ToArray());
        }
    }

    /// <summary>
    /// Positions the green target marker, its guide lines and the integer labels from the sender's
    /// target rate and volume.
    /// </summary>
    private void CalculateTargetValue(IASVStatus sender, ASVStatusEvents events)
    {
        float targetX = sender.getTargetRate();
        float targetY = sender.getTargetVolume();

        

        targetYValue = targetY;

        // Both coordinates equal to -1000000 hide the green group; any other pair shows it again.
        if(targetY == -1000000 && targetX == -1000000)
        {
            if(targetGreenActive)
            {
                SetTargetGreenActive(false);
            }
        }
        else if(!targetGreenActive)
        {
            SetTargetGreenActive(true);
        }

        if (ASVtarget != null)
        {
            ASVtarget.rectTransform.anchoredPosition = new Vector2(ConvertWidthToPxPerUnit(targetX), ConvertHeightToPxPerUnit(targetYValue));
            if (GreenTargetHoriz != null)
            {
                GreenTargetHoriz.rectTransform.anchoredPosition = new Vector2(ConvertWidthToPxPerUnit(targetX), GreenTargetHoriz.rectTransform.anchoredPosition.y);
            }
            if (TargetHorizText != null)
            {
                // The cast truncates toward zero, so a target of 12.7 is labelled 12 while the
                // marker sits at the exact value.
                int a = ((int)targetX);
                TargetHorizText.text = a.ToString();
                TargetHorizText.rectTransform.anchoredPosition = new Vector2(ConvertWidthToPxPerUnit(targetX), GreenTargetHoriz.rectTransform.anchoredPosition.y);
            }
            if (GreenTargetVert != null)
            {
                GreenTargetVert.rectTransform.anchoredPosition = new Vector2(GreenTargetVert.rectTransform.anchoredPosition.x, ConvertHeightToPxPerUnit(targetYValue));
            }
            if (TargetVertText != null)
            {
                int a = ((int)targetY);
                TargetVertText.text = a.ToString();
                TargetVertText.rectTransform.anchoredPosition = new Vector2(GreenTargetVert.rectTransform.anchoredPosition.x, ConvertHeightToPxPerUnit(targetYValue));
            }
        }
    }

    /// <summary>
    /// Shows or hides all assigned green target elements together and records the state in
    /// targetGreenActive.
    /// </summary>
    private void SetTargetGreenActive(bool active)
    {
        if(ASVtarget != null)
        {
            ASVtarget.gameObject.SetActive(active);
        }
        if (TargetVertText != null)
        {
            TargetVertText.gameObject.SetActive(active);
        }
        if (GreenTargetHoriz != null)
        {
            GreenTargetHoriz.gameObject.SetActive(active);
        }
        if (GreenTargetVert != null)
        {
            GreenTargetVert.gameObject.SetActive(active);
        }
        if(TargetHorizText != null)
        {
            TargetHorizText.gameObject.SetActive(active);
        }

        targetGreenActive = active;
    }

    /// <summary>
    /// Does the same for the yellow current marker and its two guide lines, recording the state in
    /// currentYellowActive.
    /// </summary>
    private void SetCurrentYellowActive(bool active)
    {
        if (ASVcurrent != null)
        {
            ASVcurrent.gameObject.SetActive(active);
        }
        if (YellowCurrentHoriz != null)
        {
            YellowCurrentHoriz.gameObject.SetActive(active);
        }
        if (YellowCurrentVert != null)
        {
            YellowCurrentVert.gameObject.SetActive(active);
        }

        currentYellowActive = active;
    }
}
