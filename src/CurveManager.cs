/*
 * Samples every configured curve into fixed-length sweep buffers and every loop source into its
 * own buffer, then hands these buffers to the layout manager for display. Start builds one curve
 * buffer and one loop buffer per curve definition at the same index. An index into
 * CurveDefinitions therefore also indexes both buffer arrays and the pairs in LoopIDArray.
 * FixedUpdate reads the ventilator run mode to start or stop sampling, then advances a time cursor
 * that wraps at the axis width and writes each curve at the matching slot. Breath-start,
 * curve-change and reset events clear buffers so drawing restarts, and SetTimeAxisWidth changes
 * the sweep width shared by all curve buffers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CurveManager : MonoBehaviour
{

    #region Inspector Settings

    #endregion

    #region BuiltinMethods

    /// <summary>
    /// Gates all sampling in FixedUpdate and the loop clearing in SampleLoops; RestartDrawingCurves
    /// sets it, and it is cleared only when the device is off.
    /// </summary>
    private bool updateCurves = false;

    public LayoutManager layoutManager;

    void Awake()
    {
      // The variant flag fixes the starting sweep: 11 s with 11 divisions, otherwise 7 s with 7;
      // SetTimeAxisWidth may change both later.
      bool isC6 = ApplicationManager.Instance.isC6;
      curveTimeAxisWidth = isC6 ? 11f : 7f;
      timeAxisDivisions = isC6 ? 11 : 7;
    }

    // Use this for initialization
    void Start()
    {
	    // When CO2 is shown in kPa, curveDef_PCO2_kPa replaces the mmHg PCO2 definition in place
	    // before any buffer is built, so that curve keeps its slot index.
	    if (PlayerPrefs.GetString("CO2", "mmHg").Equals("kPa"))
      {
		    int index = -1;
		    // find PCO2 in array, swap out 
		    for (int i = 0; i < CurveDefinitions.Length; i++)
            {
			    if (CurveDefinitions[i].DisplayName.Equals("PCO2") && CurveDefinitions[i].DisplayUnit.Equals("mmHg"))
                {
				    index = i;
				    break;
			    }
		    }
		    CurveDefinitions[index] = curveDef_PCO2_kPa;
	    }

        // Order VentilatorLogic execution before this script - but let it take some lines of code to execute
        var temp = VentilatorLogic.Instance;

        // Init CurveBuffers Arrays
        curveBuffers = new CurveBuffer[CurveDefinitions.Length];
        loopBuffers = new CurveBuffer[CurveDefinitions.Length];

        // Each definition gets a sweep buffer of curveSampleNum slots in its own color and a loop
        // buffer with zero slots in LoopColor; index i in both arrays matches definition i, which
        // GetCurveBufferWithID and LoopIDArray rely on.
        for (int i = 0; i < CurveDefinitions.Length; i++)
        {
            curveBuffers[i] = new CurveBuffer(CurveDefinitions[i].DisplayName, CurveDefinitions[i].DisplayUnit, CurveDefinitions[i].ID, curveSampleNum, CurveDefinitions[i].myCurveScaleType, CurveDefinitions[i].ScaleDefinitions, CurveDefinitions[i].DefaultScale,
                                              curveTimeAxisWidth, timeAxisDivisions, timeAxisLabelsEvery, CurveDefinitions[i].CurveColor, null);
            loopBuffers[i] = new CurveBuffer(CurveDefinitions[i].DisplayName, CurveDefinitions[i].DisplayUnit, CurveDefinitions[i].ID, 0, CurveDefinitions[i].myCurveScaleType, CurveDefinitions[i].ScaleDefinitions, CurveDefinitions[i].DefaultScale,
                                             curveTimeAxisWidth, timeAxisDivisions, timeAxisLabelsEvery, LoopColor, null);
            // For definitions with extra lines, both buffers are rebuilt with those lines
            // attached, replacing the pair just created.
            if (CurveDefinitions[i].AdditionalLines != null && CurveDefinitions[i].AdditionalLines.Length > 0)
            {
              curveBuffers[i] = new CurveBuffer(CurveDefinitions[i].DisplayName, CurveDefinitions[i].DisplayUnit, CurveDefinitions[i].ID, curveSampleNum, CurveDefinitions[i].myCurveScaleType, CurveDefinitions[i].ScaleDefinitions, CurveDefinitions[i].DefaultScale,
                                                curveTimeAxisWidth, timeAxisDivisions, timeAxisLabelsEvery, CurveDefinitions[i].CurveColor, CurveDefinitions[i].AdditionalLines);
              loopBuffers[i] = new CurveBuffer(CurveDefinitions[i].DisplayName, CurveDefinitions[i].DisplayUnit, CurveDefinitions[i].ID, 0, CurveDefinitions[i].myCurveScaleType, CurveDefinitions[i].ScaleDefinitions, CurveDefinitions[i].DefaultScale,
                                                curveTimeAxisWidth, timeAxisDivisions, timeAxisLabelsEvery, LoopColor, CurveDefinitions[i].AdditionalLines);
            }
        }

        // The first two definitions are shown by default in display slots 1 and 2, so
        // CurveDefinitions needs at least two entries.
        layoutManager.CreateCurveDisplay(curveBuffers[0], 1);
        layoutManager.CreateCurveDisplay(curveBuffers[1], 2);

        // Every listener added here is removed in OnDestroy, so the static events never call a
        // destroyed manager.
        EventSystemExtension.StartBreath.AddListener(SampleLoops);
        EventSystemExtension.ChangeTrendCursorMode.AddListener(RestartDrawingCurves);
        EventSystemExtension.ChangedCurve.AddListener(RestartDrawingCurves);

        EventSystemExtension.ResetCurves.AddListener(RestartDrawingCurves);

        if (layoutManager != null)
        {
          // Seeds the saved state of every available layout from its defaults.
          for (int i = 0; i < layoutManager.AvailableLayouts.Length; ++i)
          {
              layoutManager.LoadDefaultIntoSaves(i);
          }
        }
    }

    private void OnDestroy()
    {
        EventSystemExtension.StartBreath.RemoveListener(SampleLoops);
        EventSystemExtension.ChangeTrendCursorMode.RemoveListener(RestartDrawingCurves);
        EventSystemExtension.ChangedCurve.RemoveListener(RestartDrawingCurves);
        EventSystemExtension.ResetCurves.RemoveListener(RestartDrawingCurves);
    }

    /// <summary>
    /// Runs at each breath start: while sampling is active, all loop buffers are cleared so each
    /// loop starts again with the breath; when sampling is stopped, the loops are left as they are.
    /// </summary>
    public void SampleLoops()
    {
        if (updateCurves)
        {
            foreach (CurveBuffer loopBuf in loopBuffers)
            {
                loopBuf.ClearBuffer(false);
            }
        }
    }

    /// <summary>
    /// Looks up by array index, which equals the definition index; out-of-range ids return null
    /// instead of throwing.
    /// </summary>
    public CurveBuffer GetCurveBufferWithID(int id)
    {
        if(id >= 0 && id < curveBuffers.Length)
        {
            return curveBuffers[id]; 
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Adds a display for the curve at this index and raises ChangedCurve, which calls
    /// RestartDrawingCurves here and so clears every sweep.
    /// </summary>
    public void CreateCurve(int id)
    {
        if (id >= 0 && id < curveBuffers.Length)
        {
            layoutManager.CreateCurveDisplay(curveBuffers[id]);
            EventSystemExtension.TriggerChangedCurve();
        }

    }
    /// <summary>
    /// Only raises ChangedCurve, so taking a curve off also restarts drawing of the remaining ones.
    /// </summary>
    public void CurveOffForCurveManager()
    {
        EventSystemExtension.TriggerChangedCurve();
    }

    /// <summary>
    /// Returns the loop's vertical buffer as Key and its horizontal buffer as Value; if the loop id
    /// or either definition index is out of range, or a buffer is null, both are null.
    /// </summary>
    public KeyValuePair<CurveBuffer, CurveBuffer> GetLoopCurveBufferKeyValPairByID(int id)
    {

        KeyValuePair<CurveBuffer, CurveBuffer> ret = new KeyValuePair<CurveBuffer, CurveBuffer>(null, null);
        if (id >= 0 && id < LoopIDArray.Length)
        {
            if (LoopIDArray[id].VertCurveDefID >= 0 &&
                LoopIDArray[id].VertCurveDefID < loopBuffers.Length &&
                LoopIDArray[id].HorizontalDefID >= 0 &&
                LoopIDArray[id].HorizontalDefID < loopBuffers.Length)
            {
                CurveBuffer h = loopBuffers[LoopIDArray[id].HorizontalDefID];
                if (h == null)
                {
                    return ret;
                }
                CurveBuffer v = loopBuffers[LoopIDArray[id].VertCurveDefID];
                if (v == null)
                {
                    return ret;
                }
                ret = new KeyValuePair<CurveBuffer, CurveBuffer>(v, h);
                return ret;
            }
            else
            {
                return ret;
            }
        }
        else
        {
            return ret;
        }
    }

    /// <summary>
    /// Makes the same checks as GetLoopCurveBufferKeyValPairByID but does nothing on failure, and
    /// passes the vertical buffer first to the layout manager.
    /// </summary>
    public void CreateLoop(int id)
    {
        if (id >= 0 && id < LoopIDArray.Length &&
            LoopIDArray[id].VertCurveDefID >= 0 &&
            LoopIDArray[id].VertCurveDefID < loopBuffers.Length &&
            LoopIDArray[id].HorizontalDefID >= 0 &&
            LoopIDArray[id].HorizontalDefID < loopBuffers.Length
            )
        {
            CurveBuffer h = loopBuffers[LoopIDArray[id].HorizontalDefID];
            if (h == null)
            {
                return;
            }
            CurveBuffer v = loopBuffers[LoopIDArray[id].VertCurveDefID];
            if (v == null)
            {
                return;
            }
            layoutManager.CreateLoopDisplay(v, h);
        }
    }

    void Update()
    {

    }

    void FixedUpdate()
    {
        // Sample curves here:
        // CAUTION: This distinguishes between the device being off and running
        RunMode curRunMode = VentilatorLogic.Instance.RunModeActive;

        // Off stops sampling, and Running restarts it once after a stop; Standby and Ignored keep
        // whatever state was last set.
        switch (curRunMode)
        {
            case RunMode.Off:
                {
                    updateCurves = false;
                    break;
                }

            case RunMode.Running:
                {
                    if (updateCurves == false)
                    {
                        RestartDrawingCurves();
                    }
                    break;
                }

            case RunMode.Standby: // do nothing on standby mode
                {
                    break;
                }
            case RunMode.Ignored:
                break;
            default: break;
        }

        if (updateCurves)
        {
            // Sampling at fixed(!) intervals
            curveTime = Mathf.Repeat(curveTime + Time.deltaTime, curveTimeAxisWidth);
            // curveTime wraps at the axis width and is mapped onto 0..curveSampleNum-1: with a 7 s
            // width and curveTime 3.5, 3.5 * 1024 / 7 gives slot 512.
            curveSamplePos = Mathf.Clamp(Mathf.FloorToInt(curveTime * curveSampleNum / curveTimeAxisWidth), 0, curveSampleNum - 1);

            foreach (CurveBuffer curveBuf in curveBuffers)
            {
                curveBuf.Sample(curveSamplePos);
            }

            // Loop buffers have no sweep slots, so each is always sampled at position 0.
            foreach (CurveBuffer loopBuf in loopBuffers)
            {
                loopBuf.Sample(0);
            }
    
            // trendTime grows only while sampling is active and is never wrapped.
            trendTime += Time.deltaTime;
        }
    }

    #endregion

    #region CustomMethods

    /// <summary>
    /// Clears sweep buffers only; SampleLoops clears the loop buffers at breath start.
    /// </summary>
    private void ClearCurveBuffers()
    {
        foreach (CurveBuffer curveBuf in curveBuffers)
        {
            curveBuf.ClearBuffer(false);
        }
    }

    /// <summary>
    /// One selectable sweep width in seconds with how often axis labels appear; it is serializable
    /// so the lists below can be edited in the inspector.
    /// </summary>
    [Serializable]
    public class CurveTimeScale
    {
      public float timeScale;
      public int labelInterval;


      public CurveTimeScale(float timeScale, int labelInterval)
      {
        this.timeScale = timeScale;
        this.labelInterval = labelInterval;
      }
    }

    /// <summary>
    /// Does nothing when the width is unchanged. Otherwise every curve buffer gets the new width.
    /// The matching entry is then looked up with Mathf.Approximately, in the full-curve list for
    /// layouts 0 and 1 or the half-curve list for layout 2. Divisions become the whole seconds of
    /// that entry, so 11 s gives 11 divisions, and its label interval replaces timeAxisLabelsEvery.
    /// </summary>
    public void SetTimeAxisWidth(float newValue)
    {
        if (newValue != curveTimeAxisWidth)
        {
            curveTimeAxisWidth = newValue;
            foreach (CurveBuffer curveBuf in curveBuffers)
            {
                curveBuf.SetCurveTimeScale(curveTimeAxisWidth);
            }

            CurveTimeScale tmpCTS = null;
            switch (layoutManager.i_currentLayout)
            {
              case 0:
              case 1:
                  tmpCTS = list_fullCurvesTimeScales.Find(cts => Mathf.Approximately(cts.timeScale, newValue));
                  break;

              case 2:
                  tmpCTS = list_halfCurvesTimeScales.Find(cts => Mathf.Approximately(cts.timeScale, newValue));
                  break;
            }

            curveTimeAxisWidth = tmpCTS.timeScale;
            timeAxisDivisions = (int)tmpCTS.timeScale;
            timeAxisLabelsEvery = tmpCTS.labelInterval;
        }
    }

    /// <summary>
    /// Only the exact value -1e6f restarts drawing; any other increment is ignored.
    /// </summary>
    public void RestartDrawingCurves(float increment)
    {
        if (-1e6f == increment)
            RestartDrawingCurves();
    }
    /// <summary>
    /// Resets the sweep to its first slot and clears all curve buffers; setting updateCurves here
    /// also resumes sampling in FixedUpdate.
    /// </summary>
    public void RestartDrawingCurves()
    {
        updateCurves = true;
        curveTime = 0f;
        curveSamplePos = 0;
        ClearCurveBuffers();
    }

    #endregion

    #region NotUsed

    #endregion

    #region variables

    public float CurveTimeAxisWidth { get { return curveTimeAxisWidth; } }
    public int TimeAxisDivisions { get { return timeAxisDivisions; } }
    public int TimeAxisLabelsEvery { get { return timeAxisLabelsEvery; } }

    public CurveDefinition[] CurveDefinitions;
    public CurveDefinition curveDef_PCO2_kPa;


    public CurveDefinition DVCurveDefinition;
    public LoopIDPair[] LoopIDArray;

    public CurveDefinition[] TrendDefinitions;

    public Color LoopColor;
    public Color TrendLineColor;
    public Color TrendFillColor;

    private float curveTime = 0f, trendTime = 0;
    private float curveTrendAxisWidth = 3600f;                                      // The timescale (x) for the trends is fixed @ 1 hr
    private float curveTimeAxisWidth;
    private int timeAxisLabelsEvery = 2;
    private int timeAxisDivisions;                                                  //If changed, adjust the repeat rate for the time text.

    public List<CurveTimeScale> list_fullCurvesTimeScales = new List<CurveTimeScale>();
    public List<CurveTimeScale> list_halfCurvesTimeScales = new List<CurveTimeScale>();
    public List<CurveTimeScale> list_allCurvesTimeScales = new List<CurveTimeScale>();

    /// <summary>
    /// Slot count of every sweep buffer; FixedUpdate scales the sample position to this range.
    /// </summary>
    private int curveSampleNum = 1024;
    private int curveSamplePos = 0;

    public CurveBuffer[] curveBuffers = null;
    public CurveBuffer[] loopBuffers = null;

    public CurveBuffer ref_storedHorBuffer = null;
    public CurveBuffer ref_storedVERBuffer = null;
    #endregion

    /// <summary>
    /// Pre-increments, so each call returns a new value: the first call returns 1 when i_curCurveID
    /// starts at 0.
    /// </summary>
    public int GetCurCurveID()
    {
        return ++i_curCurveID;
    }
    public int i_curCurveID;

    /// <summary>
    /// Linear search that returns the first loop buffer whose display name or ID equals the string,
    /// checking the name first for each element; no match logs an error and returns null.
    /// </summary>
    public CurveBuffer GetLoopBuffer(string id)
    {
        for (int i = 0; i < loopBuffers.Length; i++)
        {
            if (loopBuffers[i].DisplayName.Equals(id))
                return loopBuffers[i];
            if (loopBuffers[i].ID.Equals(id))
                return loopBuffers[i];
        }
        Debug.LogError("Could not find loop buffer with id: " + id);
        return null;
    }

    /// <summary>
    /// Same lookup as GetLoopBuffer, over the sweep buffers.
    /// </summary>
    public CurveBuffer GetCurveBuffer(string id)
    {
        for (int i = 0; i < curveBuffers.Length; i++)
        {
            if (curveBuffers[i].DisplayName.Equals(id))
                return curveBuffers[i];
            if (curveBuffers[i].ID.Equals(id))
                return curveBuffers[i];
        }
        Debug.LogError("Could not find curve buffer with id: " + id);
        return null;
    }

    float nextTrendUpdateTime = 0f;
    float nextTrendUpdateIncrement = 0;
}

public class ConvertToFloat
{
    public float ConvertFrom;
    public float ConvertTo;
}
