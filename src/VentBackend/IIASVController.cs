/*
 * Contract for an IASV controller plus the row types its enumerators yield: CO2 thresholds, O2
 * thresholds with an extra VeryLow level, and Peep and FiO2 treatment pairs. The interface starts
 * and sleeps the controller, signals each inspiration, exposes controlled outputs and accepts
 * limit and minute volume parameters.
 */
using System.Collections.Generic;

namespace VentBackend
{
    public struct IASV_Threshold_CO2
    {
        public float PPeak;
        public float High;
        public float Low;
    }

    public struct IASV_Threshold_O2
    {
        public float Peep;
        public float High;
        public float Low;
        public float VeryLow;
    }

    public struct IASV_Treatment
    {
        public float Peep;
        public float FiO2;
    }

    public interface IIASVController
    {
        bool start();
        void sleep();
        bool beginInspiration();
        bool getControl_PressureLimited();
        float getControl_Rate();
        float getControl_I2E();
        float getControl_Pinsp();
        float getControl_VTarget();
        void setParam_Plimit(float value);
        void setParam_MinVol(float value);
        float getOutput(iasv_output id);
        /// <summary>
        /// Flags go in and out as short values rather than bool.
        /// </summary>
        short isPeepAutoAllowed(short ards, short copd, short braininj);
        IEnumerable<IASV_Threshold_CO2> GetEnum_Thresholds_CO2(float co2Shift);
        IEnumerable<IASV_Threshold_O2> GetEnum_Thresholds_O2(float o2Shift);
        IEnumerable<IASV_Treatment> GetEnum_Previous_inc();
        IEnumerable<IASV_Treatment> GetEnum_Previous_dec();
    }
}
