/// <summary>
/// Enumerates the points of the target minute volume curve
/// </summary>
public interface IASVMinVolPlot
{
    /// <summary>
    /// The enumeration pairs hasNext with next, which hands back one curve point through its x and
    /// y out parameters.
    /// </summary>
    bool hasNext();
    void next(out float x, out float y);
}

/// <summary>
/// Values shown on the ASV graph
/// </summary>
public interface IASVStatus
{
    float getRateAxisMax();
    float getVolumeAxisMax();
    /// <summary>
    /// Returns all four protection limits through out parameters in one call.
    /// </summary>
    void getProtectionLimits(out float minRate, out float maxRate, out float minVolume, out float maxVolume);
    float getTargetRate();
    float getActualRate();
    float getTargetVolume();
    float getActualVolume();
    /// <summary>
    /// Each numeric getter has a matching string getter below for display.
    /// </summary>
    float getPinsp();
    float getTargetMinuteVolume();
    string getRateAxisMaxString();
    string getVolumeAxisMaxString();
    string getTargetRateString();
    string getActualRateString();
    string getTargetVolumeString();
    string getActualVolumeString();
    string getPinspString();
    string getTargetMinuteVolumeString();
    /// <summary>
    /// Returns a fresh IASVMinVolPlot enumerator over the target minute volume curve.
    /// </summary>
    IASVMinVolPlot getTargetMinuteVolumePlot();
    /// <summary>
    /// Formatters turn a raw rate, volume or minute volume into the same text form the string
    /// getters use.
    /// </summary>
    string formatRate(float x);
    string formatVolume(float y);
    string formatMinuteVolume(float x);
}
