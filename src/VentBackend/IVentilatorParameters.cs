namespace VentBackend
{
    /// <summary>
    /// Interface exposed to all other device components in order to get to
    /// instantaneous (maybe unsmoothed) values of signals inside the VentilatorSimulation
    /// and measurements of individual breaths.
    /// </summary>
    public interface IVentilatorParameters
    {
        void Interval(uint flags, float pressure, float flow);

        float getMonitoringValue(mdl_outNum_full_set index);
        float getVolume();
        float getFlow();
        float getFlow_ml_per_sec();
        float getPaw();
        float getPCO2();
        float getFCO2();
        float getMeasured_VPRatio();
        float getPpeak();
        float getResistance();
        float getCompliance();
        float getMeasured_Vti();
        float getMeasured_Vte();
        float getLast_Vte();
        float getMeasured_RCExp();

        void setPEEP(float value);
    }
}
