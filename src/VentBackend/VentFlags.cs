/*
 * Bit layout of one uint flag word: the low 12 bits (mask EVENT) hold events, bits 12 to 23 (mask
 * PHASE) hold breath phases, and the top 8 bits (mask PARAM) hold parameter flags. Combined masks
 * are ORs of single bits, so a test with any of them matches if any of their bits is set.
 */
namespace VentBackend
{
    /// <summary>
    /// Bit flags passed with each simulation interval: events, phases and parameters.
    /// </summary>
    public static class VentFlags
    {
        public const uint EVENT = 0x00000FFF;
        public const uint EVENT_INIT = 0x00000001;
        public const uint EVENT_CYCLE = 0x00000002;
        public const uint EVENT_TRIGGER = 0x00000004;
        /// <summary>
        /// Union of the two end-of-inspiration bits, 0x08 | 0x10 = 0x18; C# allows a const to use
        /// consts declared below it.
        /// </summary>
        public const uint EVENT_EOI = EVENT_EOI_MAN | EVENT_EOI_SPN;
        public const uint EVENT_EOI_MAN = 0x00000008;
        public const uint EVENT_EOI_SPN = 0x00000010;
        public const uint EVENT_MANEUVER_STARTED = 0x00000020;
        public const uint EVENT_MANEUVER_ENDED = 0x00000040;
        public const uint EVENT_HOLD_TIMEOUT = 0x00000080;
        public const uint EVENT_MANEUVER_CANCELLED = 0x00000100;

        public const uint PHASE = 0x00FFF000;
        public const uint PHASE_INSP_MAN = 0x00001000;
        public const uint PHASE_INSP_SPN = 0x00002000;
        public const uint PHASE_INSP = PHASE_INSP_MAN | PHASE_INSP_SPN;
        public const uint PHASE_PRESSURELIMITED = 0x00004000;
        public const uint PHASE_PV_START = 0x00008000;
        public const uint PHASE_PV_SLOPE = 0x00010000;
        /// <summary>
        /// PHASE_PV_PAUSE and PHASE_PV hold the same value, 0x18000, both PV bits.
        /// </summary>
        public const uint PHASE_PV_PAUSE = PHASE_PV_START | PHASE_PV_SLOPE;
        public const uint PHASE_PV = PHASE_PV_START | PHASE_PV_SLOPE;
        public const uint PHASE_HOLD_INSP = 0x00020000;
        public const uint PHASE_HOLD_EXP = 0x00040000;
        /// <summary>
        /// Mask 0x78000 covering PV start, PV slope and both hold phases.
        /// </summary>
        public const uint PHASE_SUSPEND_APNEA = PHASE_PV | PHASE_HOLD_INSP | PHASE_HOLD_EXP;

        public const uint PARAM = 0xFF000000;
        public const uint PARAM_PTRIGGER = 0x01000000;
        public const uint PARAM_ATC = 0x02000000;
        public const uint PARAM_VCMODE = 0x04000000;
        /// <summary>
        /// Spans two fields, 0x04000000 | 0x00001000 = 0x04001000, so it is not a subset of PHASE
        /// alone.
        /// </summary>
        public const uint PHASE_INSP_VC_MASK = PARAM_VCMODE | PHASE_INSP_MAN;
    }
}
