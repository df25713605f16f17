/// <summary>
/// Helper for x and y data for TrendCurve 
/// </summary>
public interface IMonitorTrendPlots
{
    /// <summary>
    /// If data in monitor trend enumerator is left return true
    /// </summary>
    bool hasNext();

    /// <summary>
    /// returns the next element of the trend enumerator
    /// </summary>
    /// <param name="time">x-axis value for ChartPoint</param>
    /// <param name="y">y-axis value for ChartPoint</param>
    void next(out float time, out float[] y);
}
