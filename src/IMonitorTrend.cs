/// <summary>
/// Interface for Trend Curves which must communicate with MonitorTrend
/// </summary>
public interface IMonitorTrend
{
    /// <summary>
    /// Fetch the updatefor trends from status manager.
    /// </summary>
    /// <returns>Status.</returns>
    MonitorTrendUpdate fetchUpdate();

    /// <summary>
    /// Called by the MonitorTrend  
    /// </summary>
    /// <param name="status">Status of Monitor Trend</param>
    void SetUpdate(MonitorTrendUpdate status);

    /// <summary>
    /// Returns the status of the MonitorTrend Manager
    /// </summary>
    /// <returns>Status</returns>
    MonitorTrendUpdate GetUpdate();

    /// <summary>
    /// Give back min and max of Y-Axis
    /// </summary>
    /// <param name="min">min value of the y-axis</param>
    /// <param name="max">max value of the y-axis</param>
    void getYRange(out float min, out float max);

    /// <summary>
    /// Get X-Axis range. Time in seconds
    /// </summary>
    /// <returns></returns>
    float getTimeRange();

    /// <summary>
    /// Get the Number of plots on a Chart
    /// </summary>
    /// <returns>Number of plots equals number of Data columns. Columns without data are ignored</returns>
    int getNumPlots();

    /// <summary>
    /// Returns a new instance of IMonitorTrendPlots
    /// </summary>
    /// <returns></returns>
    IMonitorTrendPlots getPlots();
    MonitoredParameter[] getParameters();

    string getTime();
}
