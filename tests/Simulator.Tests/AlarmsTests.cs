// Alarms and events, time scale, blood gas, cuff pressure, bug report and bitmap conversion,
// through scene 2 as the host builds it.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test loads scene 2 for one model through Load. It drives the screen with text commands
/// through Commands.Run ("click", "set", "wait", "show") and looks objects up by path with
/// Commands.Find. It then checks label texts, colours, sprite names and the state held by
/// VentilatorLogic.Instance. Tests that change process-wide state (Time.timeScale, the CO2
/// PlayerPrefs key, the SIMULATOR_HOSTS variable, the static StartBreath event) put it back in
/// finally blocks, because later tests read the same statics. The bug-report tests point
/// SIMULATOR_HOSTS at a local ReportServer before loading the scene.
/// </summary>
public class AlarmsTests
{
    /// <summary>
    /// Scenes.Register is given the model before scene 2 loads, and the one-second wait lets the
    /// scene start before the test acts on it.
    /// </summary>
    static void Load(bool isC6)
    {
        // An earlier test may have left the clock paused (x0) or sped up (x8); with x0, every
        // later wait would pass no simulated time.
        Time.timeScale = 1f;
        Scenes.Register(isC6);
        UnityEngine.SceneManagement.SceneManager.LoadScene(2);
        Commands.Run("wait 1");
    }

    static string Read(string path) { return Commands.Find(path).GetComponent<Text>().text; }
    /// <summary>
    /// Labels come from the scene's LangScript, so they are compared in whatever language is loaded
    /// instead of as fixed strings.
    /// </summary>
    static string Translated(string id) { return UnityEngine.Object.FindObjectOfType<LangScript>().GetTranslatedText(id); }

    /// <summary>Makes a control hot, steps it with the editor and confirms.</summary>
    static void Step(string control, string button, int times)
    {
        Commands.Run("click " + control);
        // Each editor click is one step; for example, Pressure_low goes from 5 to 35 after 30 Plus
        // clicks, as checked below.
        for (int i = 0; i < times; i++) Commands.Run("click ControlEditor/" + button);
        Commands.Run("click ControlEditor/Confirm");
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void LowPressureAlarmRaisedShownAndCleared(bool isC6)
    {
        Load(isC6);
        Commands.Run("click StartVentilation");
        Commands.Run("wait 15");
        // "---" is what the parameter shows before any value is measured, so after 15 s a peak
        // pressure must exist.
        string ppeak = VentilatorLogic.Instance.monitorLogic.GetMonitoredParam("MDL_O_PMAX").GetCurrentValueString();
        Assert.NotEqual("---", ppeak);
        Assert.Equal(ppeak, Read("AlarmLimits/Pressure_low/Bar/currentValText"));
        // Raising the low-pressure limit to 35 mbar puts it above the measured peak, which must
        // raise the PAW_LOW alarm.
        Step("AlarmLimits/Pressure_low", "Plus", 30);
        Assert.Equal("35", Read("AlarmLimits/Pressure_low/Value"));
        Assert.Contains("Pressure (low) 5 -> 35 mbar", Commands.Run("show EventLog/Events"));
        Commands.Run("wait 10");

        string label = Translated("LM_LanguageID_Alarm_lowpressure");
        Assert.Contains(label, Commands.Run("show AlarmLog/AlarmBuffer"));
        // Only the hour prefix of the local time is compared, so the minutes of the alarm entry
        // don't matter.
        Assert.Contains(DateTime.Now.ToString("HH:"), Commands.Run("show AlarmLog/AlarmBuffer"));
        // C6 shows alarms in AlarmBar, the other model in HPAlarmBar.
        string bar = isC6 ? "AlarmBar" : "HPAlarmBar";
        bool seen = false;
        // The bar is polled up to four times, 3 s apart, and the check passes as soon as it is
        // active with this alarm's label.
        for (int i = 0; i < 4 && !seen; i++) { seen = Commands.Find(bar).activeSelf && Read(bar + "/Text") == label; Commands.Run("wait 3"); }
        Assert.True(seen, "the alarm bar shows the high-priority alarm");
        // The last PAW_LOW alarm logged must carry priority 3, which the following lines pair with
        // the high-priority group label, the red value and the bell_high icon.
        Assert.Equal(3, ((DeviceAlarm)VentilatorLogic.Instance.monitorLogic.AllEvents.Last(e => e is DeviceAlarm a && a.AlarmId == DeviceAlarmData.AlarmID.PAW_LOW)).Priority);
        Assert.Contains(Translated("LM_LanguageID_Label_EventGroupHighPrioAlarm"), Commands.Run("show EventLog/Events"));
        Assert.Equal(new Color(0.9f, 0f, 0f), Commands.Find("AlarmIndicators/PressureValue").GetComponent<Text>().color);
        Assert.Equal("bell_high", Commands.Find("AlarmIndicators/PressureIcon").GetComponent<Image>().sprite.name);
        Assert.True(Commands.Find("AlarmSounding").activeSelf, "the alarm sounds");

        // Thirty Minus steps bring the limit back to 5 mbar, so after 10 s the indicator returns
        // to white with the plain bell and no PAW_LOW stays active.
        Step("AlarmLimits/Pressure_low", "Minus", 30);
        Commands.Run("wait 10");
        Assert.Equal(Color.white, Commands.Find("AlarmIndicators/PressureValue").GetComponent<Text>().color);
        Assert.Equal("bell", Commands.Find("AlarmIndicators/PressureIcon").GetComponent<Image>().sprite.name);
        Assert.DoesNotContain(VentilatorLogic.Instance.monitorLogic is IDeviceEvents d ? d.getActiveAlarmBuffer() : null, a => a.AlarmId == DeviceAlarmData.AlarmID.PAW_LOW);
    }

    [Fact]
    public void ApneaVentilationAlarmSilencedAndLoudnessSetsTheVolume()
    {
        Load(true);
        // SPONT is set before starting, and the apnea backup turns the missing breaths into an
        // apnea ventilation alarm within the 30 s wait.
        VentilatorLogic.Instance.parameterLogic.SetActiveVentilationMode("SPONT");
        Commands.Run("click StartVentilation");
        Commands.Run("wait 30");
        // the apnea backup is on by default: apnea ventilation, a low-priority alarm
        Assert.Contains(Translated("LM_LanguageID_Alarm_apneaventilation"), Commands.Run("show AlarmLog/AlarmBuffer"));
        Assert.Equal("bell_low", Commands.Find("AlarmIndicators/ApneaIcon").GetComponent<Image>().sprite.name);
        Assert.True(Commands.Find("AlarmSounding").activeSelf);
        Commands.Run("click AlarmSilence");
        Commands.Run("wait 3");
        // Silencing starts a countdown shown as m:ss, and the button turns red while it runs.
        Assert.Equal("1:56", Read("AlarmSilence/CountDown"));
        Assert.Equal(Color.red, Commands.Find("AlarmSilence").GetComponent<Image>().color);

        Commands.Run("click Volume");
        Assert.Equal("3", Read("LoudnessLayer/LoudnessValue"));
        Step("LoudnessLayer/Loudness_Control", "Plus", 2);
        Commands.Run("click Volume");
        Commands.Run("click Volume");
        Assert.Equal("5", Read("LoudnessLayer/LoudnessValue"));
        // Loudness 5 must give the alarm's AudioSource a volume of 0.5, to three decimal places.
        Assert.Equal(0.5f, Commands.Find("AlarmSound").GetComponent<AudioSource>().volume, 3);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void PauseResumeAndSpeedUp(bool isC6)
    {
        Load(isC6);
        Commands.Run("click StartVentilation");
        int breaths = 0;
        // Every breath start adds one, so the count measures how fast simulated time runs.
        UnityEngine.Events.UnityAction count = () => breaths++;
        EventSystemExtension.StartBreath.AddListener(count);
        try
        {
            Commands.Run("click TimeControls/Pause");
            Assert.Equal("x0", Read("TimeControls/TimeScaleText"));
            Commands.Run("wait 10");
            // While paused (x0), no breath may start during the 10 s wait.
            Assert.Equal(0, breaths);
            Commands.Run("click TimeControls/Resume");
            Assert.Equal("x1", Read("TimeControls/TimeScaleText"));
            Assert.False(Commands.Find("HighSpeedWarning").GetComponent<Text>().enabled);
            Commands.Run("wait 30");
            int atOne = breaths;
            Commands.Run("click TimeControls/Speed_8");
            Commands.Run("wait 30");
            Assert.Equal("x8", Read("TimeControls/TimeScaleText"));
            Assert.True(Commands.Find("HighSpeedWarning").GetComponent<Text>().enabled);
            // At x8 the same 30 s should give about eight times as many breaths; the 5x to 11x
            // range allows for timing, e.g. atOne = 10 needs 50 to 110 more.
            Assert.InRange(breaths - atOne, atOne * 5, atOne * 11);
        }
        finally
        {
            // StartBreath is static, so a listener left on it would keep counting during later
            // tests.
            EventSystemExtension.StartBreath.RemoveListener(count);
            Time.timeScale = 1f;
        }
    }

    [Theory]
    [InlineData(true, "mmHg")]
    [InlineData(false, "kPa")]
    public void BloodGasRowsInTheChosenUnit(bool isC6, string unit)
    {
        // The CO2 key picks the unit the blood gas rows use; it is deleted afterwards so other
        // tests see the default.
        PlayerPrefs.SetString("CO2", unit);
        try
        {
            Load(isC6);
            Commands.Run("click StartVentilation");
            Commands.Run("wait 20");
            Commands.Run("click BloodGas/Analyze");
            float paco2 = VentilatorLogic.Instance.monitorLogic.GetMonitoredParamValue(VentBackend.mdl_outNum_full_set.MDL_O_PACO2);
            // The monitored PaCO2 is in mmHg, so it is converted before comparing with a kPa row;
            // F1 gives one decimal, as on screen.
            if (unit == "kPa") paco2 = UnitConverter.Convert_mmHg_to_kPa(paco2);
            Assert.Equal(paco2.ToString("F1") + " " + unit, Read("BloodGas/Content/Row(Clone) -- 0/PaCO2"));
            Assert.EndsWith(" " + unit, Read("BloodGas/Content/Row(Clone) -- 0/PaO2"));
            Assert.Equal(DateTime.Now.ToString("yyyy-MM-dd"), Read("BloodGas/Content/Row(Clone) -- 0/Date"));
        }
        finally { PlayerPrefs.DeleteKey("CO2"); }
    }

    /// <summary>
    /// Takes the number before the space of a row's PaO2 cell, parsed with the invariant culture so
    /// the decimal point is read the same everywhere.
    /// </summary>
    static float PaO2(int row) { return float.Parse(Read("BloodGas/Content/Row(Clone) -- " + row + "/PaO2").Split(' ')[0], System.Globalization.CultureInfo.InvariantCulture); }

    [Fact]
    public void PaO2IsThePatientsBeforeTheFirstBreathAndRisesWithTheOxygen()
    {
        Load(true);
        // Row 0 is analysed before ventilation starts, so it shows the patient's own PaO2,
        // expected between 60 and 120.
        Commands.Run("click BloodGas/Analyze");
        Assert.InRange(PaO2(0), 60f, 120f);
        Commands.Run("click StartVentilation");
        Commands.Run("click Button Main Bottom Controls");
        // Rows 1 and 2 are analysed after 60 s at 60 % and then at 100 % oxygen.
        foreach (int oxygen in new[] { 60, 100 })
        {
            Commands.Run("click ControlsWindow/Controls/Oxygen");
            Commands.Run("set ControlEditor/Slider " + oxygen);
            Commands.Run("wait 0.2");
            Commands.Run("click ControlEditor/Confirm");
            Commands.Run("wait 60");
            Commands.Run("click BloodGas/Analyze");
        }
        Assert.True(PaO2(2) > PaO2(1) + 100f, "PaO2 rises with the oxygen");
    }

    [Fact]
    public void CuffPressureFollowsPpeakWithinMaxAndMinimum()
    {
        Load(true);
        // Starts ventilation, switches to PCV+ and opens the controls window.
        foreach (string c in new[] { "click StartVentilation", "click Button Main Top Modes", "wait 0.1", "click PCV+", "click ModesWindow/Confirm", "click Button Main Bottom Controls", "wait 0.1" })
            Commands.Run(c);
        Step("ControlsWindow/Controls/Pcontrol", "Minus", 5);
        Commands.Run("wait 20");
        // With Pcontrol five steps lower, the peak is about 15 mbar, but the cuff stays at 20, so
        // 20 acts as its floor.
        Assert.InRange(int.Parse(Read("CuffPressure/MDL_O_PMAX")), 14, 16);
        Assert.Equal("20", Read("CuffPressure/Value"));
        Step("ControlsWindow/Controls/Pcontrol", "Plus", 10);
        Commands.Run("wait 20");
        Assert.InRange(int.Parse(Read("CuffPressure/MDL_O_PMAX")), 25, 27);
        // Above that floor, the cuff pressure matches the measured peak exactly.
        Assert.Equal(Read("CuffPressure/MDL_O_PMAX"), Read("CuffPressure/Value"));
        // Lowering the cuff maximum to 22 must cap the cuff value at 22, below the peak of about
        // 26.
        Step("AlarmLimits/Cuff_Pressure_max", "Minus", 8);
        Commands.Run("wait 3");
        Assert.Equal("22", Read("AlarmLimits/Cuff_Pressure_max/Value"));
        Assert.Equal("22", Read("CuffPressure/Value"));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void BugReportZippedAndPosted(bool isC6)
    {
        // A fresh folder per run keeps the files this server receives apart from other runs; it is
        // deleted in finally.
        string folder = Path.Combine(Path.GetTempPath(), "reports-" + Guid.NewGuid().ToString("N"));
        string hosts = Environment.GetEnvironmentVariable("SIMULATOR_HOSTS");
        using (ReportServer server = ReportServer.Start(0, folder))
        {
            // The hosts setting is changed before the scene loads, and the old value is restored
            // afterwards so later tests reach their own hosts.
            Environment.SetEnvironmentVariable("SIMULATOR_HOSTS", server.HostsSetting);
            try
            {
                Load(isC6);
                Commands.Run("click OpenBugReport");
                Commands.Run("wait 1");
                // Opening the form pauses the simulation, and sending resumes it (x1, checked
                // below).
                Assert.Equal("x0", Read("TimeControls/TimeScaleText"));
                Commands.Run("set BugReport/Form/Email me@example.org");
                Commands.Run("set BugReport/Form/Actual No alarm sound");
                Commands.Run("click BugReport/Form/Send");
                // Waits up to 40 s for the thank-you panel, then one more second before checking
                // that it shows at alpha 1.
                for (int i = 0; i < 40 && !Commands.Find("BugReport/ThankYou").activeSelf; i++) Commands.Run("wait 1");
                Commands.Run("wait 1");
                Assert.Contains("ThankYou alpha=1", Commands.Run("show BugReport"));
                Assert.Equal("x1", Read("TimeControls/TimeScaleText"));
                Assert.Single(server.Received);
                Assert.Equal("[BUG REPORT]", server.LastFields["post_subject"]);
                using (ZipArchive zip = ZipFile.OpenRead(server.Received[0]))
                {
                    // Entry names are sorted ordinally, so the check doesn't depend on the order
                    // inside the archive.
                    Assert.Equal(new[] { "BugReport.csv", "monitoring1.png", "monitoring2.png", "monitoring3.png", "monitoring4.png", "screenshot.png" },
                        zip.Entries.Select(e => e.Name).OrderBy(n => n, StringComparer.Ordinal).ToArray());
                    // The CSV rows hold a field name and its value separated by a tab.
                    string csv = new StreamReader(zip.GetEntry("BugReport.csv").Open()).ReadToEnd();
                    Assert.Contains("User Email\tme@example.org", csv);
                    Assert.Contains("User Actual Behaviour\tNo alarm sound", csv);
                    Assert.Contains("Current Mode\t" + VentilatorLogic.Instance.activeModeName, csv);
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("SIMULATOR_HOSTS", hosts);
                Time.timeScale = 1f;
                Directory.Delete(folder, true);
            }
        }
    }

    [Fact]
    public void BugReportThatCannotBeSentShowsNoThankYou()
    {
        string folder = Path.Combine(Path.GetTempPath(), "reports-" + Guid.NewGuid().ToString("N"));
        string hosts = Environment.GetEnvironmentVariable("SIMULATOR_HOSTS");
        string unreachable;
        // The server is disposed at once, so its hosts setting names an address where nothing
        // answers and the send must fail.
        using (ReportServer server = ReportServer.Start(0, folder)) unreachable = server.HostsSetting;
        Environment.SetEnvironmentVariable("SIMULATOR_HOSTS", unreachable);
        try
        {
            Load(true);
            Commands.Run("click OpenBugReport");
            Commands.Run("wait 1");
            Commands.Run("set BugReport/Form/Email me@example.org");
            Commands.Run("click BugReport/Form/Send");
            Commands.Run("wait 1");
            // Waits up to 40 s for the loading indicator to go away after the failed send.
            for (int i = 0; i < 40 && Commands.Find("BugReport/Loading").activeSelf; i++) Commands.Run("wait 1");
            Commands.Run("wait 1");
            Assert.False(Commands.Find("BugReport/Loading").activeSelf);
            Assert.False(Commands.Find("BugReport/ThankYou").activeSelf);
            Assert.Equal("x1", Read("TimeControls/TimeScaleText"));
        }
        finally
        {
            Environment.SetEnvironmentVariable("SIMULATOR_HOSTS", hosts);
            Time.timeScale = 1f;
            Directory.Delete(folder, true);
        }
    }

    [Theory]
    [InlineData(true, "calarm_bell_C6.png")]
    [InlineData(false, "calarm_bell_C3.png")]
    public void BitmapsConvertedWithTheKeyColourTransparent(bool isC6, string keyed)
    {
        Load(isC6);
        string converted = Path.Combine(Application.dataPath, "Resources", "Converted");
        // Old PNGs are deleted first, so the count of 2 counts only this conversion's output.
        foreach (string f in Directory.GetFiles(converted, "*.png")) File.Delete(f);
        Commands.Run("click ConvertBitmaps");
        Assert.Equal(2, Directory.GetFiles(converted, "*.png").Length);
        // The 2×2 size is replaced by the size of each loaded image, which must be 8 pixels wide.
        var png = new Texture2D(2, 2);
        png.LoadImage(File.ReadAllBytes(Path.Combine(converted, keyed)));
        Assert.Equal(8, png.width);
        // In the chosen model's bitmap, the corner pixel has the key colour and turns transparent,
        // while pixel (3,3) stays opaque.
        Assert.Equal(0, ((Color32)png.GetPixel(0, 0)).a);
        Assert.Equal(255, ((Color32)png.GetPixel(3, 3)).a);
        string other = isC6 ? "calarm_bell_C3.png" : "calarm_bell_C6.png";
        png.LoadImage(File.ReadAllBytes(Path.Combine(converted, other)));
        // The other model's bitmap keeps its corner pixel opaque, so keying applies only to the
        // chosen model.
        Assert.Equal(255, ((Color32)png.GetPixel(0, 0)).a);
    }

    [Fact]
    public void ASettingMadeAgainInTheSameSecondIsLoggedAgain()
    {
        Load(true);
        foreach (string c in new[] { "click StartVentilation", "click Button Main Bottom Controls", "wait 0.1" })
            Commands.Run(c);
        Step("ControlsWindow/Controls/PEEP", "Plus", 2);
        Step("ControlsWindow/Controls/PEEP", "Minus", 2);
        Step("ControlsWindow/Controls/PEEP", "Plus", 2);
        string log = Commands.Run("show EventLog/Events");
        // PEEP goes 5 to 7, back to 5, then 7 again within about a second; splitting on the text
        // and subtracting one counts 2 entries, so the repeat is not merged.
        Assert.Equal(2, log.Split("PEEP 5 -> 7 mbar").Length - 1);
        Assert.Contains("PEEP 7 -> 5 mbar", log);
    }

    [Fact]
    public void FullEventLogKeepsTheLatestEvents()
    {
        Load(true);
        MonitorLogic monitor = VentilatorLogic.Instance.monitorLogic;
        // Fills the event log to its maximum with PV-tool events.
        for (int i = 0; i < MonitorLogic.LimitedList<DeviceEvent>.MAX_ITEM_COUNT; i++)
            monitor.AddDeviceEvent(new ToolStartedEvent(ToolsEvent.ID_PVTOOL_START));
        DeviceEvent before = monitor.AllEvents[monitor.AllEvents.Count - 1];
        // The two new events are added inside one begin/end update pair, and the log view is read
        // only after endUpdateDeviceEvents.
        monitor.beginUpdateDeviceEvents();
        monitor.AddDeviceEvent(new ToolStartedEvent(ToolsEvent.ID_INSPHOLD_START));
        monitor.AddDeviceEvent(new ToolStartedEvent(ToolsEvent.ID_EXPHOLD_START));
        monitor.endUpdateDeviceEvents();
        // The count stays at 200, so the two oldest entries are dropped. The last filler moves
        // from index 199 to 197, and Skip(197) gives it followed by the two new events.
        Assert.Equal(200, monitor.AllEvents.Count);
        Assert.Equal(new[] { ToolsEvent.ID_PVTOOL_START, ToolsEvent.ID_INSPHOLD_START, ToolsEvent.ID_EXPHOLD_START },
            monitor.AllEvents.Skip(197).Select(e => e.ID).ToArray());
        // Assert.Same checks that the same event object is kept, not an equal copy.
        Assert.Same(before, monitor.AllEvents[197]);
        Assert.Contains("Insp hold Started", Commands.Run("show EventLog/Events"));
    }

    [Fact]
    public void AnInverseRatioSetInStandbyIsAlarmedWhenVentilationStarts()
    {
        Load(true);
        Commands.Run("click Button Main Bottom Controls");
        Commands.Run("wait 0.2");
        Commands.Run("click ControlsWindow/Controls/TI");
        // TI is set to 3 in standby; the alarm may appear only once ventilation starts, within 5
        // s.
        Commands.Run("set ControlEditor/Slider 3");
        Commands.Run("wait 0.5");
        Commands.Run("click ControlEditor/Confirm");
        Commands.Run("click StartVentilation");
        Commands.Run("wait 5");
        Assert.Equal(Translated("LM_LanguageID_Alarm_IRV"), Read("AlarmBar/Text"));
    }
}
