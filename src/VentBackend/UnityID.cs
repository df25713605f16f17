/*
 * Builds lookups from display strings to mode and control IDs. Initialize fills each dictionary
 * only when it is null, so repeated calls are harmless. Reset clears and drops both dictionaries,
 * so the next Initialize rebuilds them from the arrays. A lookup before Initialize finds a null
 * dictionary.
 */
using System.Collections.Generic;

namespace VentBackend
{
    public static class UnityID
    {
        /// <summary>
        /// The position of each name is its mode's integer value, so the order must follow
        /// VentModeID.
        /// </summary>
        public static readonly string[] MODE_NAMES = {"--", "(S)CMV", "PCV+", "SIMV", "PSIMV+", "SPONT",  "APVcmv","APVsimv", "ASV", "I-ASV", "DuoPAP", "APRV", "NIV", "NIV-ST", "nCPAP-PS" };

        public static readonly string[] CTL_UID= { "", "Height_cm", "Height_inch", "Patient", "Gender", "IBW", "Mode", "Loudness_Control", "ETS", "Oxygen", "Pasvlimit", "Pcontrol", "Backup.Pcontrol", "PEEP", "Phigh_APRV", "Phigh_DuoPAP", "Pinsp", "Plow APRV", "Pramp", "Percent_MinVol", "Psupport", "Rate", "Backup.Rate", "TI", "Backup.TI", "I_2_E", "Backup.I_2_E", "VT", "Backup.VT", "Flow_trigger", "P_trigger", "Pause", "Tip", "Flow_pattern", "Peak_flow", "T_low", "T_high", "TI_max", "Target_shift_SpO2", "Target_shift_etCO2", "PercentMinVol_Mode", "PEEP_Mode", "Oxygen_Mode", "Patient_Condition", "Quick_Wean", "Auto_recruitment", "High_PEEP_limit", "Low_PEEP_limit", "Min_Oxygen", "Automatic_SBT", "SBT_Time_after", "SBT_Time_before", "Time_before_starting_SBT", "Time_between_2_SBTs", "Psupport_max", "Flow", "Ptop", "End PEEP", "Pstart", "Ramp_speed", "Tpause", "Apnea_backup", "ExpMinVol_high", "ExpMinVol_low", "fTotal_high", "fTotal_low", "Vt_high", "Vt_low", "PetCO2_high", "PetCO2_low", "Pressure_high", "Pressure_low", "Apnea_time", "SpO2_high", "SpO2_low", "Pulse_high", "Pulse_low", "Cuff_Pressure_max" };

        public static Dictionary<string, VentModeID> ModesHash;
        public static Dictionary<string, ModeControlID> ControlsHash;


        public static void Reset()
        {
            if (ModesHash != null) { ModesHash.Clear(); ModesHash = null; }
            if (ControlsHash != null) { ControlsHash.Clear(); ControlsHash = null; }
        }

        public static void Initialize()
        {
            if (ModesHash == null)
            {
                ModesHash = new Dictionary<string, VentModeID>();
                // Starts at VOID and casts each mode to int to index the array, so "--" maps to
                // VOID. A duplicate name would make Add throw.
                for (VentModeID mtag = VentModeID.VOID; (int)mtag < MODE_NAMES.Length; mtag++) ModesHash.Add(MODE_NAMES[(int)mtag], mtag);
            }
            if (ControlsHash == null)
            {
                ControlsHash = new Dictionary<string, ModeControlID>();
                // Index 0 is the empty string and is skipped. The bound 78 equals CTL_UID's
                // length, so indices 1 to 77 become ModeControlIDs, and a new entry needs the
                // bound raised.
                for (int ctag = 1; ctag < 78; ctag++) ControlsHash.Add(CTL_UID[ctag], (ModeControlID)ctag);
            }
        }

    }
}
