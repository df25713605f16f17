/*
 * Answers questions about a VentModeID without holding any state: which group a mode belongs to,
 * whether it raises an apnea alarm, whether timing settings apply, and which mode backs it up. The
 * group tests are built from one another, so changing what counts as CMV also changes the
 * synchronized test.
 */
namespace VentBackend
{
    public static class VentModeIDExtension
    {
        public static bool ModeIs_ASV(this VentModeID me) { return me == VentModeID.ASV || me == VentModeID.IASV; }
        public static bool ModeIs_APV(this VentModeID me) { return me == VentModeID.APVCMV || me == VentModeID.APVSIMV; }
        public static bool ModeIs_CMV(this VentModeID me) { return me == VentModeID.APVCMV || me == VentModeID.CMV || me == VentModeID.PCMV; }
        /// <summary>
        /// Every mode outside the CMV group counts as synchronized, including VOID and the ASV
        /// modes.
        /// </summary>
        public static bool ModeIs_Synchronized(this VentModeID me) { return !ModeIs_CMV(me); }
        public static bool ModeIs_Spont(this VentModeID me) { return me == VentModeID.SPONT || me == VentModeID.NIV; }
        /// <summary>
        /// False exactly for the ASV pair and the three CMV modes, so every other mode, VOID
        /// included, reports an apnea alarm.
        /// </summary>
        public static bool ModeHasApneaAlarm(this VentModeID me) { return !(me == VentModeID.ASV || me == VentModeID.IASV || me == VentModeID.APVCMV || me == VentModeID.CMV || me == VentModeID.PCMV); }
        public static bool ModeIsVolumeControlled(this VentModeID me) { return me == VentModeID.CMV || me == VentModeID.SIMV; }

        /// <summary>
        /// True for the CMV group plus SIMV.
        /// </summary>
        public static bool RegardTimingPhilosophy(this VentModeID me)
        {
            switch (me)
            {
                case VentModeID.PCMV: return true;
                case VentModeID.APVCMV: return true;
                case VentModeID.CMV: return true;
                case VentModeID.SIMV: return true;
                default: return false;
            }
        }

        /// <summary>
        /// Spontaneous and synchronized modes fall back to a mandatory or adaptive mode, and
        /// APVSIMV maps to itself. Any mode not listed, including the CMV group and ASV, gets VOID.
        /// </summary>
        public static VentModeID BackupMode(this VentModeID me)
        {
            switch (me)
            {
                case VentModeID.SIMV: return VentModeID.CMV;
                case VentModeID.PSIMV: return VentModeID.APVSIMV;
                case VentModeID.SPONT: return VentModeID.APVSIMV;
                case VentModeID.APVSIMV: return VentModeID.APVSIMV;
                case VentModeID.NIV: return VentModeID.PCMV;
                case VentModeID.DUOPAP: return VentModeID.APVSIMV;
                case VentModeID.APRV: return VentModeID.APVSIMV;
                default: return VentModeID.VOID;
            }
        }
    }
}
