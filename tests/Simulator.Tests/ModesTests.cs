// Modes and controls: select and confirm a mode, set controls, apnea backup, holds and the
// P/V tool, the weaning display; through scene 2 as the host builds it.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using VentBackend;
using Xunit;

public class ModesTests
{
    /// <summary>
    /// Registers the scene variant for isC6, loads scene 2 and runs a 0.1 s wait, then returns the
    /// VentilatorLogic singleton that scene set up.
    /// </summary>
    static VentilatorLogic Load(bool isC6)
    {
        Scenes.Register(isC6);
        SceneManager.LoadScene(2);
        Commands.Run("wait 0.1");
        return VentilatorLogic.Instance;
    }

    static string Text(string name) { return Commands.Find(name).GetComponent<Text>().text; }
    static bool Active(string name) { return Commands.Find(name).activeInHierarchy; }
    static float Measured(mdl_outNum_full_set id) { return VentilatorLogic.Instance.monitorLogic.GetMonitoredParamValue(id); }

    /// <summary>
    /// Runs each command string in order, so a test can chain clicks, sets and waits in one call.
    /// </summary>
    static void Run(params string[] commands) { foreach (string c in commands) Commands.Run(c); }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void AModeIsPreviewedThenConfirmedOrCancelled(bool isC6)
    {
        VentilatorLogic vl = Load(isC6);
        Run("click StartVentilation", "click Button Main Top Modes", "wait 0.1");
        // the active mode is selected: its Confirm is greyed out
        Assert.Equal(new Color(21f / 255f, 55f / 255f, 104f / 255f), Commands.Find("ModesWindow/Confirm/Text").GetComponent<Text>().color);
        // Picking PCV+ only previews it: the window shows its name and Pcontrol instead of VT,
        // while the active mode name stays APVsimv.
        Run("click PCV+");
        Assert.Equal("PCV+", Text("ModesWindow/VirtualModeName"));
        Assert.True(Active("ModesWindow/Controls/Pcontrol"));
        Assert.False(Active("ModesWindow/Controls/VT"));
        Assert.Equal("APVsimv", Text("ActiveModeName"));
        if (isC6)
        {
            // choosing the active mode again drops the preview
            Run("click APVsimv");
            Assert.Equal("APVsimv", vl.virtualModeName);
            Assert.False(Active("ModesWindow/Controls/Pcontrol"));
            Assert.True(Active("ModesWindow/Controls/VT"));
            Run("click PCV+");
        }
        // Cancel leaves the virtual mode at APVsimv and closes the window; only Confirm, in the
        // next run, makes PCV+ active.
        Run("click ModesWindow/Cancel");
        Assert.Equal("APVsimv", vl.virtualModeName);
        Assert.False(Active("ModesWindow"));

        Run("click Button Main Top Modes", "wait 0.1", "click PCV+", "click ModesWindow/Confirm", "wait 20");
        Assert.Equal("PCV+", Text("ActiveModeName"));
        Assert.Equal("PCV+", vl.activeModeName);
        // After 20 s in PCV+ the measured peak pressure must be 18 to 22.
        Assert.InRange(Measured(mdl_outNum_full_set.MDL_O_PMAX), 18f, 22f);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void AControlIsTurnedWithTheHotControlAndConfirmedOrCancelled(bool isC6)
    {
        Load(isC6);
        Run("click StartVentilation", "click Button Main Bottom Controls", "wait 0.1", "click ControlsWindow/Controls/PEEP");
        // PEEP starts at 5 and each Plus adds 1, giving 7; Cancel restores 5.
        Run("click ControlEditor/Plus", "click ControlEditor/Plus");
        Assert.Equal("7", Text("ControlsWindow/Controls/PEEP/Value"));
        Run("click ControlEditor/Cancel");
        Assert.Equal("5", Text("ControlsWindow/Controls/PEEP/Value"));

        // A slider value of 8, once confirmed and after 20 s, must show as 8, be measured at 7 to
        // 9 and fill more than a quarter of the bar.
        Run("click ControlsWindow/Controls/PEEP", "set ControlEditor/Slider 8", "wait 0.1", "click ControlEditor/Confirm", "wait 20");
        Assert.Equal("8", Text("ControlsWindow/Controls/PEEP/Value"));
        Assert.InRange(Measured(mdl_outNum_full_set.PEEP), 7f, 9f);
        Assert.True(Commands.Find("ControlsWindow/Controls/PEEP/Bar").GetComponent<Image>().fillAmount > 0.25f);

        // the hard limit holds, and Ptop stops at its soft limit until confirmed there
        Run("click ControlsWindow/Controls/PEEP", "set ControlEditor/Slider 1000", "wait 0.5", "click ControlEditor/Confirm");
        // A slider value of 1000 is clamped to the value shown as PEEP's Max.
        Assert.Equal(Text("ControlsWindow/Controls/PEEP/Max"), Text("ControlsWindow/Controls/PEEP/Value"));
        Run("click Tools/PVTool/PVSettings/Ptop", "set ControlEditor/Slider 60", "wait 0.5", "click ControlEditor/Confirm");
        // Ptop asked for 60 stops at 40; a Plus from there, confirmed, passes it to 41.
        Assert.Equal("40", Text("Tools/PVTool/PVSettings/Ptop/Value"));
        Run("click Tools/PVTool/PVSettings/Ptop", "click ControlEditor/Plus", "click ControlEditor/Confirm");
        Assert.Equal("41", Text("Tools/PVTool/PVSettings/Ptop/Value"));
    }

    [Fact]
    public void InASVTheHighPressureLimitIsLoweredWithThePasvLimit()
    {
        Load(true);
        Run("click Button Main Top Modes", "wait 0.1", "click ASV", "click ModesWindow/Confirm", "wait 0.5");
        Run("click AlarmLimits/Pressure_high", "set ControlEditor/Slider 35", "wait 0.5", "click ControlEditor/Confirm", "wait 1");
        Run("click Button Main Bottom Controls", "wait 0.5");
        // With a high pressure limit of 35 in ASV, the Pasvlimit control must read 25.
        Assert.Equal("35", Text("AlarmLimits/Pressure_high/Value"));
        Assert.Equal("25", Text("ControlsWindow/Controls/Pasvlimit/Value"));
    }

    [Fact]
    public void UnitsFollowThePlayerSettings()
    {
        // These player settings are global, so the finally block sets them back to cmH2O, mmHg and
        // cm for the tests that follow.
        PlayerPrefs.SetString("pressure", "hPa");
        PlayerPrefs.SetString("CO2", "kPa");
        PlayerPrefs.SetString("cmCode", "inches");
        try
        {
            Load(true);
            Run("click Button Main Bottom Controls", "wait 0.1");
            Assert.Equal("hPa", Text("ControlsWindow/Controls/PEEP/Unit"));
            Assert.Equal("b/min", Text("ControlsWindow/Controls/Rate/Unit"));
            Assert.Equal("kPa", Text("ControlsWindow/Controls/PetCO2_high/Unit"));
            // In kPa the PetCO2 high limit is a small number below 15, and its bar is still more
            // than half filled.
            Assert.True(float.Parse(Text("ControlsWindow/Controls/PetCO2_high/Value"), System.Globalization.CultureInfo.InvariantCulture) < 15f);
            Assert.True(Commands.Find("ControlsWindow/Controls/PetCO2_high/Bar").GetComponent<Image>().fillAmount > 0.5f);
            // The "inches" setting shows the height unit as "inch".
            Assert.Equal("inch", Text("StandbyMenu/Height_cm/Unit"));
        }
        finally
        {
            PlayerPrefs.SetString("pressure", "cmH2O");
            PlayerPrefs.SetString("CO2", "mmHg");
            PlayerPrefs.SetString("cmCode", "cm");
        }
    }

    [Fact]
    public void WithPeakFlowTimingThePeakFlowLeavesTheMinimumExpirationTime()
    {
        // The finally block deletes the key so later tests run without peak flow timing.
        PlayerPrefs.SetString("TICode", "Peak_flow");
        try
        {
            Load(true);
            Run("click StartVentilation", "click Button Main Top Modes", "wait 0.1", "click (S)CMV", "click ModesWindow/Confirm", "wait 1");
            Run("click Button Main Bottom Controls", "wait 0.2", "click ControlsWindow/Controls/Peak_flow", "set ControlEditor/Slider 1", "wait 0.5", "click ControlEditor/Confirm");
            // 560 ml in at most 5 s less 0.8 s of expiration
            Assert.Equal("15", Text("ControlsWindow/Controls/Peak_flow/Value"));
        }
        finally { PlayerPrefs.DeleteKey("TICode"); }
    }

    [Fact]
    public void AnApneaStartsTheBackupModeAndBreathsEndIt()
    {
        VentilatorLogic vl = Load(true);
        Run("click StartVentilation", "click Button Main Top Modes", "wait 0.1", "click SPONT", "click ModesWindow/Confirm", "wait 25");
        // With no breaths in SPONT for 25 s the backup APVsimv takes over and its name is shown in
        // a colour other than white.
        Assert.Equal("APVsimv", Text("ActiveModeName"));
        Assert.NotEqual(Color.white, Commands.Find("ActiveModeName").GetComponent<Text>().color);
        // Setting the patient active and waiting 40 s must return to SPONT, shown in white again.
        Run("click PatientTab/PatientSettings/Activity/Active", "wait 40");
        Assert.Equal("SPONT", Text("ActiveModeName"));
        Assert.Equal(Color.white, Commands.Find("ActiveModeName").GetComponent<Text>().color);
    }

    [Fact]
    public void HoldsAndThePVToolRunFromTheirButtons()
    {
        Load(true);
        var seen = new List<string>();
        // Each listener appends its event's name, so the list records which events fired and in
        // what order.
        UnityEngine.Events.UnityAction startI = () => seen.Add("StartInspHold"), endI = () => seen.Add("EndInspHold"),
            startPV = () => seen.Add("StartPVTool"), endPV = () => seen.Add("EndPVTool"), cancelPV = () => seen.Add("CancelPVTool");
        // The events are reached through the type and outlive this test, so the finally block
        // removes every listener added here.
        EventSystemExtension.StartInspHold.AddListener(startI);
        EventSystemExtension.EndInspHold.AddListener(endI);
        EventSystemExtension.StartPVTool.AddListener(startPV);
        EventSystemExtension.EndPVTool.AddListener(endPV);
        EventSystemExtension.CancelPVTool.AddListener(cancelPV);
        try
        {
            // Holding InspHold for 7 s before the pointer-up must raise exactly the start and end
            // of one hold.
            Run("click StartVentilation", "wait 5", "click Tools/InspHold", "wait 7", "send Tools/InspHold OnPointerUp", "wait 2");
            Assert.Equal(new[] { "StartInspHold", "EndInspHold" }, seen);
            seen.Clear();
            // A second PVManeuver click during the manoeuvre cancels it instead of ending it.
            Run("wait 5", "click Tools/PVTool/PVManeuver", "wait 6", "click Tools/PVTool/PVManeuver", "wait 2");
            Assert.Equal(new[] { "StartPVTool", "CancelPVTool" }, seen);
            seen.Clear();
            // Left alone for 30 s, the manoeuvre completes with EndPVTool.
            Run("wait 10", "click Tools/PVTool/PVManeuver", "wait 30");
            Assert.Equal(new[] { "StartPVTool", "EndPVTool" }, seen);
            seen.Clear();
            Run("click Tools/PVTool/PVManeuver", "wait 12");
            // Within 12 s a new manoeuvre has only started, with no end or cancel yet.
            Assert.Equal(new[] { "StartPVTool" }, seen);
        }
        finally
        {
            EventSystemExtension.StartInspHold.RemoveListener(startI);
            EventSystemExtension.EndInspHold.RemoveListener(endI);
            EventSystemExtension.StartPVTool.RemoveListener(startPV);
            EventSystemExtension.EndPVTool.RemoveListener(endPV);
            EventSystemExtension.CancelPVTool.RemoveListener(cancelPV);
        }
    }

    [Fact]
    public void TheVentStatusCountsTheTimeWithinTheWeaningRanges()
    {
        Load(true);
        Run("click StartVentilation", "wait 45");
        // The PEEP weaning counter reads 00:00 after 45 s of ventilation and 00:01 after 70 s,
        // with its Time object shown.
        Assert.Equal("00:00", Text("VentStatus/PEEP/Time/Text"));
        Run("wait 25");
        Assert.True(Active("VentStatus/PEEP/Time"));
        Assert.Equal("00:01", Text("VentStatus/PEEP/Time/Text"));
    }
}
