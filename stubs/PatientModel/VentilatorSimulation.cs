/*
 * Stand-in replacement of the maker's patient model, which is not in the source.
 * The pneumatics and the lung, run by VentModel every 20 ms through Interval(flags, pressure, flow):
 * the ventilator is a pressure source (target `pressure`) whose inspiratory flow is limited to
 * `flow` (so a flow target with a high pressure gives volume control), the valve is shut during
 * holds. The lung is one compartment: Paw - Palv = R * flow, Palv = V / C - Pmus (V above the
 * relaxed volume). It writes every sample (writeCurveData) and, at the start of each breath, the
 * measurements of the breath before (writePerBreathData, 88 values of mdl_outNum_full_set, and the
 * targets of the patient's ASVController).
 * Units: pressures mbar, flow ml/s inside (curve in l/min), volumes ml, times s, PCO2 mmHg, FCO2 %.
 */
using System;
using System.Collections.Generic;
using Ventilator;

namespace VentBackend
{
    public class VentilatorSimulation : IVentilatorParameters
    {
        private const int MS_INTERVAL = DeviceConstants.MS_SYSTEM_INTERRUPT;
        private const float DT = MS_INTERVAL / 1000f;
        private const int BREATH_WINDOW = 8;// breaths averaged for rates and minute volumes
        private const float INVALID = -1.0e+6f;

        private readonly PatientModel m_Patient;
        private readonly IVentilatorParameterDataSink m_Sink;
        private readonly float[] m_Values = new float[(int)mdl_outNum_full_set.MDL_O_FULLSET_NUM];
        private readonly float[] m_AsvOutput;

        // instantaneous signals
        private float m_Volume;        // lung volume above relaxed volume
        private float m_CurveVolume;   // flow integral since the start of the breath
        private float m_Flow;          // ml/s, + into the patient
        private float m_Paw, m_Palv, m_Peso, m_Ptp;
        private float m_PCO2, m_FCO2;
        private float m_SetPeep;
        private bool m_Insp;

        // capnogram of the running expiration
        private float m_ExpVolume;
        private float m_InspVolume;

        // the running breath
        private bool m_BreathActive;
        private bool m_Skip;
        private float m_Time, m_Ti, m_Ppeak, m_PawSum, m_Vti, m_Vte, m_PeakFlowI, m_PeakFlowE;
        private float m_PalvEOI = float.NaN, m_PtpEOI, m_CO2Out, m_MusclePTP, m_MuscleWork;
        private readonly float[] m_PawRing = new float[5];
        private int m_PawRingIndex;
        private TriggerType m_BreathTrigger;
        private bool m_BreathVolumeControlled;
        private float m_BreathPinspOrVt, m_P0;
        private readonly double[] m_Lsf = new double[6];// n, FF, FV, VV, FY, VY
        private readonly double[] m_Rc = new double[5]; // n, x, y, xx, xy
        private readonly List<float> m_CapVolume = new List<float>();
        private readonly List<float> m_CapPCO2 = new List<float>();

        // history of finished breaths
        private readonly Queue<float[]> m_History = new Queue<float[]>();// duration, Vte, spont, CO2 ml
        private float m_LastVti, m_LastVte, m_LastPpeak, m_LastRinsp, m_LastC, m_LastRCexp, m_LastVP;
        private float m_LastSpontVte = INVALID;

        public VentilatorSimulation(PatientModel patient, IVentilatorParameterDataSink sink)
        {
            m_Patient = patient;
            m_Patient.Simulation = this;
            m_Sink = sink;
            int asvCount = 0;
            foreach (int v in Enum.GetValues(typeof(ASV_Output_Data)))
                asvCount = Math.Max(asvCount, v + 1);
            m_AsvOutput = new float[asvCount];
            for (int i = 0; i < m_Values.Length; i++)
                m_Values[i] = INVALID;
            // the blood gases are the patient's own from the start, before the first breath
            m_Values[(int)mdl_outNum_full_set.MDL_O_PAO2] = m_Patient.PaO2;
            m_Values[(int)mdl_outNum_full_set.MDL_O_PACO2] = m_Patient.PaCO2;
            fillAsvOutput();
            m_Sink.writePerBreathData(TriggerType.VOID, (float[])m_Values.Clone(), (float[])m_AsvOutput.Clone());
            m_SetPeep = 0f;
            m_Volume = m_Patient.Compliance * m_SetPeep;
            m_LastC = m_Patient.Compliance;
            m_LastRinsp = m_Patient.ResistanceInsp * 1000f;
            m_LastRCexp = m_Patient.ResistanceExp * m_Patient.Compliance;
        }

        //  ==============================================
        //              IVentilatorParameters
        //  ==============================================

        public void Interval(uint flags, float pressure, float flow)
        {
            if ((flags & VentFlags.EVENT_INIT) != 0)
            {
                m_BreathActive = false;
                m_Patient.ResetCycle();
            }
            else if ((flags & VentFlags.EVENT_CYCLE) != 0)
            {
                if (m_BreathActive && !m_Skip)
                    finishBreath();
                startBreath();
            }

            m_Patient.Advance(MS_INTERVAL);
            stepLung(flags, pressure, flow);
            stepGas();
            measure(flags, pressure);
            m_Sink.writeCurveData(flags, m_Paw, m_Peso, m_Ptp, m_Flow * 0.06f, m_CurveVolume, m_PCO2, m_FCO2);
        }

        public float getMonitoringValue(mdl_outNum_full_set index)
        {
            return m_Values[(int)index];
        }

        public float getVolume() { return m_CurveVolume; }

        /// <summary>Airway flow, l/min.</summary>
        public float getFlow() { return m_Flow * 0.06f; }

        public float getFlow_ml_per_sec() { return m_Flow; }

        public float getPaw() { return m_Paw; }

        /// <summary>PCO2 at the airway opening, mmHg.</summary>
        public float getPCO2() { return m_PCO2; }

        /// <summary>CO2 fraction at the airway opening, %.</summary>
        public float getFCO2() { return m_FCO2; }

        /// <summary>Vti per inspiratory pressure above PEEP of the last breath, ml/mbar.</summary>
        public float getMeasured_VPRatio() { return m_LastVP; }

        public float getPpeak() { return m_LastPpeak; }

        /// <summary>Measured inspiratory resistance, mbar/(l/s).</summary>
        public float getResistance() { return m_LastRinsp; }

        /// <summary>Measured compliance, ml/mbar.</summary>
        public float getCompliance() { return m_LastC; }

        public float getMeasured_Vti() { return m_LastVti; }

        public float getMeasured_Vte() { return m_LastVte; }

        public float getLast_Vte() { return m_LastVte; }

        /// <summary>Measured expiratory time constant in ms (VentModel takes 10 x this as ms).</summary>
        public float getMeasured_RCExp() { return m_LastRCexp * 1000f; }

        /// <summary>The PEEP that VentModel set last (setPEEP), mbar.</summary>
        public float PEEPSetting { get { return m_SetPeep; } }

        public void setPEEP(float value)
        {
            m_SetPeep = value;
        }

        //  ==============================================
        //              Internal Functions
        //  ==============================================

        private void stepLung(uint flags, float pressure, float flowLimit)
        {
            float C = m_Patient.Compliance;
            float E = 1f / C;
            float pmus = m_Patient.MusclePressure;
            float v0 = m_Volume;
            float f;
            if ((flags & (VentFlags.PHASE_HOLD_INSP | VentFlags.PHASE_HOLD_EXP)) != 0)
            {
                f = 0f;
                m_Palv = v0 * E - pmus;
                m_Paw = m_Palv;
            }
            else
            {
                // exact step of dV/dt = (P + Pmus - V/C) / R, inspiratory or expiratory resistance
                float R = m_Patient.ResistanceInsp;
                float v1 = stepVolume(v0, pressure + pmus, R, C);
                if (v1 < v0)
                {
                    R = m_Patient.ResistanceExp;
                    v1 = stepVolume(v0, pressure + pmus, R, C);
                }
                if ((v1 - v0) / DT > flowLimit)
                {
                    f = Math.Max(0f, flowLimit);
                    m_Volume = v0 + f * DT;
                    m_Palv = m_Volume * E - pmus;
                    m_Paw = m_Palv + m_Patient.ResistanceInsp * f;
                }
                else
                {
                    m_Volume = v1;
                    m_Palv = m_Volume * E - pmus;
                    f = (pressure - m_Palv) / R;
                    m_Paw = pressure;
                }
            }
            m_CurveVolume += (m_Volume - v0);
            m_Flow = f;
            m_Peso = m_Volume * E * m_Patient.ChestWallFraction - pmus;
            m_Ptp = m_Palv - m_Peso;
            float dV = m_Volume - v0;
            if (dV > 0f)
                m_InspVolume += dV;
            else
                m_ExpVolume -= dV;
        }

        private static float stepVolume(float v0, float pDrive, float R, float C)
        {
            float vEq = C * pDrive;
            return vEq + (v0 - vEq) * (float)Math.Exp(-DT / (R * C));
        }

        // capnogram: exhaled gas is dead-space gas first, then alveolar gas with a slight phase III slope
        private void stepGas()
        {
            float dV = m_Flow * DT;
            float vd = m_Patient.DeadSpace;
            if (m_Flow > 0f)
            {
                if (m_InspVolume > 0.3f * vd)
                    m_ExpVolume = 0f;
                m_PCO2 = 0f;
            }
            else
            {
                if (m_ExpVolume > 0f)
                    m_InspVolume = 0f;
                float washout = 1f / (1f + (float)Math.Exp(-(m_ExpVolume - vd) / (0.12f * vd)));
                float phase3 = 0.94f + 0.06f * (1f - (float)Math.Exp(-Math.Max(0f, m_ExpVolume - vd) / 250f));
                if (m_Flow < -1f)
                    m_PCO2 = m_Patient.PACO2 * washout * phase3;
            }
            m_FCO2 = 100f * m_PCO2 / 713f;
            float co2 = m_Flow < 0f ? -dV * m_FCO2 / 100f : 0f;
            m_CO2Out += co2;
            m_Patient.ExchangeCO2(MS_INTERVAL, co2);
        }

        private void startBreath()
        {
            m_BreathActive = true;
            m_Skip = false;
            m_Time = m_Ti = m_Ppeak = m_PawSum = m_Vti = m_Vte = m_PeakFlowI = m_PeakFlowE = 0f;
            m_CO2Out = m_MusclePTP = m_MuscleWork = 0f;
            m_PalvEOI = float.NaN;
            m_CurveVolume = 0f;
            m_P0 = m_Palv;
            m_BreathTrigger = m_Patient.LastTrigger;
            m_BreathVolumeControlled = m_Patient.LastVolumeControlled;
            m_BreathPinspOrVt = m_Patient.LastPinspOrVt;
            Array.Clear(m_Lsf, 0, m_Lsf.Length);
            Array.Clear(m_Rc, 0, m_Rc.Length);
            m_CapVolume.Clear();
            m_CapPCO2.Clear();
            m_Insp = true;
        }

        private void measure(uint flags, float pressure)
        {
            if (!m_BreathActive)
                return;
            if ((flags & VentFlags.PHASE_SUSPEND_APNEA) != 0)// PV tool and holds: no breath measurement
                m_Skip = true;
            bool insp = (flags & VentFlags.PHASE_INSP) != 0;
            if (m_Insp && !insp)
            {
                m_PalvEOI = m_Palv;
                m_PtpEOI = m_Ptp;
            }
            m_Insp = insp;
            m_Time += DT;
            if (insp)
                m_Ti += DT;
            m_Ppeak = Math.Max(m_Ppeak, m_Paw);
            m_PawSum += m_Paw;
            m_PawRing[m_PawRingIndex] = m_Paw;
            m_PawRingIndex = (m_PawRingIndex + 1) % m_PawRing.Length;
            float dV = m_Flow * DT;
            if (dV > 0f) m_Vti += dV; else m_Vte -= dV;
            m_PeakFlowI = Math.Max(m_PeakFlowI, m_Flow);
            m_PeakFlowE = Math.Max(m_PeakFlowE, -m_Flow);
            float pmus = m_Patient.MusclePressure;
            m_MusclePTP += pmus * DT;
            if (dV > 0f)
                m_MuscleWork += pmus * dV;

            if (insp)
            {
                // least squares fit Paw - P0 = R * F + V / C over the inspiration (P0: alveolar pressure at its start)
                double F = m_Flow / 1000.0, V = m_CurveVolume, Y = m_Paw - m_P0;
                double[] a = m_Lsf;
                a[0] += 1; a[1] += F * F; a[2] += F * V; a[3] += V * V; a[4] += F * Y; a[5] += V * Y;
            }
            else
            {
                if (m_Flow < -20f && m_Time - m_Ti > 0.1f)
                {
                    // passive expiration: volume = V_end + RC * (-flow)
                    double x = -m_Flow, y = m_CurveVolume;
                    m_Rc[0] += 1; m_Rc[1] += x; m_Rc[2] += y; m_Rc[3] += x * x; m_Rc[4] += x * y;
                }
                if (m_Flow < 0f)
                {
                    m_CapVolume.Add(m_ExpVolume);
                    m_CapPCO2.Add(m_PCO2);
                }
            }
        }

        private void finishBreath()
        {
            float C0 = m_Patient.Compliance;
            float ibw = m_Patient.IBW;
            float te = Math.Max(DT, m_Time - m_Ti);
            float ti = Math.Max(DT, m_Ti);
            float peep = average(m_PawRing);
            float palvEE = m_Palv;
            float palvEOI = float.IsNaN(m_PalvEOI) ? m_Palv : m_PalvEOI;
            float ptpEOI = float.IsNaN(m_PalvEOI) ? m_Ptp : m_PtpEOI;
            TriggerType trigger = m_Patient.LastTrigger;

            // resistance and compliance: least squares fit, model values when it is not determined
            float rinsp = m_Patient.ResistanceInsp * 1000f, cstat = C0;
            double[] a = m_Lsf;
            double det = a[1] * a[3] - a[2] * a[2];
            if (a[0] >= 5 && Math.Abs(det) > 1e-9 * a[1] * a[3])
            {
                double r = (a[4] * a[3] - a[2] * a[5]) / det;
                double e = (a[1] * a[5] - a[2] * a[4]) / det;
                if (r > 0.5 && r < 500 && e > 1e-3)
                {
                    rinsp = (float)r;
                    cstat = (float)(1.0 / e);
                }
            }
            float rcExp = m_Patient.ResistanceExp * C0;
            double n = m_Rc[0], den = n * m_Rc[3] - m_Rc[1] * m_Rc[1];
            if (n >= 3 && den > 1e-6)
            {
                double slope = (n * m_Rc[4] - m_Rc[1] * m_Rc[2]) / den;
                if (slope > 0.01 && slope < 20)
                    rcExp = (float)slope;
            }
            float pplat = palvEOI;
            float vt = m_Vte;

            // capnogram: end-tidal, Fowler dead space (half of end-tidal), phase III slope
            float etco2 = 0f, vdaw = m_Patient.DeadSpace, slope3 = 0f;
            for (int i = 0; i < m_CapPCO2.Count; i++)
                etco2 = Math.Max(etco2, m_CapPCO2[i]);
            for (int i = 0; i < m_CapPCO2.Count; i++)
                if (m_CapPCO2[i] >= 0.5f * etco2 && etco2 > 0f) { vdaw = m_CapVolume[i]; break; }
            int half = m_CapPCO2.Count / 2;
            if (m_CapPCO2.Count > 4 && m_CapVolume[m_CapVolume.Count - 1] - m_CapVolume[half] > 1f)
                slope3 = 100f / 713f * (m_CapPCO2[m_CapPCO2.Count - 1] - m_CapPCO2[half]) / ((m_CapVolume[m_CapVolume.Count - 1] - m_CapVolume[half]) / 1000f);

            bool spont = m_BreathTrigger == TriggerType.PATIENT_SUPPORT || m_BreathTrigger == TriggerType.PATIENT_SUPPORT_HIGH;
            m_History.Enqueue(new float[] { m_Time, m_Vte, spont ? 1f : 0f, m_CO2Out });
            while (m_History.Count > BREATH_WINDOW)
                m_History.Dequeue();
            float sumT = 0f, sumV = 0f, sumVs = 0f, sumCO2 = 0f, nSpont = 0f;
            foreach (float[] h in m_History)
            {
                sumT += h[0]; sumV += h[1]; sumCO2 += h[3];
                if (h[2] > 0f) { nSpont += 1f; sumVs += h[1]; }
            }
            float fTotal = 60f * m_History.Count / sumT;
            float fSpont = 60f * nSpont / sumT;
            float mv = 0.06f * sumV / sumT;           // l/min
            float mvSpont = 0.06f * sumVs / sumT;
            float vco2 = 60f * sumCO2 / sumT;         // ml/min
            float vd = m_Patient.DeadSpace;
            if (spont)
                m_LastSpontVte = vt;
            float pinsp = m_BreathVolumeControlled ? pplat - m_SetPeep : m_BreathPinspOrVt;
            float spo2 = m_Patient.SpO2;

            m_LastVti = m_Vti; m_LastVte = m_Vte; m_LastPpeak = m_Ppeak;
            m_LastRinsp = rinsp; m_LastC = cstat; m_LastRCexp = rcExp;
            m_LastVP = m_Vti / Math.Max(1f, pinsp);

            float[] o = m_Values;
            set(o, mdl_outNum_full_set.MDL_O_ETCO2, etco2);
            set(o, mdl_outNum_full_set.MDL_O_SPO2, spo2);
            set(o, mdl_outNum_full_set.MDL_O_R_RES, 1000f * rcExp / cstat);
            set(o, mdl_outNum_full_set.MDL_O_R_INSP, rinsp);
            set(o, mdl_outNum_full_set.MDL_O_C, cstat);
            set(o, mdl_outNum_full_set.MDL_O_PAO2, m_Patient.PaO2);
            set(o, mdl_outNum_full_set.MDL_O_PACO2, m_Patient.PaCO2);
            set(o, mdl_outNum_full_set.MDL_O_NXT_RR, m_Patient.SpontaneousRate);
            set(o, mdl_outNum_full_set.MDL_O_VDS_OUT, vdaw);
            set(o, mdl_outNum_full_set.MDL_O_VT_P_IBW, vt / ibw);
            set(o, mdl_outNum_full_set.MDL_O_PMAX, m_Ppeak);
            set(o, mdl_outNum_full_set.MDL_O_INTR_PEEP, Math.Max(0f, palvEE - m_SetPeep));
            set(o, mdl_outNum_full_set.MLD_O_BSPONT, spont ? 1f : 0f);
            set(o, mdl_outNum_full_set.MDL_O_ITOE_SPONT, ti / te);
            set(o, mdl_outNum_full_set.MDL_O_HLI_OUT, hli());
            set(o, mdl_outNum_full_set.MDL_O_PULSE_OUT, m_Patient.Pulse);
            set(o, mdl_outNum_full_set.MDL_O_CPT_NO, 0f);
            set(o, mdl_outNum_full_set.MDL_O_P_TRANSPULMONARY, m_MusclePTP);
            set(o, mdl_outNum_full_set.MDL_O_ALV_GLOB, 0f);
            set(o, mdl_outNum_full_set.MDL_O_F_TOTAL, fTotal);
            set(o, mdl_outNum_full_set.MDL_O_F_SPONT, fSpont);
            set(o, mdl_outNum_full_set.MDL_O_F_CONTROL, fTotal - fSpont);
            set(o, mdl_outNum_full_set.MDL_O_RR_TOTAL, fTotal);
            set(o, mdl_outNum_full_set.MDL_O_RR_SPONT, fSpont);
            set(o, mdl_outNum_full_set.MDL_O_RC_EXP, rcExp);
            set(o, mdl_outNum_full_set.MDL_O_RC_INSP, rinsp * cstat / 1000f);
            set(o, mdl_outNum_full_set.MDL_O_VT, vt);
            set(o, mdl_outNum_full_set.MDL_O_MV, mv);
            set(o, mdl_outNum_full_set.MDL_O_VLEAK, 0f);
            set(o, mdl_outNum_full_set.MDL_O_P_LEAK, 0f);
            set(o, mdl_outNum_full_set.MDL_O_MV_LEAK, 0f);
            set(o, mdl_outNum_full_set.MDL_O_V_EXP_MIN, mv);
            set(o, mdl_outNum_full_set.MDL_O_V_EXP_MIN_S, mvSpont);
            set(o, mdl_outNum_full_set.MDL_O_ALV_VENT, Math.Max(0f, mv - 0.001f * vd * fTotal));
            set(o, mdl_outNum_full_set.MDL_O_OXYGEN, m_Patient.FiO2);
            set(o, mdl_outNum_full_set.MDL_O_P_PLAT, pplat);
            set(o, mdl_outNum_full_set.MDL_O_ASV_VP, m_LastVP);
            set(o, mdl_outNum_full_set.MDL_O_VT_MEAN, sumV / m_History.Count);
            set(o, mdl_outNum_full_set.MDL_O_MN_SP_V, nSpont > 0f ? sumVs / nSpont : 0f);
            set(o, mdl_outNum_full_set.MDL_O_ALV_V, Math.Max(0f, vt - vd));
            set(o, mdl_outNum_full_set.MDL_O_CO2_ELIM, vco2);
            set(o, mdl_outNum_full_set.MDL_O_CO2_SLOPE, slope3);
            set(o, mdl_outNum_full_set.MDL_O_VDS_IBW, vdaw / ibw);
            set(o, mdl_outNum_full_set.MDL_O_VDS_PER_VTE, vt > 0f ? 100f * vdaw / vt : 0f);
            set(o, mdl_outNum_full_set.MDL_O_F_MX_INSP, m_PeakFlowI * 0.06f);
            set(o, mdl_outNum_full_set.MDL_O_F_MX_EXP, m_PeakFlowE * 0.06f);
            set(o, mdl_outNum_full_set.MDL_O_P_MEAN, m_PawSum * DT / m_Time);
            set(o, mdl_outNum_full_set.MDL_O_HLI_QI, 100f);
            set(o, mdl_outNum_full_set.MDL_O_SPO2_QI, 100f);
            set(o, mdl_outNum_full_set.MDL_O_CO2_QI, 100f);
            set(o, mdl_outNum_full_set.MDL_O_PULSE_QI, 100f);
            set(o, mdl_outNum_full_set.MDL_O_SPO2_FIO2, spo2 / Math.Max(0.21f, m_Patient.FiO2 / 100f));
            set(o, mdl_outNum_full_set.MDL_O_V_INSP_CO2, 0f);
            set(o, mdl_outNum_full_set.MDL_O_V_EXP_CO2, m_CO2Out);
            set(o, mdl_outNum_full_set.MDL_O_GENDER, m_Patient.Gender);
            set(o, mdl_outNum_full_set.MDL_O_HEIGHT, m_Patient.Height_cm);
            set(o, mdl_outNum_full_set.MDL_O_P_TP_I, ptpEOI);
            set(o, mdl_outNum_full_set.MDL_O_P_TP_E, m_Ptp);
            set(o, mdl_outNum_full_set.MDL_O_RSB_MONI, vt > 0f ? fTotal / (vt / 1000f) : 0f);
            set(o, mdl_outNum_full_set.MDL_O_P01, m_Patient.P01);
            set(o, mdl_outNum_full_set.MDL_O_VT_MANUAL, INVALID);
            set(o, mdl_outNum_full_set.MDL_O_I, ti >= te ? ti / te : 1f);
            set(o, mdl_outNum_full_set.MDL_O_E, ti >= te ? 1f : te / ti);
            set(o, mdl_outNum_full_set.MDL_O_T_EXP, te);
            set(o, mdl_outNum_full_set.MDL_O_T_INSP, ti);
            set(o, mdl_outNum_full_set.MDL_O_WOB, m_Vti > 1f ? 0.1f * m_MuscleWork / m_Vti : 0f);// J/l
            set(o, mdl_outNum_full_set.MDL_O_IBW, ibw);
            set(o, mdl_outNum_full_set.MDL_SCEN_SPEED_FACTOR, m_Patient.ScenarioSpeedFactor);
            set(o, mdl_outNum_full_set.MDL_O_SCRIPT_TIME, m_Patient.getScenarioTime());
            set(o, mdl_outNum_full_set.MDL_O_PTP, ptpEOI - m_Ptp);
            set(o, mdl_outNum_full_set.FetCO2, 100f * etco2 / 713f);
            set(o, mdl_outNum_full_set.Pinsp, pinsp);
            set(o, mdl_outNum_full_set.VTESpont, m_LastSpontVte);
            set(o, mdl_outNum_full_set.PEEP, peep);
            set(o, mdl_outNum_full_set.Cstat, cstat);
            set(o, mdl_outNum_full_set.VDaw, vdaw);
            set(o, mdl_outNum_full_set.ViCO2, 0f);
            set(o, mdl_outNum_full_set.CO2Flow, vco2);
            set(o, mdl_outNum_full_set.PI, 3f * Math.Min(1f, spo2 / 95f));
            set(o, mdl_outNum_full_set.PVI, hli());
            set(o, mdl_outNum_full_set.SpCO, 1f);
            set(o, mdl_outNum_full_set.SpMet, 0.8f);
            set(o, mdl_outNum_full_set.SpHb, 15f);
            set(o, mdl_outNum_full_set.SpOC, 1.34f * 15f * spo2 / 100f + 0.003f * m_Patient.PaO2);
            set(o, mdl_outNum_full_set.VTE, vt);
            set(o, mdl_outNum_full_set.I_2_E, ti / te);
            set(o, mdl_outNum_full_set.Fspont_2_Ftotal, fTotal > 0f ? 100f * fSpont / fTotal : 0f);
            set(o, mdl_outNum_full_set.PressureHighCuff, 25f);

            fillAsvOutput();
            m_Sink.writePerBreathData(trigger, (float[])m_Values.Clone(), (float[])m_AsvOutput.Clone());
        }

        private void fillAsvOutput()
        {
            ASVController asv = m_Patient.ASV;
            bool active = asv != null && asv.IsActive;
            setAsv(ASV_Output_Data.DEAD_SPACE_VOLUME, active ? asv.DeadSpace : INVALID);
            setAsv(ASV_Output_Data.LOW_MIN_VOLUME_FLOW, active ? asv.LowMinuteVolume : INVALID);
            setAsv(ASV_Output_Data.MAX_PINSP_DURING_BREATH, active ? asv.getControl_Pinsp() : INVALID);
            setAsv(ASV_Output_Data.TARGET_CAL_VOLUME, active ? asv.getControl_VTarget() : INVALID);
            setAsv(ASV_Output_Data.TARGET_CAL_MINUTE_VOLUME, active ? asv.getOutput(iasv_output.IASV_MV_TARGET) * 1000f : INVALID);
            setAsv(ASV_Output_Data.RATE, active ? asv.getOutput(iasv_output.IASV_RR_TARGET) : INVALID);
        }

        private void setAsv(ASV_Output_Data id, float value)
        {
            m_AsvOutput[(int)id] = value;
        }

        private static void set(float[] o, mdl_outNum_full_set id, float value)
        {
            o[(int)id] = (float.IsNaN(value) || float.IsInfinity(value)) ? INVALID : value;
        }

        // pleth variability grows with the airway pressure swing
        private float hli()
        {
            return Math.Min(40f, 8f + 0.5f * Math.Max(0f, m_Ppeak - average(m_PawRing)));
        }

        private static float average(float[] values)
        {
            float sum = 0f;
            foreach (float v in values)
                sum += v;
            return sum / values.Length;
        }
    }
}
