/*
 * Stand-in replacement of the maker's patient model (its ASV controller), which is not in the source.
 * Adaptive support ventilation from VentModel's calls: the target minute volume is
 * MinVol% x 0.1 l/min/kg x IBW, the target rate comes from the Otis formula with the measured
 * expiratory time constant and a dead space of 2.2 ml/kg IBW, the target volume is MV / rate,
 * and Pinsp moves breath by breath towards the target volume, at most Plimit - PEEP.
 * It registers with its PatientModel; it reads the measurements of the patient's VentilatorSimulation,
 * which sends these targets with each breath.
 * Units: pressures mbar (Pinsp above PEEP), volumes ml, minute volume l/min, rates b/min, times s.
 */
using System;
using System.Collections.Generic;

namespace VentBackend
{
    public class ASVController : IIASVController
    {
        private const float PINSP_MIN = 5f;
        private const float PINSP_START = 15f;
        private const float PINSP_STEP_MAX = 2f;
        private const float OTIS_A = (float)(2.0 * Math.PI * Math.PI / 60.0);

        private readonly PatientModel m_Patient;

        private bool m_Active;
        private bool m_FirstBreath;
        private bool m_PressureLimited;
        private float m_Plimit = 30f;
        private float m_MinVolPercent = 100f;
        private float m_Pinsp = PINSP_START;
        private float m_Rate = 15f;
        private float m_RateTarget = 15f;
        private float m_I2E = 0.5f;
        private float m_Ti = 1f;
        private float m_VTarget = 500f;
        private float m_MVTarget = 7f;
        private float m_Peep = 5f;

        public ASVController(PatientModel patient)
        {
            m_Patient = patient;
            m_Patient.ASV = this;
            calculateTargets();
        }

        public bool IsActive { get { return m_Active; } }
        /// <summary>Dead space of the Otis calculation, ml.</summary>
        public float DeadSpace { get { return 2.2f * m_Patient.getIBW(); } }
        /// <summary>Lower edge of the target minute volume (90 %), ml/min.</summary>
        public float LowMinuteVolume { get { return 900f * m_MVTarget; } }

        //  ==============================================
        //                IIASVController
        //  ==============================================

        public bool start()
        {
            m_Active = true;
            m_FirstBreath = true;
            m_PressureLimited = false;
            m_Pinsp = PINSP_START;
            calculateTargets();
            return true;
        }

        public void sleep()
        {
            m_Active = false;
        }

        public bool beginInspiration()
        {
            if (!m_Active)
                return false;
            calculateTargets();
            adaptPinsp();
            return true;
        }

        public bool getControl_PressureLimited() { return m_PressureLimited; }

        public float getControl_Rate() { return m_Rate; }

        public float getControl_I2E() { return m_I2E; }

        public float getControl_Pinsp() { return m_Pinsp; }

        public float getControl_VTarget() { return m_VTarget; }

        public void setParam_Plimit(float value)
        {
            m_Plimit = value;
        }

        public void setParam_MinVol(float value)
        {
            m_MinVolPercent = value;
        }

        public float getOutput(iasv_output id)
        {
            switch (id)
            {
                case iasv_output.IASV_RR: return m_Rate;
                case iasv_output.IASV_ITOE: return m_I2E;
                case iasv_output.IASV_PINSP: return m_Pinsp;
                case iasv_output.IASV_VTARGET: return m_VTarget;
                case iasv_output.IASV_MV_TARGET: return m_MVTarget;
                case iasv_output.IASV_TITARGET: return m_Ti;
                case iasv_output.IASV_PEEP: return m_Peep;
                case iasv_output.IASV_FIO2: return m_Patient.FiO2;
                case iasv_output.IASV_P_MV: return m_MinVolPercent;
                case iasv_output.IASV_ALRM_PLIM: return m_PressureLimited ? 1f : 0f;
                case iasv_output.IASV_MV_CTRL_STATE: return m_Active ? 1f : 0f;
                case iasv_output.IASV_MV_IS_SPONT:
                case iasv_output.IASV_CO2_IS_SPONT: return spontaneousShare() > 0.5f ? 1f : 0f;
                case iasv_output.IASV_RR_TARGET: return m_RateTarget;
                case iasv_output._IASV_P_LIMIT: return m_Plimit;
                case iasv_output.IASV_O2_UPPER_THREASHOLD: return 98f;
                case iasv_output.IASV_O2_LOWER_THREASHOLD: return 93f;
                case iasv_output.IASV_CO2_UPPER_THREASHOLD: return 45f;
                case iasv_output.IASV_CO2_LOWER_THREASHOLD: return 35f;
                case iasv_output.IASV_CO2_SPONT_UPPER_THREASHOLD: return 50f;
                case iasv_output.IASV_CO2_SPONT_LOWER_THREASHOLD: return 30f;
                default: return 0f;
            }
        }

        // Members of IIASVController that the program never calls: the plainest body.
        public short isPeepAutoAllowed(short ards, short copd, short braininj)
        {
            return 0;
        }

        public IEnumerable<IASV_Threshold_CO2> GetEnum_Thresholds_CO2(float co2Shift)
        {
            yield break;
        }

        public IEnumerable<IASV_Threshold_O2> GetEnum_Thresholds_O2(float o2Shift)
        {
            yield break;
        }

        public IEnumerable<IASV_Treatment> GetEnum_Previous_inc()
        {
            yield break;
        }

        public IEnumerable<IASV_Treatment> GetEnum_Previous_dec()
        {
            yield break;
        }

        //  ==============================================
        //              Internal Functions
        //  ==============================================

        private void calculateTargets()
        {
            float ibw = m_Patient.getIBW();
            VentilatorSimulation sim = m_Patient.Simulation;
            float rcExp = 0f;
            if (sim != null)
            {
                m_Peep = sim.PEEPSetting;
                rcExp = sim.getMeasured_RCExp() / 1000f;
            }
            if (rcExp <= 0.05f)
                rcExp = 0.6f;
            rcExp = Math.Min(3f, Math.Max(0.1f, rcExp));

            m_MVTarget = m_MinVolPercent / 100f * 0.1f * ibw;
            float vd = DeadSpace / 1000f;

            // Otis: the rate of least work for the alveolar ventilation, iterated as VA = MV - f * VD
            float f = 15f;
            for (int i = 0; i < 8; i++)
            {
                float va = Math.Max(0.2f * m_MVTarget, m_MVTarget - f * vd);
                f = ((float)Math.Sqrt(1f + 2f * OTIS_A * rcExp * va / vd) - 1f) / (OTIS_A * rcExp);
            }

            // protection limits (as the ASV graph shows them)
            float minInspT = Math.Max(0.5f, rcExp);
            float minExpT = Math.Max(0.5f, 2f * rcExp);
            float lowerRate = ibw >= 60 ? 10 : ibw >= 40 ? 12 : ibw >= 30 ? 14 : 15;
            float fMin = (float)Math.Round(0.5f * lowerRate);
            float fMax = Math.Max(fMin, Math.Min(60f, 60f / (minInspT + minExpT)));
            float vMin = Math.Max(4.4f * ibw, 20f);
            float vMax = 15f * ibw;

            f = Math.Min(fMax, Math.Max(fMin, f));
            float vt = Math.Min(vMax, Math.Max(vMin, 1000f * m_MVTarget / f));
            f = Math.Min(fMax, Math.Max(fMin, 1000f * m_MVTarget / vt));
            m_RateTarget = f;
            m_Rate = f;
            m_VTarget = vt;

            float period = 60f / f;
            float ti = Math.Min(2f, Math.Max(minInspT, period / 3f));
            if (period - ti < minExpT)
                ti = Math.Max(0.3f, period - minExpT);
            m_Ti = ti;
            m_I2E = ti / Math.Max(0.1f, period - ti);
        }

        private void adaptPinsp()
        {
            float pinspMax = Math.Max(PINSP_MIN, m_Plimit - m_Peep);
            VentilatorSimulation sim = m_Patient.Simulation;
            float vt = sim != null ? sim.getMeasured_Vte() : 0f;
            if (m_FirstBreath || vt <= 0f)
            {
                m_FirstBreath = false;
                m_Pinsp = Math.Min(pinspMax, Math.Max(PINSP_MIN, m_Pinsp));
                m_PressureLimited = m_Pinsp >= pinspMax;
                return;
            }
            float vp = sim.getMeasured_VPRatio();
            if (vp <= 1f)
                vp = Math.Max(1f, sim.getCompliance());
            float step = 0.5f * (m_VTarget - vt) / vp;
            step = Math.Min(PINSP_STEP_MAX, Math.Max(-PINSP_STEP_MAX, step));
            m_Pinsp = Math.Min(pinspMax, Math.Max(PINSP_MIN, m_Pinsp + step));
            m_PressureLimited = m_Pinsp >= pinspMax && vt < m_VTarget;
        }

        private float spontaneousShare()
        {
            VentilatorSimulation sim = m_Patient.Simulation;
            if (sim == null)
                return 0f;
            float total = sim.getMonitoringValue(mdl_outNum_full_set.MDL_O_F_TOTAL);
            float spont = sim.getMonitoringValue(mdl_outNum_full_set.MDL_O_F_SPONT);
            return total > 0f && spont >= 0f ? spont / total : 0f;
        }
    }
}
