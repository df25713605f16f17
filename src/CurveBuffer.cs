/*
 * Holds one displayable curve: its sample values, their x positions and a set of scale ranges, of
 * which one is active. With BufferSize above zero the buffer is a fixed array written by index;
 * with BufferSize zero it is a list that grows by one value per sample. Sample reads the current
 * value from the monitor and records whether the value left or under-used the active scale. Each
 * time the write position wraps, or a growing buffer is cleared, CalculateNegativeStuffTEMP picks
 * a new active scale from those flags and the flags are reset. The copy constructor builds either
 * a stored reference copy or a PV tool copy, and a Standby event drops the stored reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// An extra line for a curve: an id, a colour and a y value, which the buffer only stores in
/// AdditionalLines.
/// </summary>
[Serializable]
public class AdditionalLine {
    public string id;
    public Color lineColor;
    public float yValue;
}

[Serializable]
public class CurveBuffer
{

    public string DisplayName;
    public string DisplayUnit;
    public string customName = "";
    public string ID;
    public Color CurveColor;

    /// <summary>
    /// Zero selects growing-list mode; any other value is the fixed length of bufferValues and
    /// bufferPositions.
    /// </summary>
    public int BufferSize;
    /// <summary>
    /// storedBufferValues is a snapshot taken in ClearBuffer; null means no snapshot exists yet.
    /// </summary>
    public List<float> bufferValues, storedBufferValues;
    public string storedBufferDate = "";
    public string storedBufferTime = "";
    /// <summary>
    /// The full constructor sets position i to i / BufferSize, so a size of 4 gives 0, 0.25, 0.5
    /// and 0.75.
    /// </summary>
    public List<float> bufferPositions;

    /// <summary>
    /// currentSamplePosition is the next index to write; availableSamples is how many leading
    /// indices hold data and becomes BufferSize after the first wrap.
    /// </summary>
    public int currentSamplePosition, availableSamples;

    /// <summary>
    /// Set only by the full constructor, from VentilatorLogic's monitor and a lookup of ID.
    /// </summary>
    private VentCurveID m_curveId;
    private MonitorLogic m_Monitor;
    /// <summary>
    /// Set by Sample when a value passes the active scale's bounds or 40 percent of them; read and
    /// then cleared after each wrap or clear.
    /// </summary>
    private bool didCrossMaxValue, didCrossMinValue,
        didCrossMaxNegativeValue, didCrossMinNegativeValue;

    // Curve Scale features
    public CurveScaleType myCurveScaleType;
    public AdditionalLine[] AdditionalLines;
    public ScaleDefinition[] Scales;
    public int ActiveScale;
    public float TimeScale;
    public int TimeDivisions;
    public int TimeLabelsEvery;
    public bool b_isHalfSize = false;
    public bool b_saveRefBuffer = false; //Used for spontaneous breaths
    public bool b_deleteRefBuffer = false; //Used to delete the stored reference buffer
    /// <summary>
    /// Decides which CurveManager field receives the reference copy made in ClearBuffer.
    /// </summary>
    public bool b_isVertical = false; //reference buffer is vertical

    // Variables for using curveBuffers in PV loop and displaying more than part of the 60s buffer
    private int i_midPoint = -1;
    /// <summary>
    /// These defaults match the copy constructor's parameter defaults.
    /// </summary>
    private int i_midPointTPause = -1;
    private int i_savedPtop = 0;
    private int i_savedTPause = 0;
    private float f_savedLIP = -10000f;
    private float f_savedUIP = -10000f;
    private float f_savedPDR = -10000f;
    private float f_savedVpeep = -10000f;

    /// <summary>
    /// Becomes true only in the copy constructor when isPVBuffer is true.
    /// </summary>
    private bool b_isPVToolCurve = false; // helper to determine if the curve is a calculated curve

    /// <summary>
    /// Found with FindObjectOfType in both constructors; SetCurveTimeScale and ClearBuffer
    /// dereference it.
    /// </summary>
    [SerializeField]
    private CurveManager myCurveManager;

    public MonitorLogic MonitorLogicRef
    {
        get { return m_Monitor; }
    }

    public bool IsPVToolCurve
    {
        get { return b_isPVToolCurve; }
    }

    public int MidPoint
    {
        get { return i_midPoint; }
        set { i_midPoint = value; }
    }

    public int MidPointTPause
    {
        get { return i_midPointTPause; }
        set { i_midPointTPause = value; }
    }

    public int PV_SavedPtop
    {
        get { return i_savedPtop; }
        set { i_savedPtop = value; }
    }

    public int PV_SavedTPause
    {
        get { return i_savedTPause; }
        set { i_savedTPause = value; }
    }

    public float SavedLIP
    {
        get { return f_savedLIP; }
        set { f_savedLIP = value; }
    }

    public float SavedUIP
    {
        get { return f_savedUIP; }
        set { f_savedUIP = value; }
    }

    public float SavedPDR
    {
        get { return f_savedPDR; }
        set { f_savedPDR = value; }
    }

    public float SavedVPEEP
    {
        get { return f_savedVpeep; }
        set { f_savedVpeep = value; }
    }

    /// <summary>
    /// Pairs a candidate index in Scales with its score; CalculateNegativeStuffTEMP takes the
    /// highest score, and -1 marks a rejected candidate.
    /// </summary>
    public struct ScaleScore
    {
        public int Index;
        public float Score;
    }

    // Use this for initialization
    public CurveBuffer()
    {
    }

    // Copy constructor    
    public CurveBuffer( CurveBuffer toCopy, bool isPVBuffer = false, int midPoint = -1, int midPointTpause = -1 , int pTop = 0, int tpause = 0,
        float f_lip=-10000f, float f_uip = -10000f, float f_pdr = -10000f)
    {
        // Only copies get a random name such as "name:123.4567"; other buffers keep the empty
        // default.
        customName = "name:" + UnityEngine.Random.Range(0f, 999f).ToString("F4");

        myCurveManager = UnityEngine.Object.FindObjectOfType<CurveManager>();
        ID = toCopy.ID;
        DisplayName = toCopy.DisplayName;
        DisplayUnit = toCopy.DisplayUnit;
        BufferSize = toCopy.BufferSize;
        // The reference copy takes the stored values and positions but not bufferValues or Scales,
        // and its write position restarts at zero.
        if (!isPVBuffer) {
			storedBufferDate = toCopy.storedBufferDate;
			storedBufferTime = toCopy.storedBufferTime;
            // The List constructor throws if toCopy.storedBufferValues is null; ClearBuffer
            // assigns it before calling here.
            storedBufferValues = new List<float>(toCopy.storedBufferValues);
            bufferPositions = new List<float>(toCopy.bufferPositions);
            currentSamplePosition = 0;
            availableSamples = 0;
        }
        else {
            // Store values for pv tool
            b_isPVToolCurve = true;
            i_midPoint = midPoint;
            i_midPointTPause = midPointTpause;
            i_savedPtop = pTop;
            i_savedTPause = tpause;
            f_savedLIP = f_lip;
            f_savedUIP = f_uip;
            f_savedPDR = f_pdr;

            // The PV copy gets its own value list and a new Scales array, so replacing entries in
            // one array leaves the other unchanged.
            bufferValues = new List<float>(toCopy.bufferValues);
            Scales = new ScaleDefinition[toCopy.Scales.Length];
            Array.Copy(toCopy.Scales, Scales, toCopy.Scales.Length);
            
            myCurveScaleType = toCopy.myCurveScaleType;

            // Min and Max throw on an empty list, so the source must hold at least one value.
            RecalculateActiveScale(bufferValues.Min(), bufferValues.Max());
        }
        
    }

    public CurveBuffer(string displayName, string displayUnit, string id, int bufferSize, CurveScaleType scaleType, ScaleDefinition[] scaleDef,
        int activeScale, float timeScale, int timeDivisions, int timeLabelsEvery, Color curveColor, AdditionalLine[] additionalLines = null)
    {
        myCurveManager = UnityEngine.Object.FindObjectOfType<CurveManager>();
        DisplayName = displayName;
        DisplayUnit = displayUnit;
        ID = id;
        BufferSize = bufferSize;

        bufferValues = new List<float>();
        bufferPositions = new List<float>();
        // Fixed buffers start full of zeros, so indexed writes in Sample never need to add
        // entries.
        for (int i = 0; i < BufferSize; i++)
        {
            bufferValues.Add(0f);
            bufferPositions.Add(i * 1f / bufferSize);
        }

        currentSamplePosition = 0;
        availableSamples = 0;

        // VentilatorLogic.Instance must already exist when a buffer is built this way.
        m_Monitor = VentilatorLogic.Instance.monitorLogic;
        m_curveId = m_Monitor.LookupCurveIndex(ID);

        didCrossMaxValue = false;
        didCrossMinValue = false;
        didCrossMaxNegativeValue = false;
        didCrossMinNegativeValue = false;

        myCurveScaleType = scaleType;
        Scales = scaleDef;
        ActiveScale = activeScale;
        TimeScale = timeScale;
        TimeDivisions = timeDivisions;
        TimeLabelsEvery = timeLabelsEvery;
        CurveColor = curveColor;

        // Without lines, or with an empty array, AdditionalLines stays null.
        if (additionalLines != null && additionalLines.Length != 0)
        {
            AdditionalLines = additionalLines;
        }

        // Entering standby discards the stored reference values and both request flags.
        EventSystemExtension.Standby.AddListener(OnResetStoredBuffer);
    }

    public void SetCurveTimeScale(float nTimeScale) {
        CurveManager.CurveTimeScale timeScaleSet = null;
        // Layouts 0 and 1 search the full-size presets and layout 2 the half-size ones; another
        // layout or no approximate match leaves timeScaleSet null, and the next line then throws.
        switch (myCurveManager.layoutManager.i_currentLayout) {
            case 0:
            case 1:
                timeScaleSet = myCurveManager.list_fullCurvesTimeScales.Find(delegate (CurveManager.CurveTimeScale cts) {
                    return Mathf.Approximately(cts.timeScale, nTimeScale);
                });
                break;
            case 2:
                timeScaleSet = myCurveManager.list_halfCurvesTimeScales.Find(delegate (CurveManager.CurveTimeScale cts) {
                    return Mathf.Approximately(cts.timeScale, nTimeScale);
                });
                break;
        }
        TimeScale = timeScaleSet.timeScale;
        // The cast truncates, so a time scale of 12.5 gives 12 divisions.
        TimeDivisions = (int)timeScaleSet.timeScale;
        TimeLabelsEvery = timeScaleSet.labelInterval;
    }

    // Watch for patient stopping ventilation
    void OnResetStoredBuffer() {
        storedBufferValues = null;
		b_saveRefBuffer = false;
		b_deleteRefBuffer = false;
    }

    // Fills the buffer with 0 values
    public void ClearBuffer(bool forceClear = false)
    {
        // While the trend cursor freeze is active, clearing does nothing, so the shown data stays
        // as it is.
        if (TrendCursorControl.b_freezeIsActive)
            return;

        currentSamplePosition = 0;
        availableSamples = 0;

        // Fixed buffers only rewind to index zero and keep their old values until Sample
        // overwrites them.
        if (BufferSize == 0)
        {
            // A snapshot is taken only once; while one exists, the request flag stays set and
            // nothing happens.
            if (b_saveRefBuffer && storedBufferValues == null)
            {
                // This must run before the copy constructor below, which copies
                // storedBufferValues.
                storedBufferValues = new List<float>(bufferValues);
                b_saveRefBuffer = false;

                // Better way to get a copy would be to implement ICloneable; or MemberwiseClone()
                if (b_isVertical)
                    myCurveManager.ref_storedVERBuffer = new CurveBuffer(this);
                else
                    myCurveManager.ref_storedHorBuffer = new CurveBuffer(this);
            }
            else if (!b_saveRefBuffer && b_deleteRefBuffer) {
                OnResetStoredBuffer();
            }

            // New lists replace the old ones, so anything still holding the old lists keeps its
            // contents.
            bufferValues = new List<float>();
            bufferPositions = new List<float>();

            // Rescales from flags gathered since the last clear, before they are reset below.
            CalculateNegativeStuffTEMP();
        }

        didCrossMaxValue = false;
        didCrossMinValue = false;
        didCrossMaxNegativeValue = false;
        didCrossMinNegativeValue = false;
    }

    public float GetScaleMax()
    {
        return Scales[ActiveScale].MaxScale;
    }

    public float GetNegativeScaleMax()
    {
        return Scales[ActiveScale].MinScale;
    }

    //newSamplePos is the buffer index up to which should be sampled
    public void Sample(int newSamplePos)
    {
        // Frozen data is not overwritten.
        if (TrendCursorControl.b_freezeIsActive)
            return;

        float sampleValue = 0f;

        // For VTE during expiration the value is the volume drop since VolumeAtSOE: volume 350
        // with VolumeAtSOE 500 gives (350 - 500) * -1 = 150. Outside expiration it is 0.
        if (ID.Equals("VTE"))
        {
            if (m_Monitor.IsExpiring)
            {
                sampleValue = m_Monitor.GetCurveValue(VentCurveID.Volume);
                sampleValue -= m_Monitor.VolumeAtSOE;
                sampleValue *= -1;
            }
            else
                sampleValue = 0;
        }
        else if (DisplayName.Equals("PCO2") && DisplayUnit.Equals("kPa"))
        {
            sampleValue = m_Monitor.GetPCO2ConvertedCurveValue(m_curveId);
        }
        else
        {
            sampleValue = m_Monitor.GetCurveValue(m_curveId);
        }

        // Find out, if the upper or lower measure range has been exceeded
        switch (myCurveScaleType)
        {
            // With MaxScale 50, a value of 60 sets both flags, 25 sets only the 40 percent flag
            // (above 20), and 15 sets neither.
            case CurveScaleType.PositiveOnly:

                if (sampleValue > Scales[ActiveScale].MaxScale)
                    didCrossMaxValue = true;

                if (sampleValue > (0.4f * Scales[ActiveScale].MaxScale))
                    didCrossMinValue = true;

                break;

            case CurveScaleType.Symmetric:

                // Absolute values make -60 count like 60.
                if (System.Math.Abs(sampleValue) > Scales[ActiveScale].MaxScale)
                    didCrossMaxValue = true;

                if (System.Math.Abs(sampleValue) > (0.4f * Scales[ActiveScale].MaxScale))
                    didCrossMinValue = true;

                break;

            case CurveScaleType.PositiveNegative:

                if (sampleValue > Scales[ActiveScale].MaxScale)
                    didCrossMaxValue = true;

                float test = 0.4f * Scales[ActiveScale].MaxScale;
                if (sampleValue > test)
                    didCrossMinValue = true;

                // With MinScale -20, a value of -25 sets both negative flags, -10 sets only the 40
                // percent one (below -8), and -5 sets neither.
                if (sampleValue < Scales[ActiveScale].MinScale)
                    didCrossMaxNegativeValue = true;

                test = 0.4f * Scales[ActiveScale].MinScale;
                if (sampleValue < test)
                    didCrossMinNegativeValue = true;

                break;
        }

        if (BufferSize == 0)
        {
            // In growing mode every call appends one value and newSamplePos is ignored.
            bufferValues.Add(sampleValue);
        }
        else
        {
            // A smaller target index means the sweep wrapped: with BufferSize 100, current 95 and
            // new 3, indices 95 to 99 and 0 to 2 all get the one sample value.
            if (newSamplePos < currentSamplePosition)
            {//Overwrite the rest of the buffer with values last taken
                for (int i = currentSamplePosition; i < BufferSize; i++)
                {
                    bufferValues[i] = sampleValue;
                }

                for (int i = 0; i < newSamplePos; i++)
                {
                    bufferValues[i] = sampleValue;
                }

                availableSamples = BufferSize;
                currentSamplePosition = newSamplePos;

                // The scale is rechosen once per sweep; the flags are then cleared so the next
                // sweep collects fresh ones.
                CalculateNegativeStuffTEMP();

                didCrossMaxValue = false;
                didCrossMinValue = false;
                didCrossMaxNegativeValue = false;
                didCrossMinNegativeValue = false;
            }
            else
            {
                // Every skipped index gets the same value, so gaps between calls show as flat
                // steps; a target equal to the current index writes nothing, and one past
                // BufferSize throws.
                for (int i = currentSamplePosition; i < newSamplePos; i++)
                {
                    bufferValues[i] = sampleValue;
                }

                // Stays at its highest value, so it never shrinks before a wrap.
                availableSamples = Mathf.Max(availableSamples, newSamplePos);
                currentSamplePosition = newSamplePos;
            }
        }
    }

    private void CalculateNegativeStuffTEMP(bool copying = false) {
        int indikator = 0;
        int indiNegative = 0;

        // indikator 1 means the maximum was exceeded and -1 means no value reached 40 percent of
        // it; otherwise it stays 0. indiNegative does the same for the minimum.
        if (didCrossMaxValue)
            indikator = 1;
        else
            if (!didCrossMinValue)
        {
            indikator = -1;
        }
        //Negative

        if (didCrossMaxNegativeValue)
            indiNegative = 1;
        else
            if (!didCrossMinNegativeValue)
        {
            indiNegative = -1;
        }

        // When both stay zero, the active scale is kept.
        if (indikator != 0 || indiNegative != 0)
        {
            List<ScaleScore> scales = new List<ScaleScore>();

            // Loop through each scale and make at quick assessment on how much
            // it differs from the scale used currently (exceeds the range, and how much)
            for (int i = 0; i < Scales.Length; i++)
            {
                float diffA = 0f, diffB = 0f;
                // When shrinking, a smaller maximum scores 1 over its distance, so with active 100
                // the candidates 80 (0.05) and 50 (0.02) rank 80 first; larger ones get -1, and
                // equal ones score 0.
                if (indikator < 0)
                {
                    if (Scales[i].MaxScale < Scales[ActiveScale].MaxScale)
                        diffA = 1f / (-(Scales[i].MaxScale - Scales[ActiveScale].MaxScale));
                    else if (Scales[i].MaxScale > Scales[ActiveScale].MaxScale)
                        diffA = -1f;
                }
                else if (indikator > 0)
                {
                    // When growing, the nearest larger maximum scores highest, smaller ones get
                    // -1, and equal ones score 0.
                    if (Scales[i].MaxScale > Scales[ActiveScale].MaxScale)
                        diffA = 1f / (Scales[i].MaxScale - Scales[ActiveScale].MaxScale);
                    else if (Scales[i].MaxScale < Scales[ActiveScale].MaxScale)
                        diffA = -1f;
                }
                else
                {
                    if (Scales[i].MaxScale == Scales[ActiveScale].MaxScale)
                        diffA = 1f;
                    else
                        diffA = -1f;
                }

                // Mirrors the maximum logic for MinScale: with active -40, shrinking scores -20 at
                // 1/20, and growing favours the nearest more negative minimum.
                if (indiNegative < 0)
                {
                    if (Scales[i].MinScale > Scales[ActiveScale].MinScale)
                        diffB = 1f / (Scales[i].MinScale - Scales[ActiveScale].MinScale);
                    else if (Scales[i].MinScale < Scales[ActiveScale].MinScale)
                        diffB = -1f;
                }
                else if (indiNegative > 0)
                {
                    if (Scales[i].MinScale < Scales[ActiveScale].MinScale)
                        diffB = 1f / (-(Scales[i].MinScale - Scales[ActiveScale].MinScale));
                    else if (Scales[i].MinScale > Scales[ActiveScale].MinScale)
                        diffB = -1f;
                }
                else
                {
                    if (Scales[i].MinScale == Scales[ActiveScale].MinScale)
                        diffB = 1f;
                    else
                        diffB = -1f;
                }

                // Assembly found diffs from upper and lower range into one diff
                ScaleScore scale = new ScaleScore();
                scale.Index = i;
                // A -1 on either side rejects the candidate; the active scale scores 0 on a side
                // that asked for change, so it wins when nothing moves in the wanted direction.
                if (diffA >= 0f && diffB >= 0f)
                    scale.Score = diffA + diffB;
                else
                    scale.Score = -1f;

                // Add an entry to our list containing the scaling alternative
                scales.Add(scale);

            }

            // Sort the list correctly so that the first item in the list contains
            // the scale, which is closest to the current data point.
            scales.Sort(delegate (ScaleScore a, ScaleScore b)
                        {
                            // Descending order puts the best score first; Scales must not be
                            // empty, or First throws.
                            return b.Score.CompareTo(a.Score);
                        }
            );

            // Using our new sorting we can now identify the most relevant scale to
            // switch to and change it for the curve
            ActiveScale = scales.First().Index;
        }
    }
	
	void OnDestroy() {
        // Removes the Standby subscription made in the full constructor.
        EventSystemExtension.Standby.RemoveListener(OnResetStoredBuffer);
	}

    //Determines which scale is used according to the submitted ranges
    public void RecalculateActiveScale(float min, float max)
    {
        // For small machine, no negative values. Positive Values only up to 3200
        if (ID.Equals("Volume"))
        {
            // Volume ranges are forced to start at 0 and are capped at 3200.
            min = 0;
            if (max > 3200f)
            {
                max = 3200f;
            }
        }

        //For small machine
        if (myCurveScaleType.Equals(CurveScaleType.Symmetric))
        {
            // Symmetric scales are matched on the maximum only.
            min = 0;
        }

        List<ScaleDefinition> scalelist = new List<ScaleDefinition>(Scales);

        List<ScaleDefinition> checklist = new List<ScaleDefinition>();

        foreach (ScaleDefinition entry in scalelist)
        {
            // Drops any scale that cannot contain the whole range from min to max.
            if ((min < entry.MinScale) || (max > entry.MaxScale))
            {
                checklist.Add(entry);
            }
        }

        foreach (ScaleDefinition entry in checklist)
        {
            scalelist.Remove(entry);
        }

        // If no scale fits, every scale stays a candidate.
        if (scalelist.Count == 0)
            scalelist = new List<ScaleDefinition>(Scales);

        int count = scalelist.Count;
        if (count.Equals(1))
        {
            ActiveScale = Scales.ToList().IndexOf(scalelist[0]);
        }
        else
        {
            List<float> distancelist = new List<float>();
            float distance = 0;
            foreach (ScaleDefinition entry in scalelist)
            {
                // Picks the nearest fit by summed bound distance: for 0 to 45, the scales 0 to 50
                // and 0 to 100 score 5 and 55, so 0 to 50 wins; on a tie, the first in order wins.
                distance = Mathf.Abs(entry.MaxScale - max) + Mathf.Abs(entry.MinScale - min);
                distancelist.Add(distance);
            }

            float temp = distancelist.Min();
            int index = distancelist.IndexOf(temp);

            ActiveScale = Scales.ToList().IndexOf(scalelist[index]);
        }
    }

    /// <summary>
    /// Returns a scale instead of setting ActiveScale; a mismatched id logs an error and returns a
    /// default ScaleDefinition.
    /// </summary>
    public ScaleDefinition GetPVCurveInitScale(string id, float min)
    {
        float max = 0;

        if (!id.Equals(ID))
        {
            Debug.LogError("ID IS NOT EQUAL: " + id);
            return new ScaleDefinition();
        }

        if (ID.Equals("Volume"))
        {
            min = 0;
            // For Volume the range is 0 to Ptop times Cstat, so Ptop 30 and Cstat 50 give 1500.
            float Ptop = VentilatorLogic.Instance.parameterLogic.GetParam("Ptop").GetActiveValueFloat();
            float Cstat = VentilatorLogic.Instance.monitorLogic.GetMonitoredParam("Cstat").GetValue();
            max = Ptop * Cstat;
        }
        else if (ID.Equals("PAW"))
        {
            // For PAW the maximum is Ptop and min stays as passed; for any other ID the maximum
            // stays 0.
            max = (float)VentilatorLogic.Instance.parameterLogic.GetParam("Ptop").GetActiveValueFloat();
        }
        
        // Uses the same filter and distance choice as RecalculateActiveScale, but without the
        // Volume cap or the Symmetric rule.
        List<ScaleDefinition> scalelist = new List<ScaleDefinition>(Scales);
        List<ScaleDefinition> checklist = new List<ScaleDefinition>();
        foreach (ScaleDefinition entry in scalelist)
        {
            if ((min < entry.MinScale) || (max > entry.MaxScale))
            {
                checklist.Add(entry);
            }
        }

        foreach (ScaleDefinition entry in checklist)
        {
            scalelist.Remove(entry);
        }

        if (scalelist.Count == 0)
            scalelist = new List<ScaleDefinition>(Scales);

        int count = scalelist.Count;
        if (count.Equals(1))
        {
            return Scales[Scales.ToList().IndexOf(scalelist[0])];
        }
        else
        {
            List<float> distancelist = new List<float>();
            float distance = 0;
            foreach (ScaleDefinition entry in scalelist)
            {
                distance = Mathf.Abs(entry.MaxScale - max) + Mathf.Abs(entry.MinScale - min);
                distancelist.Add(distance);
            }

            float temp = distancelist.Min();
            int index = distancelist.IndexOf(temp);
            return Scales[Scales.ToList().IndexOf(scalelist[index])];
        }
    }
}
