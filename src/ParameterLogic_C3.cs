/*
 * Builds this model's table of setting controls for ParameterLogic. _createControls puts one
 * nested Gen_Cp object into each used slot of m_Controls. Each object overrides the base hooks for
 * default value, step size, shown decimals, allowed range with its off mode, or its list of choice
 * texts. Defaults take the current VentModeID and the IBW value. Several defaults also read other
 * slots through m_siblings: Rate (slot 21), PEEP (slot 13) and VT (slot 27). Mode-dependent
 * choices test the bit 1 << (int)mode against a constant mask.
 */
using System;
using VentBackend;

public class ParameterLogic_C3 : ParameterLogic
{
    /// <summary>
    /// Passes the monitor, ventilator and patient model unchanged to ParameterLogic. All
    /// model-specific content comes from the _createControls override and the nested classes.
    /// </summary>
    public ParameterLogic_C3(MonitorLogic monitor, VentModel ventilator, IPatientModel patientModel) 
        : base(monitor, ventilator, patientModel) { }
    
    /// <summary>
    /// In every call the array index equals init's second argument, and the same m_Controls array
    /// goes to every control. The derived defaults below read other controls by slot number: 21 for
    /// Rate, 13 for PEEP and 27 for VT. Moving any of those three to another slot changes what
    /// those defaults compute. This method does not assign slots 12, 22, 24, 26 and 28.
    /// </summary>
    protected override void _createControls()
    {
        // The cm and inch height controls share one language key. They differ in label, unit and
        // the ranges their nested classes set.
        m_Controls[1 /* Height_cm */] = new Gen_CpHeight_cm().init("Height_cm", 1, uint.MaxValue, m_Controls, "Height [cm]", "LM_LanguageID_Label_PtCapBodyHeight", "cm");
        m_Controls[2 /* Height_inch */] = new Gen_CpHeight_inch().init("Height_inch", 2, uint.MaxValue, m_Controls, "Height [inch]", "LM_LanguageID_Label_PtCapBodyHeight", "inch");
        // Patient, Gender and Mode are called without a unit argument. Their classes override
        // initItems to supply choice texts instead of a numeric range.
        m_Controls[3 /* Patient */] = new Gen_CpPatient().init("Patient", 3, uint.MaxValue, m_Controls, "Patient", "");
        m_Controls[4 /* Gender */] = new Gen_CpGender().init("Gender", 4, uint.MaxValue, m_Controls, "Gender", "");
        // The IBW control takes uint.MaxValue as its third argument, like the other patient-setup
        // entries before it, and "kg" as its unit.
        m_Controls[5 /* IBW */] = new Gen_CpIBW().init("IBW", 5, uint.MaxValue, m_Controls, "IBW", "", "kg");
        m_Controls[6 /* Mode */] = new Gen_CpMode().init("Mode", 6, uint.MaxValue, m_Controls, "Mode", "");
        // Loudness_Control gets uint.MaxValue like the patient-setup entries, but unlike them it
        // has a numeric range of 1 to 5.
        m_Controls[7 /* Loudness_Control */] = new Gen_CpLoudness_Control().init("Loudness_Control", 7, uint.MaxValue, m_Controls, "Loudness", "", "");
        // From ETS onward the third argument is a per-control constant rather than uint.MaxValue.
        // The same value, 32766u, recurs across many of the alarm controls further down.
        m_Controls[8 /* ETS */] = new Gen_CpETS().init("ETS", 8, 30648u, m_Controls, "ETS", "LM_LanguageID_Label_PtCapETS", "%");
        m_Controls[9 /* Oxygen */] = new Gen_CpOxygen().init("Oxygen", 9, 32766u, m_Controls, "Oxygen", "LM_LanguageID_Label_PtCapOxygen", "%");
        m_Controls[10 /* Pasvlimit */] = new Gen_CpPasvlimit().init("Pasvlimit", 10, 768u, m_Controls, "Pasvlimit", "LM_LanguageID_Label_PtCapPASVLimit", "mbar");
        m_Controls[11 /* Pcontrol */] = new Gen_CpPcontrol().init("Pcontrol", 11, 4u, m_Controls, "Pcontrol", "LM_LanguageID_Label_PtCapPcontrol", "mbar");
        m_Controls[13 /* PEEP */] = new Gen_CpPEEP().init("PEEP", 13, 30718u, m_Controls, "PEEP", "LM_LanguageID_Label_PtCapPEEPCPAP", "mbar");
        m_Controls[14 /* Phigh_APRV */] = new Gen_CpPhigh_APRV().init("Phigh_APRV", 14, 2048u, m_Controls, "Phigh APRV", "LM_LanguageID_Label_PtCapPhigh", "mbar");
        m_Controls[15 /* Phigh_DuoPAP */] = new Gen_CpPhigh_DuoPAP().init("Phigh_DuoPAP", 15, 1024u, m_Controls, "Phigh DuoPAP", "LM_LanguageID_Label_PtCapPhigh", "mbar");
        m_Controls[16 /* Pinsp */] = new Gen_CpPinsp().init("Pinsp", 16, 24592u, m_Controls, "Pinsp", "LM_LanguageID_Label_PtCapPinsp", "mbar");
        m_Controls[17 /* Plow_APRV */] = new Gen_CpPlow_APRV().init("Plow APRV", 17, 2048u, m_Controls, "Plow APRV", "LM_LanguageID_Label_PtCapPlow", "mbar");
        m_Controls[18 /* Pramp */] = new Gen_CpPramp().init("Pramp", 18, 32764u, m_Controls, "Pramp", "LM_LanguageID_Label_PtCapPramp", "ms");
        m_Controls[19 /* Percent_MinVol */] = new Gen_CpPercent_MinVol().init("Percent_MinVol", 19, 768u, m_Controls, "%MinVol", "LM_LanguageID_Label_PtCapPrentageMinVol", "%");
        m_Controls[20 /* Psupport */] = new Gen_CpPsupport().init("Psupport", 20, 13480u, m_Controls, "Psupport", "LM_LanguageID_Label_PtCapPsupport", "mbar");
        m_Controls[21 /* Rate */] = new Gen_CpRate().init("Rate", 21, 25822u, m_Controls, "Rate", "LM_LanguageID_Label_PtCapRate", "b/min");
        m_Controls[23 /* TI */] = new Gen_CpTI().init("TI", 23, 24798u, m_Controls, "TI", "LM_LanguageID_Label_PtCapTinsp", "s");
        // The I:E control has an empty unit string. Its values run from -8 to 3 according to its
        // initRange.
        m_Controls[25 /* I_2_E */] = new Gen_CpI_2_E().init("I_2_E", 25, 78u, m_Controls, "I:E", "LM_LanguageID_Label_PtCapIE", "");
        m_Controls[27 /* VT */] = new Gen_CpVT().init("VT", 27, 202u, m_Controls, "VT", "LM_LanguageID_Label_PtCapVT", "ml");
        m_Controls[29 /* Flow_trigger */] = new Gen_CpFlow_trigger().init("Flow_trigger", 29, 32766u, m_Controls, "Flow trigger", "LM_LanguageID_Label_Flowtrigger", "l/min");
        m_Controls[30 /* P_trigger */] = new Gen_CpP_trigger().init("P_trigger", 30, 32766u, m_Controls, "P trigger", "LM_LanguageID_Label_Ptrigger", "-cmH2O");
        m_Controls[31 /* Pause */] = new Gen_CpPause().init("Pause", 31, 10u, m_Controls, "Pause", "", "%");
        m_Controls[32 /* Tip */] = new Gen_CpTip().init("Tip", 32, 10u, m_Controls, "Tip", "", "s");
        m_Controls[33 /* Flow_pattern */] = new Gen_CpFlow_pattern().init("Flow_pattern", 33, 10u, m_Controls, "Flow pattern", "");
        m_Controls[34 /* Peak_flow */] = new Gen_CpPeak_flow().init("Peak_flow", 34, 10u, m_Controls, "Peak flow", "", "l/min");
        m_Controls[35 /* T_low */] = new Gen_CpT_low().init("T_low", 35, 2048u, m_Controls, "T low", "LM_LanguageID_Label_PtCapTlow", "s");
        m_Controls[36 /* T_high */] = new Gen_CpT_high().init("T_high", 36, 3072u, m_Controls, "T high", "LM_LanguageID_Label_PtCapThigh", "s");
        m_Controls[37 /* TI_max */] = new Gen_CpTI_max().init("TI_max", 37, 28672u, m_Controls, "TI max", "LM_LanguageID_Label_PtCapTImax", "s");
        m_Controls[38 /* Target_shift_SpO2 */] = new Gen_CpTarget_shift_SpO2().init("Target_shift_SpO2", 38, 512u, m_Controls, "Target shift SpO2", "", "%");
        m_Controls[39 /* Target_shift_etCO2 */] = new Gen_CpTarget_shift_etCO2().init("Target_shift_etCO2", 39, 512u, m_Controls, "Target shift etCO2", "", "mmHg");
        m_Controls[40 /* PercentMinVol_Mode */] = new Gen_CpPercentMinVol_Mode().init("PercentMinVol_Mode", 40, 512u, m_Controls, "%MinVol Mode", "");
        m_Controls[41 /* PEEP_Mode */] = new Gen_CpPEEP_Mode().init("PEEP_Mode", 41, 512u, m_Controls, "PEEP Mode", "");
        m_Controls[42 /* Oxygen_Mode */] = new Gen_CpOxygen_Mode().init("Oxygen_Mode", 42, 512u, m_Controls, "Oxygen Mode", "");
        m_Controls[43 /* Patient_Condition */] = new Gen_CpPatient_Condition().init("Patient_Condition", 43, 512u, m_Controls, "Patient Condition", "");
        m_Controls[44 /* Quick_Wean */] = new Gen_CpQuick_Wean().init("Quick_Wean", 44, 512u, m_Controls, "Quick Wean", "");
        m_Controls[45 /* Auto_recruitment */] = new Gen_CpAuto_recruitment().init("Auto_recruitment", 45, 512u, m_Controls, "Auto recruitment", "");
        m_Controls[46 /* High_PEEP_limit */] = new Gen_CpHigh_PEEP_limit().init("High_PEEP_limit", 46, 512u, m_Controls, "High PEEP limit", "", "mbar");
        m_Controls[47 /* Low_PEEP_limit */] = new Gen_CpLow_PEEP_limit().init("Low_PEEP_limit", 47, 512u, m_Controls, "Low PEEP limit", "", "mbar");
        m_Controls[48 /* Min_Oxygen */] = new Gen_CpMin_Oxygen().init("Min_Oxygen", 48, 512u, m_Controls, "Min Oxygen", "", "%");
        m_Controls[49 /* Automatic_SBT */] = new Gen_CpAutomatic_SBT().init("Automatic_SBT", 49, 512u, m_Controls, "Automatic SBT", "");
        m_Controls[50 /* SBT_Time_after */] = new Gen_CpSBT_Time_after().init("SBT_Time_after", 50, 512u, m_Controls, "SBT Time after", "", "HH:MM");
        m_Controls[51 /* SBT_Time_before */] = new Gen_CpSBT_Time_before().init("SBT_Time_before", 51, 512u, m_Controls, "SBT Time before", "", "HH:MM");
        m_Controls[52 /* Time_before_starting_SBT */] = new Gen_CpTime_before_starting_SBT().init("Time_before_starting_SBT", 52, 512u, m_Controls, "Time before starting SBT", "", "min");
        m_Controls[53 /* Time_between_2_SBTs */] = new Gen_CpTime_between_2_SBTs().init("Time_between_2_SBTs", 53, 512u, m_Controls, "Time between 2 SBTs", "", "min");
        m_Controls[54 /* Psupport_max */] = new Gen_CpPsupport_max().init("Psupport_max", 54, 512u, m_Controls, "Psupport max", "", "mbar");
        // Flow is the only control registered with 0u as its third argument.
        m_Controls[55 /* Flow */] = new Gen_CpFlow().init("Flow", 55, 0u, m_Controls, "Flow", "", "");
        m_Controls[56 /* Ptop */] = new Gen_CpPtop().init("Ptop", 56, 32766u, m_Controls, "Ptop", "LM_LanguageID_Label_Ptop", "mbar");
        m_Controls[57 /* End_PEEP */] = new Gen_CpEnd_PEEP().init("End PEEP", 57, 32766u, m_Controls, "End PEEP", "LM_LanguageID_Label_EndPEEP", "mbar");
        m_Controls[58 /* Pstart */] = new Gen_CpPstart().init("Pstart", 58, 32766u, m_Controls, "Pstart", "LM_LanguageID_Label_Pstart", "mbar");
        m_Controls[59 /* Ramp_speed */] = new Gen_CpRamp_speed().init("Ramp_speed", 59, 32766u, m_Controls, "Ramp speed", "", "mbar/s");
        m_Controls[60 /* Tpause */] = new Gen_CpTpause().init("Tpause", 60, 32766u, m_Controls, "Tpause", "", "s");
        // Apnea_backup is a choice control with an initItems list, registered among the numeric
        // alarm and timing controls.
        m_Controls[61 /* Apnea_backup */] = new Gen_CpApnea_backup().init("Apnea_backup", 61, 31912u, m_Controls, "Apnea backup", "");
        m_Controls[62 /* ExpMinVol_high */] = new Gen_CpExpMinVol_high().init("ExpMinVol_high", 62, 32766u, m_Controls, "ExpMinVol (high)", "LM_LanguageID_Label_ParamExpMinVol", "l/min");
        m_Controls[63 /* ExpMinVol_low */] = new Gen_CpExpMinVol_low().init("ExpMinVol_low", 63, 32766u, m_Controls, "ExpMinVol (low)", "LM_LanguageID_Label_ParamExpMinVol", "l/min");
        m_Controls[64 /* fTotal_high */] = new Gen_CpfTotal_high().init("fTotal_high", 64, 32766u, m_Controls, "fTotal (high)", "LM_LanguageID_Label_ParamfTotal", "b/min");
        m_Controls[65 /* fTotal_low */] = new Gen_CpfTotal_low().init("fTotal_low", 65, 32766u, m_Controls, "fTotal (low)", "LM_LanguageID_Label_ParamfTotal", "b/min");
        m_Controls[66 /* Vt_high */] = new Gen_CpVt_high().init("Vt_high", 66, 32766u, m_Controls, "Vt (high)", "LM_LanguageID_Label_ParamVT", "ml");
        m_Controls[67 /* Vt_low */] = new Gen_CpVt_low().init("Vt_low", 67, 32766u, m_Controls, "Vt (low)", "LM_LanguageID_Label_ParamVT", "ml");
        m_Controls[68 /* PetCO2_high */] = new Gen_CpPetCO2_high().init("PetCO2_high", 68, 32766u, m_Controls, "PetCO2 (high)", "LM_LanguageID_Label_PetCO2", "mmHg");
        m_Controls[69 /* PetCO2_low */] = new Gen_CpPetCO2_low().init("PetCO2_low", 69, 32766u, m_Controls, "PetCO2 (low)", "LM_LanguageID_Label_PetCO2", "mmHg");
        m_Controls[70 /* Pressure_high */] = new Gen_CpPressure_high().init("Pressure_high", 70, 32766u, m_Controls, "Pressure (high)", "LM_LanguageID_Label_Pressure", "mbar");
        m_Controls[71 /* Pressure_low */] = new Gen_CpPressure_low().init("Pressure_low", 71, 32766u, m_Controls, "Pressure (low)", "LM_LanguageID_Label_Pressure", "mbar");
        m_Controls[72 /* Apnea_time */] = new Gen_CpApnea_time().init("Apnea_time", 72, 32766u, m_Controls, "Apnea time", "LM_LanguageID_Label_PtCapApneaTime", "s");
        m_Controls[73 /* SpO2_high */] = new Gen_CpSpO2_high().init("SpO2_high", 73, 32766u, m_Controls, "SpO2 (high)", "", "%");
        m_Controls[74 /* SpO2_low */] = new Gen_CpSpO2_low().init("SpO2_low", 74, 32766u, m_Controls, "SpO2 (low)", "", "%");
        m_Controls[75 /* Pulse_high */] = new Gen_CpPulse_high().init("Pulse_high", 75, 32766u, m_Controls, "Pulse (high)", "", "1/min");
        m_Controls[76 /* Pulse_low */] = new Gen_CpPulse_low().init("Pulse_low", 76, 32766u, m_Controls, "Pulse (low)", "", "1/min");
        m_Controls[77 /* Cuff_Pressure_max */] = new CpCuff_Pressure_max().init("Cuff_Pressure_max", 77, 0u, m_Controls, "Cuff pressure (max)", "LM_LanguageID_Label_PtIntellicuff", "mbar"); // C3 has no cuff pressure: active in no mode
    }

    /// <summary>
    /// The default 174 and the minimum 30 are both even, so both fall on multiples of the fixed 2
    /// cm step. Across 30 to 250 that step gives 110 increments.
    /// </summary>
    protected class Gen_CpHeight_cm : ParameterLogic.CpHeight_cm
    {
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            return 174;
        } 

        /// <summary>
        /// The step is fixed at 2 regardless of the current value x.
        /// </summary>
        public override float getResolution(float x)
        {
            return 2;
        } 

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 30;
            max = 250;
            offMode = ControlOffMode.NONE;
        } 
    }

    /// <summary>
    /// Has no getResolution override, so its step size comes from the CpHeight_inch base class.
    /// Default 69 lies inside 12 to 98.
    /// </summary>
    protected class Gen_CpHeight_inch : ParameterLogic.CpHeight_inch
    {
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            return 69;
        } 

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 12;
            max = 98;
            offMode = ControlOffMode.NONE;
        } 
    }

    protected class Gen_CpPatient : ParameterLogic.CpPatient
    {
        /// <summary>
        /// Three choices at positions 0, 1 and 2. The base class decides how a numeric value picks
        /// an entry.
        /// </summary>
        protected override void initItems()
        {
             m_valueList = new string[] { "adulds", "paediatrics", "neonates" };
        } 
    }

    protected class Gen_CpGender : ParameterLogic.CpGender
    {
        protected override void initItems()
        {
             m_valueList = new string[] { "Male", "Female" };
        } 
    }

    /// <summary>
    /// Only the step size is overridden. The default and range stay as CpIBW defines them. A step
    /// of 0.001 lets IBW carry the fine values that the IBW-based defaults below are computed from.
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
        /// Default 8 is the position of "ASV" in the list built by initItems, counting from 0. The
        /// mode and IBW arguments are ignored.
        /// </summary>
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            return 8;
        } 

        protected override void initItems()
        {
             // Fifteen entries at positions 0 to 14, with "--" at position 0. The highest bit
             // tested by any mode mask in this file is bit 14, and bit 0 appears in none of them.
             m_valueList = new string[] { "--", "(S)CMV", "PCV+", "SIMV", "PSIMV+", "SPONT", "APVcmv", "APVsimv", "ASV", "I-ASV", "DuoPAP", "APRV", "NIV", "NIV-ST", "nCPAP-PS" };
        } 
    }

    protected class Gen_CpLoudness_Control : ParameterLogic.CpLoudness_Control
    {
        /// <summary>
        /// Default 3 is the middle of the 1 to 5 range. The value does not depend on mode or IBW.
        /// </summary>
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            return 3;
        } 

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 1;
            max = 5;
            offMode = ControlOffMode.NONE;
        } 
    }

    protected class Gen_CpETS : ParameterLogic.CpETS
    {
        /// <summary>
        /// Picks the default by testing one bit of 1976, which has bits 3, 4, 5, 7, 8, 9 and 10
        /// set. For a mode whose numeric value is 3, 1 &lt;&lt; 3 = 8 and 8 &amp; 1976 = 8, which
        /// is non-zero, so the default is 25. For value 1, 2 &amp; 1976 = 0, so the default is 35.
        /// C# takes int shift counts modulo 32, so only mode values 0 to 31 map to distinct bits.
        /// </summary>
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            return ((1 << (int)mode) & 1976) != 0 ? 25 : 35;
        } 

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            // The range is 5 to 80 in every mode; only the default depends on mode.
            min = 5;
            max = 80;
            offMode = ControlOffMode.NONE;
        } 
    }

    protected class Gen_CpOxygen : ParameterLogic.CpOxygen
    {
        /// <summary>
        /// Default 50 lies between the minimum 21 and the maximum 100. Every mode uses the same
        /// range.
        /// </summary>
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            return 50;
        } 

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 21;
            max = 100;
            offMode = ControlOffMode.NONE;
        } 
    }

    protected class Gen_CpPasvlimit : ParameterLogic.CpPasvlimit
    {
        /// <summary>
        /// Pasvlimit and Pcontrol below share the 5 to 60 range, but each has its own default.
        /// </summary>
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            return 30;
        } 

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 5;
            max = 60;
            offMode = ControlOffMode.NONE;
        } 
    }

    protected class Gen_CpPcontrol : ParameterLogic.CpPcontrol
    {
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            return 15;
        } 

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 5;
            max = 60;
            offMode = ControlOffMode.NONE;
        } 
    }

    /// <summary>
    /// The PEEP default of 5 also becomes the default of End PEEP, Pstart and Pressure low, which
    /// read slot 13. Changing this value moves all three.
    /// </summary>
    protected class Gen_CpPEEP : ParameterLogic.CpPEEP
    {
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            return 5;
        } 

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 0;
            max = 50;
            offMode = ControlOffMode.NONE;
        } 
    }

    /// <summary>
    /// Phigh APRV and Phigh DuoPAP below use identical defaults (20) and ranges (0 to 60).
    /// </summary>
    protected class Gen_CpPhigh_APRV : ParameterLogic.CpPhigh_APRV
    {
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            return 20;
        } 

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 0;
            max = 60;
            offMode = ControlOffMode.NONE;
        } 
    }

    protected class Gen_CpPhigh_DuoPAP : ParameterLogic.CpPhigh_DuoPAP
    {
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            return 20;
        } 

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 0;
            max = 60;
            offMode = ControlOffMode.NONE;
        } 
    }

    protected class Gen_CpPinsp : ParameterLogic.CpPinsp
    {
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            return 15;
        } 

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            // Pinsp cannot go below 3, whereas Psupport and Phigh may be set to 0.
            min = 3;
            max = 60;
            offMode = ControlOffMode.NONE;
        } 
    }

    protected class Gen_CpPlow_APRV : ParameterLogic.CpPlow_APRV
    {
        /// <summary>
        /// Default 5 equals the PEEP default. The 0 to 35 range is narrower than the 0 to 60 range
        /// of Phigh APRV.
        /// </summary>
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            return 5;
        } 

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 0;
            max = 35;
            offMode = ControlOffMode.NONE;
        } 
    }

    /// <summary>
    /// The maximum 2000 is 80 steps of 25, and the default 100 is 4 steps. The unit registered for
    /// Pramp is ms.
    /// </summary>
    protected class Gen_CpPramp : ParameterLogic.CpPramp
    {
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            return 100;
        } 

        public override float getResolution(float x)
        {
            return 25;
        } 

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 0;
            max = 2000;
            offMode = ControlOffMode.NONE;
        } 
    }

    /// <summary>
    /// From 25 to 350 in steps of 5 gives 65 increments, and the default 100 is 15 steps above the
    /// minimum.
    /// </summary>
    protected class Gen_CpPercent_MinVol : ParameterLogic.CpPercent_MinVol
    {
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            return 100;
        } 

        public override float getResolution(float x)
        {
            return 5;
        } 

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 25;
            max = 350;
            offMode = ControlOffMode.NONE;
        } 
    }

    protected class Gen_CpPsupport : ParameterLogic.CpPsupport
    {
        /// <summary>
        /// Default 15 matches the Pinsp and Pcontrol defaults. The 0 to 60 range allows no support
        /// at all.
        /// </summary>
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            return 15;
        } 

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 0;
            max = 60;
            offMode = ControlOffMode.NONE;
        } 
    }

    protected class Gen_CpRate : ParameterLogic.CpRate
    {
        /// <summary>
        /// Chooses the default breath rate from IBW bands, each tested with a strict less-than in
        /// rising order. IBW 4 gives 38, IBW 8 exactly falls through to the next band and gives 25,
        /// IBW 25 gives 19, and IBW 70 gives 12. TI, T high and both ExpMinVol alarms use this
        /// result, so changing a band shifts those defaults too.
        /// </summary>
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
                            if (IBW < 5.8f)
                            {
                                return 38;
                            }
                            else if (IBW < 8)
                            {
                                return 32;
                            }
                            else if (IBW < 20)
                            {
                                return 25;
                            }
                            else if (IBW < 29.9f)
                            {
                                return 19;
                            }
                            else if (IBW < 39)
                            {
                                return 17;
                            }
                            else if (IBW < 59)
                            {
                                return 15;
                            }
                            else
                            {
                                return 12;
                            }
        } 

        /// <summary>
        /// The step grows with the value: 1 below 80, 2 from 80 to below 100, and 5 above that.
        /// With the range topping out at 80, the default 12 uses step 1 and the maximum 80 uses
        /// step 2.
        /// </summary>
        public override float getResolution(float x)
        {
                            if (x < 80)
                            {
                                return 1;
                            }
                            else if (x < 100)
                            {
                                return 2;
                            }
                            else
                            {
                                return 5;
                            }
        } 

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
                            // Uses an unsigned 1u shift, unlike the int shifts elsewhere in this
                            // file. The bit tested is the same for mode values 0 to 30.
                            UInt32 sibMask = 1u << (int)mode;
                            // 0x4488 has bits 3, 7, 10 and 14 set, and 0x46 has bits 1, 2 and 6.
                            // The two masks share no bit, so the order of the tests does not
                            // change the result. Modes in the first set get a minimum of 1, the
                            // second set 4, and all others 5. The maximum is always 80.
                            if ((sibMask & 0x4488) != 0)
                            {
                                min = 1;
                                max = 80;
                                offMode = ControlOffMode.NONE;
                            }
                            else if ((sibMask & 0x46) != 0)
                            {
                                min = 4;
                                max = 80;
                                offMode = ControlOffMode.NONE;
                            }
                            else
                            {
                                min = 5;
                                max = 80;
                                offMode = ControlOffMode.NONE;
                            }
        } 
    }

    protected class Gen_CpTI : ParameterLogic.CpTI
    {
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            // The default is one fifth of a breath cycle, 60 / Rate seconds divided by 5, with
            // Rate taken from slot 21 for the same mode and IBW. IBW 70 gives Rate 12 and TI = 60
            // / 60 = 1.0 s. IBW 10 gives Rate 25 and TI = 0.48 s.
            return 60 / (m_siblings[21].getDefaultValue(mode, IBW) * 5);
        } 

        /// <summary>
        /// Two decimals below 10 s and one decimal from 10 s up to the 12 s maximum.
        /// </summary>
        public override int getDecimalsAfterComma(float x)
        {
            return (x < 10) ? 2 : 1;
        } 

        public override float getResolution(float x)
        {
            // The step is 0.01 below 1 s, 0.05 from 1 s to below 3 s, and 0.1 above. A default of
            // 0.48 moves by 0.01, while 1.0 moves by 0.05.
            return (x < 1) ? 0.01f
                    : ((x < 3) ? 0.05f
                               : 0.1f);
        } 

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 0.1f;
            max = 12;
            offMode = ControlOffMode.NONE;
        } 
    }

    protected class Gen_CpI_2_E : ParameterLogic.CpI_2_E
    {
        /// <summary>
        /// A fixed default of -3 for every mode, inside the -8 to 3 range.
        /// </summary>
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            return -3;
        } 

        public override float getResolution(float x)
        {
                            // The tests are strict, so -3 itself takes the 0.1 step and -4 takes
                            // step 1. Only the maximum 3 reaches the last branch, which also gives
                            // step 1.
                            if (x < -3)
                            {
                                return 1;
                            }
                            else if (x < 3)
                            {
                                return 0.1f;
                            }
                            else
                            {
                                return 1;
                            }
        } 

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = -8;
            max = 3;
            offMode = ControlOffMode.NONE;
        } 
    }

    protected class Gen_CpVT : ParameterLogic.CpVT
    {
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            // Scales directly with IBW: IBW 70 gives 560 ml and IBW 10 gives 80 ml. The product
            // leaves the 20 to 2000 range when IBW is below 2.5 or above 250. Vt high, Vt low and
            // both ExpMinVol defaults read this value through slot 27.
            return 8 * IBW;
        } 

        public override float getResolution(float x)
        {
                            // The step is 5 below 100 ml, 10 up to below 1000 ml, and 50 above.
                            // The 560 ml default moves in steps of 10.
                            if (x < 100)
                            {
                                return 5;
                            }
                            else if (x < 1000)
                            {
                                return 10;
                            }
                            else
                            {
                                return 50;
                            }
        } 

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 20;
            max = 2000;
            offMode = ControlOffMode.NONE;
        } 
    }

    protected class Gen_CpFlow_trigger : ParameterLogic.CpFlow_trigger
    {
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            // Default 5 falls in the 0.5-step band and shows one decimal.
            return 5;
        } 

        public override int getDecimalsAfterComma(float x)
        {
            // One decimal below 10 and none from 10 up to the maximum 20.
            return (x < 10) ? 1 : 0;
        } 

        public override float getResolution(float x)
        {
            // The step is 0.1 below 2 and 0.5 from 2 upward.
            return (x < 2) ? 0.1f
                    : 0.5f;
        } 

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            // 32696 has bits 3, 4, 5, 7 to 14 set. Both branches give the same 1 to 20 range; only
            // the off mode differs, NONE for masked modes and MAX_OFF otherwise. Mode value 0 is
            // not in the mask and takes MAX_OFF.
            if (((1 << (int)mode) & 32696) != 0)
                            {
                                min = 1;
                                max = 20;
                                offMode = ControlOffMode.NONE;
                            }
                            else
                            {
                                min = 1;
                                max = 20;
                                offMode = ControlOffMode.MAX_OFF;
                            }
        } 
    }

    protected class Gen_CpP_trigger : ParameterLogic.CpP_trigger
    {
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            // Default 2 is not below 2, so it takes the 0.5 step. It is always shown with one
            // decimal.
            return 2;
        } 

        public override int getDecimalsAfterComma(float x)
        {
            return 1;
        } 

        public override float getResolution(float x)
        {
            return (x < 2) ? 0.1f
                    : 0.5f;
        } 

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            // Uses the same 32696 mask as the flow trigger. Masked modes keep NONE and all other
            // modes get MAX_OFF, with the range fixed at 0.1 to 15.
            if (((1 << (int)mode) & 32696) != 0)
                            {
                                min = 0.1f;
                                max = 15;
                                offMode = ControlOffMode.NONE;
                            }
                            else
                            {
                                min = 0.1f;
                                max = 15;
                                offMode = ControlOffMode.MAX_OFF;
                            }
        } 
    }

    protected class Gen_CpPause : ParameterLogic.CpPause
    {
        /// <summary>
        /// Default 0 is the range minimum. The 0 to 70 range spans 14 steps of 5.
        /// </summary>
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            return 0;
        } 

        public override float getResolution(float x)
        {
            return 5;
        } 

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 0;
            max = 70;
            offMode = ControlOffMode.NONE;
        } 
    }

    protected class Gen_CpTip : ParameterLogic.CpTip
    {
        /// <summary>
        /// Range 0 to 8 in steps of 0.1, always shown with one decimal. Default 0 is the minimum.
        /// </summary>
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            return 0;
        } 

        public override int getDecimalsAfterComma(float x)
        {
            return 1;
        } 

        public override float getResolution(float x)
        {
            return 0.1f;
        } 

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 0;
            max = 8;
            offMode = ControlOffMode.NONE;
        } 
    }

    protected class Gen_CpFlow_pattern : ParameterLogic.CpFlow_pattern
    {
        /// <summary>
        /// Default 1 is the position of "50% Decel" in the list below, counting from 0.
        /// </summary>
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            return 1;
        } 

        protected override void initItems()
        {
             m_valueList = new string[] { "Square", "50% Decel", "Sine", "100% Decel" };
        } 
    }

    protected class Gen_CpPeak_flow : ParameterLogic.CpPeak_flow
    {
        /// <summary>
        /// No getResolution override, so the step comes from the CpPeak_flow base. Default 60 lies
        /// within 1 to 195.
        /// </summary>
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            return 60;
        } 

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 1;
            max = 195;
            offMode = ControlOffMode.NONE;
        } 
    }

    protected class Gen_CpT_low : ParameterLogic.CpT_low
    {
        /// <summary>
        /// Picks the default from IBW bands with strict less-than tests. IBW 2 gives 0.2, IBW 5 and
        /// IBW 8 both give 0.3, IBW 15 gives 0.4, IBW 30 gives 0.5, and IBW 50 and IBW 70 both give
        /// 0.6. The mode argument is not consulted.
        /// </summary>
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
                            if (IBW < 3)
                            {
                                return 0.2f;
                            }
                            else if (IBW < 6)
                            {
                                return 0.3f;
                            }
                            else if (IBW < 9)
                            {
                                return 0.3f;
                            }
                            else if (IBW < 21)
                            {
                                return 0.4f;
                            }
                            else if (IBW < 40)
                            {
                                return 0.5f;
                            }
                            else if (IBW < 60)
                            {
                                return 0.6f;
                            }
                            else
                            {
                                return 0.6f;
                            }
        } 

        public override int getDecimalsAfterComma(float x)
        {
            return (x < 10) ? 2 : 1;
        } 

        /// <summary>
        /// Uses the same step and decimal bands as TI. A default of 0.6 moves by 0.01 and shows two
        /// decimals.
        /// </summary>
        public override float getResolution(float x)
        {
            return (x < 1) ? 0.01f
                    : ((x < 3) ? 0.05f
                               : 0.1f);
        } 

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            // The minimum 0.2 equals the smallest band default above, so no IBW value produces a
            // default below the range.
            min = 0.2f;
            max = 40;
            offMode = ControlOffMode.NONE;
        } 
    }

    protected class Gen_CpT_high : ParameterLogic.CpT_high
    {
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
                            // Only the mode whose bit is 10 (mask 1024) reuses the TI formula, 60
                            // / (Rate * 5); IBW 70 gives 1.0 s there. All other modes fall through
                            // to the IBW bands, where IBW 70 gives 5.4 s. Because bit 10 is tested
                            // first, IBW does not pick a band in that mode.
                            if (((1 << (int)mode) & 1024) != 0)
                            {
                                return 60 / (m_siblings[21].getDefaultValue(mode, IBW) * 5);
                            }
                            else if (IBW < 3)
                            {
                                return 1.4f;
                            }
                            else if (IBW < 6)
                            {
                                return 1.7f;
                            }
                            else if (IBW < 9)
                            {
                                return 2.1f;
                            }
                            else if (IBW < 21)
                            {
                                return 2.6f;
                            }
                            else if (IBW < 40)
                            {
                                return 3.5f;
                            }
                            else if (IBW < 60)
                            {
                                return 4.4f;
                            }
                            else
                            {
                                return 5.4f;
                            }
        } 

        public override int getDecimalsAfterComma(float x)
        {
            return (x < 10) ? 2 : 1;
        } 

        public override float getResolution(float x)
        {
            return (x < 1) ? 0.01f
                    : ((x < 3) ? 0.05f
                               : 0.1f);
        } 

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            // The range is 0.1 to 40 for every mode, wider than TI's 0.1 to 12.
            min = 0.1f;
            max = 40;
            offMode = ControlOffMode.NONE;
        } 
    }

    protected class Gen_CpTI_max : ParameterLogic.CpTI_max
    {
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            // Default 1.5 lies inside the 1 to 3 range and shows two decimals.
            return 1.5f;
        } 

        public override int getDecimalsAfterComma(float x)
        {
            return (x < 10) ? 2 : 1;
        } 

        public override float getResolution(float x)
        {
            // Within the 1 to 3 range every value is at least 1, so the step is always 0.05.
            return (x < 1) ? 0.01f
                    : 0.05f;
        } 

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 1;
            max = 3;
            offMode = ControlOffMode.NONE;
        } 
    }

    protected class Gen_CpTarget_shift_SpO2 : ParameterLogic.CpTarget_shift_SpO2
    {
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            // Default 0 sits in the middle of the symmetric -5 to 5 range.
            return 0;
        } 

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = -5;
            max = 5;
            offMode = ControlOffMode.NONE;
        } 
    }

    protected class Gen_CpTarget_shift_etCO2 : ParameterLogic.CpTarget_shift_etCO2
    {
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            return 0;
        } 

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            // The etCO2 shift range runs from -20 to 10, so it reaches further below zero than
            // above.
            min = -20;
            max = 10;
            offMode = ControlOffMode.NONE;
        } 
    }

    protected class Gen_CpPercentMinVol_Mode : ParameterLogic.CpPercentMinVol_Mode
    {
        protected override void initItems()
        {
             // This list and the next two have the same two entries, with "Manual" at position 0.
             m_valueList = new string[] { "Manual", "Automatic" };
        } 
    }

    protected class Gen_CpPEEP_Mode : ParameterLogic.CpPEEP_Mode
    {
        protected override void initItems()
        {
             m_valueList = new string[] { "Manual", "Automatic" };
        } 
    }

    protected class Gen_CpOxygen_Mode : ParameterLogic.CpOxygen_Mode
    {
        protected override void initItems()
        {
             m_valueList = new string[] { "Manual", "Automatic" };
        } 
    }

    protected class Gen_CpPatient_Condition : ParameterLogic.CpPatient_Condition
    {
        protected override void initItems()
        {
             // Four choices, with "OFF" at position 0.
             m_valueList = new string[] { "OFF", "ARDS", "Brain injury", "Chronic hypercapnea" };
        } 
    }

    protected class Gen_CpQuick_Wean : ParameterLogic.CpQuick_Wean
    {
        protected override void initItems()
        {
             // Two choices, with "Disabled" at position 0, the same layout as Automatic_SBT below.
             m_valueList = new string[] { "Disabled", "Enabled" };
        } 
    }

    protected class Gen_CpAuto_recruitment : ParameterLogic.CpAuto_recruitment
    {
        protected override void initItems()
        {
             m_valueList = new string[] { "OFF", "ON" };
        } 
    }

    protected class Gen_CpHigh_PEEP_limit : ParameterLogic.CpHigh_PEEP_limit
    {
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            // The defaults 15 here and 5 for the low limit keep the high limit above the low one.
            // The two ranges, 7 to 24 and 5 to 22, overlap between 7 and 22.
            return 15;
        } 

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 7;
            max = 24;
            offMode = ControlOffMode.NONE;
        } 
    }

    protected class Gen_CpLow_PEEP_limit : ParameterLogic.CpLow_PEEP_limit
    {
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            // Default 5 equals the minimum of the 5 to 22 range.
            return 5;
        } 

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 5;
            max = 22;
            offMode = ControlOffMode.NONE;
        } 
    }

    protected class Gen_CpMin_Oxygen : ParameterLogic.CpMin_Oxygen
    {
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            // Default 30 equals the range maximum, so from the default this control can only be
            // lowered, down to 21.
            return 30;
        } 

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 21;
            max = 30;
            offMode = ControlOffMode.NONE;
        } 
    }

    protected class Gen_CpAutomatic_SBT : ParameterLogic.CpAutomatic_SBT
    {
        protected override void initItems()
        {
             m_valueList = new string[] { "Disabled", "Enabled" };
        } 
    }

    protected class Gen_CpSBT_Time_after : ParameterLogic.CpSBT_Time_after
    {
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            // Range 0 to 1410 in steps of 30 gives 47 steps, and the default 480 is 16 steps above
            // 0. The unit registered in _createControls is "HH:MM".
            return 480;
        } 

        public override float getResolution(float x)
        {
            return 30;
        } 

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 0;
            max = 1410;
            offMode = ControlOffMode.NONE;
        } 
    }

    protected class Gen_CpSBT_Time_before : ParameterLogic.CpSBT_Time_before
    {
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            // Uses the same 0 to 1410 range and 30 step as SBT_Time_after; the default 1200 is 40
            // steps above 0.
            return 1200;
        } 

        public override float getResolution(float x)
        {
            return 30;
        } 

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 0;
            max = 1410;
            offMode = ControlOffMode.NONE;
        } 
    }

    protected class Gen_CpTime_before_starting_SBT : ParameterLogic.CpTime_before_starting_SBT
    {
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            // Range 10 to 120 in steps of 10 gives 11 steps, and the default 30 is two steps above
            // the minimum.
            return 30;
        } 

        public override float getResolution(float x)
        {
            return 10;
        } 

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 10;
            max = 120;
            offMode = ControlOffMode.NONE;
        } 
    }

    protected class Gen_CpTime_between_2_SBTs : ParameterLogic.CpTime_between_2_SBTs
    {
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            // Default 30 equals the minimum of the 30 to 240 range, which spans 21 steps of 10.
            return 30;
        } 

        public override float getResolution(float x)
        {
            return 10;
        } 

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 30;
            max = 240;
            offMode = ControlOffMode.NONE;
        } 
    }

    protected class Gen_CpPsupport_max : ParameterLogic.CpPsupport_max
    {
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            // Default 12 lies within 6 to 25, a much narrower range than the 0 to 60 of Psupport.
            return 12;
        } 

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 6;
            max = 25;
            offMode = ControlOffMode.NONE;
        } 
    }

    protected class Gen_CpFlow : ParameterLogic.CpFlow
    {
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            // Default 15 inside 2 to 80. The step and decimals come from the CpFlow base.
            return 15;
        } 

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 2;
            max = 80;
            offMode = ControlOffMode.NONE;
        } 
    }

    protected class Gen_CpPtop : ParameterLogic.CpPtop
    {
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            // Default 35 inside 25 to 60, for every mode.
            return 35;
        } 

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 25;
            max = 60;
            offMode = ControlOffMode.NONE;
        } 
    }

    protected class Gen_CpEnd_PEEP : ParameterLogic.CpEnd_PEEP
    {
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            // Copies the PEEP default from slot 13 for the same mode and IBW, currently 5, which
            // fits the 0 to 35 range.
            return m_siblings[13].getDefaultValue(mode, IBW);
        } 

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 0;
            max = 35;
            offMode = ControlOffMode.NONE;
        } 
    }

    protected class Gen_CpPstart : ParameterLogic.CpPstart
    {
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            // Also starts from the PEEP default in slot 13. The 0 to 20 range stays large enough
            // for the current default of 5.
            return m_siblings[13].getDefaultValue(mode, IBW);
        } 

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 0;
            max = 20;
            offMode = ControlOffMode.NONE;
        } 
    }

    protected class Gen_CpRamp_speed : ParameterLogic.CpRamp_speed
    {
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            // Default 3 inside 2 to 5. The step comes from the CpRamp_speed base.
            return 3;
        } 

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 2;
            max = 5;
            offMode = ControlOffMode.NONE;
        } 
    }

    protected class Gen_CpTpause : ParameterLogic.CpTpause
    {
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            // Default 0 is the minimum of the 0 to 30 range.
            return 0;
        } 

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 0;
            max = 30;
            offMode = ControlOffMode.NONE;
        } 
    }

    protected class Gen_CpApnea_backup : ParameterLogic.CpApnea_backup
    {
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            // Default 1 is the position of "true" in the two-entry list below.
            return 1;
        } 

        protected override void initItems()
        {
             m_valueList = new string[] { "false", "true" };
        } 
    }

    protected class Gen_CpExpMinVol_high : ParameterLogic.CpExpMinVol_high
    {
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            // Equals 1.5 times Rate (slot 21) times VT (slot 27) divided by 1000, which is 150 %
            // of the default minute volume in l/min. IBW 70 gives 0.0015 * 12 * 560 = 10.08, so
            // the step is 1 and no decimals are shown. IBW 10 gives 0.0015 * 25 * 80 = 3.0.
            return 0.0015f * m_siblings[21].getDefaultValue(mode, IBW) * m_siblings[27].getDefaultValue(mode, IBW);
        } 

        public override int getDecimalsAfterComma(float x)
        {
            return (x < 10) ? 1 : 0;
        } 

        public override float getResolution(float x)
        {
            // The step is 0.1 below 1 l/min, 0.5 from 1 to below 10, and 1 from 10 up.
            return (x < 1) ? 0.1f
                    : (x < 10) ? 0.5f
                    : 1;
        } 

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            // 20478 has bits 1 to 11 and 14 set. The range is 0.1 to 50 either way; modes outside
            // the mask get MAX_OFF instead of NONE.
            if (((1 << (int)mode) & 20478) != 0)
                            {
                                min = 0.1f;
                                max = 50;
                                offMode = ControlOffMode.NONE;
                            }
                            else
                            {
                                min = 0.1f;
                                max = 50;
                                offMode = ControlOffMode.MAX_OFF;
                            }
        } 
    }

    protected class Gen_CpExpMinVol_low : ParameterLogic.CpExpMinVol_low
    {
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            // The same product as the high alarm with factor 0.0006, which is 60 % of the default
            // minute volume. IBW 70 gives 0.0006 * 12 * 560 = 4.032, shown with one decimal on a
            // 0.5 step. IBW 10 gives 1.2.
            return 0.0006f * m_siblings[21].getDefaultValue(mode, IBW) * m_siblings[27].getDefaultValue(mode, IBW);
        } 

        public override int getDecimalsAfterComma(float x)
        {
            return (x < 10) ? 1 : 0;
        } 

        public override float getResolution(float x)
        {
            return (x < 1) ? 0.1f
                    : (x < 10) ? 0.5f
                    : 1;
        } 

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            // The same 20478 mask as the high alarm, but modes outside it get MIN_OFF rather than
            // MAX_OFF.
            if (((1 << (int)mode) & 20478) != 0)
                            {
                                min = 0.1f;
                                max = 50;
                                offMode = ControlOffMode.NONE;
                            }
                            else
                            {
                                min = 0.1f;
                                max = 50;
                                offMode = ControlOffMode.MIN_OFF;
                            }
        } 
    }

    protected class Gen_CpfTotal_high : ParameterLogic.CpfTotal_high
    {
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            // Default 40 inside 0 to 99, the same range the low fTotal alarm uses.
            return 40;
        } 

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 0;
            max = 99;
            offMode = ControlOffMode.NONE;
        } 
    }

    protected class Gen_CpfTotal_low : ParameterLogic.CpfTotal_low
    {
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            // Default 0 is the range minimum, for every mode.
            return 0;
        } 

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 0;
            max = 99;
            offMode = ControlOffMode.NONE;
        } 
    }

    protected class Gen_CpVt_high : ParameterLogic.CpVt_high
    {
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            // Half again the VT default from slot 27. IBW 70 gives 1.5 * 560 = 840 ml, which is
            // above 500 and so moves in steps of 50.
            return 1.5f * m_siblings[27].getDefaultValue(mode, IBW);
        } 

        public override float getResolution(float x)
        {
                            // The step is 5 below 100 ml, 10 up to below 500 ml, and 50 above. The
                            // top band starts at 500 here, not 1000 as for VT.
                            if (x < 100)
                            {
                                return 5;
                            }
                            else if (x < 500)
                            {
                                return 10;
                            }
                            else
                            {
                                return 50;
                            }
        } 

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            // No mask test: the range 10 to 3000 and MAX_OFF apply to every mode.
            min = 10;
            max = 3000;
            offMode = ControlOffMode.MAX_OFF;
        } 
    }

    protected class Gen_CpVt_low : ParameterLogic.CpVt_low
    {
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            // Half the VT default: IBW 70 gives 280 ml on a 10 step, and IBW 10 gives 40 ml on a 5
            // step.
            return 0.5f * m_siblings[27].getDefaultValue(mode, IBW);
        } 

        public override float getResolution(float x)
        {
                            if (x < 100)
                            {
                                return 5;
                            }
                            else if (x < 500)
                            {
                                return 10;
                            }
                            else
                            {
                                return 50;
                            }
        } 

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            // Applies MIN_OFF in every mode, mirroring the MAX_OFF of the high Vt alarm.
            min = 10;
            max = 3000;
            offMode = ControlOffMode.MIN_OFF;
        } 
    }

    protected class Gen_CpPetCO2_high : ParameterLogic.CpPetCO2_high
    {
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            // Default 60 inside 1 to 100. The off mode is NONE, whereas the low PetCO2 alarm uses
            // MIN_OFF.
            return 60;
        } 

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 1;
            max = 100;
            offMode = ControlOffMode.NONE;
        } 
    }

    protected class Gen_CpPetCO2_low : ParameterLogic.CpPetCO2_low
    {
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            // Default 30 inside the same 1 to 100 range as the high alarm.
            return 30;
        } 

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 1;
            max = 100;
            offMode = ControlOffMode.MIN_OFF;
        } 
    }

    protected class Gen_CpPressure_high : ParameterLogic.CpPressure_high
    {
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            // Math.Max of two constants always yields 40, independent of mode and IBW, inside the
            // 15 to 70 range.
            return Math.Max(15f, 40f);
        } 

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 15;
            max = 70;
            offMode = ControlOffMode.NONE;
        } 
    }

    protected class Gen_CpPressure_low : ParameterLogic.CpPressure_low
    {
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            // Takes the PEEP default from slot 13, currently 5, just above this range's minimum of
            // 4.
            return m_siblings[13].getDefaultValue(mode, IBW);
        } 

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 4;
            max = 60;
            offMode = ControlOffMode.NONE;
        } 
    }

    protected class Gen_CpApnea_time : ParameterLogic.CpApnea_time
    {
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            return 20;
        } 

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            // 16382 has bits 1 to 13 set. The range is 15 to 60 for every mode; mode value 0 and
            // modes above bit 13 get MAX_OFF.
            if (((1 << (int)mode) & 16382) != 0)
                            {
                                min = 15;
                                max = 60;
                                offMode = ControlOffMode.NONE;
                            }
                            else
                            {
                                min = 15;
                                max = 60;
                                offMode = ControlOffMode.MAX_OFF;
                            }
        } 
    }

    protected class Gen_CpSpO2_high : ParameterLogic.CpSpO2_high
    {
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            // Returns the base class's NEGATIVE_INVALID constant, not a number in the 71 to 100
            // range, for every mode and IBW.
            return NEGATIVE_INVALID;
        } 

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 71;
            max = 100;
            // MAX_OFF applies in every mode, with no mask test.
            offMode = ControlOffMode.MAX_OFF;
        } 
    }

    protected class Gen_CpSpO2_low : ParameterLogic.CpSpO2_low
    {
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            // Default 90 inside 70 to 99. The ranges of the high and low SpO2 alarms overlap
            // between 71 and 99.
            return 90;
        } 

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 70;
            max = 99;
            offMode = ControlOffMode.NONE;
        } 
    }

    protected class Gen_CpPulse_high : ParameterLogic.CpPulse_high
    {
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            // Default 140 inside 35 to 235. The range sits 5 above the low pulse alarm's range.
            return 140;
        } 

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 35;
            max = 235;
            offMode = ControlOffMode.NONE;
        } 
    }

    protected class Gen_CpPulse_low : ParameterLogic.CpPulse_low
    {
        public override float getDefaultValue(VentModeID mode, float IBW)
        {
            // Default 50 inside 30 to 230, leaving the defaults 90 apart from the high alarm's
            // 140.
            return 50;
        } 

        public override void initRange(VentModeID mode, ref float min, ref float max, ref ControlOffMode offMode)
        {
            min = 30;
            max = 230;
            offMode = ControlOffMode.NONE;
        } 
    }

}
