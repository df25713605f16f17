/*
 * Holds every ventilator setting in one array indexed by ModeControlID and keeps their ranges,
 * alarm limits and derived display values consistent with each other. Nested Cp* classes change
 * how single controls behave, mostly through _reloadDynamicLimits, which rebuilds a control's
 * bounds from sibling values such as rate, TI, I:E, pause, VT and peak flow. A preset (virtual)
 * mode lets a new mode be previewed: each control runs BeginPreset, values are carried over from
 * the running mode, and then each control runs FinalizePreset. Activating a mode calls
 * ActivateMode on the controls and starts the ventilator. Change handlers registered in the
 * constructor reload dependent limits, refresh info values, push apnea and alarm settings to the
 * monitor, and switch to or from backup ventilation on apnea alarms.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using VentBackend;

public class ParameterLogic : IVentilatorSettings, IPatientModelAutoset
{
    /// <summary>
    /// Sentinel for a number that is missing or invalid. updateInfoParams seeds every info value
    /// with it, and both Ti helpers near the end return it when an input is invalid.
    /// </summary>
    private const float kInvalidValue = -1000000.0f;
    /// <summary>
    /// Any float below this threshold counts as invalid. It sits 10 above kInvalidValue, so the
    /// sentinel itself always tests as invalid in the comparisons the Ti helpers make.
    /// </summary>
    private const float kMinimumValid = -999990.0f;

    /// <summary>
    /// Holds one slot per ModeControlID. Startup controls fill [_FIRST, _STARTUP_COUNT) and mode
    /// controls fill [_STARTUP_COUNT, _COUNT); most loops in this class walk only the second range.
    /// Both VentilationMode views read this same array.
    /// </summary>
    protected ControlledParameter[] m_Controls;
    /// <summary>
    /// View over m_Controls that only returns controls in the preset state. Its ModeID is the mode
    /// being previewed, and it equals m_activeMode.ModeID when no preview is pending.
    /// </summary>
    private VentilationMode m_presetMode;

    /// <summary>
    /// Startup controls listed for the event log: gender, the _FIRST control that
    /// getPatientHeightCM reads, IBW and the active mode.
    /// </summary>
    protected static readonly ModeControlID[] STARTUPVALUES_EVENTLOG =
    {
        ModeControlID.GENDER,
        ModeControlID._FIRST,
        ModeControlID.IBW,
        ModeControlID.ACTIVEMODE
    };

    /// <summary>
    /// Read once from the ventilator in the constructor and passed to every ControlsMode, preset
    /// and limit reload. It decides which timing controls take part: TI, I:E, pause, TIP or peak
    /// flow.
    /// </summary>
    private VentConfigTimingPhilosophy m_timingPhilosophy;

    /// <summary>
    /// Pressure settings that make onModeControlChanged re-run checkPressureLimited after a
    /// committed change, once the ventilator is out of standby.
    /// </summary>
    private static ModeControlID[] MCID_AFFECTS_PLIMIT =
    {
        ModeControlID.PCONTROL_MBAR,
        ModeControlID.BACKUP_PCONTROL_MBAR,
        ModeControlID.PEEP_MBAR,
        ModeControlID.PHIGH_APRV_MBAR,
        ModeControlID.PHIGH_DUOPAP_MBAR,
        ModeControlID.PINSP_MBAR,
        ModeControlID.PLOW_APRV_MBAR,
        ModeControlID.PSUPPORT_MBAR,
        ModeControlID.PRESSURE_HIGH_MBAR
    };

    /// <summary>
    /// Derived display values indexed by InfoParameterID. The constructor creates them before its
    /// first updateInfoParams call. updateInfoParams, updateInfoParam_PVManeuverTime and the IBW
    /// handler rewrite them afterwards.
    /// </summary>
    private InfoParameter[] m_InfoParams;

    /// <summary>
    /// Backup-ventilation controls. When IBW changes outside standby, onStartupControlChanged
    /// resets only these to their IBW defaults and reloads their limits, leaving the other running
    /// settings alone.
    /// </summary>
    private static ModeControlID[] BACKUP_CONTROLS =
    {
        ModeControlID.BACKUP_PCONTROL_MBAR,
        ModeControlID.BACKUP_RATE_BPM,
        ModeControlID.BACKUP_TI_SEC,
        ModeControlID.BACKUP_I_2_E,
        ModeControlID.BACKUP_VT_ML
    };

    /// <summary>
    /// Flow bounds for the timing limits. Dividing a volume by QPEAK_MAX gives the shortest
    /// possible flow time and dividing by QPEAK_MIN the longest. QPEAK_MIN is 1000/60, about 16.67,
    /// so a 1000 volume takes 60 s at the slowest flow and about 0.308 s at the fastest.
    /// </summary>
    protected static float QPEAK_MAX = 3250.0f;
    protected static float QPEAK_MIN = 1000.0f / 60.0f;

    /// <summary>
    /// Ventilator model. It supplies the timing philosophy, the machine state and the APV/ASV
    /// controller targets, and it receives mode starts, standby, setting reloads and maneuvers.
    /// </summary>
    protected VentModel m_ventilator;

    /// <summary>
    /// Monitor that receives alarm limit bindings, apnea watchdog settings, alarm set and clear
    /// calls, pressure-limited state and event-log entries.
    /// </summary>
    protected MonitorLogic m_monitor;

    /// <summary>
    /// View over m_Controls that only returns active controls. Its ModeID is the mode the
    /// ventilator runs and is mirrored in the ACTIVEMODE control.
    /// </summary>
    protected VentilationMode m_activeMode;

    /// <summary>
    /// Patient model that turns gender and height into IBW. The constructor hands this object to it
    /// as its IPatientModelAutoset target.
    /// </summary>
    private IPatientModel m_patientModel;

    /// <summary>
    /// Last inverse-ratio state sent to the monitor. checkInverseRatioVentilation compares against
    /// it, so the INVERSE_RATIO alarm is only set or cleared when the state flips.
    /// </summary>
    private bool m_InverseRatioVentilation;
    private bool m_PressureLimited;

    /// <summary>
    /// Nesting depth of IPatientModelAutoset begin and end calls. A parameter refresh fires when
    /// _endUpdate brings it back to zero or below.
    /// </summary>
    private int m_updateCounter;

    // Stand-by operation mode
    protected bool m_standBy;


    //=============================
    // class CpHeight_cm
    //=============================
    protected class CpHeight_cm : ControlledNumberParameter
    {
    }

    //=============================
    // class CpHeight_inch
    //=============================
    protected class CpHeight_inch : ControlledNumberParameter
    {
    }

    //=============================
    // class CpPatient
    //=============================
    protected class CpPatient : ControlledEnumParameter
    {
    }

    //=============================
    // class CpGender
    //=============================
    protected class CpGender : ControlledEnumParameter
    {
    }

    //=============================
    // class CpIBW
    //=============================
    protected class CpIBW : ControlledNumberParameter
    {
    }

    //=============================
    // class CpMode
    //=============================
    protected class CpMode : ControlledEnumParameter
    {
    }

    //=============================
    // class CpLoudness_Control
    //=============================
    protected class CpLoudness_Control : ControlledNumberParameter
    {
        /// <summary>
        /// Fixed 0 to 100 range with no off mode, whatever mode is passed in.
        /// </summary>
        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 0f;
            max = 100f;
            offMode = ControlOffMode.NONE;
        }
    }

    //=============================
    // class CpETS
    //=============================
    protected class CpETS : ControlledNumberParameter
    {
    }

    //=============================
    // class CpOxygen
    //=============================
    protected class CpOxygen : ControlledNumberParameter
    {
    }

    //=============================
    // class CpPasvlimit
    //=============================
    protected class CpPasvlimit : ControlledNumberParameter
    {
        /// <summary>
        /// Keeps Pasvlimit at least 5 above PEEP, so PEEP 8 gives a dynamic minimum of 13. This
        /// mirrors CpPEEP's cap of Pasvlimit minus 5, and onModeControlChanged reloads each control
        /// when the other changes.
        /// </summary>
        public override bool _reloadDynamicLimits(VentConfigTimingPhilosophy vctp, VentModeID mode, bool backup, Range range)
        {
            return range.setDynamicMin(0, m_siblings[(int)ModeControlID.PEEP_MBAR].GetCurrentValueFloat() + 5.0f);
        }
    }

    //=============================
    // class CpPcontrol
    //=============================
    protected class CpPcontrol : ControlledNumberParameter
    {
    }

    //=============================
    // class CpPEEP
    //=============================
    protected class CpPEEP : ControlledNumberParameter
    {
        /// <summary>
        /// In DUOPAP, PEEP gets two maxima. Slot 0 is Phigh DuoPAP's LowerValue, and slot 1 is the
        /// high-pressure alarm limit minus 15, so an alarm limit of 40 allows at most 25. Other
        /// modes cap PEEP at Pasvlimit minus 5.
        /// </summary>
        public override bool _reloadDynamicLimits(VentConfigTimingPhilosophy vctp, VentModeID mode, bool backup, Range range)
        {
            if (mode == VentModeID.DUOPAP)
            {
                bool changed = range.setDynamicMax(0, m_siblings[(int)ModeControlID.PHIGH_DUOPAP_MBAR].LowerValue());
                // Uses |= rather than ||, so the slot 1 setter still runs when slot 0 has already
                // changed the range.
                changed |= range.setDynamicMax(1, m_siblings[(int)ModeControlID.PRESSURE_HIGH_MBAR].GetCurrentValueFloat() - 15.0f);
                return changed;
            }
            else
            {
                float pasvlimit = 0;
                // If Pasvlimit yields no value, slot 0 is left as it was and the method returns
                // false.
                if (TryGetOtherActiveValue(ModeControlID.PASV_LIMIT_MBAR, ref pasvlimit))
                {
                    return range.setDynamicMax(0, pasvlimit - 5.0f);
                }
            }
            return false;
        }
    }

    //=============================
    // class CpPhigh_APRV
    //=============================
    protected class CpPhigh_APRV : ControlledNumberParameter
    {
        /// <summary>
        /// Phigh APRV may not drop below Plow APRV's HigherValue. CpPlow_APRV applies the reverse
        /// cap, and each is reloaded when the other changes.
        /// </summary>
        public override bool _reloadDynamicLimits(VentConfigTimingPhilosophy vctp, VentModeID mode, bool backup, Range range)
        {
            return range.setDynamicMin(0, m_siblings[(int)ModeControlID.PLOW_APRV_MBAR].HigherValue());
        }
    }

    //=============================
    // class CpPhigh_DuoPAP
    //=============================
    protected class CpPhigh_DuoPAP : ControlledNumberParameter
    {
        /// <summary>
        /// Floors Phigh DuoPAP at PEEP's HigherValue. This is the counterpart of CpPEEP's DUOPAP
        /// cap, and a PEEP change reloads this control.
        /// </summary>
        public override bool _reloadDynamicLimits(VentConfigTimingPhilosophy vctp, VentModeID mode, bool backup, Range range)
        {
            return range.setDynamicMin(0, m_siblings[(int)ModeControlID.PEEP_MBAR].HigherValue());
        }
    }

    //=============================
    // class CpPinsp
    //=============================
    protected class CpPinsp : ControlledNumberParameter
    {
    }

    //=============================
    // class CpPlow_APRV
    //=============================
    protected class CpPlow_APRV : ControlledNumberParameter
    {
        /// <summary>
        /// Caps Plow APRV in two slots: Phigh APRV's LowerValue in slot 0 and the high-pressure
        /// alarm limit minus 15 in slot 1. |= makes sure both setters run.
        /// </summary>
        public override bool _reloadDynamicLimits(VentConfigTimingPhilosophy vctp, VentModeID mode, bool backup, Range range)
        {
            bool changed = range.setDynamicMax(0, m_siblings[(int)ModeControlID.PHIGH_APRV_MBAR].LowerValue());
            changed |= range.setDynamicMax(1, m_siblings[(int)ModeControlID.PRESSURE_HIGH_MBAR].GetCurrentValueFloat() - 15.0f);
            return changed;
        }
    }

    //=============================
    // class CpPramp
    //=============================
    protected class CpPramp : ControlledNumberParameter
    {
        /// <summary>
        /// Gives the ramp time two maxima. Slot 0 is fixed at 200 in the listed modes. Slot 1 is a
        /// third of the inspiratory time in milliseconds, taken from THOCH or TI, or else from I:E
        /// and rate.
        /// </summary>
        public override bool _reloadDynamicLimits(VentConfigTimingPhilosophy vctp, VentModeID mode, bool backup, Range range)
        {
            bool changed = false;
            // Modes not listed leave slot 0 as it is; only slot 1 is updated for them.
            switch (mode)
            {
                case VentModeID.SPONT:
                case VentModeID.NIV:
                case VentModeID.ASV:
                case VentModeID.IASV:
                case VentModeID.SIMV:
                case VentModeID.NIV_ST:
                    changed = range.setDynamicMax(0, 200.0f);
                    break;
            }
            // dynmax is seeded with 200 before the lookups. THOCH is tried before TI because of
            // ||, and the I:E path is only used when neither yields a value.
            float dynmax = 200.0f;
            if (TryGetOtherActiveValue(ModeControlID.THOCH_SEC, ref dynmax) || TryGetOtherActiveValue(ModeControlID.TI_SEC, ref dynmax))
            {
                // Seconds times 333.333 gives a third of the time in milliseconds, so TI 1.2 s
                // allows a 400 ms ramp.
                dynmax *= 333.333f;
            }
            else
            {
                if (TryGetOtherActiveValue(ModeControlID.I_2_E, ref dynmax))
                {
                    // A cycle of 60000/rate ms times the inspiratory fraction, divided by 3,
                    // reduces to fraction * 20000 / rate. Rate 15 with I:E control -1 (ratio 1:2,
                    // fraction 1/3) gives about 444 ms.
                    float rate = m_siblings[(int)ModeControlID.RATE_BPM].GetCurrentValueFloat();
                    // A rate of zero or below would divide by zero, so the method returns false
                    // before the division.
                    if (rate <= 0.0f)
                    {
                        return false;
                    }
                    dynmax = CpI_2_E.Control2InspiratoryFraction(dynmax) * 20000.0f / rate;
                }
            }
            // The setter is written before || so it always runs. Written the other way round,
            // short-circuiting would skip it once changed is already true.
            changed = range.setDynamicMax(1, dynmax) || changed;
            return changed;
        }
    }

    //=============================
    // class CpPercent_MinVol
    //=============================
    protected class CpPercent_MinVol : ControlledNumberParameter
    {
    }

    //=============================
    // class CpPsupport
    //=============================
    protected class CpPsupport : ControlledNumberParameter
    {
    }

    //=============================
    // class CpRate
    //=============================
    protected class CpRate : ControlledNumberParameter
    {
        /// <summary>
        /// Sets the allowed rate so that a whole breath fits into the cycle. With backup set, the
        /// BACKUP_ versions of VT, I:E and TI are read instead of the normal ones. Volume modes
        /// switch on the timing philosophy; pressure modes only get a maximum.
        /// </summary>
        public override bool _reloadDynamicLimits(VentConfigTimingPhilosophy vctp, VentModeID mode, bool backup, Range range)
        {
            var backTQ = backup ? ModeControlID.BACKUP_VT_ML : ModeControlID.VT_ML;
            var backI2E = backup ? ModeControlID.BACKUP_I_2_E : ModeControlID.I_2_E;
            var backTI = backup ? ModeControlID.BACKUP_TI_SEC : ModeControlID.TI_SEC;

            var changed = false;
            if (mode.ModeIsVolumeControlled())
            {
                // Both factor helpers return constants (2 and 1), so every delivered-volume term
                // below is twice VT.
                var sigh = Factor_Sigh(m_siblings);
                var tFlowFactor = Factor_FlowPattern(m_siblings);
                switch (vctp)
                {
                    // Flow time is VT times the factors divided by flow. The cycle adds TIP plus
                    // an expiration of 20% of the cycle, held between 0.2 and 0.8 s. Example: VT
                    // 500 and peak flow 60 (1000 after the factor 100/6) give tInsp 1.0 s. With
                    // TIP 0.5 the cycle is max(1.7, 1.875) = 1.875 s, under the 2.3 s ceiling, so
                    // the maximum rate is 60/1.875 = 32.
                    case VentConfigTimingPhilosophy.PEAKFLOW_TIP:
                        float tip = m_siblings[(int)ModeControlID.TIP_SEC].GetCurrentValueFloat();
                        float megaQPeak = m_siblings[(int)ModeControlID.PEAK_FLOW].GetCurrentValueFloat() * 100.0f / 6.0f; // cL/min
                        float tInsp = m_siblings[(int)backTQ].GetCurrentValueFloat() * sigh * tFlowFactor / megaQPeak; // s
                        float cycle = Mathf.Max(tInsp + tip + 0.2f, (tInsp + tip) / 0.8f); // cycle time at rate = 1
                        cycle = Mathf.Min(cycle, tInsp + tip + 0.8f); // cycle time at rate = 1
                        changed = range.setDynamicMax(0, 60.0f / cycle) || changed;
                        break;
                    // The flow share of the cycle is the inspiratory fraction minus the pause
                    // share. Here tmax holds the shortest flow time and tmin the longest. Example:
                    // VT 500 (1000 with factors) gives 0.308 s and 60 s. I:E 1:2 (1/3) with 10%
                    // pause leaves 0.233, so the rate ranges from about 0.23 to 45.5.
                    case VentConfigTimingPhilosophy.I2E_PAUSE:
                        float i2e_fract = CpI_2_E.Control2InspiratoryFraction(m_siblings[(int)backI2E].GetCurrentValueFloat());
                        float tPause = m_siblings[(int)ModeControlID.PLATEAU_PC].GetCurrentValueFloat() / 100.0f;
                        float tinsp = m_siblings[(int)backTQ].GetCurrentValueFloat() * sigh * tFlowFactor;
                        float tmax = Mathf.Max(0.1f, tinsp / QPEAK_MAX);
                        float tmin = tinsp / QPEAK_MIN;
                        // A pause longer than the inspiratory fraction clamps the flow share to 0,
                        // which makes both bounds 0.
                        float ieRatio = Mathf.Max(0.0f, i2e_fract - tPause);
                        changed = range.setDynamicMin(0, 60.0f * ieRatio / tmin) || changed;
                        changed = range.setDynamicMax(0, 60.0f * ieRatio / tmax) || changed;
                        break;
                    // Here cycle_time holds the TI setting and newRate holds a cycle length in
                    // seconds: TI plus 0.2 to 0.8 s of expiration, scaled by the pause. Example:
                    // TI 1.0 with 10% pause gives min(2.0, max(1.333, 1.429)) = 1.429 s, so the
                    // rate is at most 42.
                    default:
                        float cycle_time = m_siblings[(int)backTI].GetCurrentValueFloat();
                        float tpause = m_siblings[(int)ModeControlID.PLATEAU_PC].GetCurrentValueFloat() / 100.0f;
                        var newRate = Mathf.Min((cycle_time + 0.8f)/(1-tpause), Mathf.Max((cycle_time + 0.2f)/(1-tpause), cycle_time / (0.8f - tpause)));
                        changed = range.setDynamicMax(0, 60.0f / newRate) || changed;
                        break;
                }
            }
            else
            {
                // Pressure modes: minT is the shortest allowed cycle, and the maximum rate is
                // 60/minT.
                float minT;
                // With I:E active or preset, inspiration is r times expiration. A 0.2 s minimum
                // expiration gives a cycle of 0.2 + 0.2r, and a 0.1 s minimum inspiration gives
                // 0.1 + 0.1/r. Example: r = 1 gives 0.4 s (150 bpm) and r = 0.5 gives 0.3 s (200
                // bpm).
                if (m_siblings[(int)backI2E].State.IsActiveOrPreset())
                {
                    float i2e_fract = CpI_2_E.Control2Fractional(m_siblings[(int)backI2E].GetCurrentValueFloat());
                    minT = Mathf.Max(0.2f + 0.2f * i2e_fract, 0.1f + 0.1f / i2e_fract);
                }
                else
                {
                    // Without I:E, the shortest cycle is the inspiratory time plus a minimum
                    // expiration.
                    float expMin;
                    if (mode == VentModeID.DUOPAP)
                    {
                        expMin = 0.2f;
                    }
                    else
                    {
                        // The longest cycle comes from the range's own minimum rate. A minimum of
                        // 5 gives 12 s, and 20% of that (2.4 s) is clamped to a 0.8 s expiration;
                        // APVSIMV first caps the cycle at 4 s.
                        float maxT = 60.0f / range.Min;
                        if (mode == VentModeID.APVSIMV || mode == VentModeID.DUOPAP)
                        {
                            maxT = Mathf.Min(4.0f, maxT);
                        }
                        expMin = Mathf.Max(0.2f, Math.Min(0.8f, 0.2f * maxT));
                    }
                    float inspMin;
                    // Uses THOCH when it is active or preset, except in PCMV, which still takes
                    // TI.
                    if (m_siblings[(int)ModeControlID.THOCH_SEC].State.IsActiveOrPreset())
                    {
                        inspMin = m_siblings[(int)ModeControlID.THOCH_SEC].GetCurrentValueFloat();
                        if (mode == VentModeID.PCMV)
                        {
                            inspMin = m_siblings[(int)ModeControlID.TI_SEC].GetCurrentValueFloat();
                        }
                    }
                    else
                    {
                        inspMin = m_siblings[(int)ModeControlID.TI_SEC].GetCurrentValueFloat();
                    }
                    // Example: TI 1.0 with 0.8 s of expiration gives minT 1.8 s, so at most 33.3
                    // bpm.
                    minT = inspMin + expMin;
                }
                changed = range.setDynamicMax(0, 60.0f / minT) || changed;
            }
            return changed;
        }
    }

    //=============================
    // class CpTI
    //=============================
    protected class CpTI : ControlledNumberParameter
    {
        /// <summary>
        /// TI drops out when the mode follows the timing philosophy and that philosophy is
        /// I2E_PAUSE. That is the only case in which CpI_2_E.ControlsMode can return true.
        /// </summary>
        public override bool ControlsMode(VentConfigTimingPhilosophy vctp, VentModeID mode)
        {
            return base.ControlsMode(vctp, mode) && (!mode.RegardTimingPhilosophy() || vctp != VentConfigTimingPhilosophy.I2E_PAUSE);
        }

        /// <summary>
        /// Bounds TI within the cycle 60/rate. minT is the expiration kept free: 20% of the cycle,
        /// held between 0.2 and 0.8 s.
        /// </summary>
        public override bool _reloadDynamicLimits(VentConfigTimingPhilosophy vctp, VentModeID mode, bool backup, Range range)
        {
            var changed = false;
            var rate = m_siblings[(int)ModeControlID.RATE_BPM].GetCurrentValueFloat();
            // A rate of zero or below returns false before 60/rate is computed.
            if (rate <= 0.0f)
            {
                return false;
            }
            float maxT = 60.0f / rate;
            float maxInspManeuver = maxT;
            // In volume modes TI must allow the flow. It is at least the time at QPEAK_MAX (never
            // below 0.1 s) and at most the time at QPEAK_MIN or the cycle minus the pause share
            // and minT. Example: rate 15, VT 500 (1000 with factors) and 10% pause give 0.308 s to
            // min(60, 4×0.9−0.8) = 2.8 s.
            if (mode.ModeIsVolumeControlled())
            {
                float peakQ = m_siblings[(int)ModeControlID.VT_ML].GetCurrentValueFloat() * Factor_FlowPattern(m_siblings) * Factor_Sigh(m_siblings);
                float tpause = m_siblings[(int)ModeControlID.PLATEAU_PC].GetCurrentValueFloat() / 100.0f;
                maxInspManeuver = Mathf.Min(4.0f, maxInspManeuver);
                float minT = Mathf.Min(0.8f, Mathf.Max(0.2f, 0.2f * maxInspManeuver));
                changed = range.setDynamicMin(0, Mathf.Max(peakQ / QPEAK_MAX, 0.1f)) || changed;
                changed = range.setDynamicMax(0, Mathf.Min(peakQ / QPEAK_MIN, maxT * (1.0f - tpause) - minT)) || changed;
            }
            else
            {
                // Only APVSIMV caps the cycle at 4 s before deriving minT. Other modes at rate 5
                // use 12 s, which clamps minT to 0.8 and allows TI up to 11.2 s.
                if (mode == VentModeID.APVSIMV)
                {
                    maxInspManeuver = Mathf.Min(4.0f, maxInspManeuver);
                }
                float minT = Mathf.Min(0.8f, Mathf.Max(0.2f, 0.2f * maxInspManeuver));
                // Example: rate 15 gives maxT 4 and minT 0.8, so TI can be at most 3.2 s.
                changed = range.setDynamicMax(0, maxT - minT) || changed;
            }
            return changed;
        }
    }

    //=============================
    // class CpI_2_E
    //=============================
    protected class CpI_2_E : ControlledNumberParameter
    {
        /// <summary>
        /// Decodes the I:E control. A control c of 0 or more means inspiration lasts 1+c times
        /// expiration; a negative c means 1:(1−c). So control 1 gives ratio 2.0, −1 gives 0.5 and 0
        /// gives 1.0. Values below MINIMUM_VALID pass through unchanged, so invalid stays invalid.
        /// </summary>
        public static float Control2Fractional(float i2e_ctl)
        {
            if (i2e_ctl < MINIMUM_VALID)
            {
                return i2e_ctl;
            }
            if (i2e_ctl >= 0.0f)
            {
                return 1.0f + i2e_ctl;
            }
            return 1.0f / (1.0f - i2e_ctl);
        }
        /// <summary>
        /// Inverse of Control2Fractional: ratio 2.0 gives control 1.0 and ratio 0.5 gives 1 − 2 =
        /// −1. A ratio of exactly 1.0 takes the first branch and gives 0.
        /// </summary>
        public static float Fractional2Control(float i2e_fract)
        {
            if (i2e_fract < MINIMUM_VALID)
            {
                return i2e_fract;
            }
            if (i2e_fract >= 1.0f)
            {
                return i2e_fract - 1.0f;
            }
            return 1.0f - 1.0f / i2e_fract;
        }

        /// <summary>
        /// Share of the cycle spent inspiring, r/(1+r): ratio 0.5 gives 1/3 and ratio 2 gives 2/3.
        /// </summary>
        public static float Fractional2InspiratoryFraction(float i2e_fract)
        {
            return 1-1f/(1+i2e_fract);
        }
        public static float Control2InspiratoryFraction(float ie_ctl)
        {
            return Fractional2InspiratoryFraction(Control2Fractional(ie_ctl));
        }
        /// <summary>
        /// Share of the cycle spent expiring, 1/(1+r): ratio 0.5 gives 2/3.
        /// </summary>
        public static float ExpiratoryFraction(float i2e_fract)
        {
            return 1.0f / (1.0f + i2e_fract);
        }

        /// <summary>
        /// I:E only takes part in a mode when the timing philosophy is I2E_PAUSE; this is the
        /// opposite of CpTI's rule.
        /// </summary>
        public override bool ControlsMode(VentConfigTimingPhilosophy vctp, VentModeID mode)
        {
            return base.ControlsMode(vctp, mode) && vctp == VentConfigTimingPhilosophy.I2E_PAUSE;
        }

        /// <summary>
        /// Shows the control as a ratio with one decimal, using the invariant culture so a dot is
        /// always the separator. Control 1.0 shows "2.0:1", −1.0 shows "1:2.0" and 0 shows "1:1".
        /// </summary>
        public override string FormatValue(float value)
        {
            if (value < MINIMUM_VALID)
            {
                return INVALID_VALUE_DISPLAY;
            }
            if (value > 0.0f)
            {
                // The assignment inside the expression only changes the local parameter copy
                // before it is formatted.
                return ((value = value + 1) .ToString("0.0", CultureInfo.InvariantCulture)) + ":1";
            }
            if (value < 0.0f)
            {
                return "1:" + (1.0f - value).ToString("0.0", CultureInfo.InvariantCulture);
            }
            return "1:1";
        }

        /// <summary>
        /// Works out the I:E bounds as plain ratios first, then turns each back into the control
        /// encoding with Fractional2Control.
        /// </summary>
        public override bool _reloadDynamicLimits(VentConfigTimingPhilosophy vctp, VentModeID mode, bool backup, Range range)
        {
            float rate = m_siblings[(int)ModeControlID.RATE_BPM].GetCurrentValueFloat();
            if (rate <= 0.0f)
            {
                return false;
            }
            var changed = false;

            float maxT = 60.0f / rate;
            // In volume modes, inspiration is flow time plus the pause share (minPauseInspT) and
            // must leave minT of expiration; vt_min and vt_max are the shortest and longest flow
            // times. Example: rate 15, 10% pause, VT 500 (1000) give vt_min 0.308 and vt_max 2.8.
            // The minimum ratio is 0.708/3.292 ≈ 0.215 (control ≈ −3.65), and the maximum is
            // min(4, 3.2/0.8) = 4 (control 3).
            if (mode.ModeIsVolumeControlled())
            {
                float maxInspManeuver = Mathf.Min(maxT, 4.0f);
                float minT = Mathf.Min(0.8f, Mathf.Max(0.2f, 0.2f * maxInspManeuver));
                float tpause = m_siblings[(int)ModeControlID.PLATEAU_PC].GetCurrentValueFloat() / 100.0f;
                float minPauseInspT = maxT * tpause;
                float peakQ = m_siblings[(int)ModeControlID.VT_ML].GetCurrentValueFloat() * Factor_FlowPattern(m_siblings) * Factor_Sigh(m_siblings);
                
                float vt_min = Mathf.Max(0.1f, peakQ / QPEAK_MAX);
                float vt_max = Mathf.Min(maxT - minT - minPauseInspT, peakQ / QPEAK_MIN);
                
                float i2e_min = (vt_min + minPauseInspT) / (maxT - vt_min - minPauseInspT);
                float i2e_max = Math.Min((maxT - minT)/ minT, (vt_max + minPauseInspT) / (maxT - vt_max - minPauseInspT));

                changed = range.setDynamicMin(0, Fractional2Control(i2e_min)) || changed;
                changed = range.setDynamicMax(0, Fractional2Control(i2e_max)) || changed;
            }
            else
            {
                // In pressure modes, inspiration is at least 0.1 s (0.2 s above 80 bpm), at most
                // 12 s, and always leaves 0.2 s of expiration. Example: rate 15 gives a minimum
                // ratio of 0.1/3.9 (control ≈ −38) and a maximum of 3.8/0.2 = 19 (control 18).
                float min_insp_max = rate > 80 ? 0.2f : 0.1f;
                float minT = Mathf.Min(12, maxT-0.2f);

                changed = range.setDynamicMin(0, Fractional2Control(min_insp_max / (maxT - min_insp_max))) || changed;
                changed = range.setDynamicMax(0, Fractional2Control(minT / (maxT - minT))) || changed;
            }
            return changed;
        }
    }

    //=============================
    // class CpVT
    //=============================
    protected class CpVT : ControlledNumberParameter
    {
        /// <summary>
        /// VT bounds are the volumes that fit into the available flow time at the lowest and
        /// highest flow. tflowfactor (2 here) scales VT up to delivered volume, so it divides the
        /// bound.
        /// </summary>
        public override bool _reloadDynamicLimits(VentConfigTimingPhilosophy vctp, VentModeID mode, bool backup, Range range)
        {
            float rate = m_siblings[(int)ModeControlID.RATE_BPM].GetCurrentValueFloat();
            if (rate <= 0.0f)
            {
                return false;
            }
            var changed = false;

            float maxT = 60.0f / rate;
            float tmin, tmax;
            float tflowfactor = Factor_FlowPattern(m_siblings) * Factor_Sigh(m_siblings);
            // TIP is read as its edit value, while peak flow uses the current value. Example: rate
            // 15, TIP 0.5 and peak flow 60 (1000 after the factor) leave 4 − 0.8 − 0.5 = 2.7 s of
            // flow. VT then ranges from 0.1×1000/2 = 50 to 2.7×1000/2 = 1350.
            if (vctp == VentConfigTimingPhilosophy.PEAKFLOW_TIP)
            {
                float tip = m_siblings[(int)ModeControlID.TIP_SEC].GetCurrentEditValueFloat();
                float megaQPeak = m_siblings[(int)ModeControlID.PEAK_FLOW].GetCurrentValueFloat() * 100.0f / 6.0f; // cL/min

                float fact = Mathf.Min(0.8f, Mathf.Max(0.2f, 0.2f * Mathf.Min(maxT, 4.0f))); // expiration time
                float tmaxmin = maxT - fact - tip;
                tmin = 0.1f * megaQPeak / tflowfactor;
                tmax = tmaxmin * megaQPeak / tflowfactor;
            }
            else
            {
                // Flow time is inspiration minus the pause share of the cycle; inspiration comes
                // from I:E under I2E_PAUSE and from TI otherwise. Example: TI 1.2, rate 15 and 10%
                // pause give 0.8 s, so VT ranges from about 6.7 to 1300.
                float tpause = m_siblings[(int)ModeControlID.PLATEAU_PC].GetCurrentValueFloat() / 100.0f; // [0, 0.6]
                if (vctp == VentConfigTimingPhilosophy.I2E_PAUSE)
                {
                    // I:E is read as its edit value, so the VT range follows an I:E that is still
                    // being edited.
                    float ti = CpI_2_E.Control2InspiratoryFraction(m_siblings[(int)ModeControlID.I_2_E].GetCurrentEditValueFloat()) * maxT - maxT * tpause;
                    tmin = ti * QPEAK_MIN / tflowfactor;
                    tmax = ti * QPEAK_MAX / tflowfactor;
                }
                else
                {
                    float ti = m_siblings[(int)ModeControlID.TI_SEC].GetCurrentValueFloat() - maxT * tpause;
                    tmin = ti * QPEAK_MIN / tflowfactor;
                    tmax = ti * QPEAK_MAX / tflowfactor;
                }
            }
            changed = range.setDynamicMin(0, tmin) || changed;
            changed = range.setDynamicMax(0, tmax) || changed;
            return changed;
        }
    }

    //=============================
    // class CpFlow_trigger
    //=============================
    protected class CpFlow_trigger : ControlledNumberParameter
    {
    }

    //=============================
    // class CpP_trigger
    //=============================
    protected class CpP_trigger : ControlledNumberParameter
    {
    }

    //=============================
    // class CpPause
    //=============================
    protected class CpPause : ControlledNumberParameter
    {
        /// <summary>
        /// Pause drops out under PEAKFLOW_TIP, the only philosophy in which CpTip's ControlsMode
        /// can return true.
        /// </summary>
        public override bool ControlsMode(VentConfigTimingPhilosophy vctp, VentModeID mode)
        {
            return base.ControlsMode(vctp, mode) && !(vctp == VentConfigTimingPhilosophy.PEAKFLOW_TIP);
        }

        public override bool _reloadDynamicLimits(VentConfigTimingPhilosophy vctp, VentModeID mode, bool backup, Range range)
        {
            var changed = false;
            float rate = m_siblings[(int)ModeControlID.RATE_BPM].GetCurrentValueFloat();
            if (rate <= 0.0f)
            {
                return false;
            }
            float maxT = 60.0f / rate;
            // Under I2E_PAUSE, pause is inspiration minus flow time, as a percentage of the cycle.
            // The longest flow time gives the minimum, which can be negative, and the shortest
            // gives the maximum. Example: rate 15, I:E 1:2 (1.333 s) and VT 500 give a maximum of
            // 100×(1.333−0.308)/4 ≈ 25.6%.
            if (vctp == VentConfigTimingPhilosophy.I2E_PAUSE)
            {
                float peakQ = m_siblings[(int)ModeControlID.VT_ML].GetCurrentValueFloat() * Factor_FlowPattern(m_siblings) * Factor_Sigh(m_siblings);
                float vt_min = Mathf.Max(0.1f, peakQ / QPEAK_MAX);
                float vt_max = peakQ / QPEAK_MIN;
                float inspT = maxT * CpI_2_E.Control2InspiratoryFraction(m_siblings[(int)ModeControlID.I_2_E].GetCurrentEditValueFloat());

                changed = range.setDynamicMin(0, 100.0f * (inspT - vt_max) / maxT) || changed;
                changed = range.setDynamicMax(0, 100.0f * (inspT - vt_min) / maxT) || changed;
            }
            else
            {
                // Otherwise pause only gets a maximum: the share of the cycle left after TI and
                // the minimum expiration. Example: TI 1.0 at rate 15 gives 100×(1 − 1.8/4) = 55%.
                float ti = m_siblings[(int)ModeControlID.TI_SEC].GetCurrentValueFloat();
                float maxInsp = Mathf.Min(4.0f, maxT);
                float minT = Mathf.Min(0.8f, Mathf.Max(0.2f, 0.2f * maxInsp));
                changed = range.setDynamicMax(0, 100.0f * (1.0f - (minT + ti) / maxT)) || changed;
            }
            return changed;
        }
    }

    //=============================
    // class CpTip
    //=============================
    protected class CpTip : ControlledNumberParameter
    {
        /// <summary>
        /// TIP only takes part under PEAKFLOW_TIP.
        /// </summary>
        public override bool ControlsMode(VentConfigTimingPhilosophy vctp, VentModeID mode)
        {
            return base.ControlsMode(vctp, mode) && vctp == VentConfigTimingPhilosophy.PEAKFLOW_TIP;
        }

        public override bool _reloadDynamicLimits(VentConfigTimingPhilosophy vctp, VentModeID mode, bool backup, Range range)
        {
            float rate = m_siblings[(int)ModeControlID.RATE_BPM].GetCurrentValueFloat();
            if (rate <= 0.0f)
            {
                return false;
            }
            var changed = false;
            // TIP can use at most the cycle minus the flow time minus the clamped minimum
            // expiration, which is held in tinspmin. Example: rate 15, VT 500 (1000) and peak flow
            // 60 (1000 after the factor) give 4 − 1 − 0.8 = 2.2 s.
            float cycle = 60.0f / rate;
            float peakQ = m_siblings[(int)ModeControlID.VT_ML].GetCurrentValueFloat() * Factor_FlowPattern(m_siblings) * Factor_Sigh(m_siblings);
            float tpeakQ = m_siblings[(int)ModeControlID.PEAK_FLOW].GetCurrentValueFloat() * 100.0f / 6.0f;
            float tinspmin = Mathf.Min(0.8f, Mathf.Max(0.2f, 0.2f * Mathf.Min(4.0f, cycle)));
            changed = range.setDynamicMax(0, cycle - peakQ / tpeakQ - tinspmin) || changed;
            return changed;
        }
    }

    //=============================
    // class CpFlow_pattern
    //=============================
    protected class CpFlow_pattern : ControlledEnumParameter
    {

        /// <summary>
        /// Fixed per-pattern factors in index order. The largest, 2, is the value
        /// Factor_FlowPattern returns.
        /// </summary>
        public static float[] PatternFactors = new float[]
        {
            Mathf.PI / 2.0f,
            1.0f,
            1.3333f,
            2.0f,
        };
        
    }

    //=============================
    // class CpPeak_flow
    //=============================
    protected class CpPeak_flow : ControlledNumberParameter
    {
        /// <summary>
        /// Peak flow bounds come from the flow time left after minimum expiration and TIP. The
        /// minimum fits the volume into that time, and the maximum delivers it in 0.1 s. Example:
        /// rate 15, TIP 0.5 and VT 500 (1000) leave 2.7 s, giving about 370.4 to 10000.
        /// </summary>
        public override bool _reloadDynamicLimits(VentConfigTimingPhilosophy vctp, VentModeID mode, bool backup, Range range)
        {
            float rate = m_siblings[(int)ModeControlID.RATE_BPM].GetCurrentValueFloat();
            if (rate <= 0.0f)
            {
                return false;
            }

            var changed = false;
            float cycle = 60.0f / rate;
            float peakQ = m_siblings[(int)ModeControlID.VT_ML].GetCurrentValueFloat() * Factor_FlowPattern(m_siblings) * Factor_Sigh(m_siblings);
            float tip = m_siblings[(int)ModeControlID.TIP_SEC].GetCurrentValueFloat();
            float fact = Mathf.Min(4f, cycle);
            float tinspmin = Mathf.Min(0.8f, Mathf.Max(0.2f, 0.2f * fact));
            float maxVT = cycle - tinspmin - tip;
            changed = range.setDynamicMin(0, peakQ / maxVT) || changed;
            changed = range.setDynamicMax(0, peakQ / 0.1f) || changed;
            return changed;
        }
    }

    //=============================
    // class CpT_low
    //=============================
    protected class CpT_low : ControlledNumberParameter
    {
        public override bool _reloadDynamicLimits(VentConfigTimingPhilosophy vctp, VentModeID mode, bool backup, Range range)
        {
            // Keeps Thigh plus Tlow within 60 s, so Thigh 2 s allows Tlow up to 58 s.
            return range.setDynamicMax(0, 60f - m_siblings[(int)ModeControlID.THOCH_SEC].GetCurrentValueFloat());
        }
    }

    //=============================
    // class CpT_high
    //=============================
    protected class CpT_high : ControlledNumberParameter
    {
        /// <summary>
        /// With Tlow active, Thigh can be at most 60 minus Tlow. Otherwise the rate sets it at the
        /// cycle minus 0.2 s, so rate 12 gives 4.8 s. A rate below MINIMUM_VALID leaves the range
        /// unchanged and returns false.
        /// </summary>
        public override bool _reloadDynamicLimits(VentConfigTimingPhilosophy vctp, VentModeID mode, bool backup, Range range)
        {
            float otherValue = 0f;
            float maxTPhigh;

            if (TryGetOtherActiveValue(ModeControlID.APRTLOW_SEC, ref otherValue))
            {
                maxTPhigh = 60f - otherValue;
            }
            else
            {
                otherValue = m_siblings[(int)ModeControlID.RATE_BPM].GetCurrentValueFloat();
                if(otherValue<MINIMUM_VALID) {
                    return false;
                }
                maxTPhigh = 60f / otherValue - 0.2f;
            }

            return range.setDynamicMax(0, maxTPhigh);
        }
    }

    /// <summary>
    /// Binds one monitored value to its upper and lower limit controls and their alarm IDs in the
    /// monitor. The constructor calls it once for each of its seven alarm pairs.
    /// </summary>
    private void assignLimits(mdl_outNum_full_set monitored, ModeControlID upperLimit, DeviceAlarmData.AlarmID upperLimitAlarmId, ModeControlID lowerLimit, DeviceAlarmData.AlarmID lowerLimitAlarmId)
    {
        m_monitor.SetLimits(monitored, m_Controls[(int)upperLimit], upperLimitAlarmId, m_Controls[(int)lowerLimit], lowerLimitAlarmId);
    }

    //=============================
    // class CpTI_max
    //=============================
    protected class CpTI_max : ControlledNumberParameter
    {
    }

    //=============================
    // class CpTarget_shift_SpO2
    //=============================
    protected class CpTarget_shift_SpO2 : ControlledNumberParameter
    {
    }

    //=============================
    // class CpTarget_shift_etCO2
    //=============================
    protected class CpTarget_shift_etCO2 : ControlledNumberParameter
    {
    }

    //=============================
    // class CpPercentMinVol_Mode
    //=============================
    protected class CpPercentMinVol_Mode : ControlledEnumParameter
    {
    }

    //=============================
    // class CpPEEP_Mode
    //=============================
    protected class CpPEEP_Mode : ControlledEnumParameter
    {
    }

    //=============================
    // class CpOxygen_Mode
    //=============================
    protected class CpOxygen_Mode : ControlledEnumParameter
    {
    }

    //=============================
    // class CpPatient_Condition
    //=============================
    protected class CpPatient_Condition : ControlledEnumParameter
    {
    }

    //=============================
    // class CpQuick_Wean
    //=============================
    protected class CpQuick_Wean : ControlledEnumParameter
    {
    }

    //=============================
    // class CpAuto_recruitment
    //=============================
    protected class CpAuto_recruitment : ControlledEnumParameter
    {
    }

    //=============================
    // class CpHigh_PEEP_limit
    //=============================
    protected class CpHigh_PEEP_limit : ControlledNumberParameter
    {
    }

    //=============================
    // class CpLow_PEEP_limit
    //=============================
    protected class CpLow_PEEP_limit : ControlledNumberParameter
    {
    }

    //=============================
    // class CpMin_Oxygen
    //=============================
    protected class CpMin_Oxygen : ControlledNumberParameter
    {
    }

    //=============================
    // class CpAutomatic_SBT
    //=============================
    protected class CpAutomatic_SBT : ControlledEnumParameter
    {
    }

    //=============================
    // class CpSBT_Time_after
    //=============================
    protected class CpSBT_Time_after : ControlledNumberParameter
    {
    }

    //=============================
    // class CpSBT_Time_before
    //=============================
    protected class CpSBT_Time_before : ControlledNumberParameter
    {
    }

    //=============================
    // class CpTime_before_starting_SBT
    //=============================
    protected class CpTime_before_starting_SBT : ControlledNumberParameter
    {
    }

    //=============================
    // class CpTime_between_2_SBTs
    //=============================
    protected class CpTime_between_2_SBTs : ControlledNumberParameter
    {
    }

    //=============================
    // class CpPsupport_max
    //=============================
    protected class CpPsupport_max : ControlledNumberParameter
    {
    }

    //=============================
    // class CpFlow
    //=============================
    protected class CpFlow : ControlledNumberParameter
    {
    }

    //=============================
    // class CpPtop
    //=============================
    protected class CpPtop : ControlledNumberParameter
    {
    }

    //=============================
    // class CpEnd_PEEP
    //=============================
    protected class CpEnd_PEEP : ControlledNumberParameter
    {
    }

    //=============================
    // class CpPstart
    //=============================
    protected class CpPstart : ControlledNumberParameter
    {
    }

    //=============================
    // class CpRamp_speed
    //=============================
    protected class CpRamp_speed : ControlledNumberParameter
    {
    }

    //=============================
    // class CpTpause
    //=============================
    protected class CpTpause : ControlledNumberParameter
    {
    }

    //=============================
    // class CpApnea_backup
    //=============================
    protected class CpApnea_backup : ControlledEnumParameter
    {
    }

    //=============================
    // CatchValueChange
    //=============================
    [Obsolete("Was no action, just debug output.")]
    public void CatchValueChange(string buttonID, float valueChange)
    {
    }

    //=============================
    // class CpExpMinVol_high
    //=============================
    protected class CpExpMinVol_high : ControlledNumberParameter
    {
        public override bool _reloadDynamicLimits(VentConfigTimingPhilosophy vctp, VentModeID mode, bool backup, Range range)
        {
            // Alarm limit pairs follow one pattern. Each high limit's dynamic minimum is its low
            // partner's HigherValue, and each low limit's maximum is its high partner's
            // LowerValue, which keeps the pair ordered. onModeControlChanged reloads the partner
            // after every committed change. Here the partner is MONVOL_LOW.
            return range.setDynamicMin(0, m_siblings[(int)ModeControlID.MONVOL_LOW].HigherValue());
        }
    }

    //=============================
    // class CpExpMinVol_low
    //=============================
    protected class CpExpMinVol_low : ControlledNumberParameter
    {
        public override bool _reloadDynamicLimits(VentConfigTimingPhilosophy vctp, VentModeID mode, bool backup, Range range)
        {
            // _LIMITS_FIRST is the control the constructor binds as the upper minute-volume limit,
            // so it acts as this control's high partner.
            return range.setDynamicMax(0, m_siblings[(int)ModeControlID._LIMITS_FIRST].LowerValue());
        }
    }

    //=============================
    // class CpfTotal_high
    //=============================
    protected class CpfTotal_high : ControlledNumberParameter
    {
        public override bool _reloadDynamicLimits(VentConfigTimingPhilosophy vctp, VentModeID mode, bool backup, Range range)
        {
            return range.setDynamicMin(0, m_siblings[(int)ModeControlID.RATE_LOW].HigherValue());
        }
    }

    //=============================
    // class CpfTotal_low
    //=============================
    protected class CpfTotal_low : ControlledNumberParameter
    {
        public override bool _reloadDynamicLimits(VentConfigTimingPhilosophy vctp, VentModeID mode, bool backup, Range range)
        {
            return range.setDynamicMax(0, m_siblings[(int)ModeControlID.RATE_HIGH].LowerValue());
        }
    }

    //=============================
    // class CpVt_high
    //=============================
    protected class CpVt_high : ControlledNumberParameter
    {
        public override bool _reloadDynamicLimits(VentConfigTimingPhilosophy vctp, VentModeID mode, bool backup, Range range)
        {
            return range.setDynamicMin(0, m_siblings[(int)ModeControlID.VT_LOW].HigherValue());
        }
    }

    //=============================
    // class CpVt_low
    //=============================
    protected class CpVt_low : ControlledNumberParameter
    {
        public override bool _reloadDynamicLimits(VentConfigTimingPhilosophy vctp, VentModeID mode, bool backup, Range range)
        {
            return range.setDynamicMax(0, m_siblings[(int)ModeControlID.VT_HIGH].LowerValue());
        }
    }

    //=============================
    // class CpPetCO2_high
    //=============================
    protected class CpPetCO2_high : ControlledNumberParameter
    {
        public override bool _reloadDynamicLimits(VentConfigTimingPhilosophy vctp, VentModeID mode, bool backup, Range range)
        {
            return range.setDynamicMin(0, m_siblings[(int)ModeControlID.PETCO2_LOW].HigherValue());
        }
    }

    //=============================
    // class CpPetCO2_low
    //=============================
    protected class CpPetCO2_low : ControlledNumberParameter
    {
        public override bool _reloadDynamicLimits(VentConfigTimingPhilosophy vctp, VentModeID mode, bool backup, Range range)
        {
            return range.setDynamicMax(0, m_siblings[(int)ModeControlID.PETCO2_HIGH].LowerValue());
        }
    }

    //=============================
    // class CpPressure_high
    //=============================
    protected class CpPressure_high : ControlledNumberParameter
    {
        public override bool _reloadDynamicLimits(VentConfigTimingPhilosophy vctp, VentModeID mode, bool backup, Range range)
        {
            // Same pairing for airway pressure. A change to the high limit also reloads PEEP and
            // Plow APRV, whose slot 1 maxima sit 15 below it.
            return range.setDynamicMin(0, m_siblings[(int)ModeControlID.PRESSURE_LOW_MBAR].HigherValue());
        }
    }

    //=============================
    // class CpPressure_low
    //=============================
    protected class CpPressure_low : ControlledNumberParameter
    {
        public override bool _reloadDynamicLimits(VentConfigTimingPhilosophy vctp, VentModeID mode, bool backup, Range range)
        {
            return range.setDynamicMax(0, m_siblings[(int)ModeControlID.PRESSURE_HIGH_MBAR].LowerValue());
        }
    }

    //=============================
    // class CpApnea_time
    //=============================
    protected class CpApnea_time : ControlledNumberParameter
    {
    }

    //=============================
    // class CpSpO2_high
    //=============================
    protected class CpSpO2_high : ControlledNumberParameter
    {
        public override bool _reloadDynamicLimits(VentConfigTimingPhilosophy vctp, VentModeID mode, bool backup, Range range)
        {
            return range.setDynamicMin(0, m_siblings[(int)ModeControlID.SPO2_LOW_PC].HigherValue());
        }
    }

    //=============================
    // class CpSpO2_low
    //=============================
    protected class CpSpO2_low : ControlledNumberParameter
    {
        public override bool _reloadDynamicLimits(VentConfigTimingPhilosophy vctp, VentModeID mode, bool backup, Range range)
        {
            return range.setDynamicMax(0, m_siblings[(int)ModeControlID.SPO2_HIGH_PC].LowerValue());
        }
    }

    //=============================
    // class CpPulse_high
    //=============================
    protected class CpPulse_high : ControlledNumberParameter
    {
        public override bool _reloadDynamicLimits(VentConfigTimingPhilosophy vctp, VentModeID mode, bool backup, Range range)
        {
            return range.setDynamicMin(0, m_siblings[(int)ModeControlID.PULSE_LOW_BPM].HigherValue());
        }
    }

    //=============================
    // class CpPulse_low
    //=============================
    protected class CpPulse_low : ControlledNumberParameter
    {
        public override bool _reloadDynamicLimits(VentConfigTimingPhilosophy vctp, VentModeID mode, bool backup, Range range)
        {
            return range.setDynamicMax(0, m_siblings[(int)ModeControlID.PULSE_HIGH_BPM].LowerValue());
        }
    }

    //=============================
    // class CpCuff_Pressure_max
    //=============================
    protected class CpCuff_Pressure_max : ControlledNumberParameter
    {
    }

    //=============================
    // class VentilationMode
    //=============================
    protected class VentilationMode : IVentilationModeParameters
    {
        /// <summary>
        /// Mode whose controls this view exposes. It is VOID until the owner sets it in its
        /// constructor.
        /// </summary>
        public VentModeID ModeID;

        private ParameterLogic m_Owner;
        private bool m_Preset;
        private ControlledParameter[] m_Controls;
        private ModeControlID m_cursor;

        /// <summary>
        /// Keeps a reference to the owner's controls array, so the owner must allocate m_Controls
        /// before creating either view. Entries filled later by _createControls are still visible
        /// through that reference.
        /// </summary>
        public VentilationMode(ParameterLogic owner, bool preset)
        {
            m_Owner = owner;
            ModeID = VentModeID.VOID;
            m_Controls = m_Owner.m_Controls;
            m_Preset = preset;
        }

        //=============================
        // name
        //=============================
        string IVentilationModeParameters.name
        {
            get
            {
                // Indexes UnityID.MODE_NAMES by the enum's numeric value.
                return UnityID.MODE_NAMES[(int)ModeID];
            }
        }


        //=============================
        // getControl
        //=============================
        public ControlledParameter getControl(ModeControlID id)
        {
            // A preset view returns the control only when its state is preset, and an active view
            // only when it is active; in every other case it returns null.
            ControlledParameter p = m_Controls[(int)id];
            if (m_Preset)
            {
                if (!p.State.IsPreset())
                {
                    p = null;
                }
            }
            else if (!p.State.IsActive())
            {
                p = null;
            }

            return p;
        }

        //=============================
        // getControl
        //=============================
        ControlledParameter IVentilationModeParameters.getControl(string unity_id)
        {
            // An unknown id is logged as an error and yields null instead of an exception.
            try
            {
                return getControl(UnityID.ControlsHash[unity_id]);
            }
            catch (KeyNotFoundException)
            {
                Debug.LogError("INVALID PARAMETER ID " + unity_id);
                return null;
            }
        }

        //=============================
        // TryGetValue
        //=============================
        bool IVentilationModeParameters.TryGetValue(ModeControlID id, out ControlledParameter p)
        {
            // Assigns and tests in one expression; p is null whenever the result is false.
            return (p = getControl(id)) != null;
        }

        //=============================
        // TryGetValue
        //=============================
        bool IVentilationModeParameters.TryGetValue(string key, out ControlledParameter p)
        {
            // Unlike the string getControl, this does not catch an unknown key, so the dictionary
            // lookup throws.
            return (p = getControl(UnityID.ControlsHash[key])) != null;
        }
    }


    //=============================
    // getStartupValueFloat
    //=============================
    public float getStartupValueFloat(StartupControlID pid)
    {
        // Casts StartupControlID straight to an index into m_Controls, so its values must address
        // the same slots as ModeControlID.
        return m_Controls[(int)pid].GetCurrentValueFloat();
    }


    //=============================
    // getStartupValueInt
    //=============================
    public int getStartupValueInt(StartupControlID pid)
    {
        return m_Controls[(int)pid].GetCurrentValueInt();
    }


    //=============================
    // GetStartupParam
    //=============================
    public ControlledParameter GetStartupParam(StartupControlID id)
    {
        return m_Controls[(int)id];
    }

    //=============================
    // GetStartupParam
    //=============================
    public ControlledParameter GetStartupParam(string unity_id)
    {
        // An unknown id throws KeyNotFoundException here, unlike GetParam(string), which returns
        // null.
        return m_Controls[(int)UnityID.ControlsHash[unity_id]];
    }


    //=============================
    // GetGender
    //=============================
    public int GetGender()
    {
        return m_Controls[(int)ModeControlID.GENDER].GetCurrentValueInt();
    }


    //=============================
    // SetGender
    //=============================
    public void SetGender(int gender)
    {
        // Uses ChangeValue rather than SetValue, then asks listeners to refresh.
        m_Controls[(int)ModeControlID.GENDER].ChangeValue(gender);
        EventSystemExtension.TriggerParamRefresh();
    }


    //=============================
    // getPatientHeightCM
    //=============================
    public float getPatientHeightCM()
    {
        // The _FIRST control holds height in cm; onStartupControlChanged keeps BODYHEIGHT_INCH at
        // that value divided by 2.54.
        return m_Controls[(int)ModeControlID._FIRST].GetCurrentValueFloat();
    }


    //=============================
    // getPatientHeightInch
    //=============================
    public float getPatientHeightInch()
    {
        return m_Controls[(int)ModeControlID.BODYHEIGHT_INCH].GetCurrentValueFloat();
    }


    //=============================
    // VirtualVentilationMode
    //=============================
    public IVentilationModeParameters VirtualVentilationMode
    {
        get { return m_presetMode; }
    }


    //=============================
    // SetVirtualVentilationMode
    //=============================
    public void SetVirtualVentilationMode(VentModeID modeID)
    {
        // Only a mode that differs from the active one starts a preview. Each mode control begins
        // a preset for that mode at the current IBW, values are carried over from the active mode,
        // and then every control is finalized.
        if (modeID != m_activeMode.ModeID)
        {
            var targetIBW = m_Controls[(int)ModeControlID.IBW].GetValue();
            for (ModeControlID id = ModeControlID._STARTUP_COUNT; (int)id < (int)ModeControlID._COUNT; id++)
            {
                m_Controls[(int)id].BeginPreset(m_timingPhilosophy, modeID, targetIBW);
            }
            // The finally block sets the preset ID and finalizes every control even if the
            // transfer throws, so no control is left mid-preset. The exception still propagates,
            // and the info update and events below are then skipped.
            try
            {
                transitParameterValuesFromMode(m_activeMode.ModeID, modeID, targetIBW);
            }
            finally
            {
                m_presetMode.ModeID = modeID;
                for (ModeControlID id = ModeControlID._STARTUP_COUNT; (int)id < (int)ModeControlID._COUNT; id++)
                {
                    m_Controls[(int)id].FinalizePreset(m_timingPhilosophy, modeID);
                }
            }
            updateInfoParams();
            EventSystemExtension.TriggerVirtualModeChange();
            EventSystemExtension.TriggerParamRefresh();
        }
        else if (modeID != m_presetMode.ModeID)
        {
            // Choosing the active mode again while a different preview is pending throws the
            // preview away.
            CancelVirtualVentilationMode();
            updateInfoParams();
            EventSystemExtension.TriggerVirtualModeChange();
        }
    }


    //=============================
    // SetVirtualVentilationMode
    //=============================
    public void SetVirtualVentilationMode(string modeName)
    {
        SetVirtualVentilationMode(UnityID.ModesHash[modeName]);
    }


    //=============================
    // CancelVirtualVentilationMode -> will auto-update active mode
    //=============================
    public void CancelVirtualVentilationMode()
    {
        // Acts only when a preview is pending. The view's ID goes back to the active mode first,
        // then each mode control cancels its preset.
        if (m_presetMode.ModeID != m_activeMode.ModeID)
        {
            m_presetMode.ModeID = m_activeMode.ModeID;
            // [now can revert to all controls' active modes]
            for (ModeControlID id = ModeControlID._STARTUP_COUNT; (int)id < (int)ModeControlID._COUNT; id++)
            {
                m_Controls[(int)id].CancelPreset();
            }
            EventSystemExtension.TriggerParamRefresh();
        }
    }


    //=============================
    // IsParamActiveInVirtualMode
    //=============================
    public bool IsParamActiveInVirtualMode(string unity_id)
    {
        // Reports whether the control's state is preset; an unknown id throws.
        return m_Controls[(int)UnityID.ControlsHash[unity_id]].State.IsPreset();
    }


    //=============================
    // GetParam
    //=============================
    public ControlledParameter GetParam(ModeControlID cid)
    {
        return m_Controls[(int)cid];
    }

    //=============================
    // GetParam
    //=============================
    public ControlledParameter GetParam(string unityId)
    {

        // An unknown id is logged and yields null.
        try
        {
            return m_Controls[(int)UnityID.ControlsHash[unityId]];
        }
        catch (KeyNotFoundException)
        {
            Debug.LogError("INVALID PARAMETER ID " + unityId);
            return null;
        }
    }

    //=============================
    // getControlledParameter
    //=============================
    public ControlledParameter getControlledParameter(string unityId)
    {
        var p = GetParam(unityId);
        // Idle controls are reported as null, so callers only get controls that are active or
        // preset in some form.
        if (p.State.IsIdle())
        {
            p = null;
        }
        return p;
    }

    float IVentilatorSettings.getFloat(ModeControlID mcid)
    {
        // Reads active values, which the ventilator runs, not edit or preset values.
        return m_Controls[(int)mcid].GetActiveValueFloat();
    }

    int IVentilatorSettings.getInt(ModeControlID mcid)
    {
        return m_Controls[(int)mcid].GetActiveValueInt();
    }

    private bool getActiveParameter(ModeControlID mcid, out ControlledParameter cp)
    {
        // Always outputs the control; the return value only tells whether it is active.
        cp = m_Controls[(int)mcid];
        return cp.State.IsActive();
    }

    public void setApneaBackup(bool enable)
    {
        // Stored as 1 or 0, and getApneaBackup treats only 1 as enabled.
        m_Controls[(int)ModeControlID.APNEA_BACKUP].SetValue(enable ? 1 : 0);
    }

    public bool getApneaBackup()
    {
        return m_Controls[(int)ModeControlID.APNEA_BACKUP].GetCurrentValueInt() == 1;
    }

    [Obsolete("Boolean parameter virtual mode/active mode is without effect. Use getControlledParameter(string)")]
    public ControlledParameter getControlledParameter(bool preset, string unityId)
    {
        return getControlledParameter(unityId);
    }
    [Obsolete("Boolean parameter virtual mode/active mode is without effect. Use setApneaBackup(bool)")]
    public void setApneaBackup(bool preset, bool enable)
    {
        setApneaBackup(enable);
    }
    [Obsolete("Boolean parameter virtual mode/active mode is without effect. Use getApneaBackup()")]
    public bool getApneaBackup(bool preset)
    {
        return getApneaBackup();
    }

    //=============================
    // GetInfo
    //=============================
    public InfoParameter GetInfo(InfoParameterID id)
    {
        return m_InfoParams[(int)id];
    }

    /// <summary>
    /// Flow time for a volume and a flow, by pattern: 1 gives 4V/3F, 2 gives πV/2F, 3 gives 2V/F,
    /// and any other value gives V/F. Example: 500 at 1000 per second with pattern 3 takes 1.0 s.
    /// </summary>
    private float calculateFlowTime(int flowPattern, float vol, float flow)
    {
        switch (flowPattern)
        {
            case 1:
                return 4.0f * vol / (3.0f * flow);
            case 2:
                return Mathf.PI * vol / (2.0f * flow);
            case 3:
                return 2.0f * vol / flow;
        }
        return vol / flow;
    }

    private void updateInfoParam_PVManeuverTime()
    {
        float start = m_Controls[(int)ModeControlID.PVSTART_MBAR].GetCurrentEditValueFloat();
        float top = m_Controls[(int)ModeControlID.PVTOP_MBAR].GetCurrentEditValueFloat();
        float end = m_Controls[(int)ModeControlID.PVEND_MBAR].GetCurrentEditValueFloat();
        float pressureRaise = m_Controls[(int)ModeControlID.PVRAISE_MBARPERSEC].GetCurrentEditValueFloat();
        float plateau = m_Controls[(int)ModeControlID.PVPAUSE_SEC].GetCurrentEditValueFloat();
        // Maneuver time is the pause plus the rise from start to top plus the fall from top to
        // end, at the set rate, with negative legs clamped to 0. Example: start 5, top 40, end 5,
        // a rate of 5 per second and a 2 s pause give 2 + 7 + 7 = 16 s.
        var totalSec = plateau + Mathf.Max(0.0f, (top - start) / pressureRaise) + Mathf.Max(0.0f, (top - end) / pressureRaise);
        m_InfoParams[(int)InfoParameterID.T_PVMANEUVER].SetValue(totalSec);
    }

    private void updateInfoParams()
    {
        // Picks the preset mode when it differs. Since it equals the active mode when no preview
        // is pending, the result is always the preset ID.
        VentModeID mode = m_activeMode.ModeID;
        if (mode != m_presetMode.ModeID)
        {
            mode = m_presetMode.ModeID;
        }
        float IBW = m_Controls[(int)ModeControlID.IBW].GetValue();

        const float kInvalid = kInvalidValue;

        // Every output starts as the sentinel, so anything a mode does not compute is published as
        // invalid.
        float pVt = kInvalid, pRate = kInvalid, Tcycle = kInvalid, Iti = kInvalid, Eti = kInvalid, pause = kInvalid, MinVol = kInvalid, VtPerIBW = kInvalid, TCpap = kInvalid, TLow = kInvalid, IERatio = kInvalid;
        switch (mode)
        {
            case VentModeID.CMV:
            case VentModeID.SIMV:
                // Reads edit values so the info follows settings while they are being edited.
                pVt = m_Controls[(int)ModeControlID.VT_ML].GetCurrentEditValueFloat();
                VtPerIBW = pVt / IBW;
                pRate = m_Controls[(int)ModeControlID.RATE_BPM].GetCurrentEditValueFloat();
                Tcycle = 60.0f / pRate;
                // VT in ml times rate divided by 1000 gives litres per minute: 500 × 15 gives 7.5.
                // VtPerIBW with IBW 70 is about 7.14.
                MinVol = pVt * pRate / 1000.0f;

                switch (m_timingPhilosophy)
                {
                    case VentConfigTimingPhilosophy.I2E_PAUSE:
                        // Ratio r gives inspiration Tcycle·r/(1+r). Example: rate 15 (4 s) with
                        // control −1 (r 0.5) gives 1.333 s of inspiration and 2.667 s of
                        // expiration, and a 10% pause gives 0.4 s.
                        IERatio = CpI_2_E.Control2Fractional(m_Controls[(int)ModeControlID.I_2_E].GetCurrentEditValueFloat());
                        pause = m_Controls[(int)ModeControlID.PLATEAU_PC].GetCurrentEditValueFloat() / 100.0f;
                        Iti = Tcycle * (1 - 1/(1+IERatio));
                        Eti = Tcycle - Iti;
                        TCpap = Tcycle * pause;
                        break;
                    // The default label shares the TI_PAUSE block. Here the ratio comes from TI,
                    // so TI 1.0 in a 4 s cycle gives 1/3.
                    default:
                    case VentConfigTimingPhilosophy.TI_PAUSE:
                        Iti = m_Controls[(int)ModeControlID.TI_SEC].GetCurrentEditValueFloat();
                        pause = m_Controls[(int)ModeControlID.PLATEAU_PC].GetCurrentEditValueFloat() / 100.0f;
                        TCpap = Tcycle * pause;
                        Eti = Tcycle - Iti;
                        IERatio = Iti / Eti;
                        break;
                    case VentConfigTimingPhilosophy.PEAKFLOW_TIP:
                        TCpap = m_Controls[(int)ModeControlID.TIP_SEC].GetCurrentEditValueFloat();
                        var flow_ml_per_second = m_Controls[(int)ModeControlID.PEAK_FLOW].GetCurrentEditValueFloat() * 100.0f / 6.0f;
                        var p_flowpattern = m_Controls[(int)ModeControlID.FLOWPATTERN_ENUM].GetCurrentEditValueInt();
                        // TIP is added to the flow time. Example: VT 500, peak flow 60 (1000 per
                        // second) and pattern 3 give 1.0 + 0.5 = 1.5 s, leaving 2.5 s of
                        // expiration and a ratio of 0.6.
                        Iti = calculateFlowTime(p_flowpattern, pVt, flow_ml_per_second) + TCpap;
                        Eti = Tcycle - Iti;
                        IERatio = Iti / Eti;
                        break;
                }
                break;
            case VentModeID.PCMV:
                // PCMV publishes no VT, minute volume or pause, and under PEAKFLOW_TIP it also
                // uses the TI block.
                pRate = m_Controls[(int)ModeControlID.RATE_BPM].GetCurrentEditValueFloat();
                Tcycle = 60.0f / pRate;
                switch (m_timingPhilosophy)
                {
                    case VentConfigTimingPhilosophy.I2E_PAUSE:
                        IERatio = CpI_2_E.Control2Fractional(m_Controls[(int)ModeControlID.I_2_E].GetCurrentEditValueFloat());
                        Iti = Tcycle * (1 - 1/(1+IERatio));
                        Eti = Tcycle - Iti;
                        break;
                    default:
                    case VentConfigTimingPhilosophy.TI_PAUSE:
                        Iti = m_Controls[(int)ModeControlID.TI_SEC].GetCurrentEditValueFloat();
                        Eti = Tcycle - Iti;
                        IERatio = Iti / Eti;
                        break;
                }
                break;
            case VentModeID.PSIMV:
            case VentModeID.NIV_ST:
            case VentModeID.NCPAP_PS:
                // These modes always take TI, whatever the timing philosophy.
                pRate = m_Controls[(int)ModeControlID.RATE_BPM].GetCurrentEditValueFloat();
                Tcycle = 60.0f / pRate;
                Iti = m_Controls[(int)ModeControlID.TI_SEC].GetCurrentEditValueFloat();
                Eti = Tcycle - Iti;
                IERatio = Iti / Eti;
                break;
            case VentModeID.APVCMV:
                pVt = m_Controls[(int)ModeControlID.VT_ML].GetCurrentEditValueFloat();
                VtPerIBW = pVt / IBW;
                pRate = m_Controls[(int)ModeControlID.RATE_BPM].GetCurrentEditValueFloat();
                Tcycle = 60.0f / pRate;
                MinVol = pVt * pRate / 1000.0f;
                switch (m_timingPhilosophy)
                {
                    case VentConfigTimingPhilosophy.I2E_PAUSE:
                        IERatio = CpI_2_E.Control2Fractional(m_Controls[(int)ModeControlID.I_2_E].GetCurrentEditValueFloat());
                        Iti = Tcycle * (1 - 1 / (1 + IERatio));
                        Eti = Tcycle - Iti;
                        break;
                    default:
                    case VentConfigTimingPhilosophy.TI_PAUSE:
                        Iti = m_Controls[(int)ModeControlID.TI_SEC].GetCurrentEditValueFloat();
                        Eti = Tcycle - Iti;
                        IERatio = Iti / Eti;
                        break;
                }
                break;
            case VentModeID.APVSIMV:
                // APVSIMV uses TI without looking at the timing philosophy, unlike APVCMV above.
                pVt = m_Controls[(int)ModeControlID.VT_ML].GetCurrentEditValueFloat();
                VtPerIBW = pVt / IBW;
                pRate = m_Controls[(int)ModeControlID.RATE_BPM].GetCurrentEditValueFloat();
                Tcycle = 60.0f / pRate;
                MinVol = pVt * pRate / 1000.0f;
                Iti = m_Controls[(int)ModeControlID.TI_SEC].GetCurrentEditValueFloat();
                Eti = Tcycle - Iti;
                IERatio = Iti / Eti;
                break;
            case VentModeID.ASV:
            case VentModeID.IASV:
                // ASV and IASV show the mode and IBW defaults for VT and rate, scaled by the
                // minute-volume percentage. Defaults of 500 and 15 at 100% would give 7.5 L/min;
                // no timing values are published.
                pVt = m_Controls[(int)ModeControlID.VT_ML].getDefaultValue(mode, IBW);
                VtPerIBW = pVt / IBW;
                MinVol = m_Controls[(int)ModeControlID.MINVOL_PC].GetCurrentEditValueFloat() / 100.0f * (pVt * m_Controls[(int)ModeControlID.RATE_BPM].getDefaultValue(mode, IBW)) / 1000.0f;
                break;
            case VentModeID.DUOPAP:
                pRate = m_Controls[(int)ModeControlID.RATE_BPM].GetCurrentEditValueFloat();
                Tcycle = 60.0f / pRate;
                // THOCH counts as inspiration, and the rest of the cycle is reported both as
                // expiration and as T_LOW.
                Iti = m_Controls[(int)ModeControlID.THOCH_SEC].GetCurrentEditValueFloat();
                Eti = Tcycle - Iti;
                TLow = Eti;
                break;
            case VentModeID.APRV:
                Iti = m_Controls[(int)ModeControlID.THOCH_SEC].GetCurrentEditValueFloat();
                Eti = m_Controls[(int)ModeControlID.APRTLOW_SEC].GetCurrentEditValueFloat();
                // APRV derives the rate from the two times: Thigh 4 plus Tlow 1 is 5 s, which
                // gives 12 bpm.
                Tcycle = Iti + Eti;
                pRate = 60.0f / Tcycle;
                break;
            case VentModeID.VOID:
            default:
                break;
        }
        // Publishes eight info values; Tcycle and pause are only intermediate results.
        m_InfoParams[(int)InfoParameterID.MINVOL].SetValue(MinVol);
        m_InfoParams[(int)InfoParameterID.VT_P_KG].SetValue(VtPerIBW);
        m_InfoParams[(int)InfoParameterID.RATE].SetValue(pRate);
        m_InfoParams[(int)InfoParameterID.T_INSP].SetValue(Iti);
        m_InfoParams[(int)InfoParameterID.T_EXP].SetValue(Eti);
        m_InfoParams[(int)InfoParameterID.T_PAUSE].SetValue(TCpap);
        m_InfoParams[(int)InfoParameterID.T_LOW].SetValue(TLow);
        m_InfoParams[(int)InfoParameterID.I_2_E].SetValue(IERatio);
    }


    //=============================
    // ActiveVentilationMode
    //=============================
    public IVentilationModeParameters ActiveVentilationMode
    {
        get { return m_activeMode; }
    }


    //=============================
    // GetParamInCurrentMode
    //=============================
    public ControlledParameter GetParamInCurrentMode(string unity_id)
    {
        // An unknown id throws, and a control that is not active yields null.
        ControlledParameter p = m_Controls[(int)UnityID.ControlsHash[unity_id]];

        if (!p.State.IsActive())
        {
            p = null;
        }

        return p;
    }


    public VentModeID GetBackupModeID()
    {
        // Returns the active mode's backup mode only while the ventilator reports backup
        // ventilation; otherwise it returns VOID.
        if (m_ventilator.getState() == VentilatorState.BACKUP_VENTILATION)
        {
            return m_activeMode.ModeID.BackupMode();
        }
        return VentModeID.VOID;
    }

    //=============================
    // GetCurrentModeID
    //=============================
    public VentModeID GetCurrentModeID()
    {
        return m_activeMode.ModeID;
    }


    //=============================
    // GetVirtualModeID
    //=============================
    public VentModeID GetVirtualModeID()
    {
        return m_presetMode.ModeID;
    }


    //=============================
    // startMode
    //=============================
    protected void startMode(bool isBackup)
    {
        VentModeID modeID = m_activeMode.ModeID;

        // The backup path only hands the backup mode to the ventilator; the apnea settings and
        // alarm checks are left as they are.
        if (isBackup)
        {
            m_ventilator.startBackupMode(modeID.BackupMode());
        }
        else
        {
            // A normal start resets the apnea watchdog for the mode and pushes apnea time and
            // backup only from active controls; an inactive backup control counts as off. The mode
            // is then started, and both alarm checks re-run against the new active values.
            m_monitor.resetApneaWatchdog(modeID.ModeHasApneaAlarm());
            var apnea = m_Controls[(int)ModeControlID.APNEATIME_HIGH_SEC];
            if (apnea.State.IsActive())
                m_monitor.setApneaTime(apnea.GetCurrentValueFloat());
            var backup = m_Controls[(int)ModeControlID.APNEA_BACKUP];
            m_monitor.setApneaBackup(backup.State.IsActive()? backup.GetCurrentValueInt() > 0 : false);

            m_ventilator.startVentilationMode(modeID);
            checkInverseRatioVentilation();
            checkPressureLimited();
        }
    }


    //=============================
    // _SetActiveVentilationMode
    //=============================
    private void _SetActiveVentilationMode(VentModeID modeID, bool recoverFromBackup)
    {
        if (modeID != m_presetMode.ModeID)
        {
            // Previews the mode first if it is not already the preset, so every control has been
            // through BeginPreset and FinalizePreset for it before ActivateMode runs.
            SetVirtualVentilationMode(modeID);
        }
        m_activeMode.ModeID = modeID;
        ((ControlledEnumParameter)m_Controls[(int)ModeControlID.ACTIVEMODE]).SetValue((int)modeID);
        for (ModeControlID id = ModeControlID._STARTUP_COUNT; (int)id < (int)ModeControlID._COUNT; id++)
        {
            m_Controls[(int)id].ActivateMode();
        }
        // In standby the controls switch mode but nothing is started; OffStandby starts the mode
        // later.
        if (!m_standBy)
        {
            m_monitor.beginUpdateDeviceEvents();
            try
            {
                m_monitor.clearAlarm(DeviceAlarmData.AlarmID.ASV_TARGET);
                startMode(false);
            }
            finally
            {
                // Closes the device-event batch even if clearing the alarm or starting the mode
                // throws.
                m_monitor.endUpdateDeviceEvents();
            }
        }
        updateInfoParams();
        EventSystemExtension.TriggerModeChange();
        EventSystemExtension.TriggerParamRefresh();
        EventSystemExtension.TriggerResetCurves();
    }


    //=============================
    // SetActiveVentilationMode
    //=============================
    public void SetActiveVentilationMode(VentModeID modeID)
    {
        // Choosing the current mode again still restarts it while the ventilator is in backup
        // ventilation, which returns it to normal ventilation.
        if (modeID != m_activeMode.ModeID || m_ventilator.getState() == VentilatorState.BACKUP_VENTILATION)
        {
            _SetActiveVentilationMode(modeID, false);
        }
    }


    //=============================
    // SetActiveVentilationMode
    //=============================
    public void SetActiveVentilationMode(string modeName)
    {
        SetActiveVentilationMode(UnityID.ModesHash[modeName]);
    }


    //=============================
    // beginUpdate
    //=============================
    protected void beginUpdateControls()
    {
        // Opens an update batch on the mode controls only; startup controls are not included.
        // Every call must be matched by endUpdateControls, which this class does in finally
        // blocks.
        for (int id = (int)ModeControlID._STARTUP_COUNT; id < (int)ModeControlID._COUNT; id++)
        {
            m_Controls[id].beginUpdate();
        }
    }


    //=============================
    // endUpdate
    //=============================
    protected void endUpdateControls()
    {
        for (int id = (int)ModeControlID._STARTUP_COUNT; id < (int)ModeControlID._COUNT; id++)
        {
            m_Controls[id].endUpdate();
        }
    }


    //=============================
    // RevertToDefaultValues
    //=============================
    private void RevertToDefaultValues()
    {
        // Uses IBW's active value. All controls revert first, and limits are reloaded in a second
        // pass, so every limit is computed from the complete set of new defaults rather than from
        // a half-reverted set.
        var targetIBW = m_Controls[(int)ModeControlID.IBW].GetActiveValueFloat();
        beginUpdateControls();
        try
        {
            for (ModeControlID id = ModeControlID._STARTUP_COUNT; (int)id < (int)ModeControlID._COUNT; id++)
            {
                m_Controls[(int)id].RevertToDefaultValue(m_presetMode.ModeID, targetIBW);
            }
            for (ModeControlID id = ModeControlID._STARTUP_COUNT; (int)id < (int)ModeControlID._COUNT; id++)
            {
                m_Controls[(int)id].ReloadDynamicLimits(m_timingPhilosophy, m_presetMode.ModeID);
            }
        }
        finally
        {
            endUpdateControls();
        }
    }


    //=============================
    // OnStandby
    //=============================
    public void OnStandby()
    {
        // Runs only on entry into standby. It clears the inverse flag, disarms the apnea watchdog,
        // suppresses alarms, puts the ventilator on standby and reverts mode controls to defaults.
        // Then every control, startup ones included, is marked as standby.
        if (!m_standBy)
        {
            m_standBy = true;
            m_InverseRatioVentilation = false;
            m_monitor.resetApneaWatchdog(false);
            m_monitor.SupressAlarms();
            m_ventilator.standBy();
            beginUpdateControls();
            try
            {
                RevertToDefaultValues();
                for (int id = (int)ModeControlID._FIRST; id < (int)ModeControlID._COUNT; id++)
                {
                    m_Controls[id].SetStandby(true);
                }
            }
            finally
            {
                endUpdateControls();
            }
            EventSystemExtension.TriggerBackUp(false);
        }
    }


    //=============================
    // OffStandby
    //=============================
    public void OffStandby()
    {
        if (m_standBy)
        {
            // All steps run inside a device-event batch that is closed in finally. m_standBy must
            // be cleared before startMode, because both alarm checks treat standby as off.
            m_monitor.beginUpdateDeviceEvents();
            try
            {
                for (int id = (int)ModeControlID._FIRST; id < (int)ModeControlID._COUNT; id++)
                {
                    m_Controls[id].SetStandby(false);
                }
                m_monitor.EnableAlarms();
                m_standBy = false;
                startMode(false);
                EventSystemExtension.TriggerBackUp(false);
            }
            finally
            {
                m_monitor.endUpdateDeviceEvents();
            }
        }
    }


    //=============================
    // IsParamActiveInCurrentMode
    //=============================
    public bool IsParamActiveInCurrentMode(string unity_id)
    {
        return m_Controls[(int)UnityID.ControlsHash[unity_id]].State.IsActive();
    }


    //=============================
    // CancelManeuver
    //=============================
    public ManeuverOperationResult CancelManeuver()
    {
        // Maneuver requests go straight to the ventilator model, and its result is returned
        // unchanged.
        return m_ventilator.cancelManeuver();
    }


    //=============================
    // StartManeuver_PVTool
    //=============================
    public ManeuverOperationResult StartManeuver_PVTool()
    {
        return m_ventilator.startPVTool();
    }


    //=============================
    // StartManeuver_InspHold
    //=============================
    public ManeuverOperationResult StartManeuver_InspHold()
    {
        return m_ventilator.startInspHold();
    }


    //=============================
    // StartManeuver_ExpHold
    //=============================
    public ManeuverOperationResult StartManeuver_ExpHold()
    {
        return m_ventilator.startExpHold();
    }


    //=============================
    // _createControls
    //=============================
    protected virtual void _createControls()
    {
    }


    //=============================
    // ParameterLogic
    //=============================
    public ParameterLogic(MonitorLogic monitor, VentModel ventilator, IPatientModel patientModel)
    {
        // Starts in standby, so building the object sets up settings without starting ventilation.
        m_standBy = true;
        m_ventilator = ventilator;
        m_timingPhilosophy = ventilator.getTimingPhilosophy();
        m_monitor = monitor;
        m_patientModel = patientModel;
        UnityID.Initialize();
        // Adds "Vt" as another key for VT_ML when Initialize has not already added it.
        if (!UnityID.ControlsHash.ContainsKey("Vt"))
            UnityID.ControlsHash.Add("Vt", ModeControlID.VT_ML);
        // Allocated before the two views, which keep a reference to this array.
        m_Controls = new ControlledParameter[(int)ModeControlID._COUNT];
        m_activeMode = new VentilationMode(this, false);
        m_presetMode = new VentilationMode(this, true);
        // Derived classes fill m_Controls here. The virtual call runs before a derived constructor
        // body, so overrides cannot use state set there. The backup controls below wrap their
        // primaries, so those primaries must exist by then.
        _createControls();
        m_Controls[(int)ModeControlID.BACKUP_PCONTROL_MBAR] = new ControlledBackupParameter(ModeControlID.BACKUP_PCONTROL_MBAR, m_Controls[(int)ModeControlID.PCONTROL_MBAR]);
        m_Controls[(int)ModeControlID.BACKUP_RATE_BPM] = new ControlledBackupParameter(ModeControlID.BACKUP_RATE_BPM, m_Controls[(int)ModeControlID.RATE_BPM]);
        m_Controls[(int)ModeControlID.BACKUP_TI_SEC] = new ControlledBackupParameter(ModeControlID.BACKUP_TI_SEC, m_Controls[(int)ModeControlID.TI_SEC]);
        m_Controls[(int)ModeControlID.BACKUP_I_2_E] = new ControlledBackupParameter(ModeControlID.BACKUP_I_2_E, m_Controls[(int)ModeControlID.I_2_E]);
        m_Controls[(int)ModeControlID.BACKUP_VT_ML] = new ControlledBackupParameter(ModeControlID.BACKUP_VT_ML, m_Controls[(int)ModeControlID.VT_ML]);

        // Sets patient mode 0 and start mode APVSIMV, and hides the loudness control.
        m_Controls[(int)ModeControlID.PATIENTMODE].SetValue(0);
        m_Controls[(int)ModeControlID.ACTIVEMODE].SetValue((int)VentModeID.APVSIMV);
        m_Controls[(int)ModeControlID.LOUDNESS_CONTROL].SetHidden(true);
        // Hands itself to the patient model as IPatientModelAutoset before ACTIVEMODE is read
        // back, so anything the model sets through that interface is already in place.
        m_patientModel.initAutoset(this);

        VentilationMode preset = m_presetMode;
        VentilationMode active = m_activeMode;
        // Both views take the ACTIVEMODE value, so no preview is pending after construction.
        VentModeID virtualMode = active.ModeID = (VentModeID)m_Controls[(int)ModeControlID.ACTIVEMODE].GetCurrentValueInt();
        VentModeID activeMode = preset.ModeID = virtualMode;
        var targetIBW = m_Controls[(int)ModeControlID.IBW].GetValue();
        // Unlike later previews, these loops start at _FIRST and include startup controls. All
        // controls begin the preset, then all are finalized, then all are activated.
        for (ModeControlID id = ModeControlID._FIRST; (int)id < (int)ModeControlID._COUNT; id++)
        {
            m_Controls[(int)id].BeginPreset(m_timingPhilosophy, activeMode, targetIBW);
        }
        for (ModeControlID id = ModeControlID._FIRST; (int)id < (int)ModeControlID._COUNT; id++)
        {
            m_Controls[(int)id].FinalizePreset(m_timingPhilosophy, activeMode);
        }
        
        for (ModeControlID id = ModeControlID._FIRST; (int)id < (int)ModeControlID._COUNT; id++)
        {
            m_Controls[(int)id].ActivateMode();
        }
        // Binds seven monitored values to their limit pairs and alarm IDs.
        assignLimits(mdl_outNum_full_set.MDL_O_V_EXP_MIN, ModeControlID._LIMITS_FIRST, DeviceAlarmData.AlarmID.MINVOL_HIGH, ModeControlID.MONVOL_LOW, DeviceAlarmData.AlarmID.MINVOL_LOW);
        assignLimits(mdl_outNum_full_set.MDL_O_F_TOTAL, ModeControlID.RATE_HIGH, DeviceAlarmData.AlarmID.RATE_HIGH, ModeControlID.RATE_LOW, DeviceAlarmData.AlarmID.RATE_LOW);
        assignLimits(mdl_outNum_full_set.MDL_O_VT, ModeControlID.VT_HIGH, DeviceAlarmData.AlarmID.VT_HIGH, ModeControlID.VT_LOW, DeviceAlarmData.AlarmID.VT_LOW);
        assignLimits(mdl_outNum_full_set.MDL_O_ETCO2, ModeControlID.PETCO2_HIGH, DeviceAlarmData.AlarmID.PETCO2_HIGH, ModeControlID.PETCO2_LOW, DeviceAlarmData.AlarmID.PETCO2_LOW);
        assignLimits(mdl_outNum_full_set.MDL_O_PMAX, ModeControlID.PRESSURE_HIGH_MBAR, DeviceAlarmData.AlarmID.PAW_HIGH, ModeControlID.PRESSURE_LOW_MBAR, DeviceAlarmData.AlarmID.PAW_LOW);
        assignLimits(mdl_outNum_full_set.MDL_O_SPO2, ModeControlID.SPO2_HIGH_PC, DeviceAlarmData.AlarmID.SPO2_HIGH, ModeControlID.SPO2_LOW_PC, DeviceAlarmData.AlarmID.SPO2_LOW);
        assignLimits(mdl_outNum_full_set.MDL_O_PULSE_OUT, ModeControlID.PULSE_HIGH_BPM, DeviceAlarmData.AlarmID.PULSE_HIGH, ModeControlID.PULSE_LOW_BPM, DeviceAlarmData.AlarmID.PULSE_LOW);
        // The info array is built after the controls but before updateInfoParams, which writes
        // into it.
        m_InfoParams = new InfoParameter[(int)InfoParameterID._COUNT];
        for (InfoParameterID id = InfoParameterID.IBW; (int)id < (int)InfoParameterID._COUNT; id++)
        {
            m_InfoParams[(int)id] = new InfoParameter(id);
        }
        updateInfoParams();
        updateInfoParam_PVManeuverTime();

        // Handlers are registered last, so nothing done during setup reaches them. Startup
        // controls report to onStartupControlChanged and mode controls to onModeControlChanged.
        for (ModeControlID id = ModeControlID._FIRST; (int)id < (int)ModeControlID._STARTUP_COUNT; id++)
        {
            m_Controls[(int)id].registerEventHandler(onStartupControlChanged);
        }
        for (ModeControlID id = ModeControlID._STARTUP_COUNT; (int)id < (int)ModeControlID._COUNT; id++)
        {
            m_Controls[(int)id].registerEventHandler(onModeControlChanged);
        }
        m_monitor.registerDeviceEventsCallback(onDeviceEvent);
    }


    //=============================
    // checkInverseRatioVentilation
    //=============================
    private void checkInverseRatioVentilation()
    {
        if (m_standBy)
        {
            // In standby only the flag is cleared; the monitor is not called.
            m_InverseRatioVentilation = false;
        }
        else
        {
            bool inverseRatioVent = false;

            ControlledParameter cpRate;
            // Needs an active rate. With I:E active, a positive control means a ratio above 1:1.
            // Otherwise TI or THOCH counts when it exceeds half the cycle: rate 20 gives 3 s, so
            // TI 1.6 > 1.5 counts as inverse.
            if (getActiveParameter(ModeControlID.RATE_BPM, out cpRate))
            {
                ControlledParameter cpRatio;
                if (getActiveParameter(ModeControlID.I_2_E, out cpRatio))
                {
                    inverseRatioVent = cpRatio.GetActiveValueFloat() > 0f;
                }
                else if( getActiveParameter(ModeControlID.TI_SEC, out cpRatio) || getActiveParameter(ModeControlID.THOCH_SEC, out cpRatio))
                {
                    float cycleSec = 60.0f / cpRate.GetActiveValueFloat();
                    float TinspSec = cpRatio.GetActiveValueFloat();
                    inverseRatioVent = cycleSec / 2.0f < TinspSec;
                }
            }

            // Only a change of state calls the monitor.
            if (m_InverseRatioVentilation != inverseRatioVent)
            {
                m_InverseRatioVentilation = inverseRatioVent;
                if (m_InverseRatioVentilation)
                {
                    m_monitor.setAlarm(DeviceAlarmData.AlarmID.INVERSE_RATIO);
                }
                else
                {
                    m_monitor.clearAlarm(DeviceAlarmData.AlarmID.INVERSE_RATIO);
                }
            }
        }
    }

    //=============================
    // _getActiveValue
    //=============================
    //return value 'false', if controlled parameter is not active
    private bool _getActiveValue(ModeControlID id, out float value)
    {
        // value is 0 when the control is not active; checkPressureLimited relies on this for its
        // starting pMax of 0.
        value = 0.0f;
        ControlledParameter cp;
        if (getActiveParameter(id, out cp))
        {
            value = cp.GetActiveValueFloat();
            return true;
        }
        return false;
    }

    //=============================
    // _getValue
    //=============================
    private float _getValue(ModeControlID id)
    {
        return m_Controls[(int)id].GetActiveValueFloat();
    }

    //=============================
    // checkPressureLimited
    //=============================
    private void checkPressureLimited()
    {
        if (m_standBy)
        {
            m_PressureLimited = false;
        }
        else
        {
            float pMax = 0.0f;
            // DUOPAP uses Phigh plus Psupport, with Psupport read whatever its state. APRV uses
            // Phigh alone. Other modes take the largest of PEEP plus Pcontrol, Psupport or Pinsp
            // among the active ones, starting from 0.
            if (_getActiveValue(ModeControlID.PHIGH_DUOPAP_MBAR, out pMax))
            {
                pMax += _getValue(ModeControlID.PSUPPORT_MBAR);
            }
            else if (!_getActiveValue(ModeControlID.PHIGH_APRV_MBAR, out pMax))
            {
                float peep = _getValue(ModeControlID.PEEP_MBAR);
                float pAct;
                if (_getActiveValue(ModeControlID.PCONTROL_MBAR, out pAct))
                {
                    pMax = Mathf.Max(pMax, peep + pAct);
                }
                if (_getActiveValue(ModeControlID.PSUPPORT_MBAR, out pAct))
                {
                    pMax = Mathf.Max(pMax, peep + pAct);
                }

                if (_getActiveValue(ModeControlID.PINSP_MBAR, out pAct))
                {
                    pMax = Mathf.Max(pMax, peep + pAct);
                }
            }

            // Pressure-limited means pMax is within 10 of the high-pressure alarm limit. With the
            // limit at 30, PEEP 5 plus Pcontrol 16 gives 21 > 20, so it is limited; Pcontrol 15
            // gives 20, which is not.
            m_monitor.SetPressureLimited((pMax > _getValue(ModeControlID.PRESSURE_HIGH_MBAR) - 10f));
        }
    }

    //=============================
    // onDeviceEvent
    //=============================
    private void onDeviceEvent(IDeviceEvents sender, DeviceEventEvents events)
    {
        // Ignored in standby. Only ACTIVE_ALARM events whose most recent alarm is one of the two
        // apnea kinds switch between backup and normal ventilation.
        if (!m_standBy && events.contains(DeviceEventEvents.ACTIVE_ALARM))
        {
            DeviceAlarm recentAlarm = sender.getRecentAlarm();
            if(recentAlarm != null)
            {
                switch (recentAlarm.AlarmId)
                {
                    case DeviceAlarmData.AlarmID.APNEAVENT:
                        startMode(true);
                        EventSystemExtension.TriggerBackUp(true);
                        break;
                    case DeviceAlarmData.AlarmID.APNEAENDED:
                        startMode(false);
                        EventSystemExtension.TriggerBackUp(false);
                        break;
                }
            }
        }
    }


    //=============================
    // onStartupControlChanged
    //=============================
    private void onStartupControlChanged(Parameter sender, ParameterEvents events)
    {
        // A committed IBW change in standby reverts every control. Otherwise only BACKUP_CONTROLS
        // are reset and reloaded, inside a beginUpdateControls and endUpdateControls bracket.
        if (events.contains(ParameterEvents.VALUE) && sender.ID == (int)ModeControlID.IBW)
        {
            float ibw = sender.GetCurrentValueFloat();
            if (m_standBy)
            {
                RevertToDefaultValues();
            }
            else
            {
                beginUpdateControls();
                try
                {
                    foreach (ModeControlID id in BACKUP_CONTROLS)
                    {
                        m_Controls[(int)id].RevertToDefaultValue(m_presetMode.ModeID, ibw);
                    }
                    foreach (ModeControlID id in BACKUP_CONTROLS)
                    {
                        m_Controls[(int)id].ReloadDynamicLimits(m_timingPhilosophy, m_presetMode.ModeID);
                    }
                }
                finally
                {
                    endUpdateControls();
                }
            }
            m_InfoParams[(int)InfoParameterID.IBW].SetValue(ibw);
            updateInfoParams();
            // Sets the default spontaneous rate by IBW band: below 5.8 gives 38, below 8 gives 32,
            // below 20 gives 25, below 29.9 gives 19, below 39 gives 17, below 59 gives 15, else
            // 12. So 25 kg gives 19 and 70 kg gives 12.
            m_ventilator.setDefaultSpontRR(ibw < 5.8f ? 38 : ibw < 8 ? 32 : ibw < 20 ? 25 : ibw < 29.9f ? 19 : ibw < 39 ? 17 : ibw < 59 ? 15 : 12);
        }
        // On a committed change, height and gender go to the patient model and IBW is rewritten
        // from it; then a refresh is requested.
        if (events.containsAll(ParameterEvents.VALUE | ParameterEvents.ACTIVEVALUE))
        {
            switch ((ModeControlID)sender.ID)
            {
                case ModeControlID._FIRST:
                    {
                        float bodyHeight = sender.GetValue();
                        m_patientModel.setHeight_cm(bodyHeight, m_standBy);
                        // Keeps the inch control in step with cm: 175 cm gives about 68.9 in.
                        m_Controls[(int)ModeControlID.BODYHEIGHT_INCH].SetValue(bodyHeight / 2.54f);
                        m_Controls[(int)ModeControlID.IBW].SetValue(m_patientModel.getIBW());
                    }
                    break;
                case ModeControlID.BODYHEIGHT_INCH:
                    {
                        // Only a user-flagged inch change is converted back to cm. Without this
                        // test, an inch value written by the cm branch could write cm again.
                        if (!events.contains(ParameterEvents.USER))
                            break;
                        float bodyHeight = sender.GetValue() * 2.54f;
                        m_patientModel.setHeight_cm(bodyHeight, m_standBy);
                        m_Controls[(int)ModeControlID._FIRST].SetValue(bodyHeight);
                        m_Controls[(int)ModeControlID.IBW].SetValue(m_patientModel.getIBW());
                    }
                    break;
                case ModeControlID.GENDER:
                    {
                        m_patientModel.setGender(sender.GetCurrentValueInt(), m_standBy);
                        m_Controls[(int)ModeControlID.IBW].SetValue(m_patientModel.getIBW());
                    }
                    break;
                case ModeControlID.IBW:
                case ModeControlID.ACTIVEMODE:
                case ModeControlID.LOUDNESS_CONTROL:
                default:
                    break;
            }
            EventSystemExtension.TriggerParamRefresh();
        }
        // While height or gender is being edited, a preview IBW is computed from edit values and
        // published without committing anything.
        if (events.contains(ParameterEvents.DISPLAY) && ((ControlledParameter)sender).State.containsAny(ControlledParameterState.Edit))
        {
            switch ((ModeControlID)sender.ID)
            {
                case ModeControlID._FIRST:
                    m_InfoParams[(int)InfoParameterID.IBW].SetValue(m_patientModel.calculateIBW(m_Controls[(int)ModeControlID.GENDER].GetCurrentEditValueInt(),
                        m_Controls[(int)ModeControlID._FIRST].GetCurrentEditValueFloat()));
                    updateInfoParams();
                    break;
                case ModeControlID.BODYHEIGHT_INCH:
                    m_InfoParams[(int)InfoParameterID.IBW].SetValue(m_patientModel.calculateIBW(m_Controls[(int)ModeControlID.GENDER].GetCurrentEditValueInt(),
                        m_Controls[(int)ModeControlID.BODYHEIGHT_INCH].GetCurrentEditValueFloat() * 2.54f));
                    updateInfoParams();
                    break;
                case ModeControlID.GENDER:
                    m_InfoParams[(int)InfoParameterID.IBW].SetValue(m_patientModel.calculateIBW(m_Controls[(int)ModeControlID.GENDER].GetCurrentEditValueInt(),
                        m_Controls[(int)ModeControlID._FIRST].GetCurrentEditValueFloat()));
                    updateInfoParams();
                    break;
            }
        }
        // Log-worthy changes are forwarded to the monitor's event log.
        if (events.contains(ParameterEvents.EVENTLOG))
        {
            m_monitor.AddModeControlEvent((ControlledParameter)sender);
        }
    }


    //=============================
    // onModeControlChanged
    //=============================
    private void onModeControlChanged(Parameter sender, ParameterEvents events)
    {
        // Dependency map for committed changes: each case reloads, for the preset mode, the limits
        // of every control whose _reloadDynamicLimits reads the changed one. A new dependency in a
        // Cp* class needs a matching entry here.
        if (events.containsAll(ParameterEvents.VALUE | ParameterEvents.ACTIVEVALUE))
        {
            VentModeID mode = m_presetMode.ModeID;
            switch ((ModeControlID)sender.ID)
            {
                case ModeControlID._LIMITS_FIRST:
                    m_Controls[(int)ModeControlID.MONVOL_LOW].ReloadDynamicLimits(m_timingPhilosophy, mode);
                    break;
                // Oxygen has no dependent limits.
                case ModeControlID.OXYGEN:
                    break;
                case ModeControlID.RATE_BPM:
                    m_Controls[(int)ModeControlID.TI_SEC].ReloadDynamicLimits(m_timingPhilosophy, mode);
                    m_Controls[(int)ModeControlID.RAMP_MS].ReloadDynamicLimits(m_timingPhilosophy, mode);
                    m_Controls[(int)ModeControlID.I_2_E].ReloadDynamicLimits(m_timingPhilosophy, mode);
                    m_Controls[(int)ModeControlID.VT_ML].ReloadDynamicLimits(m_timingPhilosophy, mode);
                    m_Controls[(int)ModeControlID.PLATEAU_PC].ReloadDynamicLimits(m_timingPhilosophy, mode);
                    m_Controls[(int)ModeControlID.TIP_SEC].ReloadDynamicLimits(m_timingPhilosophy, mode);
                    m_Controls[(int)ModeControlID.THOCH_SEC].ReloadDynamicLimits(m_timingPhilosophy, mode);
                    m_Controls[(int)ModeControlID.PEAK_FLOW].ReloadDynamicLimits(m_timingPhilosophy, mode);
                    break;

                case ModeControlID.TI_SEC:
                    m_Controls[(int)ModeControlID.RATE_BPM].ReloadDynamicLimits(m_timingPhilosophy, mode);
                    m_Controls[(int)ModeControlID.RAMP_MS].ReloadDynamicLimits(m_timingPhilosophy, mode);
                    m_Controls[(int)ModeControlID.VT_ML].ReloadDynamicLimits(m_timingPhilosophy, mode);
                    m_Controls[(int)ModeControlID.PLATEAU_PC].ReloadDynamicLimits(m_timingPhilosophy, mode);
                    break;

                case ModeControlID.I_2_E:
                    m_Controls[(int)ModeControlID.RATE_BPM].ReloadDynamicLimits(m_timingPhilosophy, mode);
                    m_Controls[(int)ModeControlID.RAMP_MS].ReloadDynamicLimits(m_timingPhilosophy, mode);
                    m_Controls[(int)ModeControlID.VT_ML].ReloadDynamicLimits(m_timingPhilosophy, mode);
                    m_Controls[(int)ModeControlID.PLATEAU_PC].ReloadDynamicLimits(m_timingPhilosophy, mode);
                    break;

                case ModeControlID.VT_ML:
                    m_Controls[(int)ModeControlID.RATE_BPM].ReloadDynamicLimits(m_timingPhilosophy, mode);
                    m_Controls[(int)ModeControlID.TI_SEC].ReloadDynamicLimits(m_timingPhilosophy, mode);
                    m_Controls[(int)ModeControlID.I_2_E].ReloadDynamicLimits(m_timingPhilosophy, mode);
                    m_Controls[(int)ModeControlID.PLATEAU_PC].ReloadDynamicLimits(m_timingPhilosophy, mode);
                    m_Controls[(int)ModeControlID.TIP_SEC].ReloadDynamicLimits(m_timingPhilosophy, mode);
                    m_Controls[(int)ModeControlID.PEAK_FLOW].ReloadDynamicLimits(m_timingPhilosophy, mode);
                    break;

                case ModeControlID.PLATEAU_PC:
                    m_Controls[(int)ModeControlID.RATE_BPM].ReloadDynamicLimits(m_timingPhilosophy, mode);
                    m_Controls[(int)ModeControlID.TI_SEC].ReloadDynamicLimits(m_timingPhilosophy, mode);
                    m_Controls[(int)ModeControlID.I_2_E].ReloadDynamicLimits(m_timingPhilosophy, mode);
                    m_Controls[(int)ModeControlID.VT_ML].ReloadDynamicLimits(m_timingPhilosophy, mode);
                    break;

                case ModeControlID.PEEP_MBAR:
                    m_Controls[(int)ModeControlID.PASV_LIMIT_MBAR].ReloadDynamicLimits(m_timingPhilosophy, mode); // can react
                    m_Controls[(int)ModeControlID.PHIGH_DUOPAP_MBAR].ReloadDynamicLimits(m_timingPhilosophy, mode);
                    break;

                case ModeControlID.PASV_LIMIT_MBAR:
                    m_Controls[(int)ModeControlID.PEEP_MBAR].ReloadDynamicLimits(m_timingPhilosophy, mode); // can react
                    break;

                case ModeControlID.PLOW_APRV_MBAR:
                    m_Controls[(int)ModeControlID.PHIGH_APRV_MBAR].ReloadDynamicLimits(m_timingPhilosophy, mode);
                    break;

                case ModeControlID.PHIGH_APRV_MBAR:
                    m_Controls[(int)ModeControlID.PLOW_APRV_MBAR].ReloadDynamicLimits(m_timingPhilosophy, mode);
                    break;

                case ModeControlID.PHIGH_DUOPAP_MBAR:
                    m_Controls[(int)ModeControlID.PEEP_MBAR].ReloadDynamicLimits(m_timingPhilosophy, mode);
                    m_Controls[(int)ModeControlID.RAMP_MS].ReloadDynamicLimits(m_timingPhilosophy, mode);
                    break;

                case ModeControlID.PEAK_FLOW:
                    m_Controls[(int)ModeControlID.RATE_BPM].ReloadDynamicLimits(m_timingPhilosophy, mode);
                    m_Controls[(int)ModeControlID.VT_ML].ReloadDynamicLimits(m_timingPhilosophy, mode);
                    m_Controls[(int)ModeControlID.TIP_SEC].ReloadDynamicLimits(m_timingPhilosophy, mode);
                    break;

                case ModeControlID.TIP_SEC:
                    m_Controls[(int)ModeControlID.RATE_BPM].ReloadDynamicLimits(m_timingPhilosophy, mode);
                    m_Controls[(int)ModeControlID.VT_ML].ReloadDynamicLimits(m_timingPhilosophy, mode);
                    m_Controls[(int)ModeControlID.PEAK_FLOW].ReloadDynamicLimits(m_timingPhilosophy, mode);
                    m_Controls[(int)ModeControlID.PEAK_FLOW].ReloadDynamicLimits(m_timingPhilosophy, mode);
                    break;

                case ModeControlID.THOCH_SEC:
                    m_Controls[(int)ModeControlID.RATE_BPM].ReloadDynamicLimits(m_timingPhilosophy, mode);
                    m_Controls[(int)ModeControlID.RAMP_MS].ReloadDynamicLimits(m_timingPhilosophy, mode);
                    m_Controls[(int)ModeControlID.APRTLOW_SEC].ReloadDynamicLimits(m_timingPhilosophy, mode);
                    break;

                case ModeControlID.APRTLOW_SEC:
                    m_Controls[(int)ModeControlID.THOCH_SEC].ReloadDynamicLimits(m_timingPhilosophy, mode);
                    break;

                case ModeControlID.MONVOL_LOW:
                    m_Controls[(int)ModeControlID._LIMITS_FIRST].ReloadDynamicLimits(m_timingPhilosophy, mode);
                    break;

                case ModeControlID.RATE_HIGH:
                    m_Controls[(int)ModeControlID.RATE_LOW].ReloadDynamicLimits(m_timingPhilosophy, mode);
                    break;

                case ModeControlID.RATE_LOW:
                    m_Controls[(int)ModeControlID.RATE_HIGH].ReloadDynamicLimits(m_timingPhilosophy, mode);
                    break;

                case ModeControlID.VT_HIGH:
                    m_Controls[(int)ModeControlID.VT_LOW].ReloadDynamicLimits(m_timingPhilosophy, mode);
                    break;

                case ModeControlID.VT_LOW:
                    m_Controls[(int)ModeControlID.VT_HIGH].ReloadDynamicLimits(m_timingPhilosophy, mode);
                    break;

                case ModeControlID.PETCO2_HIGH:
                    m_Controls[(int)ModeControlID.PETCO2_LOW].ReloadDynamicLimits(m_timingPhilosophy, mode);
                    break;

                case ModeControlID.PETCO2_LOW:
                    m_Controls[(int)ModeControlID.PETCO2_HIGH].ReloadDynamicLimits(m_timingPhilosophy, mode);
                    break;

                case ModeControlID.PRESSURE_HIGH_MBAR:
                    m_Controls[(int)ModeControlID.PRESSURE_LOW_MBAR].ReloadDynamicLimits(m_timingPhilosophy, mode);
                    m_Controls[(int)ModeControlID.PEEP_MBAR].ReloadDynamicLimits(m_timingPhilosophy, mode);
                    m_Controls[(int)ModeControlID.PLOW_APRV_MBAR].ReloadDynamicLimits(m_timingPhilosophy, mode);
                    break;

                case ModeControlID.PRESSURE_LOW_MBAR:
                    m_Controls[(int)ModeControlID.PRESSURE_HIGH_MBAR].ReloadDynamicLimits(m_timingPhilosophy, mode);
                    break;

                case ModeControlID.SPO2_HIGH_PC:
                    m_Controls[(int)ModeControlID.SPO2_LOW_PC].ReloadDynamicLimits(m_timingPhilosophy, mode);
                    break;

                case ModeControlID.SPO2_LOW_PC:
                    m_Controls[(int)ModeControlID.SPO2_HIGH_PC].ReloadDynamicLimits(m_timingPhilosophy, mode);
                    break;

                case ModeControlID.PULSE_HIGH_BPM:
                    m_Controls[(int)ModeControlID.PULSE_LOW_BPM].ReloadDynamicLimits(m_timingPhilosophy, mode);
                    break;

                case ModeControlID.PULSE_LOW_BPM:
                    m_Controls[(int)ModeControlID.PULSE_HIGH_BPM].ReloadDynamicLimits(m_timingPhilosophy, mode);
                    break;
            }
        }
        if (!this.m_standBy && events.contains(ParameterEvents.ACTIVEVALUE))
        {
            // Outside standby, every active-value change first makes the ventilator reload its
            // settings. Then apnea settings go to the monitor, and the inverse-ratio or
            // pressure-limited checks run.
            m_ventilator.ReloadControlSettings();
            switch ((ModeControlID)sender.ID)
            {
                case ModeControlID.APNEA_BACKUP:
                    {
                        m_monitor.setApneaBackup(sender.GetCurrentValueInt() == 1);
                    }
                    break;
                case ModeControlID.APNEATIME_HIGH_SEC:
                    {
                        m_monitor.setApneaTime(sender.GetCurrentValueFloat());
                    }
                    break;

                case ModeControlID.RATE_BPM:
                case ModeControlID.TI_SEC:
                case ModeControlID.THOCH_SEC:
                case ModeControlID.I_2_E:
                    checkInverseRatioVentilation();
                    break;
                default:
                    // The timing IDs handled above never reach here. Any other ID listed in
                    // MCID_AFFECTS_PLIMIT rechecks pressure limitation.
                    if (Array.IndexOf(MCID_AFFECTS_PLIMIT, (ModeControlID)sender.ID) >= 0)
                    {
                        checkPressureLimited();
                    }
                    break;
            }
        }
        // Display changes, including edits in progress, refresh the derived info values for
        // timing, volume and P/V maneuver settings.
        if (events.contains(ParameterEvents.DISPLAY))
        {
            switch ((ModeControlID)sender.ID)
            {
                case ModeControlID.VT_ML:
                case ModeControlID.RATE_BPM:
                case ModeControlID.I_2_E:
                case ModeControlID.PLATEAU_PC:
                case ModeControlID.TI_SEC:
                case ModeControlID.TIP_SEC:
                case ModeControlID.PEAK_FLOW:
                case ModeControlID.FLOWPATTERN_ENUM:
                case ModeControlID.THOCH_SEC:
                case ModeControlID.APRTLOW_SEC:
                case ModeControlID.MINVOL_PC:
                    updateInfoParams();
                    break;
                case ModeControlID.PVSTART_MBAR:
                case ModeControlID.PVTOP_MBAR:
                case ModeControlID.PVEND_MBAR:
                case ModeControlID.PVRAISE_MBARPERSEC:
                case ModeControlID.PVPAUSE_SEC:
                    updateInfoParam_PVManeuverTime();
                    break;
            }
        }
        if (events.contains(ParameterEvents.EVENTLOG))
        {
            m_monitor.AddModeControlEvent((ControlledParameter)sender);
        }
    }

    #region "IPatientModelAutoset"
    private void _beginUpdate()
    {
        // Each begin must be matched by one end; only the outermost end refreshes. For example,
        // begin, begin, end, end refreshes once.
        m_updateCounter++;
    }

    private void _endUpdate()
    {
        if (--m_updateCounter <= 0)
        {
            EventSystemExtension.TriggerParamRefresh();
        }
    }

    void IPatientModelAutoset.beginUpdate()
    {
        _beginUpdate();
    }

    void IPatientModelAutoset.endUpdate()
    {
        _endUpdate();
    }

    void IPatientModelAutoset.setStartupParameters(int gender, float bodyHeight_cm, float ibw)
    {
        // IBW is written last, so the passed ibw is the final value even if the height and gender
        // writes recompute IBW through onStartupControlChanged.
        m_Controls[(int)ModeControlID.GENDER].SetValue(gender);
        m_Controls[(int)ModeControlID._FIRST].SetValue(bodyHeight_cm);
        m_Controls[(int)ModeControlID.BODYHEIGHT_INCH].SetValue(bodyHeight_cm / 2.54f);
        m_Controls[(int)ModeControlID.IBW].SetValue(ibw);
        EventSystemExtension.TriggerParamRefresh();
    }

    void IPatientModelAutoset.setVentilationParameter(string id, float value)
    {
        try
        {
            // Any exception, an unknown id included, is swallowed, and the call then has no
            // further effect.
            m_Controls[(int)UnityID.ControlsHash[id]].ChangeValue(value);
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Each overload reports whether a control is active or preset. The multi-id overloads return
    /// the first candidate in that state, or the last candidate with false.
    /// </summary>
    private bool TryGetParam(VentModeID mode, ModeControlID id1)
    {
        return m_Controls[(int)id1].State.IsActiveOrPreset();
    }
    private bool TryGetParam(VentModeID mode, ModeControlID id1, out ControlledParameter param)
    {
        param = m_Controls[(int)id1];
        return param.State.IsActiveOrPreset();
    }
    private bool TryGetParam(VentModeID mode, ModeControlID id1, ModeControlID id2, out ControlledParameter param)
    {
        param = m_Controls[(int)id1];
        if (!param.State.IsActiveOrPreset())
        {
            param = m_Controls[(int)id2];
            return param.State.IsActiveOrPreset();
        }
        return true;
    }
    private bool TryGetParam(VentModeID mode, ModeControlID id1, ModeControlID id2, ModeControlID id3, out ControlledParameter param)
    {
        param = m_Controls[(int)id1];
        if (!param.State.IsActiveOrPreset())
        {
            param = m_Controls[(int)id2];
            if (!param.State.IsActiveOrPreset())
            {
                param = m_Controls[(int)id3];
                return param.State.IsActiveOrPreset();
            }
        }
        return true;
    }

    private float calc_Ti_RateController(float rate, float i2e)
    {
        // Here i2e is a plain ratio. Rate 15 with ratio 0.5 gives 60×(1/3)/15 ≈ 1.333 s. An
        // invalid rate or a ratio of 0 or less gives the sentinel.
        return rate < kMinimumValid || i2e <= 0 ? kInvalidValue : 60f * (1.0f - 1.0f / (1.0f + i2e)) / rate;
    }
    private float calc_Ti_UserSetting(float rate, float i2e)
    {
        if (rate < kMinimumValid || i2e < kMinimumValid)
        {
            return kInvalidValue;
        }
        // Here i2e is in control form and is decoded as in Control2Fractional, so control −1
        // becomes 0.5 and also gives 1.333 s at rate 15.
        i2e = i2e >= 0f
            ? 1f + i2e
            : 1f / (1f - i2e);
        return 60f * (1.0f - 1.0f / (1.0f + i2e)) / rate;
    }

    /// <summary>
    /// Carries settings from the running mode into the previewed one. SetVirtualVentilationMode
    /// calls it after BeginPreset and before FinalizePreset. Values come from the APV/ASV
    /// controllers when the running mode is closed-loop, otherwise from the closest matching active
    /// control.
    /// </summary>
    private void transitParameterValuesFromMode(VentModeID activeMode, VentModeID presetMode, float IBW)
    {
        ControlledParameter cpPreset, cpActive;
        // PEEP and Plow APRV stand in for each other when changing between APRV and other modes.
        if (TryGetParam(presetMode, ModeControlID.PEEP_MBAR, out cpPreset))
        {
            if (TryGetParam(activeMode, ModeControlID.PLOW_APRV_MBAR, out cpActive))
            {
                cpPreset.AssignValue(cpActive);
            }
        }
        else if (TryGetParam(presetMode, ModeControlID.PLOW_APRV_MBAR, out cpPreset))
        {
            if(TryGetParam(activeMode, ModeControlID.PEEP_MBAR, out cpActive))
            {
                cpPreset.AssignValue(cpActive);
            }
        }

        // Pcontrol takes the controller's Pinsp target in APV or ASV. Otherwise, if the running
        // mode lacks Pcontrol, it takes Pinsp, or else the larger of Psupport and its own value.
        if (TryGetParam(presetMode, ModeControlID.PCONTROL_MBAR, out cpPreset))
        {
            if (activeMode.ModeIs_APV())
            {
               cpPreset.SetValueIfValid(m_ventilator.getAPVController().getControl_Pinsp());
            }
            else if (activeMode.ModeIs_ASV())
            {
               cpPreset.SetValueIfValid(m_ventilator.getASVController().getControl_Pinsp());
            }
            else if (!TryGetParam(activeMode, ModeControlID.PCONTROL_MBAR))
            {
                if (TryGetParam(activeMode, ModeControlID.PINSP_MBAR, out cpActive))
                {
                    cpPreset.AssignValue(cpActive);
                }
                else if (TryGetParam(activeMode, ModeControlID.PSUPPORT_MBAR, out cpActive))
                {
                    cpPreset.SetValueIfValid(Mathf.Max(cpActive.GetValue(), cpPreset.GetValue()));
                }
            }
        }

        // Pinsp is raised to Psupport when the running mode has Psupport but no Pinsp.
        if (TryGetParam(presetMode, ModeControlID.PINSP_MBAR, out cpPreset))
        {
            if (!TryGetParam(activeMode, ModeControlID.PINSP_MBAR) && TryGetParam(activeMode, ModeControlID.PSUPPORT_MBAR, out cpActive))
            {
                cpPreset.SetValueIfValid(Mathf.Max(cpActive.GetValue(), cpPreset.GetValue()));
            }
        }
        
        // Psupport takes the controller's Pinsp target in APV or ASV, or else Pcontrol, then
        // Pinsp, when the running mode lacks Psupport.
        if (TryGetParam(presetMode, ModeControlID.PSUPPORT_MBAR, out cpPreset))
        {
            if (activeMode.ModeIs_APV())
            {
               cpPreset.SetValueIfValid(m_ventilator.getAPVController().getControl_Pinsp());
            }
            else if (activeMode.ModeIs_ASV())
            {
               cpPreset.SetValueIfValid(m_ventilator.getASVController().getControl_Pinsp());
            }
            else if (!TryGetParam(activeMode, ModeControlID.PSUPPORT_MBAR)
                && TryGetParam(activeMode, ModeControlID.PCONTROL_MBAR, ModeControlID.PINSP_MBAR, out cpActive))
            {
                cpPreset.AssignValue(cpActive);
            }
        }

        // Leaving ASV, the rate takes the controller's current rate.
        if (TryGetParam(presetMode, ModeControlID.RATE_BPM, out cpPreset))
        {
            if (activeMode.ModeIs_ASV())
            {
                cpPreset.SetValueIfValid(m_ventilator.getASVController().getControl_Rate());
            }
        }

        // When I:E does not control the running mode, it returns to its default, except after
        // APRV. Going from APVCMV to CMV or SIMV also resets it.
        if (TryGetParam(presetMode, ModeControlID.I_2_E, out cpPreset))
        {
            if (!cpPreset.ControlsMode(m_timingPhilosophy, activeMode))
            {
                // [it makes no sense to clamp at I:E!]
                // [but app crashes without after closed chain mode]
                if (activeMode != VentModeID.APRV)
                    cpPreset.InternalRevertToDefaultValue(presetMode, IBW);
            }
            else if (activeMode == VentModeID.APVCMV && (presetMode == VentModeID.CMV || presetMode == VentModeID.SIMV))
            {
                 cpPreset.InternalRevertToDefaultValue(presetMode, IBW);
            }
        }
        else if (!TryGetParam(activeMode, ModeControlID.TI_SEC) && TryGetParam(presetMode, ModeControlID.TI_SEC, out cpPreset))
        {
            // When the previewed mode uses TI but the running one does not, TI is derived from a
            // rate and I:E. Leaving ASV it comes from the controller; otherwise it comes from the
            // running rate and I:E, or from the previewed mode's defaults.
            ControlledParameter cpRate, cpI2E;
            if (activeMode.ModeIs_ASV())
            {
                var asv = m_ventilator.getASVController();
                cpPreset.SetValueIfValid(calc_Ti_RateController(asv.getControl_Rate(), asv.getControl_I2E()));
            }
            else
            {
                TryGetParam(activeMode, ModeControlID.RATE_BPM, out cpRate);
                if (cpRate != null && TryGetParam(activeMode, ModeControlID.I_2_E, out cpI2E))
                {
                    cpPreset.SetValueIfValid(calc_Ti_UserSetting(cpRate.GetValue(), cpI2E.GetValue()));
                }
                else
                {
                    var rate = cpRate != null ? cpRate.GetValue() : m_Controls[(int)ModeControlID.RATE_BPM].getDefaultValue(presetMode, IBW);
                    var i2e = m_Controls[(int)ModeControlID.I_2_E].getDefaultValue(presetMode, IBW);
                    cpPreset.SetValueIfValid(calc_Ti_UserSetting(rate, i2e));
                }
            }
        }

        // Leaving ASV, VT takes the controller's volume target.
        if (TryGetParam(presetMode, ModeControlID.VT_ML, out cpPreset) && activeMode.ModeIs_ASV())
        {
            cpPreset.SetValueIfValid(m_ventilator.getASVController().getControl_VTarget());
        }
    }

    protected static float Factor_FlowPattern(ControlledParameter[] controls)
    {
        // Returns the fixed factor 2, so each peakQ and volume term above is twice VT.
        float defaultValue = 2f;
        return defaultValue;
    }
    protected static float Factor_Sigh(ControlledParameter[] controls)
    {
        // Returns 1, so the sigh factor leaves every volume term unchanged.
        float valueNormal = 1f;
        return valueNormal;
    }

    #endregion
}
