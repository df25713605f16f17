/*
 * Holds the setting tables for one ventilator model. _createControls fills the inherited
 * m_Controls slots with nested control classes. Each class answers the base ParameterLogic's
 * queries for a default value, step size, decimal places, allowed range and off behaviour. Every
 * query receives the current mode and the patient's IBW. Some answers branch on the mode by
 * testing bit (int)mode of a fixed mask. Several defaults are computed from other controls'
 * defaults by reading m_siblings at fixed slot numbers (13, 21 and 27); because _createControls
 * hands m_Controls to every init call, those slots are the ones that hold PEEP, Rate and VT here.
 */
using System;
using System.Linq;
using VentBackend;
 
/// <summary>
/// Model-specific subclass of ParameterLogic with no fields of its own; all per-setting behaviour
/// lives in the nested Gen_Cp classes, which override the matching ParameterLogic.Cp base types.
/// </summary>
public class ParameterLogic_C6 : ParameterLogic
{
    /// <summary>
    /// Hands the monitor, ventilator and patient model unchanged to the base constructor; no
    /// control objects are built here, that work is done in the _createControls override.
    /// </summary>
    public ParameterLogic_C6(MonitorLogic monitor,
                         VentModel ventilator,
                         IPatientModel patientModel)
    : base(monitor, ventilator, patientModel)
    {
    }    

    /// <summary>
    /// Builds one control object per slot. Each init call passes: a key string, the slot number, a
    /// uint bit mask, the m_Controls collection itself, a display label, a language-table key
    /// (empty where none is used) and, for numeric settings, a unit string. Slots 12, 22, 24, 26
    /// and 28 are never assigned here, so code that walks m_Controls must allow for those gaps.
    /// Sibling lookups below depend on PEEP staying at 13, Rate at 21 and VT at 27.
    /// </summary>
    protected override void _createControls()
    {
        // 4294967295u is uint.MaxValue, a mask with every bit set; the patient data controls, Mode
        // and Loudness all pass it.
        m_Controls[1] =    new Gen_CpHeight_cm().init( "Height_cm",1, 4294967295u, m_Controls, "Height [cm]", "LM_LanguageID_Label_PtCapBodyHeight", "cm");
        m_Controls[2] =    new Gen_CpHeight_inch().init( "Height_inch",2, 4294967295u, m_Controls, "Height [inch]", "LM_LanguageID_Label_PtCapBodyHeight", "inch");
        // Selection controls such as Patient, Gender and Mode call init without a unit argument;
        // numeric controls add one, even when it is an empty string as for Loudness.
        m_Controls[3] =    new Gen_CpPatient().init( "Patient",3, 4294967295u, m_Controls, "Patient", "");
        m_Controls[4] =    new Gen_CpGender().init( "Gender",4, 4294967295u, m_Controls, "Gender", "");
        m_Controls[5] =    new Gen_CpIBW().init( "IBW",5, 4294967295u, m_Controls, "IBW", "", "kg");
        m_Controls[6] =    new Gen_CpMode().init( "Mode",6, 4294967295u, m_Controls, "Mode", "");
        m_Controls[7] =    new Gen_CpLoudness_Control().init( "Loudness_Control",7, 4294967295u, m_Controls, "Loudness", "", "");
        // From here on the mask argument differs per control; these init masks are not read
        // anywhere in this class, unlike the masks tested inside the initRange overrides.
        m_Controls[8] =    new Gen_CpETS().init( "ETS",8, 30648u, m_Controls, "ETS", "LM_LanguageID_Label_PtCapETS", "%");
        m_Controls[9] =    new Gen_CpOxygen().init( "Oxygen",9, 32766u, m_Controls, "Oxygen", "LM_LanguageID_Label_PtCapOxygen", "%");
        m_Controls[10] =   new Gen_CpPasvlimit().init( "Pasvlimit",10, 768u, m_Controls, "Pasvlimit", "LM_LanguageID_Label_PtCapPASVLimit", "mbar");
        m_Controls[11] =   new Gen_CpPcontrol().init( "Pcontrol",11, 4u, m_Controls, "Pcontrol", "LM_LanguageID_Label_PtCapPcontrol", "mbar");
        m_Controls[13] =   new Gen_CpPEEP().init( "PEEP",13, 30718u, m_Controls, "PEEP", "LM_LanguageID_Label_PtCapPEEPCPAP", "mbar");
        m_Controls[14] =   new Gen_CpPhigh_APRV().init( "Phigh_APRV",14, 2048u, m_Controls, "Phigh APRV", "LM_LanguageID_Label_PtCapPhigh", "mbar");
        m_Controls[15] =   new Gen_CpPhigh_DuoPAP().init( "Phigh_DuoPAP",15, 1024u, m_Controls, "Phigh DuoPAP", "LM_LanguageID_Label_PtCapPhigh", "mbar");
        m_Controls[16] =   new Gen_CpPinsp().init( "Pinsp",16, 24592u, m_Controls, "Pinsp", "LM_LanguageID_Label_PtCapPinsp", "mbar");
        m_Controls[17] =   new Gen_CpPlow_APRV().init( "Plow APRV",17, 2048u, m_Controls, "Plow APRV", "LM_LanguageID_Label_PtCapPlow", "mbar");
        m_Controls[18] =   new Gen_CpPramp().init( "Pramp",18, 32764u, m_Controls, "Pramp", "LM_LanguageID_Label_PtCapPramp", "ms");
        m_Controls[19] =   new Gen_CpPercent_MinVol().init( "Percent_MinVol",19, 768u, m_Controls, "%MinVol", "LM_LanguageID_Label_PtCapPrentageMinVol", "%");
        m_Controls[20] =   new Gen_CpPsupport().init( "Psupport",20, 13480u, m_Controls, "Psupport", "LM_LanguageID_Label_PtCapPsupport", "mbar");
        m_Controls[21] =   new Gen_CpRate().init( "Rate",21, 32766u, m_Controls, "Rate", "LM_LanguageID_Label_PtCapRate", "b/min");
        m_Controls[23] =   new Gen_CpTI().init( "TI",23, 24798u, m_Controls, "TI", "LM_LanguageID_Label_PtCapTinsp", "s");
        m_Controls[25] =   new Gen_CpI_2_E().init( "I_2_E",25, 78u, m_Controls, "I:E", "LM_LanguageID_Label_PtCapIE", "");
        m_Controls[27] =   new Gen_CpVT().init( "VT",27, 202u, m_Controls, "VT", "LM_LanguageID_Label_PtCapVT", "ml");
        m_Controls[29] =   new Gen_CpFlow_trigger().init( "Flow_trigger",29, 32766u, m_Controls, "Flow trigger", "LM_LanguageID_Label_Flowtrigger", "l/min");
        m_Controls[30] =   new Gen_CpP_trigger().init( "P_trigger",30, 32766u, m_Controls, "P trigger", "LM_LanguageID_Label_Ptrigger", "-cmH2O");
        m_Controls[31] =   new Gen_CpPause().init( "Pause",31, 10u, m_Controls, "Pause", "", "%");
        m_Controls[32] =   new Gen_CpTip().init( "Tip",32, 10u, m_Controls, "Tip", "", "s");
        m_Controls[33] =   new Gen_CpFlow_pattern().init( "Flow_pattern",33, 10u, m_Controls, "Flow pattern", "");
        m_Controls[34] =   new Gen_CpPeak_flow().init( "Peak_flow",34, 10u, m_Controls, "Peak flow", "", "l/min");
        m_Controls[35] =   new Gen_CpT_low().init( "T_low",35, 2048u, m_Controls, "T low", "LM_LanguageID_Label_PtCapTlow", "s");
        m_Controls[36] =   new Gen_CpT_high().init( "T_high",36, 3072u, m_Controls, "T high", "LM_LanguageID_Label_PtCapThigh", "s");
        m_Controls[37] =   new Gen_CpTI_max().init( "TI_max",37, 28672u, m_Controls, "TI max", "LM_LanguageID_Label_PtCapTImax", "s");
        m_Controls[38] =   new Gen_CpTarget_shift_SpO2().init( "Target_shift_SpO2",38, 32766u, m_Controls, "Target shift SpO2", "", "%");
        m_Controls[39] =   new Gen_CpTarget_shift_etCO2().init( "Target_shift_etCO2",39, 32766u, m_Controls, "Target shift etCO2", "", "mmHg");
        m_Controls[40] =   new Gen_CpPercentMinVol_Mode().init( "PercentMinVol_Mode",40, 32766u, m_Controls, "%MinVol Mode", "");
        m_Controls[41] =   new Gen_CpPEEP_Mode().init( "PEEP_Mode",41, 32766u, m_Controls, "PEEP Mode", "");
        m_Controls[42] =   new Gen_CpOxygen_Mode().init( "Oxygen_Mode",42, 32766u, m_Controls, "Oxygen Mode", "");
        m_Controls[43] =   new Gen_CpPatient_Condition().init( "Patient_Condition",43, 32766u, m_Controls, "Patient Condition", "");
        m_Controls[44] =   new Gen_CpQuick_Wean().init( "Quick_Wean",44, 32766u, m_Controls, "Quick Wean", "");
        m_Controls[45] =   new Gen_CpAuto_recruitment().init( "Auto_recruitment",45, 32766u, m_Controls, "Auto recruitment", "");
        m_Controls[46] =   new Gen_CpHigh_PEEP_limit().init( "High_PEEP_limit",46, 32766u, m_Controls, "High PEEP limit", "", "mbar");
        m_Controls[47] =   new Gen_CpLow_PEEP_limit().init( "Low_PEEP_limit",47, 32766u, m_Controls, "Low PEEP limit", "", "mbar");
        m_Controls[48] =   new Gen_CpMin_Oxygen().init( "Min_Oxygen",48, 32766u, m_Controls, "Min Oxygen", "", "%");
        m_Controls[49] =   new Gen_CpAutomatic_SBT().init( "Automatic_SBT",49, 512u, m_Controls, "Automatic SBT", "");
        m_Controls[50] =   new Gen_CpSBT_Time_after().init( "SBT_Time_after",50, 512u, m_Controls, "SBT Time after", "", "HH:MM");
        m_Controls[51] =   new Gen_CpSBT_Time_before().init( "SBT_Time_before",51, 512u, m_Controls, "SBT Time before", "", "HH:MM");
        m_Controls[52] =   new Gen_CpTime_before_starting_SBT().init( "Time_before_starting_SBT",52, 512u, m_Controls, "Time before starting SBT", "", "min");
        m_Controls[53] =   new Gen_CpTime_between_2_SBTs().init( "Time_between_2_SBTs",53, 512u, m_Controls, "Time between 2 SBTs", "", "min");
        m_Controls[54] =   new Gen_CpPsupport_max().init( "Psupport_max",54, 32766u, m_Controls, "Psupport max", "", "mbar");
        // Flow is the only control given mask 0u, with no bit set.
        m_Controls[55] =   new Gen_CpFlow().init( "Flow",55, 0u, m_Controls, "Flow", "", "");
        m_Controls[56] =   new Gen_CpPtop().init( "Ptop",56, 32766u, m_Controls, "Ptop", "LM_LanguageID_Label_Ptop", "mbar");
        m_Controls[57] =   new Gen_CpEnd_PEEP().init( "End PEEP",57, 32766u, m_Controls, "End PEEP", "LM_LanguageID_Label_EndPEEP", "mbar");
        m_Controls[58] =   new Gen_CpPstart().init( "Pstart",58, 32766u, m_Controls, "Pstart", "LM_LanguageID_Label_Pstart", "mbar");
        m_Controls[59] =   new Gen_CpRamp_speed().init( "Ramp_speed",59, 32766u, m_Controls, "Ramp speed", "", "mbar/s");
        m_Controls[60] =   new Gen_CpTpause().init( "Tpause",60, 32766u, m_Controls, "Tpause", "", "s");
        m_Controls[61] =   new Gen_CpApnea_backup().init( "Apnea_backup",61, 31912u, m_Controls, "Apnea backup", "");
        m_Controls[62] =   new Gen_CpExpMinVol_high().init( "ExpMinVol_high",62, 32766u, m_Controls, "ExpMinVol (high)", "LM_LanguageID_Label_ParamExpMinVol", "l/min");
        m_Controls[63] =   new Gen_CpExpMinVol_low().init( "ExpMinVol_low",63, 32766u, m_Controls, "ExpMinVol (low)", "LM_LanguageID_Label_ParamExpMinVol", "l/min");
        m_Controls[64] =   new Gen_CpfTotal_high().init( "fTotal_high",64, 32766u, m_Controls, "fTotal (high)", "LM_LanguageID_Label_ParamfTotal", "b/min");
        m_Controls[65] =   new Gen_CpfTotal_low().init( "fTotal_low",65, 32766u, m_Controls, "fTotal (low)", "LM_LanguageID_Label_ParamfTotal", "b/min");
        m_Controls[66] =   new Gen_CpVt_high().init( "Vt_high",66, 32766u, m_Controls, "Vt (high)", "LM_LanguageID_Label_ParamVT", "ml");
        m_Controls[67] =   new Gen_CpVt_low().init( "Vt_low",67, 32766u, m_Controls, "Vt (low)", "LM_LanguageID_Label_ParamVT", "ml");
        m_Controls[68] =   new Gen_CpPetCO2_high().init( "PetCO2_high",68, 32766u, m_Controls, "PetCO2 (high)", "LM_LanguageID_Label_PetCO2", "mmHg");
        m_Controls[69] =   new Gen_CpPetCO2_low().init( "PetCO2_low",69, 32766u, m_Controls, "PetCO2 (low)", "LM_LanguageID_Label_PetCO2", "mmHg");
        m_Controls[70] =   new Gen_CpPressure_high().init( "Pressure_high",70, 32766u, m_Controls, "Pressure (high)", "LM_LanguageID_Label_Pressure", "mbar");
        m_Controls[71] =   new Gen_CpPressure_low().init( "Pressure_low",71, 32766u, m_Controls, "Pressure (low)", "LM_LanguageID_Label_Pressure", "mbar");
        m_Controls[72] =   new Gen_CpApnea_time().init( "Apnea_time",72, 32766u, m_Controls, "Apnea time", "LM_LanguageID_Label_PtCapApneaTime", "s");
        m_Controls[73] =   new Gen_CpSpO2_high().init( "SpO2_high",73, 32766u, m_Controls, "SpO2 (high)", "", "%");
        m_Controls[74] =   new Gen_CpSpO2_low().init( "SpO2_low",74, 32766u, m_Controls, "SpO2 (low)", "", "%");
        m_Controls[75] =   new Gen_CpPulse_high().init( "Pulse_high",75, 32766u, m_Controls, "Pulse (high)", "", "1/min");
        m_Controls[76] =   new Gen_CpPulse_low().init( "Pulse_low",76, 32766u, m_Controls, "Pulse (low)", "", "1/min");
        m_Controls[77] =   new Gen_CpCuff_Pressure_max().init( "Cuff_Pressure_max",77, 30718u, m_Controls, "Cuff pressure (max)", "LM_LanguageID_Label_PtIntellicuff", "mbar");
    }

    /// <summary>
    /// Height in centimetres: default 174 for every mode and IBW, steps of 2 within 30..250, and
    /// never switchable off.
    /// </summary>
    protected class Gen_CpHeight_cm : ParameterLogic.CpHeight_cm
    {
        public override float getDefaultValue(VentBackend.VentModeID mode, float IBW)
        {
            return 174f;
        }
        public override float getResolution(float x)
        {
            return 2f;
        }
        public override void initRange(VentBackend.VentModeID mode, ref float min, ref float max, ref VentBackend.ControlOffMode offMode)
        {
            min = 30f;
            max = 250f;
            offMode = VentBackend.ControlOffMode.NONE;
        }
    }

    /// <summary>
    /// Inch counterpart with default 69 and range 12..98; it has no getResolution override, so its
    /// step comes from the base CpHeight_inch.
    /// </summary>
    protected class Gen_CpHeight_inch : ParameterLogic.CpHeight_inch
    {
        public override float getDefaultValue(VentBackend.VentModeID mode, float IBW)
        {
            return 69f;
        }
        public override void initRange(VentBackend.VentModeID mode, ref float min, ref float max, ref VentBackend.ControlOffMode offMode)
        {
            min = 12f;
            max = 98f;
            offMode = VentBackend.ControlOffMode.NONE;
        }
    }

    protected class Gen_CpPatient : ParameterLogic.CpPatient
    {
        /// <summary>
        /// Fills m_valueList with three category labels in this fixed order; any code that picks an
        /// item by position depends on that order, and the text is kept exactly as written.
        /// </summary>
        protected override void initItems()
        {
            m_valueList = new string[]{"adulds", "paediatrics", "neonates"};
        } 
    }

    protected class Gen_CpGender : ParameterLogic.CpGender
    {
        protected override void initItems()
        {
            // Two labels in fixed order, used as written.
            m_valueList = new string[]{"Male", "Female"};
        } 
    }

    /// <summary>
    /// Only the step is overridden, to 0.001 so the kg value can move in gram-sized increments;
    /// default and range come from the base CpIBW.
    /// </summary>
    protected class Gen_CpIBW : ParameterLogic.CpIBW
    {
        public override float getResolution(float x)
        {
            return 0.001f;
        }
    }

    protected class Gen_CpMode : ParameterLogic.CpMode
    {
        /// <summary>
        /// Returns 8 whatever the mode or IBW.
        /// </summary>
        public override float getDefaultValue(VentBackend.VentModeID mode, float IBW)
        {
            return 8f;
        }
        protected override void initItems()
        {
            // Fifteen mode labels, from "--" to "nCPAP-PS", in a fixed order that position-based
            // lookups rely on.
            m_valueList = new string[]{"--", "(S)CMV", "PCV+", "SIMV", "PSIMV+", "SPONT", "APVcmv", "APVsimv", "ASV", "I-ASV", "DuoPAP", "APRV", "NIV", "NIV-ST", "nCPAP-PS"};
        } 
    }

    protected class Gen_CpLoudness_Control : ParameterLogic.CpLoudness_Control
    {
        /// <summary>
        /// Loudness defaults to 3, the middle of its 1..5 range; there is no getResolution
        /// override, so the base step applies.
        /// </summary>
        public override float getDefaultValue(VentBackend.VentModeID mode, float IBW)
        {
            return 3f;
        }
        public override void initRange(VentBackend.VentModeID mode, ref float min, ref float max, ref VentBackend.ControlOffMode offMode)
        {
            min = 1f;
            max = 5f;
            offMode = VentBackend.ControlOffMode.NONE;
        }
    }

    protected class Gen_CpETS : ParameterLogic.CpETS
    {
        public override float getDefaultValue(VentBackend.VentModeID mode, float IBW)
        {
            // Tests bit (int)mode of mask 1976: if that bit is set the default is 25, otherwise
            // 35. For example, a mode value of 0 gives 1 & 1976 = 0 and so 35. C# keeps only the
            // low five bits of an int shift count, so a mode value of 32 or more wraps around to a
            // lower bit.
            return (((1 << ((int)mode)) & 1976) != 0) ? 25f : 35f;
        }
        public override void initRange(VentBackend.VentModeID mode, ref float min, ref float max, ref VentBackend.ControlOffMode offMode)
        {
            // One 5..80 range for every mode; only the default above depends on the mode.
            min = 5f;
            max = 80f;
            offMode = VentBackend.ControlOffMode.NONE;
        }
    }

    protected class Gen_CpOxygen : ParameterLogic.CpOxygen
    {
        /// <summary>
        /// Oxygen defaults to 50 within 21..100 for every mode and IBW.
        /// </summary>
        public override float getDefaultValue(VentBackend.VentModeID mode, float IBW)
        {
            return 50f;
        }
        public override void initRange(VentBackend.VentModeID mode, ref float min, ref float max, ref VentBackend.ControlOffMode offMode)
        {
            min = 21f;
            max = 100f;
            offMode = VentBackend.ControlOffMode.NONE;
        }
    }

    protected class Gen_CpPasvlimit : ParameterLogic.CpPasvlimit
    {
        /// <summary>
        /// Pasvlimit and Pcontrol below share the 5..60 range with no off setting; Pasvlimit
        /// defaults to 30 and Pcontrol to 15.
        /// </summary>
        public override float getDefaultValue(VentBackend.VentModeID mode, float IBW)
        {
            return 30f;
        }
        public override void initRange(VentBackend.VentModeID mode, ref float min, ref float max, ref VentBackend.ControlOffMode offMode)
        {
            min = 5f;
            max = 60f;
            offMode = VentBackend.ControlOffMode.NONE;
        }
    }

    protected class Gen_CpPcontrol : ParameterLogic.CpPcontrol
    {
        public override float getDefaultValue(VentBackend.VentModeID mode, float IBW)
        {
            return 15f;
        }
        public override void initRange(VentBackend.VentModeID mode, ref float min, ref float max, ref VentBackend.ControlOffMode offMode)
        {
            min = 5f;
            max = 60f;
            offMode = VentBackend.ControlOffMode.NONE;
        }
    }

    protected class Gen_CpPEEP : ParameterLogic.CpPEEP
    {
        /// <summary>
        /// PEEP default of 5 within 0..50. End PEEP, Pstart and Pressure low return this value
        /// through m_siblings[13], so changing it moves their defaults too.
        /// </summary>
        public override float getDefaultValue(VentBackend.VentModeID mode, float IBW)
        {
            return 5f;
        }
        public override void initRange(VentBackend.VentModeID mode, ref float min, ref float max, ref VentBackend.ControlOffMode offMode)
        {
            min = 0f;
            max = 50f;
            offMode = VentBackend.ControlOffMode.NONE;
        }
    }

    protected class Gen_CpPhigh_APRV : ParameterLogic.CpPhigh_APRV
    {
        /// <summary>
        /// Phigh APRV and Phigh DuoPAP below use the same default of 20 and range of 0..60.
        /// </summary>
        public override float getDefaultValue(VentBackend.VentModeID mode, float IBW)
        {
            return 20f;
        }
        public override void initRange(VentBackend.VentModeID mode, ref float min, ref float max, ref VentBackend.ControlOffMode offMode)
        {
            min = 0f;
            max = 60f;
            offMode = VentBackend.ControlOffMode.NONE;
        }
    }

    protected class Gen_CpPhigh_DuoPAP : ParameterLogic.CpPhigh_DuoPAP
    {
        public override float getDefaultValue(VentBackend.VentModeID mode, float IBW)
        {
            return 20f;
        }
        public override void initRange(VentBackend.VentModeID mode, ref float min, ref float max, ref VentBackend.ControlOffMode offMode)
        {
            min = 0f;
            max = 60f;
            offMode = VentBackend.ControlOffMode.NONE;
        }
    }

    protected class Gen_CpPinsp : ParameterLogic.CpPinsp
    {
        /// <summary>
        /// Pinsp defaults to 15; its minimum of 3 sits above the 0 floor used by the other pressure
        /// settings.
        /// </summary>
        public override float getDefaultValue(VentBackend.VentModeID mode, float IBW)
        {
            return 15f;
        }
        public override void initRange(VentBackend.VentModeID mode, ref float min, ref float max, ref VentBackend.ControlOffMode offMode)
        {
            min = 3f;
            max = 60f;
            offMode = VentBackend.ControlOffMode.NONE;
        }
    }

    protected class Gen_CpPlow_APRV : ParameterLogic.CpPlow_APRV
    {
        /// <summary>
        /// Plow APRV defaults to 5 within 0..35, a lower ceiling than the 60 of Phigh APRV.
        /// </summary>
        public override float getDefaultValue(VentBackend.VentModeID mode, float IBW)
        {
            return 5f;
        }
        public override void initRange(VentBackend.VentModeID mode, ref float min, ref float max, ref VentBackend.ControlOffMode offMode)
        {
            min = 0f;
            max = 35f;
            offMode = VentBackend.ControlOffMode.NONE;
        }
    }

    protected class Gen_CpPramp : ParameterLogic.CpPramp
    {
        public override float getDefaultValue(VentBackend.VentModeID mode, float IBW)
        {
            return 70f;
        }
        /// <summary>
        /// Step is 10 below 100 and 25 from 100 up; for example, x = 90 gives 10 and x = 100 gives
        /// 25.
        /// </summary>
        public override float getResolution(float x)
        {
            return ((x < 100f)) ? 10f : 25f;
        }
        /// <summary>
        /// Range 0..2000 with a default of 70, which lies in the 10-step band.
        /// </summary>
        public override void initRange(VentBackend.VentModeID mode, ref float min, ref float max, ref VentBackend.ControlOffMode offMode)
        {
            min = 0f;
            max = 2000f;
            offMode = VentBackend.ControlOffMode.NONE;
        }
    }

    protected class Gen_CpPercent_MinVol : ParameterLogic.CpPercent_MinVol
    {
        public override float getDefaultValue(VentBackend.VentModeID mode, float IBW)
        {
            return 100f;
        }
        /// <summary>
        /// Fixed step of 5; the 25..350 range and the default of 100 are both multiples of 5.
        /// </summary>
        public override float getResolution(float x)
        {
            return 5f;
        }
        public override void initRange(VentBackend.VentModeID mode, ref float min, ref float max, ref VentBackend.ControlOffMode offMode)
        {
            min = 25f;
            max = 350f;
            offMode = VentBackend.ControlOffMode.NONE;
        }
    }

    protected class Gen_CpPsupport : ParameterLogic.CpPsupport
    {
        /// <summary>
        /// Psupport defaults to 15 within 0..60 for every mode.
        /// </summary>
        public override float getDefaultValue(VentBackend.VentModeID mode, float IBW)
        {
            return 15f;
        }
        public override void initRange(VentBackend.VentModeID mode, ref float min, ref float max, ref VentBackend.ControlOffMode offMode)
        {
            min = 0f;
            max = 60f;
            offMode = VentBackend.ControlOffMode.NONE;
        }
    }

    protected class Gen_CpRate : ParameterLogic.CpRate
    {
        public override float getDefaultValue(VentBackend.VentModeID mode, float IBW)
        {
            // Picks the default by IBW band using strict less-than tests: below 5.8 gives 38,
            // below 8 gives 32, below 20 gives 25, below 29.9 gives 19, below 39 gives 17, below
            // 59 gives 15, and anything else gives 12. So IBW exactly 8 gives 25, and IBW 70 gives
            // 12. TI, T high, ExpMinVol high and ExpMinVol low read this value through
            // m_siblings[21].
            return (((IBW < 5.8f)) ? (38f) : (((IBW < 8f)) ? (32f) : (((IBW < 20f)) ? (25f) : (((IBW < 29.9f)) ? (19f) : (((IBW < 39f)) ? (17f) : (((IBW < 59f)) ? (15f) : (12f)))))));
        }
        public override float getResolution(float x)
        {
            // Step is 1 below 80, 2 from 80 to below 100, and 5 from 100 up. Because max is 80,
            // only the top value itself falls in the 2 band.
            return ((x < 80f)) ? ((1f)) : (((x < 100f)) ? ((2f)) : (5f));
        }
        public override void initRange(VentBackend.VentModeID mode, ref float min, ref float max, ref VentBackend.ControlOffMode offMode)
        {
            // Builds the mode's bit as a uint, then checks mask 17544 before mask 70. The two
            // masks share no bit, so the order of the checks never decides the branch for any
            // mode.
            uint mask;
            mask = (uint)(1 << ((int)mode));
            // All three branches keep max 80 with no off setting; only min differs: 1 here, 4 for
            // modes in mask 70, and 5 as the fallback.
            if ((mask & 17544u) != 0)
            {
                min = 1f;
                max = 80f;
                offMode = VentBackend.ControlOffMode.NONE;
            }
            else if ((mask & 70u) != 0)
            {
                min = 4f;
                max = 80f;
                offMode = VentBackend.ControlOffMode.NONE;
            }
            else
            {
                min = 5f;
                max = 80f;
                offMode = VentBackend.ControlOffMode.NONE;
            }
        }
    }

    protected class Gen_CpTI : ParameterLogic.CpTI
    {
        public override float getDefaultValue(VentBackend.VentModeID mode, float IBW)
        {
            // Default is 60 / (Rate default × 5). IBW 70 gives Rate 12, so 60 / 60 = 1.0 s; IBW 25
            // gives Rate 19, so 60 / 95 ≈ 0.63 s. This depends on slot 21 holding Rate. Every Rate
            // default is positive, so the divisor is never zero.
            return (60f / (m_siblings[21].getDefaultValue(mode, IBW) * 5f));
        }
        public override int getDecimalsAfterComma(float x)
        {
            // Two decimals below 10 s and one from 10 s up, so 9.95 keeps both decimals while 10.5
            // is shown with one.
            return ((x < 10f)) ? (2) : (1);
        }
        public override float getResolution(float x)
        {
            // Step grows with the value: 0.01 below 1 s, 0.05 from 1 to below 3 s, and 0.1 from 3
            // s up. T low and T high use the same banding.
            return ((x < 1f)) ? ((0.01f)) : (((x < 3f)) ? ((0.05f)) : (0.1f));
        }
        public override void initRange(VentBackend.VentModeID mode, ref float min, ref float max, ref VentBackend.ControlOffMode offMode)
        {
            min = 0.1f;
            max = 12f;
            offMode = VentBackend.ControlOffMode.NONE;
        }
    }

    protected class Gen_CpI_2_E : ParameterLogic.CpI_2_E
    {
        public override float getDefaultValue(VentBackend.VentModeID mode, float IBW)
        {
            // Default -3 within the range -8..3, for every mode and IBW.
            return -3f;
        }
        public override float getResolution(float x)
        {
            // Step is 1 below -3, 0.1 from -3 to below 3, and 1 at 3 itself. For example, -5 gives
            // 1, -3 gives 0.1 and 2.9 gives 0.1.
            return ((x < -3f)) ? ((1f)) : (((x < 3f)) ? ((0.1f)) : (1f));
        }
        public override void initRange(VentBackend.VentModeID mode, ref float min, ref float max, ref VentBackend.ControlOffMode offMode)
        {
            min = -8f;
            max = 3f;
            offMode = VentBackend.ControlOffMode.NONE;
        }
    }

    protected class Gen_CpVT : ParameterLogic.CpVT
    {
        public override float getDefaultValue(VentBackend.VentModeID mode, float IBW)
        {
            // Default is 8 ml per kg of IBW, so IBW 70 gives 560 ml. The product is returned as
            // computed and is not clamped to 20..2000 here. Vt high, Vt low and both ExpMinVol
            // limits read this value through m_siblings[27].
            return (8f * IBW);
        }
        public override float getResolution(float x)
        {
            // Step is 5 below 100 ml, 10 from 100 to below 1000 ml, and 50 from 1000 ml up; so 560
            // moves in steps of 10.
            return ((x < 100f)) ? ((5f)) : (((x < 1000f)) ? ((10f)) : (50f));
        }
        public override void initRange(VentBackend.VentModeID mode, ref float min, ref float max, ref VentBackend.ControlOffMode offMode)
        {
            min = 20f;
            max = 2000f;
            offMode = VentBackend.ControlOffMode.NONE;
        }
    }

    protected class Gen_CpFlow_trigger : ParameterLogic.CpFlow_trigger
    {
        public override float getDefaultValue(VentBackend.VentModeID mode, float IBW)
        {
            return 5f;
        }
        public override int getDecimalsAfterComma(float x)
        {
            // One decimal below 10 and none from 10 up, so 5 is shown as 5.0 and 12 as 12.
            return ((x < 10f)) ? (1) : (0);
        }
        public override float getResolution(float x)
        {
            // Step is 0.1 below 2 and 0.5 from 2 up; P trigger uses the same banding.
            return ((x < 2f)) ? ((0.1f)) : (0.5f);
        }
        public override void initRange(VentBackend.VentModeID mode, ref float min, ref float max, ref VentBackend.ControlOffMode offMode)
        {
            // The range is 1..20 in every mode. Modes whose bit is in mask 32696 get no off
            // setting; all others get MAX_OFF. P trigger tests the same mask.
            if ((((1 << ((int)mode)) & 32696) != 0))
            {
                min = 1f;
                max = 20f;
                offMode = VentBackend.ControlOffMode.NONE;
            }
            else
            {
                min = 1f;
                max = 20f;
                offMode = VentBackend.ControlOffMode.MAX_OFF;
            }
        }
    }

    protected class Gen_CpP_trigger : ParameterLogic.CpP_trigger
    {
        public override float getDefaultValue(VentBackend.VentModeID mode, float IBW)
        {
            // P trigger defaults to 2 and always shows one decimal, whatever the value.
            return 2f;
        }
        public override int getDecimalsAfterComma(float x)
        {
            return 1;
        }
        public override float getResolution(float x)
        {
            return ((x < 2f)) ? ((0.1f)) : (0.5f);
        }
        public override void initRange(VentBackend.VentModeID mode, ref float min, ref float max, ref VentBackend.ControlOffMode offMode)
        {
            // Same split as Flow trigger, over the range 0.1..15: NONE for modes in mask 32696,
            // MAX_OFF otherwise.
            if ((((1 << ((int)mode)) & 32696) != 0))
            {
                min = 0.1f;
                max = 15f;
                offMode = VentBackend.ControlOffMode.NONE;
            }
            else
            {
                min = 0.1f;
                max = 15f;
                offMode = VentBackend.ControlOffMode.MAX_OFF;
            }
        }
    }

    protected class Gen_CpPause : ParameterLogic.CpPause
    {
        /// <summary>
        /// Pause in percent: default 0, steps of 5, range 0..70.
        /// </summary>
        public override float getDefaultValue(VentBackend.VentModeID mode, float IBW)
        {
            return 0f;
        }
        public override float getResolution(float x)
        {
            return 5f;
        }
        public override void initRange(VentBackend.VentModeID mode, ref float min, ref float max, ref VentBackend.ControlOffMode offMode)
        {
            min = 0f;
            max = 70f;
            offMode = VentBackend.ControlOffMode.NONE;
        }
    }

    protected class Gen_CpTip : ParameterLogic.CpTip
    {
        /// <summary>
        /// Tip in seconds: default 0, always one decimal, steps of 0.1 up to 8.
        /// </summary>
        public override float getDefaultValue(VentBackend.VentModeID mode, float IBW)
        {
            return 0f;
        }
        public override int getDecimalsAfterComma(float x)
        {
            return 1;
        }
        public override float getResolution(float x)
        {
            return 0.1f;
        }
        public override void initRange(VentBackend.VentModeID mode, ref float min, ref float max, ref VentBackend.ControlOffMode offMode)
        {
            min = 0f;
            max = 8f;
            offMode = VentBackend.ControlOffMode.NONE;
        }
    }

    protected class Gen_CpFlow_pattern : ParameterLogic.CpFlow_pattern
    {
        public override float getDefaultValue(VentBackend.VentModeID mode, float IBW)
        {
            // Default 1, paired with the four pattern labels below in fixed order.
            return 1f;
        }
        protected override void initItems()
        {
            m_valueList = new string[]{"Square", "50% Decel", "Sine", "100% Decel"};
        } 
    }

    protected class Gen_CpPeak_flow : ParameterLogic.CpPeak_flow
    {
        public override float getDefaultValue(VentBackend.VentModeID mode, float IBW)
        {
            // Peak flow defaults to 60 within 1..195 and uses the base step.
            return 60f;
        }
        public override void initRange(VentBackend.VentModeID mode, ref float min, ref float max, ref VentBackend.ControlOffMode offMode)
        {
            min = 1f;
            max = 195f;
            offMode = VentBackend.ControlOffMode.NONE;
        }
    }

    protected class Gen_CpT_low : ParameterLogic.CpT_low
    {
        public override float getDefaultValue(VentBackend.VentModeID mode, float IBW)
        {
            // Uses IBW bands with strict less-than tests: below 3 gives 0.2, from 3 to below 9
            // gives 0.3, below 21 gives 0.4, below 40 gives 0.5, and 40 or more gives 0.6. The
            // 3..6 and 6..9 bands return the same value, as do the two top bands.
            return (((IBW < 3f)) ? (0.2f) : (((IBW < 6f)) ? (0.3f) : (((IBW < 9f)) ? (0.3f) : (((IBW < 21f)) ? (0.4f) : (((IBW < 40f)) ? (0.5f) : (((IBW < 60f)) ? (0.6f) : (0.6f)))))));
        }
        public override int getDecimalsAfterComma(float x)
        {
            return ((x < 10f)) ? (2) : (1);
        }
        public override float getResolution(float x)
        {
            return ((x < 1f)) ? ((0.01f)) : (((x < 3f)) ? ((0.05f)) : (0.1f));
        }
        public override void initRange(VentBackend.VentModeID mode, ref float min, ref float max, ref VentBackend.ControlOffMode offMode)
        {
            // The minimum of 0.2 equals the smallest default above; decimals and steps follow the
            // TI banding.
            min = 0.2f;
            max = 40f;
            offMode = VentBackend.ControlOffMode.NONE;
        }
    }

    protected class Gen_CpT_high : ParameterLogic.CpT_high
    {
        public override float getDefaultValue(VentBackend.VentModeID mode, float IBW)
        {
            // When (int)mode is 10 (mask 1024 has only that bit), the default matches TI's: 60 /
            // (Rate default × 5), so IBW 70 gives 1.0 s. For every other mode it uses IBW bands:
            // below 3 gives 1.4, below 6 gives 1.7, below 9 gives 2.1, below 21 gives 2.6, below
            // 40 gives 3.5, below 60 gives 4.4, and anything else gives 5.4.
            return (((((1 << ((int)mode)) & 1024) != 0)) ? ((60f / (m_siblings[21].getDefaultValue(mode, IBW) * 5f))) : (((IBW < 3f)) ? (1.4f) : (((IBW < 6f)) ? (1.7f) : (((IBW < 9f)) ? (2.1f) : (((IBW < 21f)) ? (2.6f) : (((IBW < 40f)) ? (3.5f) : (((IBW < 60f)) ? (4.4f) : (5.4f))))))));
        }
        public override int getDecimalsAfterComma(float x)
        {
            return ((x < 10f)) ? (2) : (1);
        }
        public override float getResolution(float x)
        {
            return ((x < 1f)) ? ((0.01f)) : (((x < 3f)) ? ((0.05f)) : (0.1f));
        }
        public override void initRange(VentBackend.VentModeID mode, ref float min, ref float max, ref VentBackend.ControlOffMode offMode)
        {
            // The range 0.1..40 holds every default above; the largest band value is 5.4, and the
            // Rate-based value is at most 60 / (12 × 5) = 1.0.
            min = 0.1f;
            max = 40f;
            offMode = VentBackend.ControlOffMode.NONE;
        }
    }

    protected class Gen_CpTI_max : ParameterLogic.CpTI_max
    {
        public override float getDefaultValue(VentBackend.VentModeID mode, float IBW)
        {
            // TI max defaults to 1.5 within 1..3.
            return 1.5f;
        }
        public override int getDecimalsAfterComma(float x)
        {
            return ((x < 10f)) ? (2) : (1);
        }
        public override float getResolution(float x)
        {
            // Step is 0.01 below 1 and 0.05 from 1 up. Since min is 1, every in-range value uses
            // the 0.05 step.
            return ((x < 1f)) ? ((0.01f)) : (0.05f);
        }
        public override void initRange(VentBackend.VentModeID mode, ref float min, ref float max, ref VentBackend.ControlOffMode offMode)
        {
            min = 1f;
            max = 3f;
            offMode = VentBackend.ControlOffMode.NONE;
        }
    }

    protected class Gen_CpTarget_shift_SpO2 : ParameterLogic.CpTarget_shift_SpO2
    {
        /// <summary>
        /// Default 0 sits in the middle of the symmetric range -5..5.
        /// </summary>
        public override float getDefaultValue(VentBackend.VentModeID mode, float IBW)
        {
            return 0f;
        }
        public override void initRange(VentBackend.VentModeID mode, ref float min, ref float max, ref VentBackend.ControlOffMode offMode)
        {
            min = -5f;
            max = 5f;
            offMode = VentBackend.ControlOffMode.NONE;
        }
    }

    protected class Gen_CpTarget_shift_etCO2 : ParameterLogic.CpTarget_shift_etCO2
    {
        /// <summary>
        /// Default 0 within the asymmetric range -20..10.
        /// </summary>
        public override float getDefaultValue(VentBackend.VentModeID mode, float IBW)
        {
            return 0f;
        }
        public override void initRange(VentBackend.VentModeID mode, ref float min, ref float max, ref VentBackend.ControlOffMode offMode)
        {
            min = -20f;
            max = 10f;
            offMode = VentBackend.ControlOffMode.NONE;
        }
    }

    protected class Gen_CpPercentMinVol_Mode : ParameterLogic.CpPercentMinVol_Mode
    {
        /// <summary>
        /// The three Manual/Automatic selectors use the same two labels in the same order.
        /// </summary>
        protected override void initItems()
        {
            m_valueList = new string[]{"Manual", "Automatic"};
        } 
    }

    protected class Gen_CpPEEP_Mode : ParameterLogic.CpPEEP_Mode
    {
        protected override void initItems()
        {
            m_valueList = new string[]{"Manual", "Automatic"};
        } 
    }

    protected class Gen_CpOxygen_Mode : ParameterLogic.CpOxygen_Mode
    {
        protected override void initItems()
        {
            m_valueList = new string[]{"Manual", "Automatic"};
        } 
    }

    protected class Gen_CpPatient_Condition : ParameterLogic.CpPatient_Condition
    {
        protected override void initItems()
        {
            // Four condition labels, the first being "OFF".
            m_valueList = new string[]{"OFF", "ARDS", "Brain injury", "Chronic hypercapnea"};
        } 
    }

    protected class Gen_CpQuick_Wean : ParameterLogic.CpQuick_Wean
    {
        protected override void initItems()
        {
            // Two labels, "Disabled" first, the same pair as Automatic SBT.
            m_valueList = new string[]{"Disabled", "Enabled"};
        } 
    }

    protected class Gen_CpAuto_recruitment : ParameterLogic.CpAuto_recruitment
    {
        protected override void initItems()
        {
            // Two labels, "OFF" first.
            m_valueList = new string[]{"OFF", "ON"};
        } 
    }

    protected class Gen_CpHigh_PEEP_limit : ParameterLogic.CpHigh_PEEP_limit
    {
        /// <summary>
        /// High PEEP limit defaults to 15 within 7..24.
        /// </summary>
        public override float getDefaultValue(VentBackend.VentModeID mode, float IBW)
        {
            return 15f;
        }
        public override void initRange(VentBackend.VentModeID mode, ref float min, ref float max, ref VentBackend.ControlOffMode offMode)
        {
            min = 7f;
            max = 24f;
            offMode = VentBackend.ControlOffMode.NONE;
        }
    }

    protected class Gen_CpLow_PEEP_limit : ParameterLogic.CpLow_PEEP_limit
    {
        /// <summary>
        /// Low PEEP limit defaults to 5, its own minimum, within 5..22.
        /// </summary>
        public override float getDefaultValue(VentBackend.VentModeID mode, float IBW)
        {
            return 5f;
        }
        public override void initRange(VentBackend.VentModeID mode, ref float min, ref float max, ref VentBackend.ControlOffMode offMode)
        {
            min = 5f;
            max = 22f;
            offMode = VentBackend.ControlOffMode.NONE;
        }
    }

    protected class Gen_CpMin_Oxygen : ParameterLogic.CpMin_Oxygen
    {
        /// <summary>
        /// Min Oxygen defaults to 30, which is also its maximum, in the range 21..30.
        /// </summary>
        public override float getDefaultValue(VentBackend.VentModeID mode, float IBW)
        {
            return 30f;
        }
        public override void initRange(VentBackend.VentModeID mode, ref float min, ref float max, ref VentBackend.ControlOffMode offMode)
        {
            min = 21f;
            max = 30f;
            offMode = VentBackend.ControlOffMode.NONE;
        }
    }

    protected class Gen_CpAutomatic_SBT : ParameterLogic.CpAutomatic_SBT
    {
        protected override void initItems()
        {
            // Two labels, "Disabled" first.
            m_valueList = new string[]{"Disabled", "Enabled"};
        } 
    }

    protected class Gen_CpSBT_Time_after : ParameterLogic.CpSBT_Time_after
    {
        /// <summary>
        /// SBT Time after defaults to 480 and moves in steps of 30 across 0..1410. That span is
        /// exactly 47 steps, so the top is reachable from 0.
        /// </summary>
        public override float getDefaultValue(VentBackend.VentModeID mode, float IBW)
        {
            return 480f;
        }
        public override float getResolution(float x)
        {
            return 30f;
        }
        public override void initRange(VentBackend.VentModeID mode, ref float min, ref float max, ref VentBackend.ControlOffMode offMode)
        {
            min = 0f;
            max = 1410f;
            offMode = VentBackend.ControlOffMode.NONE;
        }
    }

    protected class Gen_CpSBT_Time_before : ParameterLogic.CpSBT_Time_before
    {
        /// <summary>
        /// SBT Time before defaults to 1200, which is 40 steps of 30, within the same 0..1410 range
        /// as SBT Time after.
        /// </summary>
        public override float getDefaultValue(VentBackend.VentModeID mode, float IBW)
        {
            return 1200f;
        }
        public override float getResolution(float x)
        {
            return 30f;
        }
        public override void initRange(VentBackend.VentModeID mode, ref float min, ref float max, ref VentBackend.ControlOffMode offMode)
        {
            min = 0f;
            max = 1410f;
            offMode = VentBackend.ControlOffMode.NONE;
        }
    }

    protected class Gen_CpTime_before_starting_SBT : ParameterLogic.CpTime_before_starting_SBT
    {
        /// <summary>
        /// Time before starting SBT: default 30, steps of 10 within 10..120.
        /// </summary>
        public override float getDefaultValue(VentBackend.VentModeID mode, float IBW)
        {
            return 30f;
        }
        public override float getResolution(float x)
        {
            return 10f;
        }
        public override void initRange(VentBackend.VentModeID mode, ref float min, ref float max, ref VentBackend.ControlOffMode offMode)
        {
            min = 10f;
            max = 120f;
            offMode = VentBackend.ControlOffMode.NONE;
        }
    }

    protected class Gen_CpTime_between_2_SBTs : ParameterLogic.CpTime_between_2_SBTs
    {
        /// <summary>
        /// Time between 2 SBTs: default 30, its own minimum, with steps of 10 up to 240.
        /// </summary>
        public override float getDefaultValue(VentBackend.VentModeID mode, float IBW)
        {
            return 30f;
        }
        public override float getResolution(float x)
        {
            return 10f;
        }
        public override void initRange(VentBackend.VentModeID mode, ref float min, ref float max, ref VentBackend.ControlOffMode offMode)
        {
            min = 30f;
            max = 240f;
            offMode = VentBackend.ControlOffMode.NONE;
        }
    }

    protected class Gen_CpPsupport_max : ParameterLogic.CpPsupport_max
    {
        /// <summary>
        /// Psupport max defaults to 12 within 6..25.
        /// </summary>
        public override float getDefaultValue(VentBackend.VentModeID mode, float IBW)
        {
            return 12f;
        }
        public override void initRange(VentBackend.VentModeID mode, ref float min, ref float max, ref VentBackend.ControlOffMode offMode)
        {
            min = 6f;
            max = 25f;
            offMode = VentBackend.ControlOffMode.NONE;
        }
    }

    protected class Gen_CpFlow : ParameterLogic.CpFlow
    {
        /// <summary>
        /// Flow defaults to 15 within 2..80 and uses the base step.
        /// </summary>
        public override float getDefaultValue(VentBackend.VentModeID mode, float IBW)
        {
            return 15f;
        }
        public override void initRange(VentBackend.VentModeID mode, ref float min, ref float max, ref VentBackend.ControlOffMode offMode)
        {
            min = 2f;
            max = 80f;
            offMode = VentBackend.ControlOffMode.NONE;
        }
    }

    protected class Gen_CpPtop : ParameterLogic.CpPtop
    {
        /// <summary>
        /// Ptop defaults to 35 within 25..60.
        /// </summary>
        public override float getDefaultValue(VentBackend.VentModeID mode, float IBW)
        {
            return 35f;
        }
        public override void initRange(VentBackend.VentModeID mode, ref float min, ref float max, ref VentBackend.ControlOffMode offMode)
        {
            min = 25f;
            max = 60f;
            offMode = VentBackend.ControlOffMode.NONE;
        }
    }

    protected class Gen_CpEnd_PEEP : ParameterLogic.CpEnd_PEEP
    {
        public override float getDefaultValue(VentBackend.VentModeID mode, float IBW)
        {
            // Copies PEEP's default from slot 13, which is 5 as written. The range 0..35 is
            // narrower than PEEP's 0..50.
            return m_siblings[13].getDefaultValue(mode, IBW);
        }
        public override void initRange(VentBackend.VentModeID mode, ref float min, ref float max, ref VentBackend.ControlOffMode offMode)
        {
            min = 0f;
            max = 35f;
            offMode = VentBackend.ControlOffMode.NONE;
        }
    }

    protected class Gen_CpPstart : ParameterLogic.CpPstart
    {
        public override float getDefaultValue(VentBackend.VentModeID mode, float IBW)
        {
            // Also copies PEEP's default from slot 13; the range is capped lower, at 20.
            return m_siblings[13].getDefaultValue(mode, IBW);
        }
        public override void initRange(VentBackend.VentModeID mode, ref float min, ref float max, ref VentBackend.ControlOffMode offMode)
        {
            min = 0f;
            max = 20f;
            offMode = VentBackend.ControlOffMode.NONE;
        }
    }

    protected class Gen_CpRamp_speed : ParameterLogic.CpRamp_speed
    {
        public override float getDefaultValue(VentBackend.VentModeID mode, float IBW)
        {
            // Ramp speed defaults to 3 within 2..5.
            return 3f;
        }
        public override void initRange(VentBackend.VentModeID mode, ref float min, ref float max, ref VentBackend.ControlOffMode offMode)
        {
            min = 2f;
            max = 5f;
            offMode = VentBackend.ControlOffMode.NONE;
        }
    }

    protected class Gen_CpTpause : ParameterLogic.CpTpause
    {
        public override float getDefaultValue(VentBackend.VentModeID mode, float IBW)
        {
            // Tpause defaults to 0 within 0..30.
            return 0f;
        }
        public override void initRange(VentBackend.VentModeID mode, ref float min, ref float max, ref VentBackend.ControlOffMode offMode)
        {
            min = 0f;
            max = 30f;
            offMode = VentBackend.ControlOffMode.NONE;
        }
    }

    protected class Gen_CpApnea_backup : ParameterLogic.CpApnea_backup
    {
        public override float getDefaultValue(VentBackend.VentModeID mode, float IBW)
        {
            // Default 1, paired with the labels "false" and "true" in that order.
            return 1f;
        }
        protected override void initItems()
        {
            m_valueList = new string[]{"false", "true"};
        } 
    }

    protected class Gen_CpExpMinVol_high : ParameterLogic.CpExpMinVol_high
    {
        public override float getDefaultValue(VentBackend.VentModeID mode, float IBW)
        {
            // Default is 0.0015 × Rate default × VT default. With IBW 70 that is 0.0015 × 12 × 560
            // = 10.08. Both factors come from sibling slots 21 and 27.
            return (((0.0015f * m_siblings[21].getDefaultValue(mode, IBW)) * m_siblings[27].getDefaultValue(mode, IBW)));
        }
        public override int getDecimalsAfterComma(float x)
        {
            // One decimal below 10 and none from 10 up, so the 10.08 default from IBW 70 is shown
            // without decimals.
            return ((x < 10f)) ? (1) : (0);
        }
        public override float getResolution(float x)
        {
            // Step is 0.1 below 1, 0.5 from 1 to below 10, and 1 from 10 up.
            return ((x < 1f)) ? ((0.1f)) : (((x < 10f)) ? ((0.5f)) : (1f));
        }
        public override void initRange(VentBackend.VentModeID mode, ref float min, ref float max, ref VentBackend.ControlOffMode offMode)
        {
            // Modes whose bit is in mask 20478 get no off setting; all others get MAX_OFF, over
            // the same 0.1..50 range.
            if ((((1 << ((int)mode)) & 20478) != 0))
            {
                min = 0.1f;
                max = 50f;
                offMode = VentBackend.ControlOffMode.NONE;
            }
            else
            {
                min = 0.1f;
                max = 50f;
                offMode = VentBackend.ControlOffMode.MAX_OFF;
            }
        }
    }

    protected class Gen_CpExpMinVol_low : ParameterLogic.CpExpMinVol_low
    {
        public override float getDefaultValue(VentBackend.VentModeID mode, float IBW)
        {
            // Same formula as the high limit with a factor of 0.0006. IBW 70 gives 0.0006 × 12 ×
            // 560 = 4.032, which is always 0.4 of the high default for the same inputs.
            return (((0.0006f * m_siblings[21].getDefaultValue(mode, IBW)) * m_siblings[27].getDefaultValue(mode, IBW)));
        }
        public override int getDecimalsAfterComma(float x)
        {
            return ((x < 10f)) ? (1) : (0);
        }
        public override float getResolution(float x)
        {
            return ((x < 1f)) ? ((0.1f)) : (((x < 10f)) ? ((0.5f)) : (1f));
        }
        public override void initRange(VentBackend.VentModeID mode, ref float min, ref float max, ref VentBackend.ControlOffMode offMode)
        {
            // Same mask as the high limit, but outside it the off mode is MIN_OFF rather than
            // MAX_OFF.
            if ((((1 << ((int)mode)) & 20478) != 0))
            {
                min = 0.1f;
                max = 50f;
                offMode = VentBackend.ControlOffMode.NONE;
            }
            else
            {
                min = 0.1f;
                max = 50f;
                offMode = VentBackend.ControlOffMode.MIN_OFF;
            }
        }
    }

    protected class Gen_CpfTotal_high : ParameterLogic.CpfTotal_high
    {
        /// <summary>
        /// fTotal high defaults to 40 and fTotal low to 0; both use the range 0..99 with no off
        /// setting.
        /// </summary>
        public override float getDefaultValue(VentBackend.VentModeID mode, float IBW)
        {
            return 40f;
        }
        public override void initRange(VentBackend.VentModeID mode, ref float min, ref float max, ref VentBackend.ControlOffMode offMode)
        {
            min = 0f;
            max = 99f;
            offMode = VentBackend.ControlOffMode.NONE;
        }
    }

    protected class Gen_CpfTotal_low : ParameterLogic.CpfTotal_low
    {
        public override float getDefaultValue(VentBackend.VentModeID mode, float IBW)
        {
            return 0f;
        }
        public override void initRange(VentBackend.VentModeID mode, ref float min, ref float max, ref VentBackend.ControlOffMode offMode)
        {
            min = 0f;
            max = 99f;
            offMode = VentBackend.ControlOffMode.NONE;
        }
    }

    protected class Gen_CpVt_high : ParameterLogic.CpVt_high
    {
        public override float getDefaultValue(VentBackend.VentModeID mode, float IBW)
        {
            // Default is 1.5 × VT default, so IBW 70 gives 840. MAX_OFF applies in every mode.
            return (1.5f * m_siblings[27].getDefaultValue(mode, IBW));
        }
        public override float getResolution(float x)
        {
            // Step is 5 below 100, 10 from 100 to below 500, and 50 from 500 up. The middle band
            // ends at 500 here, not at 1000 as for VT.
            return ((x < 100f)) ? ((5f)) : (((x < 500f)) ? ((10f)) : (50f));
        }
        public override void initRange(VentBackend.VentModeID mode, ref float min, ref float max, ref VentBackend.ControlOffMode offMode)
        {
            min = 10f;
            max = 3000f;
            offMode = VentBackend.ControlOffMode.MAX_OFF;
        }
    }

    protected class Gen_CpVt_low : ParameterLogic.CpVt_low
    {
        public override float getDefaultValue(VentBackend.VentModeID mode, float IBW)
        {
            // Default is 0.5 × VT default, so IBW 70 gives 280. MIN_OFF applies in every mode,
            // with the same steps as Vt high.
            return (0.5f * m_siblings[27].getDefaultValue(mode, IBW));
        }
        public override float getResolution(float x)
        {
            return ((x < 100f)) ? ((5f)) : (((x < 500f)) ? ((10f)) : (50f));
        }
        public override void initRange(VentBackend.VentModeID mode, ref float min, ref float max, ref VentBackend.ControlOffMode offMode)
        {
            min = 10f;
            max = 3000f;
            offMode = VentBackend.ControlOffMode.MIN_OFF;
        }
    }

    protected class Gen_CpPetCO2_high : ParameterLogic.CpPetCO2_high
    {
        public override float getDefaultValue(VentBackend.VentModeID mode, float IBW)
        {
            // PetCO2 high defaults to 60 within 1..100 with no off setting.
            return 60f;
        }
        public override void initRange(VentBackend.VentModeID mode, ref float min, ref float max, ref VentBackend.ControlOffMode offMode)
        {
            min = 1f;
            max = 100f;
            offMode = VentBackend.ControlOffMode.NONE;
        }
    }

    protected class Gen_CpPetCO2_low : ParameterLogic.CpPetCO2_low
    {
        public override float getDefaultValue(VentBackend.VentModeID mode, float IBW)
        {
            // PetCO2 low defaults to 30 over the same range, but can be switched off through
            // MIN_OFF.
            return 30f;
        }
        public override void initRange(VentBackend.VentModeID mode, ref float min, ref float max, ref VentBackend.ControlOffMode offMode)
        {
            min = 1f;
            max = 100f;
            offMode = VentBackend.ControlOffMode.MIN_OFF;
        }
    }

    protected class Gen_CpPressure_high : ParameterLogic.CpPressure_high
    {
        public override float getDefaultValue(VentBackend.VentModeID mode, float IBW)
        {
            // Math.Max of two constants, so the result is always 40, inside the 15..70 range.
            return (Math.Max(15f, 40f));
        }
        public override void initRange(VentBackend.VentModeID mode, ref float min, ref float max, ref VentBackend.ControlOffMode offMode)
        {
            min = 15f;
            max = 70f;
            offMode = VentBackend.ControlOffMode.NONE;
        }
    }

    protected class Gen_CpPressure_low : ParameterLogic.CpPressure_low
    {
        public override float getDefaultValue(VentBackend.VentModeID mode, float IBW)
        {
            // Uses PEEP's default from slot 13, 5 as written, which sits just above this control's
            // minimum of 4.
            return m_siblings[13].getDefaultValue(mode, IBW);
        }
        public override void initRange(VentBackend.VentModeID mode, ref float min, ref float max, ref VentBackend.ControlOffMode offMode)
        {
            min = 4f;
            max = 60f;
            offMode = VentBackend.ControlOffMode.NONE;
        }
    }

    protected class Gen_CpApnea_time : ParameterLogic.CpApnea_time
    {
        public override float getDefaultValue(VentBackend.VentModeID mode, float IBW)
        {
            // Apnea time defaults to 20 within 15..60.
            return 20f;
        }
        public override void initRange(VentBackend.VentModeID mode, ref float min, ref float max, ref VentBackend.ControlOffMode offMode)
        {
            // Modes whose bit is in mask 16382 get no off setting; all others get MAX_OFF, over
            // the same range.
            if ((((1 << ((int)mode)) & 16382) != 0))
            {
                min = 15f;
                max = 60f;
                offMode = VentBackend.ControlOffMode.NONE;
            }
            else
            {
                min = 15f;
                max = 60f;
                offMode = VentBackend.ControlOffMode.MAX_OFF;
            }
        }
    }

    protected class Gen_CpSpO2_high : ParameterLogic.CpSpO2_high
    {
        public override float getDefaultValue(VentBackend.VentModeID mode, float IBW)
        {
            // Returns the inherited NEGATIVE_INVALID constant rather than a number inside 71..100;
            // the off mode is MAX_OFF.
            return NEGATIVE_INVALID;
        }
        public override void initRange(VentBackend.VentModeID mode, ref float min, ref float max, ref VentBackend.ControlOffMode offMode)
        {
            min = 71f;
            max = 100f;
            offMode = VentBackend.ControlOffMode.MAX_OFF;
        }
    }

    protected class Gen_CpSpO2_low : ParameterLogic.CpSpO2_low
    {
        public override float getDefaultValue(VentBackend.VentModeID mode, float IBW)
        {
            // SpO2 low defaults to 90 within 70..99 with no off setting.
            return 90f;
        }
        public override void initRange(VentBackend.VentModeID mode, ref float min, ref float max, ref VentBackend.ControlOffMode offMode)
        {
            min = 70f;
            max = 99f;
            offMode = VentBackend.ControlOffMode.NONE;
        }
    }

    protected class Gen_CpPulse_high : ParameterLogic.CpPulse_high
    {
        public override float getDefaultValue(VentBackend.VentModeID mode, float IBW)
        {
            // Pulse high defaults to 140 within 35..235.
            return 140f;
        }
        public override void initRange(VentBackend.VentModeID mode, ref float min, ref float max, ref VentBackend.ControlOffMode offMode)
        {
            min = 35f;
            max = 235f;
            offMode = VentBackend.ControlOffMode.NONE;
        }
    }

    protected class Gen_CpPulse_low : ParameterLogic.CpPulse_low
    {
        public override float getDefaultValue(VentBackend.VentModeID mode, float IBW)
        {
            // Pulse low defaults to 50 within 30..230.
            return 50f;
        }
        public override void initRange(VentBackend.VentModeID mode, ref float min, ref float max, ref VentBackend.ControlOffMode offMode)
        {
            min = 30f;
            max = 230f;
            offMode = VentBackend.ControlOffMode.NONE;
        }
    }

    protected class Gen_CpCuff_Pressure_max : ParameterLogic.CpCuff_Pressure_max
    {
        public override float getDefaultValue(VentBackend.VentModeID mode, float IBW)
        {
            // Defaults to 30 within 6..50 for every mode and IBW.
            return 30f;
        }
        public override void initRange(VentBackend.VentModeID mode, ref float min, ref float max, ref VentBackend.ControlOffMode offMode)
        {
            min = 6f;
            max = 50f;
            offMode = VentBackend.ControlOffMode.NONE;
        }
    }


}
