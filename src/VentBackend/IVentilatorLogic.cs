namespace VentBackend
{
    public enum VentConfigTimingPhilosophy
    {
        /// <summary>
        /// The default philosophy is to set both inspiration time and expiration time,
        /// and prolong the duration of both phases with an end-inspiratory or end-expiratory pause time.
        /// </summary>
        I2E_PAUSE,
        /// <summary>
        /// Inspiration time is defined as the duration of the flow-cycled gas delivery phase,
        /// rather than the end-inspiratory pause time as in the default philosophy.
        /// As flow cycling is inappropriate in zero-flow modes,
        /// which come with their own forms of extended inspiration or expiration,
        /// this config is not appropriate for use with those modes.
        /// </summary>
        TI_PAUSE,
        PEAKFLOW_TIP
    }

    /// <summary>
    /// Proxy interface into the runtime configuration that the DeviceSimulator might want to know.
    /// </summary>
    public interface IVentilatorLogic
    {
        VentConfigTimingPhilosophy getTimingPhilosophy();
    }
}
