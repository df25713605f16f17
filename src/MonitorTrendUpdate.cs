/*
 * Trend update signals exchanged through IMonitorTrend; nop, value 0, means no update.
 */
using UnityEngine;

    public enum MonitorTrendUpdate
    {
        nop = 0,
        redrawPlots,
        redrawAxis,
        changeParameter
    }
