using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One field of the screen: the upper or lower half of a GraphicPanel, at a position counted from 1.
/// It knows its draw object, the waveform display on it and what may be shown there.
/// </summary>
public class Field
{
    public bool top;
    public GraphicPanel parentGraphicPanel;
    public string Name;
    public RectTransform rt;
    public Rect Area;
    public RawImage myCurrentImage;
    public int position;
    public CurveDisplay currentCD;

    public bool WaveFormsAvailable;
    public bool LoopsAvailable;
    public bool TrendsAvailable;
    public bool DynamicLungAvailable;
    public bool VentStatusAvailable;
    public bool MonitoringAvailable;
    public bool ASVGraphAvailable;

    public Field(GraphicPanel gp)
    {
        parentGraphicPanel = gp;
        if (gp != null)
        {
            WaveFormsAvailable = gp.WaveFormsAvailable;
            LoopsAvailable = gp.LoopsAvailable;
            TrendsAvailable = gp.TrendsAvailable;
            DynamicLungAvailable = gp.DynamicLungAvailable;
            VentStatusAvailable = gp.VentStatusAvailable;
            MonitoringAvailable = gp.MonitoringAvailable;
            ASVGraphAvailable = gp.ASVGraphAvailable;
        }
    }

    /// <summary>
    /// True when nothing but a waveform can be put on this field.
    /// </summary>
    public bool IsOnlyWaveformAvailable()
    {
        return WaveFormsAvailable && !LoopsAvailable && !TrendsAvailable && !DynamicLungAvailable
            && !VentStatusAvailable && !MonitoringAvailable && !ASVGraphAvailable;
    }
}
