namespace VentBackend
{
    /// <summary>
    /// Receives the curve and per-breath data produced by the simulation.
    /// </summary>
    public interface IVentilatorParameterDataSink
    {
        /// <summary>
        /// Write floating-point units of the monitored values here.
        /// </summary>
        /// <param name="flags">
        /// Status flags of the current interval.
        /// </param>
        /// <param name="Paw">Airway pressure</param>
        /// <param name="Peso">Esophageal pressure</param>
        /// <param name="Ptp">Transpulmonary pressure</param>
        /// <param name="Flow">Airway flow</param>
        /// <param name="Volume">Integral of flow</param>
        /// <param name="PCO2">ETCO2 partial pressure</param>
        /// <param name="FCO2">ETCO2 fraction</param>
        void writeCurveData(uint flags, float Paw, float Peso, float Ptp, float Flow, float Volume, float PCO2, float FCO2);

        /// <summary>
        /// Write summary values of a breath out of the simulation.
        /// </summary>
        /// <param name="trigger">Trigger of the current inspiration</param>
        /// <param name="values">Floating-point values of the breath</param>
        void writePerBreathData(TriggerType trigger, float[] values, float[] asvOutput);
    }
}
