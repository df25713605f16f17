using UnityEngine;

/// <summary>
/// One panel of a layout: its area in the main area (0..1 of width and height) and what its
/// fields may show. The layout manager splits a panel with two fields into an upper and a lower half.
/// </summary>
[System.Serializable]
public class GraphicPanel
{
    public Rect Area;
    public bool HasTwoFields = true;

    [Header("• Available displays")]
    public bool WaveFormsAvailable = true;
    public bool LoopsAvailable;
    public bool TrendsAvailable;
    public bool DynamicLungAvailable;
    public bool VentStatusAvailable;
    public bool MonitoringAvailable;
    public bool ASVGraphAvailable;
}
