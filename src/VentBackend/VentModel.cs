/*
 * Simulates a ventilator control loop in fixed millisecond ticks. Interval advances a system timer
 * and, on each tick, runs the handler for the current phase stored in m_PhaseControlFunction,
 * passes the resulting pressure command, flow command and flag word to the ventilator-parameters
 * object, then advances the phase and cycle timers. The public start and cancel methods only
 * record a pending internal mode through setNextMode; the switch is applied inside the tick loop
 * or at the next end of inspiration or expiration. controlModeChange reloads settings and picks
 * inspiratory and expiratory patterns, controlPatternChange maps a pattern to a phase, and
 * controlPhaseChange installs the phase handler and flags. Breath boundaries go through
 * controlBeginOfInspiration and controlEndOfInspiration, which notify the patient model and the
 * APV and ASV controllers.
 */
using System;
using System.Linq;
using UnityEngine;

namespace VentBackend
{
    /// <summary>
    /// All times are integer milliseconds driven by tick counters, and pressures are compared
    /// against settings read in mbar. SetInput must be called before any start method, because
    /// controlModeChange, _ReloadControlSettings and startPVTool read m_Settings without checking
    /// it.
    /// </summary>
    public class VentModel
    {
        /// <summary>
        /// Acts as a ceiling and sentinel for the timers. Each phase timer stops counting once it
        /// reaches this value, and the manual cycle timers are parked here at construction and in
        /// standBy. As an inspiratory trigger window it marks the CMV modes: a patient trigger
        /// there never carries a cycle offset.
        /// </summary>
        private const int MS_NOCYCLE = 1560000;
        /// <summary>
        /// FTimer_CycleMax counts on every tick and is cleared at each begin of inspiration. If it
        /// passes this value, a VOID begin of inspiration is forced, so no breath cycle can run
        /// past 100000 ms without one.
        /// </summary>
        private const int MS_CYCLE_TIMEOUT = 100000;
        /// <summary>
        /// Used as the trigger window in VCSIMV, APVSIMV and DUOPAP. A patient trigger within the
        /// last 3000 ms of the mandatory cycle counts as PATIENT_CYCLE. An earlier one counts as
        /// PATIENT_SUPPORT.
        /// </summary>
        private const int MS_TRIGGERWINDOW = 3000;
        /// <summary>
        /// checkPatientTrigger ignores the patient for the first 300 ms of any phase.
        /// </summary>
        private const int MS_EXP_MIN = 300;
        /// <summary>
        /// The pressure support handlers do not test the expiratory flow criterion during the first
        /// 100 ms of a phase, while peak flow is still building.
        /// </summary>
        private const int MS_INSP_MIN = 100;
        /// <summary>
        /// Flow command used with every pressure-driven phase and with standby, so pressure alone
        /// shapes delivery. The CMV and PV-tool expiratory phases use CCONTROL_FLOW_CMVEXPMAX
        /// instead.
        /// </summary>
        private const float CPNEUMATIC_FLOW_MAX = 180000;
        private const float CCONTROL_FLOW_CMVEXPMAX = 12000;

        private const int IDMODE_INTERN_FIRST = 15;
        /// <summary>
        /// Maneuver modes 15 to 17 are numbered after the user modes 1 to 14 that appear in the
        /// mode switches. _ReloadControlSettings sends them to its default branch, and
        /// controlModeChange gives them their own patterns.
        /// </summary>
        private const int IDMODE_PVTOOL = 15;
        private const int IDMODE_INSPHOLD = 16;
        private const int IDMODE_EXPHOLD = 17;
        private const int IDMODE_INTERN_COUNT = 18;

        /// <summary>
        /// Tells how the mode waiting in FControl_Enum_InternalNextMode gets applied. user and
        /// apneaReset switch on the next tick unless a mandatory inspiration is running; in that
        /// case they switch at that inspiration's mandatory end. nextEOI switches at the next end
        /// of inspiration. nextEOE switches at the next end of expiration, in place of the
        /// following inspiration.
        /// </summary>
        private enum InternalModeChange
        {
            none,
            user,
            apneaReset,
            nextEOI,
            nextEOE
        }
        /// <summary>
        /// controlModeChange picks one expiratory and one inspiratory pattern per mode.
        /// controlPatternChange then turns the pattern for the requested half-cycle into a phase
        /// id. Inspiratory pattern NONE leads to the standby phase.
        /// </summary>
        private const int IDPATTERN_EXP_STANDBY = 0;
        private const int IDPATTERN_EXP_CMV = 1;
        private const int IDPATTERN_EXP_SPONT = 2;
        private const int IDPATTERN_EXP_ASV = 3;
        private const int IDPATTERN_EXP_APRV = 4;
        private const int IDPATTERN_EXP_PVTOOL = 5;
        private const int IDPATTERN_EXP_HOLD = 6;
        private const int IDPATTERN_INSP_NONE = 0;
        private const int IDPATTERN_INSP_VC = 1;
        private const int IDPATTERN_INSP_PCONTROL = 2;
        private const int IDPATTERN_INSP_PCONTROLSUPP = 3;
        private const int IDPATTERN_INSP_PVTOOL = 4;
        private const int IDPATTERN_INSP_PSUPPORT = 5;

        /// <summary>
        /// FControl_Enum_Phase holds one of these values. controlPhaseChange assigns each one a
        /// handler. IDPHASE_INSP_PSUPPORT_MAN and IDPHASE_EXP_PSUPPORT share
        /// controlPhase_Exp_Psupport and differ only in the flags they set.
        /// </summary>
        private const int IDPHASE_STANDBY = 0;
        private const int IDPHASE_INSP_VC = 1;
        private const int IDPHASE_INSP_PCONTROL = 2;
        private const int IDPHASE_INSP_PCONTROLSUPP = 3;
        private const int IDPHASE_INSP_PSUPPORT = 4;
        private const int IDPHASE_INSP_PVTOOL = 5;
        private const int IDPHASE_EXP_CMV = 6;
        private const int IDPHASE_EXP_SPONT = 7;
        private const int IDPHASE_EXP_ASV = 8;
        private const int IDPHASE_EXP_PSUPPORT = 9;
        private const int IDPHASE_EXP_APRV = 10;
        private const int IDPHASE_EXP_PVTOOL_PSTART = 11;
        private const int IDPHASE_EXP_PVTOOL_PFALL = 12;
        private const int IDPHASE_HOLD = 13;
        private const int IDPHASE_INSP_PSUPPORT_MAN = 14;

        /// <summary>
        /// controlPhaseChange ANDs the flag word with this mask. Only the parameter,
        /// pressure-limited and event bits survive, so each new phase starts with its own phase
        /// bits only.
        /// </summary>
        private const uint PHASE_CHANGE_MASK = VentFlags.PARAM | VentFlags.PHASE_PRESSURELIMITED | VentFlags.EVENT;  // reset all IT/IP timers

        private VentilatorState m_State;
        private IVentilatorSettings m_Settings;
        private IVentilatorParameters m_VentilatorParameters;
        private IPatientModel m_PatientModel;
        private IIASVController m_IASVController;
        private APVController m_APVController;
        /// <summary>
        /// Handler for the current phase. Interval calls it once per tick while no immediate mode
        /// change is pending, and controlPhaseChange also calls it right after installing it. Only
        /// the constructor and controlPhaseChange assign it.
        /// </summary>
        private Action m_PhaseControlFunction;

        /// <summary>
        /// Holds the milliseconds simulated beyond the last requested interval. Interval subtracts
        /// the requested span after its tick loop, so any overshoot shortens the next call.
        /// </summary>
        private int m_Timer_System;
        private float FPneumatic_Control_Pressure;
        private float FPneumatic_Control_Flow;
        /// <summary>
        /// The context for the pending mode change. controlModeChange sets it back to none once the
        /// change is applied.
        /// </summary>
        private InternalModeChange FControl_Enum_ChangeMode;
        /// <summary>
        /// Flag word handed to m_VentilatorParameters.Interval on every tick. The EVENT bits are
        /// cleared right after that call, so each event is seen for one tick only.
        /// </summary>
        private UInt32 FControl_Flags;
        /// <summary>
        /// Pressure-limit level from 0 to 2, mirrored into the PHASE_PRESSURELIMITED bit by
        /// setPLimitState. Any nonzero level sets the bit.
        /// </summary>
        private int FControl_Flag_PressureLtd;
        private VentConfigTimingPhilosophy FControl_Enum_Timing;
        /// <summary>
        /// Selects the volume-control waveform: 0 square, 1 decelerating to half, 2 sine, 3
        /// decelerating to zero. Any other value is treated as sine by the peak-flow math and the
        /// phase setup.
        /// </summary>
        private int FControl_Enum_FlowPattern = 1;
        /// <summary>
        /// Read from the PATIENTMODE setting on each mode change. A value of 1 or more uses the TI
        /// setting directly, while 0 lets FControl_Enum_Timing choose how inspiratory time is
        /// derived.
        /// </summary>
        private int FControl_Enum_Patient;
        private VentModeID FControl_Enum_VentilationMode;
        /// <summary>
        /// The mode whose settings and patterns are in use. FControl_Enum_InternalNextMode is the
        /// requested one, and the two are equal once no change is pending.
        /// </summary>
        private int FControl_Enum_InternalMode;
        private int FControl_Enum_InternalNextMode;
        private int FControl_Enum_PatternInsp;
        private int FControl_Enum_PatternExp;
        private int FControl_Enum_Phase;
        /// <summary>
        /// Decremented at every non-VOID begin of inspiration while positive. It stops at 0, and
        /// standBy resets it to 0.
        /// </summary>
        private int FControl_Counter_PVToolDisable;
        /// <summary>
        /// Inspiration-support phases end once airway flow falls below this fraction of that
        /// breath's peak inspiratory flow. For example, 0.5 with a peak of 600 ends the phase below
        /// 300.
        /// </summary>
        private float FControl_Fraction_ETS = 0.5f;
        private float FControl_Fraction_FiO2 = 0.3f;

        /// <summary>
        /// Length of the mandatory cycle in ms. A value of 0, as in CPAP, means the spontaneous
        /// expiratory handler never time-triggers.
        /// </summary>
        private int FControl_Time_CycleMan;
        /// <summary>
        /// Spontaneous cycle length returned by the patient model. A value of 0 or less disables
        /// patient triggers in checkPatientTrigger.
        /// </summary>
        private int FControl_Time_CycleSpn;
        private int FControl_Time_Insp;
        /// <summary>
        /// Part of the inspiratory time during which volume-control flow is delivered. The rest of
        /// FControl_Time_Insp is a zero-flow pause.
        /// </summary>
        private int FControl_Time_Flow;
        private int FControl_Time_PVExp;
        private int FControl_Time_PVFall;
        /// <summary>
        /// Trigger window at the end of the mandatory cycle. It is 0 in modes where every early
        /// patient trigger is a support breath.
        /// </summary>
        private int FControl_Time_TriggerInsp;
        private int FControl_Time_TriggerExp;
        /// <summary>
        /// Interval in ms for re-polling the patient model's spontaneous rate during spontaneous
        /// expiration. A value of 0 disables polling.
        /// </summary>
        private int FControl_Time_PollSpnRate;

        /// <summary>
        /// These timers all count up by one tick until they reach MS_NOCYCLE. FTimer_Phase restarts
        /// at every phase change, while FTimer_CycleMan and FTimer_InspMan restart only at
        /// mandatory or patient-cycled inspirations.
        /// </summary>
        private int FTimer_CycleMan;
        private int FTimer_InspMan;
        private int FTimer_CycleSpn;
        private int FTimer_CycleMax;
        private int FTimer_Phase;
        private int FTimer_PollSpnRate;
        /// <summary>
        /// Read in mbar per second in controlModeChange. It is divided by 1000 after
        /// FControl_Time_Insp is derived, so the handlers use it per millisecond.
        /// </summary>
        private float FControl_PSlope_PVRamp;

        /// <summary>
        /// _ReloadControlSettings sets this to 0 on both of its paths, which reduces controlATC to
        /// clamping the pressure command.
        /// </summary>
        private float FControl_Factor_ATC;
        /// <summary>
        /// Ramp duration in ms used as the divisor in every pressure ramp. _ReloadControlSettings
        /// keeps it at 0.1 or more, so the divisor is never zero.
        /// </summary>
        private float FControl_Time_Ramp = 100f;
        /// <summary>
        /// The over-pressure threshold checked each tick and the ceiling for controlATC. Most modes
        /// derive FControl_Pressure_Limit as this value minus 10.
        /// </summary>
        private float FControl_Pressure_Max = 100f;
        private float FControl_Pressure_Limit;
        private float FControl_Pressure_Insp;
        private float FControl_Pressure_Exp;
        private float FControl_Pressure_Support;
        private float FControl_Pressure_SupportHigh;
        private float FControl_Pressure_PVTop;
        private float FControl_Pressure_PVPeep;

        /// <summary>
        /// Tidal volume used for volume-control peak flow and passed to the patient model as the
        /// breath target when the breath is volume controlled.
        /// </summary>
        private float FControl_Volume_Tital = 500f;
        private float FControl_Flow_Peak;

        /// <summary>
        /// Airway flow from the previous tick's parameter update. The phase handlers read it on the
        /// next tick.
        /// </summary>
        private float FMonitor_Flow_Airway;
        private float FMonitor_Flow_PeakInsp;

        private const float VDEFAULT_PLATEAU_PC = 0.0f;// default plateau percentage when considering PC control

        /// <summary>
        /// Starts with the standby handler and with both controllers asleep. The manual cycle
        /// timers are parked at MS_NOCYCLE so that no cycle appears to have elapsed before
        /// ventilation begins.
        /// </summary>
        public VentModel(IVentilatorParameters output, IPatientModel patientModel, IIASVController iAsvController, VentConfigTimingPhilosophy configTiming)
        {
            m_PhaseControlFunction = new Action(controlPhase_Standby);
            m_APVController = new APVController();

            m_VentilatorParameters = output;
            m_PatientModel = patientModel;
            m_IASVController = iAsvController;
            FControl_Enum_Timing = configTiming;

            m_APVController.sleep();
            m_IASVController.sleep();

            FTimer_CycleMan = MS_NOCYCLE;
            FTimer_InspMan = MS_NOCYCLE;
            //-- Default until real data is set --
            FControl_Pressure_Max = 100f;
            FControl_Pressure_Limit = 100f;
        }

        public void SetInput(IVentilatorSettings input)
        {
            // Only stores the reference. Nothing is read from it until a mode change or
            // ReloadControlSettings.
            m_Settings = input;
        }

        /// <summary>
        /// Converts the interval in seconds to whole ms and runs ticks until the system timer
        /// reaches it. For example, if a tick were 20 ms, a 0.05 s call would run 3 ticks (to 60
        /// ms) and carry 10 ms, so the next 0.05 s call would run 2 ticks.
        /// </summary>
        public void Interval(float interval)
        {
            // In standby no time is consumed, and standBy has already cleared m_Timer_System.
            if (m_State == VentilatorState.STANDBY)
                return;

            int IntervalMS = (int)Mathf.Round(interval * 1000.0f);
            while (m_Timer_System < IntervalMS)
            {
                this.m_Timer_System += DeviceConstants.MS_SYSTEM_INTERRUPT;// calculation interval in ms

                // higher level IP control depending on patient model response.
                switch (FControl_Enum_ChangeMode)
                {
                    // With no pending change, only the current phase handler runs.
                    case InternalModeChange.none:
                        m_PhaseControlFunction();
                        break;
                    // A user change applies immediately unless a mandatory inspiration is running.
                    // In that case the handler keeps running, and controlEndOfInspiration(true)
                    // applies the change at that breath's end.
                    case InternalModeChange.user:
                        if ((this.FControl_Flags & VentFlags.PHASE_INSP_MAN) == 0u)
                            controlModeChange(FControl_Enum_InternalNextMode);
                        else
                            m_PhaseControlFunction();
                        break;
                    case InternalModeChange.apneaReset:
                        if ((this.FControl_Flags & VentFlags.PHASE_INSP_MAN) == 0u)
                            controlModeChange(FControl_Enum_InternalNextMode);
                        else
                            m_PhaseControlFunction();
                        break;
                    // Maneuvers wait for a breath boundary. controlEndOfInspiration or
                    // controlEndOfExpiration performs the mode change when it is reached.
                    case InternalModeChange.nextEOI:
                        m_PhaseControlFunction();
                        break;
                    case InternalModeChange.nextEOE:
                        m_PhaseControlFunction();
                        break;
                }

                // 20ms rate patient calculation and low level pneumatic control
                m_VentilatorParameters.Interval(this.FControl_Flags, this.FPneumatic_Control_Pressure, this.FPneumatic_Control_Flow);
                this.FControl_Flags &= ~VentFlags.EVENT;// reset all monitoring signals

                // low level IT phase change control
                this.FMonitor_Flow_Airway = m_VentilatorParameters.getFlow_ml_per_sec();
                // Tracks the largest positive airway flow since the last non-VOID begin of
                // inspiration, which resets it to 0. The end-of-support criterion compares against
                // it.
                this.FMonitor_Flow_PeakInsp = System.Math.Max(System.Math.Max(0.0f, this.FMonitor_Flow_Airway), this.FMonitor_Flow_PeakInsp);
                // Over-pressure cut-off: during any inspiration whose PHASE_PV bit is clear,
                // airway pressure above FControl_Pressure_Max ends inspiration as mandatory. A
                // pending user change therefore applies at that point.
                if ((this.FControl_Flags & VentFlags.PHASE_INSP) != 0u && (this.FControl_Flags & VentFlags.PHASE_PV) == 0u && m_VentilatorParameters.getPaw() > this.FControl_Pressure_Max)
                    this.controlEndOfInspiration(true);

                // low level phase timer
                if (FTimer_CycleSpn < MS_NOCYCLE)
                    FTimer_CycleSpn += DeviceConstants.MS_SYSTEM_INTERRUPT;

                // While in inspiratory hold, the mandatory cycle timer is frozen, so the hold does
                // not shorten the next cycle.
                if (this.FTimer_CycleMan < MS_NOCYCLE && FControl_Enum_InternalMode != IDMODE_INSPHOLD)// hold mode should not count-up cycle
                    FTimer_CycleMan += DeviceConstants.MS_SYSTEM_INTERRUPT;

                if (FTimer_InspMan < MS_NOCYCLE)
                    FTimer_InspMan += DeviceConstants.MS_SYSTEM_INTERRUPT;

                if (FTimer_Phase < MS_NOCYCLE)
                    FTimer_Phase += DeviceConstants.MS_SYSTEM_INTERRUPT;

                if (FTimer_PollSpnRate < MS_NOCYCLE)
                    FTimer_PollSpnRate += DeviceConstants.MS_SYSTEM_INTERRUPT;

                // The safety timer counts on every tick without a cap. A VOID inspiration clears
                // it through controlBeginOfInspiration but leaves the phase as it is.
                if ((FTimer_CycleMax += DeviceConstants.MS_SYSTEM_INTERRUPT) > MS_CYCLE_TIMEOUT)
                    controlBeginOfInspiration(TriggerType.VOID, false);
            }
            // Keeps only the overshoot past the requested interval; see m_Timer_System.
            m_Timer_System -= IntervalMS;
        }

        /// <summary>
        /// Resets mode, controllers, timers and limits to their start values. Interval does nothing
        /// in this state, so the phase handler is not run again until a start call sets a pending
        /// mode.
        /// </summary>
        public void standBy()
        {
            if (m_State == VentilatorState.STANDBY)
                return;

            this.m_State = VentilatorState.STANDBY;
            this.m_Timer_System = 0;
            this.FControl_Flag_PressureLtd = 0;
            this.FControl_Counter_PVToolDisable = 0;
            this.m_APVController.sleep();
            this.m_IASVController.sleep();
            this.FControl_Enum_ChangeMode = InternalModeChange.none;
            // Internal modes go to 0, so the next startVentilationMode with any nonzero mode id
            // differs from the current mode and schedules a real change.
            this.FControl_Enum_InternalNextMode = this.FControl_Enum_InternalMode = 0;

            // The manual timers are parked at the sentinel while the maximum-cycle timer starts
            // from zero.
            this.FTimer_CycleMan = this.FTimer_InspMan = MS_NOCYCLE;
            this.FTimer_CycleMax = 0;
            this.FControl_Time_CycleMan = 0;
            this.FControl_Time_Insp = 0;
            this.FControl_Time_Flow = 0;
            this.FControl_Pressure_Max = 100f;
            this.FControl_Pressure_Limit = 100f;
        }

        //  ==============================================
        //                 API methods
        //  ==============================================

        public void startVentilationMode(VentModeID modeID)
        {
            // The previous state decides how the change is scheduled. m_State is set to
            // VENTILATION before setNextMode runs, so that method sees the new state.
            VentilatorState a = this.m_State;
            this.m_State = VentilatorState.VENTILATION;
            this.FControl_Enum_VentilationMode = modeID;
            switch (a)
            {
                case VentilatorState.VENTILATION:
                    this.setNextMode((int)this.FControl_Enum_VentilationMode, InternalModeChange.user);
                    break;
                case VentilatorState.BACKUP_VENTILATION:
                    // Returning from backup uses the apneaReset context. It behaves like user: the
                    // change applies at once unless a mandatory inspiration is running.
                    this.setNextMode((int)this.FControl_Enum_VentilationMode, InternalModeChange.apneaReset);
                    break;
                case VentilatorState.STANDBY:
                default:
                    // Coming from standby, these flag bits are ORed in before the first mode
                    // change.
                    this.FControl_Flags |= 3u;// start with apnea
                    this.setNextMode((int)this.FControl_Enum_VentilationMode, InternalModeChange.user);
                    break;
            }
        }

        /// <summary>
        /// Only allowed from normal ventilation. The state changes first, so the next
        /// _ReloadControlSettings reads the BACKUP_* settings. If modeID equals the current
        /// internal mode, no mode change is scheduled, and the backup settings take effect only on
        /// the next ReloadControlSettings.
        /// </summary>
        public void startBackupMode(VentModeID modeID)
        {
            if (this.m_State != VentilatorState.VENTILATION)
                return;
            m_State = VentilatorState.BACKUP_VENTILATION;
            this.setNextMode((int)modeID, InternalModeChange.user);
        }

        public ManeuverOperationResult startPVTool()
        {
            // Rejects a request made outside ventilation or while a PV tool is already pending or
            // running. A request made while another maneuver is pending replaces it.
            if (m_State != VentilatorState.VENTILATION || this.FControl_Enum_InternalNextMode == IDMODE_PVTOOL)
                return ManeuverOperationResult.Error_InvalidState;
            // The PV start pressure becomes the expiratory pressure at once. The patient model is
            // then told of a time-triggered, non-volume breath at that level with zero pressure
            // above it. This is why the PSTART phase later begins inspiration with skipModel set.
            this.FControl_Pressure_Exp = m_Settings.getFloat(ModeControlID.PVSTART_MBAR);
            m_PatientModel.beginInspiration(TriggerType.TIME, false, 1.0f, this.FControl_Pressure_Exp, 0.0f, this.FControl_Fraction_FiO2, 1.0f);
            this.setNextMode(IDMODE_PVTOOL, InternalModeChange.user);

            return ManeuverOperationResult.OK;
        }

        public ManeuverOperationResult startInspHold()
        {
            if (m_State != VentilatorState.VENTILATION || this.FControl_Enum_InternalNextMode == IDMODE_INSPHOLD)
                return ManeuverOperationResult.Error_InvalidState;

            // The hold starts at the next end of inspiration, where controlModeChange enters hold
            // mode with its expiratory hold pattern.
            this.setNextMode(IDMODE_INSPHOLD, InternalModeChange.nextEOI);

            return ManeuverOperationResult.OK;
        }

        public ManeuverOperationResult startExpHold()
        {
            if (m_State != VentilatorState.VENTILATION || this.FControl_Enum_InternalNextMode == IDMODE_EXPHOLD)
                return ManeuverOperationResult.Error_InvalidState;

            // The hold starts at the next end of expiration, in place of the next inspiration.
            this.setNextMode(IDMODE_EXPHOLD, InternalModeChange.nextEOE);

            return ManeuverOperationResult.OK;
        }

        public ManeuverOperationResult cancelManeuver()
        {
            ManeuverOperationResult result;
            // Looks at the requested mode. controlModeChange makes it equal to the running mode,
            // so both a pending and a running maneuver are found here.
            switch (FControl_Enum_InternalNextMode)
            {
                case IDMODE_PVTOOL:
                    // If the PV fall slope is running, the inspiratory bit is dropped and
                    // cancel-plus-end events are raised for the next parameter update.
                    if ((this.FControl_Flags & VentFlags.PHASE_PV_SLOPE) != 0u)
                        this.FControl_Flags = (this.FControl_Flags & ~VentFlags.PHASE_INSP) | VentFlags.EVENT_MANEUVER_CANCELLED | VentFlags.EVENT_MANEUVER_ENDED;
                    result = ManeuverOperationResult.Cancelled_PVTool;
                    break;
                case IDMODE_INSPHOLD:
                    result = ManeuverOperationResult.Cancelled_InspHold;
                    break;
                case IDMODE_EXPHOLD:
                    result= ManeuverOperationResult.Cancelled_ExpHold;
                    break;
                default:
                    result = ManeuverOperationResult.Error_InvalidState;
                    break;
            }
            // Runs for every outcome, including Error_InvalidState, and requests the user's mode.
            // If that is already the current mode, only the next-mode field changes.
            setNextMode((int)FControl_Enum_VentilationMode, InternalModeChange.user);
            return result;
        }

        // to be called when changing a settings value
        public void ReloadControlSettings()
        {
            _ReloadControlSettings();
        }

        public VentConfigTimingPhilosophy getTimingPhilosophy()
        {
            return this.FControl_Enum_Timing;
        }

        public VentilatorState getState()
        {
            return this.m_State;
        }

        public IIASVController getASVController()
        {
            return this.m_IASVController;
        }

        public IAPVController getAPVController()
        {
            return this.m_APVController;
        }

        /// <summary>
        /// The poll interval is 1.5 times the breath period. For example, rrSpn 15 gives 90000 / 15
        /// = 6000 ms, against a 4000 ms breath. Rates below 1 disable polling.
        /// </summary>
        public void setDefaultSpontRR(float rrSpn)
        {
            if (rrSpn < 1f)
                this.FControl_Time_PollSpnRate = 0;
            else
                this.FControl_Time_PollSpnRate = (int)Mathf.Round(90000f / rrSpn);
        }
        //  ==============================================
        //              Internal Functions
        //  ==============================================

        // update vent control settings
        private void _ReloadControlSettings()
        {
            // In standby only the ATC factor and its flag are cleared. Every other control value
            // keeps its last setting.
            if (m_State == VentilatorState.STANDBY)
            {
                this.FControl_Factor_ATC = 0;
                FControl_Flags &= ~VentFlags.PARAM_ATC;
                return;
            }

            // save some time on model rate calculation: settings are not to be accessed any further after this function.
            ModeControlID rateID, tiID, ieRatioID, plateauOrPinspID, vtidalID;
            // Backup ventilation reads the same quantities from the BACKUP_* settings; all other
            // shared settings are read identically.
            if (m_State == VentilatorState.BACKUP_VENTILATION)
            {
                rateID = ModeControlID.BACKUP_RATE_BPM;
                tiID = ModeControlID.BACKUP_TI_SEC;
                ieRatioID = ModeControlID.BACKUP_I_2_E;
                plateauOrPinspID = ModeControlID.BACKUP_PCONTROL_MBAR;
                vtidalID = ModeControlID.BACKUP_VT_ML;
            }
            else
            {
                rateID = ModeControlID.RATE_BPM;
                tiID = ModeControlID.TI_SEC;
                ieRatioID = ModeControlID.I_2_E;
                plateauOrPinspID = ModeControlID.PCONTROL_MBAR;
                vtidalID = ModeControlID.VT_ML;
            }

            // Global model settings
            this.FControl_Time_Ramp = Math.Max(0.1f, m_Settings.getFloat(ModeControlID.RAMP_MS));
            this.FControl_Fraction_FiO2 = m_Settings.getFloat(ModeControlID.OXYGEN);
            this.FControl_Enum_FlowPattern = m_Settings.getInt(ModeControlID.FLOWPATTERN_ENUM);
            // The _STARTUP_COUNT value is treated as a percentage. For example, 25 gives an
            // expiratory trigger fraction of 0.25.
            this.FControl_Fraction_ETS = m_Settings.getFloat(ModeControlID._STARTUP_COUNT)/100f;

            // shared volume-control settings
            this.FControl_Pressure_Max = m_Settings.getFloat(ModeControlID.PRESSURE_HIGH_MBAR);
            this.FControl_Factor_ATC = 0.0f;
            FControl_Flags &= ~VentFlags.PARAM_ATC;
            this.FControl_Volume_Tital = m_Settings.getFloat(vtidalID);

            // settings/variables per mode (phase algorithm in use depending on patient)
            switch (this.FControl_Enum_InternalMode)
            {
                case 1:// MODE_VC_CMV
                    this.FControl_Pressure_Limit = this.FControl_Pressure_Max - 10f;
                    // Cycle length is 60000 / rate. For example, 12 breaths per minute gives 5000
                    // ms.
                    this.FControl_Time_CycleMan = (int)Math.Round((double)(60000f / m_Settings.getFloat(rateID)));
                    if (this.FControl_Enum_Patient >= 1)// adult and pediatric
                    {
                        this.FControl_Time_Insp = (int)Math.Round((double)(m_Settings.getFloat(tiID) * 1000f));
                        // The plateau is a percentage of the whole cycle, taken off the
                        // inspiratory time. For example, Ti 1500 ms, cycle 5000 ms and plateau 10
                        // give 1500 − 500 = 1000 ms of flow and a 500 ms pause.
                        this.FControl_Time_Flow = FControl_Time_Insp - (int)Math.Round((double)(FControl_Time_CycleMan * m_Settings.getFloat(ModeControlID.PLATEAU_PC) / 100f));
                        // The peak flow is chosen so that the waveform delivers the tidal volume
                        // within the flow time; see calculatePeakFlow.
                        this.FControl_Flow_Peak = calculatePeakFlow(this.FControl_Volume_Tital, this.FControl_Time_Flow);
                    }
                    else// neonatal
                    {
                        switch (this.FControl_Enum_Timing)
                        {
                            case VentConfigTimingPhilosophy.TI_PAUSE:
                                this.FControl_Time_Insp = (int)Math.Round((double)(m_Settings.getFloat(tiID) * 1000f));
                                this.FControl_Time_Flow = FControl_Time_Insp - (int)Math.Round((double)(FControl_Time_CycleMan * m_Settings.getFloat(ModeControlID.PLATEAU_PC) / 100f));
                                this.FControl_Flow_Peak = calculatePeakFlow(this.FControl_Volume_Tital, this.FControl_Time_Flow);
                                break;
                            case VentConfigTimingPhilosophy.PEAKFLOW_TIP:
                                // The setting is scaled by 100/6, the same as 1000/60. For
                                // example, 30 becomes 500. Flow time then follows from volume and
                                // waveform, and Ti adds the TIP pause to it.
                                this.FControl_Flow_Peak = m_Settings.getFloat(ModeControlID.PEAK_FLOW) * 100f / 6f;
                                this.FControl_Time_Flow = calculateFlowTime(this.FControl_Volume_Tital, this.FControl_Flow_Peak);
                                this.FControl_Time_Insp = FControl_Time_Flow + (int)Math.Round((double)(m_Settings.getFloat(ModeControlID.TIP_SEC) * 1000f));
                                break;
                            case VentConfigTimingPhilosophy.I2E_PAUSE:
                            default:
                                float ratio = m_Settings.getFloat(ieRatioID);
                                // A non-negative setting r becomes 1 + r and a negative one
                                // becomes 1/(1 − r). Ti is then the cycle times ratio/(1 + ratio).
                                // For example, with a 5000 ms cycle, r = 1 gives 3333 ms, r = 0
                                // gives 2500 ms and r = −1 gives 1667 ms.
                                ratio = (ratio >= 0.0f) ? 1f + ratio : 1f / (1f - ratio);
                                this.FControl_Time_Insp = (int)Math.Round((double)(this.FControl_Time_CycleMan * (1f - 1f / (1f + ratio))));
                                this.FControl_Time_Flow = FControl_Time_Insp - (int)Math.Round((double)(FControl_Time_CycleMan * m_Settings.getFloat(ModeControlID.PLATEAU_PC) / 100f));
                                this.FControl_Flow_Peak = calculatePeakFlow(this.FControl_Volume_Tital, this.FControl_Time_Flow);
                                break;
                        }
                    }
                    this.FControl_Pressure_Exp = m_Settings.getFloat(ModeControlID.PEEP_MBAR);
                    break;

                case 2:// MODE_PC_CMV
                    this.FControl_Pressure_Limit = this.FControl_Pressure_Max - 10f;
                    this.FControl_Time_CycleMan = (int)Math.Round((double)(60000f / m_Settings.getFloat(rateID)));
                    if (this.FControl_Enum_Patient >= 1)
                    {
                        this.FControl_Time_Insp = (int)Math.Round((double)(m_Settings.getFloat(tiID) * 1000f));
                    }
                    else// neonatal
                    {
                        switch (this.FControl_Enum_Timing)
                        {
                            case VentConfigTimingPhilosophy.I2E_PAUSE:
                                float ratio = m_Settings.getFloat(ieRatioID);
                                ratio = (ratio >= 0.0f) ? 1f + ratio : 1f / (1f - ratio);
                                this.FControl_Time_Insp = (int)Math.Round((double)(this.FControl_Time_CycleMan * (1f - 1f / (1f + ratio))));
                                break;
                            case VentConfigTimingPhilosophy.TI_PAUSE:
                                this.FControl_Time_Insp = (int)Math.Round((double)(m_Settings.getFloat(tiID) * 1000f));
                                break;
                            case VentConfigTimingPhilosophy.PEAKFLOW_TIP:
                                this.FControl_Time_Insp = (int)Math.Round((double)(m_Settings.getFloat(tiID) * 1000f));
                                break;
                        }
                    }
                    this.FControl_Pressure_Exp = m_Settings.getFloat(ModeControlID.PEEP_MBAR);
                    // The inspiratory pressure is absolute: PEEP plus the PCONTROL setting. For
                    // example, 5 + 15 gives 20 mbar.
                    this.FControl_Pressure_Insp = this.FControl_Pressure_Exp + m_Settings.getFloat(plateauOrPinspID);
                    break;

                case 3:// MODE_VCSIMV
                    this.FControl_Pressure_Limit = this.FControl_Pressure_Max - 10f;
                    this.FControl_Time_CycleMan = (int)Math.Round((double)(60000f / m_Settings.getFloat(rateID)));
                    if (this.FControl_Enum_Patient >= 1)
                    {
                        this.FControl_Time_Insp = (int)Math.Round((double)(m_Settings.getFloat(tiID) * 1000f));
                        this.FControl_Time_Flow = FControl_Time_Insp - (int)Math.Round((double)(FControl_Time_CycleMan * m_Settings.getFloat(ModeControlID.PLATEAU_PC) / 100f));
                        this.FControl_Flow_Peak = calculatePeakFlow(this.FControl_Volume_Tital, this.FControl_Time_Flow);
                    }
                    else
                    {
                        switch (this.FControl_Enum_Timing)
                        {
                            case VentConfigTimingPhilosophy.I2E_PAUSE:
                                float ratio = m_Settings.getFloat(ieRatioID);
                                ratio = (ratio >= 0.0f) ? 1f + ratio : 1f / (1f - ratio);
                                this.FControl_Time_Insp = (int)Math.Round((double)(this.FControl_Time_CycleMan * (1f - 1f / (1f + ratio))));
                                this.FControl_Time_Flow = FControl_Time_Insp - (int)Math.Round((double)(FControl_Time_CycleMan * m_Settings.getFloat(ModeControlID.PLATEAU_PC) / 100f));
                                this.FControl_Flow_Peak = calculatePeakFlow(this.FControl_Volume_Tital, this.FControl_Time_Flow);
                                break;
                            case VentConfigTimingPhilosophy.TI_PAUSE:
                                this.FControl_Time_Insp = (int)Math.Round((double)(m_Settings.getFloat(tiID) * 1000f));
                                this.FControl_Time_Flow = FControl_Time_Insp - (int)Math.Round((double)(FControl_Time_CycleMan * m_Settings.getFloat(ModeControlID.PLATEAU_PC) / 100f));
                                this.FControl_Flow_Peak = calculatePeakFlow(this.FControl_Volume_Tital, this.FControl_Time_Flow);
                                break;
                            case VentConfigTimingPhilosophy.PEAKFLOW_TIP:
                                this.FControl_Flow_Peak = m_Settings.getFloat(ModeControlID.PEAK_FLOW) * 100f / 6f;
                                this.FControl_Time_Flow = calculateFlowTime(this.FControl_Volume_Tital, this.FControl_Flow_Peak);
                                this.FControl_Time_Insp = FControl_Time_Flow + (int)Math.Round((double)(m_Settings.getFloat(ModeControlID.TIP_SEC) * 1000f));
                                break;
                        }
                    }
                    this.FControl_Pressure_Exp = m_Settings.getFloat(ModeControlID.PEEP_MBAR);
                    // The support level is PEEP plus PSUPPORT. It is used for patient-triggered
                    // support breaths between mandatory ones.
                    this.FControl_Pressure_Support = this.FControl_Pressure_Exp + m_Settings.getFloat(ModeControlID.PSUPPORT_MBAR);
                    break;

                // PCSIMV and HFO share this setup. Support breaths use the same pressure as
                // mandatory ones.
                case 4:// MODE_PCSIMV
                case 13:// MODE_HFO
                    this.FControl_Pressure_Limit = this.FControl_Pressure_Max - 10f;
                    this.FControl_Time_CycleMan = (int)Math.Round((double)(60000f / m_Settings.getFloat(rateID)));
                    this.FControl_Time_Insp = (int)Math.Round((double)(m_Settings.getFloat(tiID) * 1000f));
                    this.FControl_Pressure_Exp = m_Settings.getFloat(ModeControlID.PEEP_MBAR);
                    this.FControl_Pressure_Insp = this.FControl_Pressure_Exp + m_Settings.getFloat(ModeControlID.PINSP_MBAR);
                    this.FControl_Pressure_Support = this.FControl_Pressure_Insp;
                    break;
                  
                case 5:// MODE_CPAP
                    this.FControl_Pressure_Limit = this.FControl_Pressure_Max - 10f;
                    // A zero cycle leaves only patient triggers in spontaneous expiration, so
                    // every breath is a support breath.
                    this.FControl_Time_CycleMan = 0;
                    this.FControl_Pressure_Exp = m_Settings.getFloat(ModeControlID.PEEP_MBAR);
                    this.FControl_Pressure_Support = this.FControl_Pressure_Exp + m_Settings.getFloat(ModeControlID.PSUPPORT_MBAR);
                    break; 

                // Only timing and PEEP are read here. The inspiratory pressure is set at each
                // mandatory begin of inspiration from the APV controller.
                case 6:// MODE_APVCMV
                    this.FControl_Pressure_Limit = this.FControl_Pressure_Max - 10f;
                    this.FControl_Time_CycleMan = (int)Math.Round((double)(60000f / m_Settings.getFloat(rateID)));
                    if (this.FControl_Enum_Patient >= 1)
                    {
                        this.FControl_Time_Insp = (int)Math.Round((double)(m_Settings.getFloat(tiID) * 1000f));
                    }
                    else// neonatal
                    {
                        switch (this.FControl_Enum_Timing)
                        {
                            case VentConfigTimingPhilosophy.I2E_PAUSE:
                                float ratio = m_Settings.getFloat(ieRatioID);
                                ratio = (ratio >= 0.0f) ? 1f + ratio : 1f / (1f - ratio);
                                this.FControl_Time_Insp = (int)Math.Round((double)(FControl_Time_CycleMan * (1f - 1f / (1f + ratio))));
                                break;
                            case VentConfigTimingPhilosophy.TI_PAUSE:
                                this.FControl_Time_Insp = (int)Math.Round((double)(m_Settings.getFloat(tiID) * 1000f));
                                break;
                            case VentConfigTimingPhilosophy.PEAKFLOW_TIP:
                                this.FControl_Time_Insp = (int)Math.Round((double)(m_Settings.getFloat(tiID) * 1000f));
                                break;
                        }
                    }
                    this.FControl_Pressure_Exp = m_Settings.getFloat(ModeControlID.PEEP_MBAR);
                    break;

                case 7:// MODE_APVSIMV
                    this.FControl_Pressure_Limit = this.FControl_Pressure_Max - 10f;
                    this.FControl_Time_CycleMan = (int)Math.Round((double)(60000f / m_Settings.getFloat(rateID)));
                    this.FControl_Time_Insp = (int)Math.Round((double)(m_Settings.getFloat(tiID) * 1000f));
                    this.FControl_Time_Flow = FControl_Time_Insp - (int)Math.Round((double)(FControl_Time_CycleMan * m_Settings.getFloat(ModeControlID.PLATEAU_PC) / 100f));
                    this.FControl_Pressure_Exp = m_Settings.getFloat(ModeControlID.PEEP_MBAR);
                    this.FControl_Pressure_Support = this.FControl_Pressure_Exp + m_Settings.getFloat(ModeControlID.PSUPPORT_MBAR);
                    break;

                // Cycle length, inspiratory time and inspiratory pressure are not read here. The
                // ASV controller supplies them at each begin of inspiration, using the limit and
                // minute-volume settings passed to it now.
                case 8:// MODE_ASVCMV
                    this.FControl_Pressure_Limit = m_Settings.getFloat(ModeControlID.PASV_LIMIT_MBAR);
                    m_IASVController.setParam_Plimit(this.FControl_Pressure_Limit);
                    m_IASVController.setParam_MinVol(m_Settings.getFloat(ModeControlID.MINVOL_PC));
                    this.FControl_Pressure_Exp = m_Settings.getFloat(ModeControlID.PEEP_MBAR);
                    break;

                case 9:// MODE_ASVSIMV
                    this.FControl_Pressure_Limit = m_Settings.getFloat(ModeControlID.PASV_LIMIT_MBAR);
                    m_IASVController.setParam_Plimit(this.FControl_Pressure_Limit);
                    m_IASVController.setParam_MinVol(m_Settings.getFloat(ModeControlID.MINVOL_PC));
                    this.FControl_Pressure_Exp = m_Settings.getFloat(ModeControlID.PEEP_MBAR);
                    break;

                case 10:// MODE_DUOPAP
                    this.FControl_Pressure_Limit = this.FControl_Pressure_Max - 10f;
                    this.FControl_Time_CycleMan = (int)Math.Round((double)(60000f / m_Settings.getFloat(rateID)));
                    this.FControl_Time_Insp = (int)Math.Round((double)(m_Settings.getFloat(ModeControlID.THOCH_SEC) * 1000f));
                    // The expiratory trigger window is 25 % of the high time, kept between 25 and
                    // 1000 ms. For example, 2000 ms gives 500, 8000 ms gives 1000 and 80 ms gives
                    // 25.
                    this.FControl_Time_TriggerExp = Math.Min(1000, Math.Max(25, (int)Math.Round((double)(0.25f * this.FControl_Time_Insp))));
                    this.FControl_Pressure_Exp = m_Settings.getFloat(ModeControlID.PEEP_MBAR);
                    this.FControl_Pressure_Insp = m_Settings.getFloat(ModeControlID.PHIGH_DUOPAP_MBAR);
                    this.FControl_Pressure_Support = this.FControl_Pressure_Exp + m_Settings.getFloat(ModeControlID.PSUPPORT_MBAR);
                    // Support breaths taken during the high level target whichever is higher: the
                    // high pressure or PEEP plus support.
                    this.FControl_Pressure_SupportHigh = Math.Max(this.FControl_Pressure_Insp, this.FControl_Pressure_Support);
                    break;

                case 11:// MODE_APRV
                    this.FControl_Pressure_Limit = this.FControl_Pressure_Max - 10f;
                    this.FControl_Time_Insp = (int)Math.Round((double)(m_Settings.getFloat(ModeControlID.THOCH_SEC) * 1000f));
                    // The cycle is the high time plus the low time. For example, 4.0 s and 0.5 s
                    // give 4500 ms, and with no trigger window it is purely time-cycled.
                    this.FControl_Time_CycleMan = this.FControl_Time_Insp + (int)Math.Round((double)(m_Settings.getFloat(ModeControlID.APRTLOW_SEC) * 1000f));
                    this.FControl_Time_TriggerExp = 0;
                    this.FControl_Pressure_Exp = m_Settings.getFloat(ModeControlID.PLOW_APRV_MBAR);
                    this.FControl_Pressure_Insp = m_Settings.getFloat(ModeControlID.PHIGH_APRV_MBAR);
                    // The support levels sit 1 mbar above the low and high pressures.
                    this.FControl_Pressure_Support = this.FControl_Pressure_Exp + 1f;
                    this.FControl_Pressure_SupportHigh = this.FControl_Pressure_Insp + 1f;
                    break;

                case 12:// MODE_CPAPPSV
                    this.FControl_Pressure_Limit = this.FControl_Pressure_Max - 10f;
                    this.FControl_Time_CycleMan = 0;
                    this.FControl_Pressure_Exp = m_Settings.getFloat(ModeControlID.PEEP_MBAR);
                    this.FControl_Pressure_Support = this.FControl_Pressure_Exp + m_Settings.getFloat(ModeControlID.PSUPPORT_MBAR);
                    break;

                case 14:// MODE_CPAPVG
                    this.FControl_Pressure_Limit = this.FControl_Pressure_Max - 10f;
                    this.FControl_Time_CycleMan = (int)Math.Round((double)(60000f / m_Settings.getFloat(rateID)));
                    this.FControl_Time_Insp = (int)Math.Round((double)(m_Settings.getFloat(tiID) * 1000f));
                    this.FControl_Pressure_Exp = m_Settings.getFloat(ModeControlID.PEEP_MBAR);
                    this.FControl_Pressure_Insp = this.FControl_Pressure_Exp + m_Settings.getFloat(ModeControlID.PINSP_MBAR);
                    this.FControl_Pressure_Support = this.FControl_Pressure_Insp;
                    break;

                default:// MODE_STANDBY
                    this.FControl_Pressure_Limit = this.FControl_Pressure_Max - 10f;
                    break;
                  
            }

            // Whatever expiratory pressure the branch left is pushed to the parameters object,
            // including the unchanged value for maneuver modes.
            this.m_VentilatorParameters.setPEEP(FControl_Pressure_Exp);
        }

        /// <summary>
        /// Returns the peak flow for which the chosen waveform integrates to vol over time_ms. For
        /// example, 500 over 1000 ms gives 500 for square, 666.7 for half-decelerating, 785.4 for
        /// sine and 1000 for full decay. A zero time divides by zero and gives an infinite float
        /// for a positive volume.
        /// </summary>
        private float calculatePeakFlow(float vol, int time_ms)
        {
            float timeS = 0.001f * time_ms;
            switch (this.FControl_Enum_FlowPattern)
            {
                case 0:// constant flow (square)
                    return vol / timeS;
                case 1:// decelerating flow (triangle)
                    return 4.0f * vol / (3.0f * timeS);
                case 2:// accelerationg flow (sine)
                    return vol * (float)Math.PI / (2.0f * timeS);
                case 3:// decay flow (half-life)
                    return 2.0f * vol / timeS;
            }
            return vol * (float)Math.PI / (2.0f * timeS);
        }

        /// <summary>
        /// Inverse of calculatePeakFlow, truncated to whole ms. For example, 500 at a peak of 500
        /// gives 1000 for square, 1333 for triangle, 1570 for sine and 2000 for decay.
        /// </summary>
        private int calculateFlowTime(float vol, float flow)
        {
            switch (this.FControl_Enum_FlowPattern)
            { 
                case 0:// constant flow (square)
                    return (int)(1000.0f * (vol / flow));
                case 1:// decelerating flow (triangle)
                    return (int)(1000.0f * (4.0f * vol / (3.0f * flow)));
                case 2:// accelerationg flow (sine)
                    return (int)(1000.0f * ((float)Math.PI * vol / (2.0f * flow)));
                case 3:// decay flow (half-life)
                    return (int)(1000.0f * (2.0f * vol / flow));
            }
            return (int)(1000.0f * ((float)Math.PI * vol / (2.0f * flow)));
        }

        //cycle started by the patient, without considering spontaneous respiratory rate/effort
        private bool checkPatientTrigger()
        {
            // A patient trigger needs a positive spontaneous cycle, more than 300 ms in the
            // current phase, and a full spontaneous cycle since the last begin of inspiration,
            // which resets FTimer_CycleSpn. For example, with CycleSpn 4000 it fires 4000 ms after
            // the last breath began.
            return this.FControl_Time_CycleSpn > 0 && this.FTimer_Phase > MS_EXP_MIN && this.FTimer_CycleSpn >= this.FControl_Time_CycleSpn;
        }

        /// <summary>
        /// The requested mode is always stored. The context changes only when it differs from the
        /// running mode and the state is above zero. If a maneuver was pending and the running mode
        /// is requested again, the earlier context stays, so the switch back to the running mode
        /// still happens at that boundary.
        /// </summary>
        private void setNextMode(int idMode, InternalModeChange context)
        {
            this.FControl_Enum_InternalNextMode = idMode;
            if (this.FControl_Enum_InternalMode != idMode && this.m_State > 0)
                this.FControl_Enum_ChangeMode = context;
        }

        /// <summary>
        /// Level 2 is set when pressure was actually clipped. controlEndOfInspiration and the
        /// support handler lower it.
        /// </summary>
        private void setPLimitState(int AState)
        {
            if (this.FControl_Flag_PressureLtd == AState)
                return;

            if (this.FControl_Flag_PressureLtd != AState)
            {
                FControl_Flag_PressureLtd = AState;
                if (AState != 0)
                    this.FControl_Flags |= VentFlags.PHASE_PRESSURELIMITED;
                else
                    this.FControl_Flags &= ~VentFlags.PHASE_PRESSURELIMITED;
            }
        }

        /// <summary>
        /// Begins a breath and tells the patient model about it, except when skipModel is set.
        /// Then, by trigger type, it resets the manual timers and enters the matching inspiratory
        /// phase.
        /// </summary>
        private void controlBeginOfInspiration(TriggerType trigger, bool skipModel = false)
        {
            bool volumeControlled = false;
            float pressureLimited = 0.0f;
            float ratioIE = 0.5f; // default 1:1, to be used for l-v loop correction

            // Every trigger, including the VOID timeout, restarts the maximum-cycle,
            // spontaneous-cycle and rate-poll timers.
            this.FTimer_CycleMax = 0;
            this.FTimer_CycleSpn = 0;
            this.FTimer_PollSpnRate = 0;

            // A VOID trigger clears the limit level and skips events, controller updates and the
            // peak-flow reset. The model gets zero pressure and no volume control, and the phase
            // is left unchanged.
            if (trigger == TriggerType.VOID)
            {
                this.setPLimitState(0);// assume the worst for now
                Debug.Log("--timeout trigger");
            }
            else
            {
                EventSystemExtension.TriggerStartInspiration();
                if (this.FControl_Counter_PVToolDisable > 0)
                {
                    int at = --this.FControl_Counter_PVToolDisable;
                    this.FControl_Counter_PVToolDisable = at;
                    if (at == 0)
                        this.FControl_Counter_PVToolDisable = 0;
                }

                // ASV sets the breath from its controller. For example, a rate of 15 gives a 4000
                // ms cycle, and an I:E of 0.5 gives 4000 × 0.5 / 1.5 = 1333 ms of inspiration.
                // Support breaths use the same pressure.
                if (this.FControl_Enum_InternalMode == 8 || this.FControl_Enum_InternalMode == 9)// MODE_ASVCMV, MODE_ASVSIMV
                {
                    m_IASVController.beginInspiration();
                    float dPinsp = m_IASVController.getControl_Pinsp();
                    float rate_bpm = m_IASVController.getControl_Rate();
                    float rate_ms = 60000.0f / rate_bpm;
                    float ratioIE_A = m_IASVController.getControl_I2E();
                    float inspMS = rate_ms * ratioIE_A / (1.0f + ratioIE_A);
                    this.FControl_Pressure_Insp = this.FControl_Pressure_Exp + dPinsp;
                    this.FControl_Pressure_Support = this.FControl_Pressure_Insp;
                    this.FControl_Time_CycleMan = Mathf.RoundToInt(rate_ms);
                    this.FControl_Time_Insp = Mathf.RoundToInt(inspMS);
                    if (m_IASVController.getControl_PressureLimited())
                        this.setPLimitState(2);
                }
                else if (this.FControl_Enum_InternalMode == 6 || this.FControl_Enum_InternalMode == 7)// MODE_APVCMV, MODE_APVSIMV
                {
                    // APV updates only for triggers ordered before PATIENT_SUPPORT in TriggerType.
                    // It uses the measured volume/pressure ratio and volumes to set the
                    // inspiratory pressure above PEEP.
                    if (trigger < TriggerType.PATIENT_SUPPORT)// not allowed for support-type triggered breath
                    {
                        m_APVController.update(this.FControl_Time_CycleMan, this.FControl_Volume_Tital, this.FControl_Pressure_Exp, this.FControl_Pressure_Limit, m_VentilatorParameters.getMeasured_VPRatio(), m_VentilatorParameters.getMeasured_Vti(), m_VentilatorParameters.getMeasured_Vte());
                        this.FControl_Pressure_Insp = this.FControl_Pressure_Exp + m_APVController.P_control;
                        if (m_APVController.P_limit)
                            this.setPLimitState(2);
                    }
                }

                this.FMonitor_Flow_PeakInsp = 0.0f;
                volumeControlled = (this.FControl_Flags & VentFlags.PARAM_VCMODE) != 0u;
                // Volume-controlled breaths pass the tidal volume. Others pass the pressure above
                // PEEP, cut to the pressure limit; for example, Pinsp 25, PEEP 5 and limit 30 give
                // 20.
                pressureLimited = volumeControlled ? this.FControl_Volume_Tital : (this.FControl_Pressure_Insp - this.FControl_Pressure_Exp);
                if (trigger == TriggerType.PATIENT_SUPPORT)// simv with spontaneous
                {
                    volumeControlled = false;
                    pressureLimited = this.FControl_Pressure_Support - this.FControl_Pressure_Exp;
                }
                else if (trigger == TriggerType.PATIENT_SUPPORT_HIGH)// simv with spontaneous pressure-controlled
                {
                    volumeControlled = false;
                    pressureLimited = this.FControl_Pressure_SupportHigh - this.FControl_Pressure_Insp;
                }
                if (!volumeControlled)
                    pressureLimited = Mathf.Min(pressureLimited, this.FControl_Pressure_Limit);
            }

            // Derived only when a mandatory cycle exists. For example, a 5000 ms cycle with Ti
            // 1500 gives 12 and a ratio of 1500 / 3500 ≈ 0.43. Otherwise the defaults 1 and 0.5
            // are passed.
            float respRatePerSecond = 1f;
            if (FControl_Time_CycleMan > 0)
            {
                respRatePerSecond = 60000f / this.FControl_Time_CycleMan;
                ratioIE = (float)this.FControl_Time_Insp / (float)(this.FControl_Time_CycleMan - this.FControl_Time_Insp);
            }
            // When the model call is skipped, the previous spontaneous cycle length is kept.
            if (!skipModel)// only skip when spont-follow while in standard CMV/PC CMV
                this.FControl_Time_CycleSpn = this.m_PatientModel.beginInspiration(trigger, volumeControlled, respRatePerSecond, this.FControl_Pressure_Exp, pressureLimited, this.FControl_Fraction_FiO2, ratioIE);

            switch (trigger)
            {
                // A time trigger restarts both manual timers and enters the mode's mandatory
                // inspiratory phase.
                case TriggerType.TIME:
                    this.FTimer_CycleMan = this.FTimer_InspMan = 0;
                    this.FControl_Flags |= 2u;
                    controlPatternChange(true);
                    break;
                case TriggerType.PATIENT_CYCLE:
                    // With an active SIMV window, an early trigger carries the unused time as a
                    // negative timer. For example, with a 5000 ms cycle, a trigger at 4200 sets
                    // −800, so the next time trigger comes 5800 ms later. In CMV modes the window
                    // is MS_NOCYCLE and the timer is zeroed.
                    this.FTimer_CycleMan = (this.FControl_Time_TriggerInsp > 0 && FControl_Time_TriggerInsp < MS_NOCYCLE) ? Math.Min(0, FTimer_CycleMan-FControl_Time_CycleMan) : 0;
                    this.FTimer_InspMan = 0;
                    this.FControl_Flags |= 6u;
                    controlPatternChange(true);
                    break;
                case TriggerType.PATIENT_SUPPORT:
                    // Precisely handling the timer requires the simulation of the whole spontaneous effort.
                    if (FControl_Time_TriggerInsp == 0)
                        this.FTimer_CycleMan = 0;
                    this.FControl_Flags |= 6u;
                    controlPhaseChange(IDPHASE_EXP_PSUPPORT); 
                    break;
                case TriggerType.PATIENT_SUPPORT_HIGH:
                    this.FControl_Flags |= 6u;
                    // A support breath taken during a DUOPAP high phase keeps the running
                    // inspiratory timer, so the high phase still ends on time.
                    this.controlPhaseChange(IDPHASE_INSP_PSUPPORT);
                    break;
            }
        }

        private void controlEndOfExpiration(TriggerType trigger)
        {
            // A pending expiratory hold replaces the next breath. The trigger is dropped and the
            // hold mode is entered instead.
            if (this.FControl_Enum_ChangeMode == InternalModeChange.nextEOE)
            {
                this.controlModeChange(this.FControl_Enum_InternalNextMode);
                return;
            }
            this.controlBeginOfInspiration(trigger);
        }

        private void controlPhaseChange(int phase)
        {
            // Re-entering the same phase does nothing: the timer is not reset and the handler is
            // not re-run.
            if (this.FControl_Enum_Phase == phase)
                return;

            FControl_Flags &= PHASE_CHANGE_MASK; 
            if (FControl_Enum_Phase == IDPHASE_STANDBY)// initial start of an independent respiratory cycle?
            {
                // On the first start, the cycle timer is preset so the first mandatory breath
                // comes 1000 ms later. For example, a 5000 ms cycle starts the timer at 4000.
                if (this.FControl_Time_CycleMan > 0)// negative value will lead to lateanticipation of manditory inspiration
                    this.FTimer_CycleMan = this.FControl_Time_CycleMan - 1000;
                this.FControl_Time_CycleSpn = this.m_PatientModel.pollSpontaneousRate();
                this.FTimer_CycleSpn = 0;
            }
            else
            {
                // Leaving a hold or the PV fall phase raises the maneuver-ended event.
                this.FControl_Flags |= (FControl_Enum_Phase == IDPHASE_HOLD || FControl_Enum_Phase == IDPHASE_EXP_PVTOOL_PFALL) ? VentFlags.EVENT_MANEUVER_ENDED : 0u;//IE extension ...
            }

            switch (phase)
            {
                case IDPHASE_STANDBY:
                    this.FPneumatic_Control_Pressure = 0;
                    this.FPneumatic_Control_Flow = CPNEUMATIC_FLOW_MAX;
                    this.m_PhaseControlFunction = new Action(this.controlPhase_Standby);
                    break;

                // volume controlled family
                case IDPHASE_INSP_VC:
                    this.FControl_Flags |= VentFlags.PHASE_INSP_MAN | VentFlags.EVENT_CYCLE;
                    // Pressure is held at the high limit as a ceiling while the selected waveform
                    // handler sets flow on each tick.
                    this.FPneumatic_Control_Pressure = this.FControl_Pressure_Max;
                    switch (this.FControl_Enum_FlowPattern)// A-B
                    {
                        case 0:// square (constant)
                            this.m_PhaseControlFunction = new Action(this.controlPhase_Insp_VCRect);
                            break;
                        case 1:// triangle (decelerating)
                            this.m_PhaseControlFunction = new Action(this.controlPhase_Insp_VCDec50);
                            break;
                        case 3:// decay (half-life)
                            this.m_PhaseControlFunction = new Action(this.controlPhase_Insp_VCDec100);
                            break;
                        case 2:// sinous
                        default:
                            this.m_PhaseControlFunction = new Action(this.controlPhase_Insp_VCSin);
                            break;
                    }
                    break;
                case IDPHASE_INSP_PCONTROL:
                    this.FControl_Flags |= VentFlags.PHASE_INSP_MAN | VentFlags.EVENT_CYCLE;
                    this.m_PhaseControlFunction = new Action(this.controlPhase_Insp_Pcontrol);
                    this.FPneumatic_Control_Flow = CPNEUMATIC_FLOW_MAX;
                    break;
                case IDPHASE_INSP_PCONTROLSUPP:
                    this.FControl_Flags |= VentFlags.PHASE_INSP_MAN | VentFlags.EVENT_CYCLE;
                    this.m_PhaseControlFunction = new Action(this.controlPhase_Insp_PcontrolSupp);
                    this.FPneumatic_Control_Flow = CPNEUMATIC_FLOW_MAX;
                    break;
                case IDPHASE_INSP_PSUPPORT:
                    this.FControl_Flags |= VentFlags.PHASE_INSP_SPN;
                    this.m_PhaseControlFunction = new Action(this.controlPhase_Insp_PSupport);
                    this.FPneumatic_Control_Flow = CPNEUMATIC_FLOW_MAX;
                    break;
                case IDPHASE_INSP_PVTOOL:
                    this.FControl_Flags |= VentFlags.PHASE_PV_SLOPE | VentFlags.PHASE_INSP_MAN | VentFlags.EVENT_MANEUVER_STARTED | VentFlags.EVENT_CYCLE;
                    this.m_PhaseControlFunction = new Action(this.controlPhase_Insp_PVTool);
                    this.FPneumatic_Control_Flow = CPNEUMATIC_FLOW_MAX;
                    break;

                //expiration
                case IDPHASE_EXP_CMV:
                    this.m_PhaseControlFunction = new Action(this.controlPhase_Exp_CMV);
                    this.FPneumatic_Control_Flow = CCONTROL_FLOW_CMVEXPMAX;
                    break;
                case IDPHASE_EXP_SPONT:
                    this.m_PhaseControlFunction = new Action(this.controlPhase_Exp_Spont);
                    this.FPneumatic_Control_Flow = CPNEUMATIC_FLOW_MAX;
                    break;
                case IDPHASE_EXP_ASV:
                    this.m_PhaseControlFunction = new Action(this.controlPhase_Exp_ASV);
                    this.FPneumatic_Control_Flow = CPNEUMATIC_FLOW_MAX;
                    break;

                // active spontaneous
                case IDPHASE_EXP_PSUPPORT:
                    this.m_PhaseControlFunction = new Action(this.controlPhase_Exp_Psupport);
                    this.FControl_Flags |= VentFlags.PHASE_INSP_MAN | VentFlags.EVENT_CYCLE;
                    this.FPneumatic_Control_Flow = CPNEUMATIC_FLOW_MAX;
                    break;
                case IDPHASE_EXP_APRV:
                    this.m_PhaseControlFunction = new Action(this.controlPhase_Exp_APRV);
                    this.FPneumatic_Control_Flow = CPNEUMATIC_FLOW_MAX;
                    break;

                //control, just like standard controlled expiration, but might be constrainted by maneuver: Supended/termination timing, user initiated, etc
                case IDPHASE_EXP_PVTOOL_PSTART:
                    this.m_PhaseControlFunction = new Action(controlPhase_Exp_PVTool);
                    this.FPneumatic_Control_Flow = CCONTROL_FLOW_CMVEXPMAX;
                    this.FControl_Flags |= VentFlags.PHASE_PV_START;// turn-on flag
                    // The measured expiratory constant is scaled by 10 and kept within 6000 to
                    // 15000 ms, with 10000 used when it is 0 or less. For example, 800 gives 8000
                    // ms.
                    this.FControl_Time_PVExp = (int)(this.m_VentilatorParameters.getMeasured_RCExp() * 10f);// Calculate expiratory time for PV-tool: Re-use real-time  RC of PEEP-domain+ Bias(x2) and then normalize within manuever context.
                    if (FControl_Time_PVExp <= 0)
                        this.FControl_Time_PVExp = 10000;
                    else
                        this.FControl_Time_PVExp = Math.Max(6000, Math.Min(15000, FControl_Time_PVExp));
                    // Time already spent in a normal expiratory phase is subtracted, down to a
                    // minimum of 2000 ms. For example, 8000 ms after 3000 ms of expiration leaves
                    // 5000.
                    if (FControl_Enum_Phase == IDPHASE_EXP_ASV || FControl_Enum_Phase == IDPHASE_EXP_CMV || FControl_Enum_Phase==IDPHASE_EXP_SPONT || FControl_Enum_Phase==IDPHASE_EXP_APRV)
                        this.FControl_Time_PVExp = Math.Max(2000, this.FControl_Time_PVExp-this.FTimer_Phase);// Just wait until exhalation is effective to initiate PEEP->Pstart phase ... Do not count in passed time.
                    break;
                case IDPHASE_EXP_PVTOOL_PFALL:
                    this.m_PhaseControlFunction = new Action(this.controlPhase_Exp_PVTool);
                    this.FPneumatic_Control_Flow = CCONTROL_FLOW_CMVEXPMAX;
                    FControl_Flags |= VentFlags.PHASE_PV_SLOPE;
                    EventSystemExtension.TriggerPVToolManeuverMidPointReached();
                    break;

                case IDPHASE_HOLD:
                    this.m_PhaseControlFunction = new Action(this.controlPhase_Hold);
                    // Flow and pressure commands go to zero for the whole hold. controlPhase_Hold
                    // does not change them.
                    this.FPneumatic_Control_Flow = 0;
                    this.FPneumatic_Control_Pressure = 0;
                    if (this.FControl_Enum_InternalMode == IDMODE_EXPHOLD)
                        this.FControl_Flags |= VentFlags.PHASE_HOLD_EXP | VentFlags.EVENT_MANEUVER_STARTED;
                    else
                        this.FControl_Flags |= VentFlags.PHASE_HOLD_INSP | VentFlags.EVENT_MANEUVER_STARTED;
                        break;
                case IDPHASE_INSP_PSUPPORT_MAN:
                    this.m_PhaseControlFunction = new Action(this.controlPhase_Exp_Psupport);
                    this.FControl_Flags |= VentFlags.PHASE_INSP_MAN;
                    this.FPneumatic_Control_Flow = CPNEUMATIC_FLOW_MAX;
                    break;
            }

            // The new phase's timer starts at zero, and its handler runs within the same tick.
            // That handler may chain another phase or mode change at once.
            this.FTimer_Phase = 0;
            this.FControl_Enum_Phase = phase;
            this.m_PhaseControlFunction();
        }

        /// <summary>
        /// Maps the current pattern to a phase id. Any pattern without a case here, including
        /// inspiratory NONE, maps to the standby phase.
        /// </summary>
        private void controlPatternChange(bool mandatoryInspiration)
        {
            int newPhase = IDPHASE_STANDBY;

            if (mandatoryInspiration)
            {
                switch (this.FControl_Enum_PatternInsp)
                {
                    case IDPATTERN_INSP_VC:
                        newPhase = IDPHASE_INSP_VC;
                        break;
                    case IDPATTERN_INSP_PCONTROL:
                        newPhase = IDPHASE_INSP_PCONTROL;
                        break;
                    case IDPATTERN_INSP_PCONTROLSUPP:
                        newPhase = IDPHASE_INSP_PCONTROLSUPP;
                        break;
                    case IDPATTERN_INSP_PVTOOL:
                        newPhase = IDPHASE_INSP_PVTOOL;
                        break;
                    case IDPATTERN_INSP_PSUPPORT:
                        newPhase = IDPHASE_INSP_PSUPPORT_MAN;
                        break;
                }
            }
            else
            {
                switch (this.FControl_Enum_PatternExp)
                {
                    case IDPATTERN_EXP_CMV:
                        newPhase = IDPHASE_EXP_CMV;
                        break;
                    case IDPATTERN_EXP_SPONT:
                        newPhase = IDPHASE_EXP_SPONT;
                        break;
                    case IDPATTERN_EXP_ASV:
                        newPhase = IDPHASE_EXP_ASV;
                        break;
                    case IDPATTERN_EXP_APRV:
                        newPhase = IDPHASE_EXP_APRV;
                        break;
                    case IDPATTERN_EXP_PVTOOL:
                        // The PV tool uses two expiratory phases. After its inspiratory ramp comes
                        // the falling slope; otherwise it waits at the start pressure.
                        if (this.FControl_Enum_Phase == IDPHASE_INSP_PVTOOL)
                            newPhase = IDPHASE_EXP_PVTOOL_PFALL;
                        else
                            newPhase = IDPHASE_EXP_PVTOOL_PSTART;
                        break;
                    case IDPATTERN_EXP_HOLD:
                        newPhase = IDPHASE_HOLD;
                        break;
                }
            }

            controlPhaseChange(newPhase);
        }

        /// <summary>
        /// Applies a mode: it resets the trigger window and volume-control flag, makes the mode
        /// current, reloads settings and controllers, picks the patterns and enters the first
        /// phase.
        /// </summary>
        private void controlModeChange(int mode)
        {
            int newPatternExp = IDPATTERN_EXP_STANDBY;
            int newPatternInsp = IDPATTERN_INSP_NONE;
            this.FControl_Flags &= ~VentFlags.PARAM_VCMODE;
            this.FControl_Time_TriggerInsp = 0;
            int lastMode = this.FControl_Enum_InternalMode;
            this.FControl_Enum_InternalMode = mode;
            this.FControl_Enum_InternalNextMode = mode;
            this.FControl_Enum_ChangeMode = InternalModeChange.none;
            this.FControl_Enum_Patient = m_Settings.getInt(ModeControlID.PATIENTMODE);

            // Leaving the PV tool sets a 1000 ms cycle with the timer at 0. _ReloadControlSettings
            // then replaces the cycle length in modes whose branch sets it, but the timer reset
            // remains.
            if (lastMode == IDMODE_PVTOOL)
            {
                this.FControl_Time_CycleMan = 1000;// short transition
                this.FTimer_CycleMan = 0;
            }
            this._ReloadControlSettings();

            // Controllers not used by the new mode are put to sleep. Those used are started in the
            // switch below.
            if (this.FControl_Enum_InternalMode != 6 && this.FControl_Enum_InternalMode != 7)// MODE_APVCMV, MODE_APVSIMV
                m_APVController.sleep();
            if (this.FControl_Enum_InternalMode != 8 && this.FControl_Enum_InternalMode != 9)// MODE_ASVCMV, MODE_ASVSIMV
                m_IASVController.sleep();

            switch (this.FControl_Enum_InternalMode)
            {
                case 1:// MODE_VC_CMV
                    // The CMV modes use the whole-cycle window, so a patient-cycled breath never
                    // carries a timer offset.
                    this.FControl_Time_TriggerInsp = MS_NOCYCLE;
                    this.FControl_Flags |= VentFlags.PARAM_VCMODE;
                    newPatternExp = IDPATTERN_EXP_CMV;
                    newPatternInsp = IDPATTERN_INSP_VC;
                    break;
                case 2:// MODE_PC_CMV
                    this.FControl_Time_TriggerInsp = MS_NOCYCLE;
                    newPatternExp = IDPATTERN_EXP_CMV;
                    newPatternInsp = IDPATTERN_INSP_PCONTROL;
                    break;
                case 3:// MODE_VCSIMV
                    FControl_Time_TriggerInsp = MS_TRIGGERWINDOW;
                    this.FControl_Flags |= VentFlags.PARAM_VCMODE;
                    newPatternExp = IDPATTERN_EXP_SPONT;
                    newPatternInsp = IDPATTERN_INSP_VC;
                    break;
                case 4:// MODE_PCSIMV
                    // These modes keep the trigger window at 0, so in spontaneous expiration every
                    // patient trigger before the cycle time is a support breath.
                    newPatternExp = IDPATTERN_EXP_SPONT;
                    newPatternInsp = IDPATTERN_INSP_PCONTROL;
                    break;
                case 5:// MODE_CPAP
                    newPatternExp = IDPATTERN_EXP_SPONT;
                    newPatternInsp = IDPATTERN_INSP_PSUPPORT;
                    break;
                case 6:// MODE_APVCMV
                    this.FControl_Time_TriggerInsp = MS_NOCYCLE;
                    newPatternExp = IDPATTERN_EXP_CMV;
                    newPatternInsp = IDPATTERN_INSP_PCONTROL;
                    m_APVController.start();
                    break;
                case 7:// MODE_APVSIMV
                    this.FControl_Time_TriggerInsp = MS_TRIGGERWINDOW;
                    newPatternExp = IDPATTERN_EXP_SPONT;
                    newPatternInsp = IDPATTERN_INSP_PCONTROL;
                    m_APVController.start();
                    break;
                case 8:// MODE_ASVCMV, do not time-trigger insp
                    newPatternExp = IDPATTERN_EXP_ASV;
                    newPatternInsp = IDPATTERN_INSP_PCONTROL;
                    m_IASVController.start();
                    break;
                case 9:// MODE_ASVSIMV
                    newPatternExp = IDPATTERN_EXP_ASV;
                    newPatternInsp = IDPATTERN_INSP_PCONTROL;
                    m_IASVController.start();
                    break;
                case 10:// MODE_DUOPAP
                    this.FControl_Time_TriggerInsp = MS_TRIGGERWINDOW;
                    newPatternExp = IDPATTERN_EXP_SPONT;
                    newPatternInsp = IDPATTERN_INSP_PCONTROLSUPP;
                    break;
                case 11:// MODE_APRV
                    newPatternExp = IDPATTERN_EXP_APRV;
                    newPatternInsp = IDPATTERN_INSP_PCONTROL;
                    break;
                case 12:// MODE_CPAPPSV
                    newPatternExp = IDPATTERN_EXP_SPONT;
                    newPatternInsp = IDPATTERN_INSP_PSUPPORT;
                    break;
                case 13:// MODE_HFO
                    newPatternExp = IDPATTERN_EXP_SPONT;
                    newPatternInsp = IDPATTERN_INSP_PCONTROL;
                    break;
                case 14:// MODE_CPAPVG
                    newPatternExp = IDPATTERN_EXP_SPONT;
                    newPatternInsp = IDPATTERN_INSP_PCONTROL;
                    break;
                case IDMODE_PVTOOL:
                    this.FControl_Pressure_Exp = this.m_Settings.getFloat(ModeControlID.PVSTART_MBAR);
                    this.FControl_Pressure_PVTop = this.m_Settings.getFloat(ModeControlID.PVTOP_MBAR);
                    this.FControl_Pressure_PVPeep = this.m_Settings.getFloat(ModeControlID.PVEND_MBAR);
                    this.FControl_PSlope_PVRamp = this.m_Settings.getFloat(ModeControlID.PVRAISE_MBARPERSEC);
                    // Ti is the pause plus the ramp time at the per-second slope. For example,
                    // start 5, top 40 and 2 mbar/s with no pause give 17500 ms. After the division
                    // the slope is 0.002 per ms, the fall to end pressure 5 takes 17500 ms, and
                    // the cycle is 35000 ms.
                    this.FControl_Time_Insp = Mathf.RoundToInt(1000f * (this.m_Settings.getFloat(ModeControlID.PVPAUSE_SEC) + (this.FControl_Pressure_PVTop - this.FControl_Pressure_Exp) / this.FControl_PSlope_PVRamp));
                    this.FControl_PSlope_PVRamp /= 1000f;
                    this.FControl_Time_PVFall = (int)Math.Round((double)((this.FControl_Pressure_PVTop - this.FControl_Pressure_PVPeep) / this.FControl_PSlope_PVRamp));
                    this.FControl_Time_CycleMan = (int)Math.Round((double)(this.FControl_Time_Insp + (this.FControl_Pressure_PVTop - this.FControl_Pressure_PVPeep) / FControl_PSlope_PVRamp));
                    newPatternExp = IDPATTERN_EXP_PVTOOL;
                    newPatternInsp = IDPATTERN_INSP_PVTOOL;
                    break;
                case IDMODE_INSPHOLD:
                    newPatternInsp = IDPATTERN_INSP_NONE;
                    newPatternExp = IDPATTERN_EXP_HOLD;
                    break;
                case IDMODE_EXPHOLD:
                    newPatternInsp = IDPATTERN_INSP_NONE;
                    newPatternExp = IDPATTERN_EXP_HOLD;
                    break;
            }

            this.FControl_Enum_PatternInsp = newPatternInsp;
            this.FControl_Enum_PatternExp = newPatternExp;
            // Mandatory inspiration is entered directly only when leaving an expiratory hold into
            // a mode with the support inspiratory pattern. Every other change starts in the mode's
            // expiratory phase.
            controlPatternChange(lastMode == IDMODE_EXPHOLD && this.FControl_Enum_PatternInsp == IDPATTERN_INSP_PSUPPORT);
        }

        private void controlEndOfInspiration(bool mandatory)
        {
            // These flag bits are set according to whether a manual or a spontaneous inspiration
            // just ended.
            if ((this.FControl_Flags & VentFlags.PHASE_INSP_MAN) != 0u)// apnea ventilation
                this.FControl_Flags |= 8u;
            if ((this.FControl_Flags & VentFlags.PHASE_INSP_SPN) != 0u)// end of instant pressure support
                this.FControl_Flags |= 16u;

            EventSystemExtension.TriggerEndInspiration();
            // The limit level drops by one step toward zero: 2 becomes 1, and 1 and 0 become 0.
            setPLimitState(FControl_Flag_PressureLtd > 1 ? 1 : 0);// assume the worst for spont mode (downgrade 2=>1), or maintain "no-limit" (0) state

            switch (FControl_Enum_ChangeMode)
            {
                case InternalModeChange.none:
                    controlPatternChange(false);
                    break;
                // User and apnea-reset changes take effect only at a mandatory end. A support
                // breath ending instead goes to expiration with the change still pending.
                case InternalModeChange.user:
                    if (mandatory)
                        controlModeChange(this.FControl_Enum_InternalNextMode);
                    else
                        controlPatternChange(false);
                    break;
                case InternalModeChange.apneaReset:
                    if (mandatory)
                        controlModeChange(this.FControl_Enum_InternalNextMode);
                    else
                        controlPatternChange(false);
                    break;
                case InternalModeChange.nextEOI:
                    controlModeChange(this.FControl_Enum_InternalNextMode);
                    break;
                // A pending expiratory hold waits through this expiration and is applied by
                // controlEndOfExpiration.
                case InternalModeChange.nextEOE:
                    controlPatternChange(false);
                    break;
            }
        }

        /// <summary>
        /// Adds flow times the absolute flow times the ATC factor, then keeps the result between 0
        /// and PLimit. For example, with the factor at 0 and PLimit 40, 5 stays 5, 45 becomes 40
        /// and −2 becomes 0.
        /// </summary>
        private float controlATC(float PLimit, float pressure)
        {
            return Math.Max(0.0f, Math.Min(PLimit, pressure + this.FMonitor_Flow_Airway * Math.Abs(this.FMonitor_Flow_Airway) * this.FControl_Factor_ATC));
        }

        //  ==============================================
        //          IT/IP Phase Control Functions
        //  ==============================================
        // phase IDs are indicated on header comments

        // (IDPHASE_STANDBY)
        private void controlPhase_Standby()
        {
        }

        // (IDPHASE_INSP_VC)
        private void controlPhase_Insp_VCSin()
        {
            // Sine flow peaks at half the flow time and reaches zero at its end. Its area, 2 ×
            // peak × time / π, equals the tidal volume used in calculatePeakFlow. Zero flow is
            // held after that until Ti ends the breath.
            if (this.FTimer_InspMan >= FControl_Time_Insp)//end-of.inspiration
                this.controlEndOfInspiration(true);
            else if (this.FTimer_InspMan > FControl_Time_Flow)// slowing down to finish on time
                this.FPneumatic_Control_Flow = 0.0f;
            else// sinuous-type full-term flow
                FPneumatic_Control_Flow = Math.Max(0.0f, (float)(FControl_Flow_Peak * Math.Sin(Math.PI * FTimer_InspMan / FControl_Time_Flow)));
        }

        // (IDPHASE_INSP_VC)
        private void controlPhase_Insp_VCRect()
        {
            // Constant peak flow until the flow time, then a zero-flow pause until Ti.
            if (this.FTimer_InspMan >= FControl_Time_Insp)//end-of.inspiration
                this.controlEndOfInspiration(true);
            else if (this.FTimer_InspMan > FControl_Time_Flow)// slowing down to finish on time
                this.FPneumatic_Control_Flow = 0.0f;
            else// squared-type peak flow
                this.FPneumatic_Control_Flow = Math.Max(0.0f, this.FControl_Flow_Peak);
        }

        // (IDPHASE_INSP_VC)
        private void controlPhase_Insp_VCDec50()
        {
            if (this.FTimer_InspMan >= FControl_Time_Insp)//end-of.inspiration
                this.controlEndOfInspiration(true);
            else if (this.FTimer_InspMan > FControl_Time_Flow)// slowing down to finish on time
                this.FPneumatic_Control_Flow = 0.0f;
            else
                this.FPneumatic_Control_Flow = Math.Max(0.0f, this.FControl_Flow_Peak * (1.0f - this.FTimer_InspMan / (2.0f * FControl_Time_Flow)));
        }

        // (IDPHASE_INSP_VC)
        private void controlPhase_Insp_VCDec100()
        {
            if (this.FTimer_InspMan >= FControl_Time_Insp)//end-of.inspiration
                this.controlEndOfInspiration(true);
            else if (this.FTimer_InspMan > FControl_Time_Flow)// slowing down to finish on time
                this.FPneumatic_Control_Flow = 0.0f;
            else
                this.FPneumatic_Control_Flow = Math.Max(0.0f, this.FControl_Flow_Peak * (1.0f - (float)this.FTimer_InspMan / (float)this.FControl_Time_Flow));
        }

        // (IDPHASE_INSP_PCONTROL)
        private void controlPhase_Insp_Pcontrol()
        {
            if (this.FTimer_InspMan >= FControl_Time_Insp)
                controlEndOfInspiration(true);
            else
            {
                // Ramps from PEEP to the inspiratory pressure over the ramp time. For example,
                // PEEP 5, Pinsp 25 and a 100 ms ramp give 15 at 50 ms. The result is capped at
                // Pinsp and then at FControl_Pressure_Max.
                FPneumatic_Control_Pressure = controlATC(FControl_Pressure_Max, Math.Min(FControl_Pressure_Insp, 
                    FControl_Pressure_Exp + FTimer_Phase * (FControl_Pressure_Insp - FControl_Pressure_Exp) / FControl_Time_Ramp));
                // Clipping at the pressure limit holds the command at the limit and marks the
                // breath as pressure-limited at level 2.
                if (FPneumatic_Control_Pressure > FControl_Pressure_Limit)
                {
                    FPneumatic_Control_Pressure = FControl_Pressure_Limit;
                    setPLimitState(2);
                }
            }
        }

        // (IDPHASE_INSP_PCONTROLSUPP)
        private void controlPhase_Insp_PcontrolSupp()
        {
            if (this.FTimer_InspMan >= FControl_Time_Insp)
                controlEndOfInspiration(true);
            else
            {
                // A patient trigger during the high phase starts a support breath above the high
                // level. The inspiratory timer keeps running through it.
                if (this.checkPatientTrigger())
                    controlBeginOfInspiration(TriggerType.PATIENT_SUPPORT_HIGH);
                else
                {
                    FPneumatic_Control_Pressure = controlATC(FControl_Pressure_Max, Math.Min(FControl_Pressure_Insp,
                        FControl_Pressure_Exp + FTimer_Phase * (FControl_Pressure_Insp - FControl_Pressure_Exp) / FControl_Time_Ramp));
                    if (FPneumatic_Control_Pressure > FControl_Pressure_Limit)
                    {
                        FPneumatic_Control_Pressure = FControl_Pressure_Limit;
                        setPLimitState(2);
                    }
                }
            }
        }

        // (IDPHASE_INSP_PSUPPORT)
        private void controlPhase_Insp_PSupport()
        {
            // Ti still ends the high phase. Otherwise, once flow drops below the trigger fraction
            // after 100 ms, a short remaining high time ends inspiration, and a longer one returns
            // to the mandatory high phase.
            if (this.FTimer_InspMan >= FControl_Time_Insp)
                controlEndOfInspiration(true);
            else if (this.FTimer_Phase > MS_INSP_MIN && this.FMonitor_Flow_Airway < this.FControl_Fraction_ETS * FMonitor_Flow_PeakInsp)
            {
                // Remaining high time is Ti minus the cycle timer. For example, Ti 2000 with the
                // timer at 1700 leaves 300, which is below a 500 ms window, so inspiration ends.
                if (FControl_Time_Insp - FTimer_CycleMan < FControl_Time_TriggerExp)
                    controlEndOfInspiration(true);
                else
                {
                    setPLimitState(this.FControl_Flag_PressureLtd > 1 ? 1 : 0);// PEEP-medate instant expiratory trigger
                    controlPatternChange(true);
                }
            }
            else
            {
                // Ramps from the inspiratory pressure up to the high support level over the ramp
                // time.
                FPneumatic_Control_Pressure = controlATC(FControl_Pressure_Max, Math.Min(this.FControl_Pressure_SupportHigh,
                    FControl_Pressure_Insp + FTimer_Phase * (FControl_Pressure_SupportHigh - this.FControl_Pressure_Insp) / FControl_Time_Ramp));
            }
        }

        // (IDPHASE_INSP_PVTOOL)
        private void controlPhase_Insp_PVTool()
        {
            if (this.FTimer_InspMan >= FControl_Time_Insp)
                this.controlEndOfInspiration(true);
            else if ((this.FControl_Flags & VentFlags.PHASE_PV) == VentFlags.PHASE_PV)
            {
                this.FPneumatic_Control_Pressure = this.FControl_Pressure_PVTop;
            }
            else
            {
                // The pressure rises linearly from the start pressure at the per-ms slope. For
                // example, 0.002 per ms after 5000 ms adds 10 mbar.
                FPneumatic_Control_Pressure = FControl_Pressure_Exp + FControl_PSlope_PVRamp * FTimer_Phase;
                if (FPneumatic_Control_Pressure > FControl_Pressure_PVTop)
                {
                    FPneumatic_Control_Pressure = FControl_Pressure_PVTop;
                    this.FControl_Flags |= VentFlags.PHASE_PV;
                }
            }
        }

        // (IDPHASE_EXP_PVTOOL_PSTART & IDPHASE_EXP_PVTOOL_PFALL)
        private void controlPhase_Exp_PVTool()
        {
            if (FControl_Enum_Phase == IDPHASE_EXP_PVTOOL_PSTART)
            {
                // Waits at the start pressure for the computed expiratory time, then begins the
                // ramp as a time trigger. The model call is skipped because startPVTool already
                // made it.
                if (this.FTimer_Phase >= FControl_Time_PVExp)
                    controlBeginOfInspiration(TriggerType.TIME, true);
                else
                    this.FPneumatic_Control_Pressure = controlATC(FControl_Pressure_Max, FControl_Pressure_Exp);
            }
            else
            {
                // The fall runs linearly from the top down to the end pressure. When the fall time
                // is over, the user mode is re-entered, with the 1000 ms transition cycle set by
                // controlModeChange.
                if (FTimer_Phase >= FControl_Time_PVFall)
                    controlModeChange((int)FControl_Enum_VentilationMode);
                else
                    this.FPneumatic_Control_Pressure = Math.Max(FControl_Pressure_PVPeep, FControl_Pressure_PVTop - FControl_PSlope_PVRamp * FTimer_Phase);
            }
        }

        // (IDPHASE_EXP_CMV)
        private void controlPhase_Exp_CMV()
        {
            // Both triggers go through controlEndOfExpiration so that a pending expiratory hold
            // takes their place.
            if (this.FTimer_CycleMan >= FControl_Time_CycleMan)//manditory time-cycled inspiration
                controlEndOfExpiration(TriggerType.TIME);
            else if (this.checkPatientTrigger())//triggered by patient
                controlEndOfExpiration(TriggerType.PATIENT_CYCLE);
            else
                this.FPneumatic_Control_Pressure = controlATC(FControl_Pressure_Max, FControl_Pressure_Exp);// expirationide indepedent EXP-region
        }

        // (IDPHASE_EXP_PSUPPORT & IDPHASE_INSP_PSUPPORT_MAN)
        private void controlPhase_Exp_Psupport()
        {
            // Ends a support breath as non-mandatory once flow drops below the trigger fraction
            // after 100 ms. For example, a fraction of 0.25 with a peak of 800 ends it below 200.
            if (this.FTimer_Phase > MS_INSP_MIN && this.FMonitor_Flow_Airway < this.FControl_Fraction_ETS * FMonitor_Flow_PeakInsp)
                controlEndOfInspiration(false);
            else
            {
                // Ramps from PEEP to the support pressure over the ramp time, then clamps to the
                // maximum and the pressure limit as in pressure control.
                this.FPneumatic_Control_Pressure = controlATC(FControl_Pressure_Max, Math.Min(this.FControl_Pressure_Support,
                    FControl_Pressure_Exp + FTimer_Phase * (FControl_Pressure_Support - FControl_Pressure_Exp) / FControl_Time_Ramp));
                if (FPneumatic_Control_Pressure > FControl_Pressure_Limit)
                {
                    FPneumatic_Control_Pressure = FControl_Pressure_Limit;
                    setPLimitState(2);
                }
            }
        }

        // (IDPHASE_EXP_SPONT)
        private void controlPhase_Exp_Spont()
        {
            TriggerType trigger = TriggerType.VOID;
            // With a mandatory rate, the time trigger wins. A patient trigger before the window is
            // a support breath, and one inside it is cycled. For example, with a 6000 ms cycle and
            // a 3000 ms window, a trigger at 2500 is support and one at 3500 is cycled.
            if (this.FControl_Time_CycleMan > 0)// mandatory ventilation
            {
                if (this.FTimer_CycleMan >= FControl_Time_CycleMan)
                    trigger = TriggerType.TIME;
                else if (this.checkPatientTrigger())
                    trigger = this.FTimer_CycleMan < (FControl_Time_CycleMan - FControl_Time_TriggerInsp) ? TriggerType.PATIENT_SUPPORT : TriggerType.PATIENT_CYCLE;
            }
            else if (this.checkPatientTrigger())// 0-rate, pure supported breathing
                trigger = TriggerType.PATIENT_SUPPORT;

            if (trigger != TriggerType.VOID)
                this.controlEndOfExpiration(trigger);
            else
            {
                // While no breath is due, the spontaneous cycle is refreshed from the model at the
                // poll interval set by setDefaultSpontRR.
                if (this.FControl_Time_PollSpnRate > 0 && this.FTimer_PollSpnRate >= this.FControl_Time_PollSpnRate)// inspiratory-only model rate poll (original source rate used for support warranty window)
                {
                    this.FControl_Time_CycleSpn = this.m_PatientModel.pollSpontaneousRate();
                    this.FTimer_PollSpnRate = 0;
                }
                this.FPneumatic_Control_Pressure = this.controlATC(this.FControl_Pressure_Max, this.FControl_Pressure_Exp);// expirationide indepedent EXP-region
            }
        }

        // (IDPHASE_EXP_APRV)
        private void controlPhase_Exp_APRV()
        {
            // APRV ignores patient triggers here. Only the cycle time ends the low phase.
            if (this.FTimer_CycleMan >= FControl_Time_CycleMan)
                this.controlEndOfExpiration(TriggerType.TIME);
            else
                this.FPneumatic_Control_Pressure = this.controlATC(FControl_Pressure_Max, FControl_Pressure_Exp);// expirationide indepedent EXP-region
        }

        // (IDPHASE_EXP_ASV)
        private void controlPhase_Exp_ASV()
        {
            // Time triggers start mandatory ASV breaths, and patient triggers start support
            // breaths at the ASV-computed pressure.
            if (this.FTimer_CycleMan >= FControl_Time_CycleMan)//planned expiration
                controlEndOfExpiration(TriggerType.TIME);
            else if (this.checkPatientTrigger())
                controlEndOfExpiration(TriggerType.PATIENT_SUPPORT);
            else
                this.FPneumatic_Control_Pressure = controlATC(FControl_Pressure_Max, FControl_Pressure_Exp);// expirationide indepedent EXP-region
        }

        // (IDPHASE_HOLD) Not using the patient model!
        private void controlPhase_Hold()
        {
            // A hold lasts at most 10000 ms of phase time. It then raises the timeout event and
            // returns to the user mode; before that, only cancelManeuver ends it.
            if (this.FTimer_Phase >= 10000)//max allowed time
            {
                this.FControl_Flags |= VentFlags.EVENT_HOLD_TIMEOUT;
                this.controlModeChange((int)this.FControl_Enum_VentilationMode);
            }
        }
    }
}
