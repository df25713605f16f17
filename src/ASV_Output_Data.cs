namespace Ventilator
{
    /// <summary>
    /// Index of the per-breath ASV output array that the simulation writes with each breath.
    /// </summary>
    public enum ASV_Output_Data
    {
        DEAD_SPACE_VOLUME = 0,
        LOW_MIN_VOLUME_FLOW,
        MAX_PINSP_DURING_BREATH,
        TARGET_CAL_VOLUME,
        TARGET_CAL_MINUTE_VOLUME,
        RATE
    }
}
