// Patient conditions and scenarios, through scene 2 as the host builds it.
using UnityEngine;
using UnityEngine.UI;
using VentBackend;
using Xunit;

public class PatientTests
{
    /// <summary>
    /// Registers the scenes for the given isC6 flag, loads build index 2 and lets one simulated
    /// second pass, so the scene's objects have started before a test reads or clicks them.
    /// </summary>
    static void Load(bool isC6)
    {
        Scenes.Register(isC6);
        UnityEngine.SceneManagement.SceneManager.LoadScene(2);
        Commands.Run("wait 1");
    }

    /// <summary>
    /// Finds the object at the path and returns the text of its Text component; the object must
    /// exist and carry a Text.
    /// </summary>
    static string Read(string path) { return Commands.Find(path).GetComponent<Text>().text; }
    /// <summary>
    /// Reads the setting from the patient model itself, so assertions on it check what the model
    /// holds rather than what a label shows.
    /// </summary>
    static float Setting(string key) { return VentilatorLogic.Instance.patientModel.GetCustomModeSettingFloat(key); }
    /// <summary>
    /// Returns what the monitor measures, which only follows a setting once the simulation has run
    /// for a while.
    /// </summary>
    static float Measured(mdl_outNum_full_set id) { return VentilatorLogic.Instance.monitorLogic.GetMonitoredParamValue(id); }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void ResistanceSetInStandbyAndSteppedWhileVentilating(bool isC6)
    {
        Load(isC6);
        // In standby a slider change takes effect at once: both the label and r_mech read 20 with
        // no wait.
        Commands.Run("set StandbyMenu/PatientSettings/Resistance/Slider 20");
        Assert.Equal("20", Read("StandbyMenu/PatientSettings/Resistance/Value"));
        Assert.Equal(20f, Setting("r_mech"));
        Commands.Run("click StartVentilation");
        Commands.Run("wait 15");
        // The inspiratory resistance measured at 20 is the baseline that the later check compares
        // against.
        float rAt20 = Measured(mdl_outNum_full_set.MDL_O_R_INSP);
        // Each Plus raises the target shown as VirtualValue by 5, so 20 + 5 + 5 = 30.
        Commands.Run("click PatientTab/PatientSettings/Resistance/Plus");
        Commands.Run("click PatientTab/PatientSettings/Resistance/Plus");
        Assert.Equal("30", Read("PatientTab/PatientSettings/Resistance/VirtualValue"));
        // While ventilating, the model moves toward the target gradually: after five seconds
        // r_mech has reached only 25, halfway from 20 to 30.
        Commands.Run("wait 5");
        Assert.Equal(25f, Setting("r_mech"));
        Commands.Run("wait 15");
        Assert.Equal("30", Read("PatientTab/PatientSettings/Resistance/Value"));
        // The measured value must rise by more than 5 above the baseline, not merely change.
        Assert.True(Measured(mdl_outNum_full_set.MDL_O_R_INSP) > rAt20 + 5, "measured resistance follows");
        // A slider change made while ventilating also goes through the gradual approach, hence the
        // twenty seconds before 40 is checked.
        Commands.Run("set PatientTab/PatientSettings/Resistance/Slider 40");
        Commands.Run("wait 20");
        Assert.Equal("40", Read("PatientTab/PatientSettings/Resistance/Value"));
        // two steps up and one down ask for one step above the current value
        Commands.Run("click PatientTab/PatientSettings/Resistance/Plus");
        Commands.Run("click PatientTab/PatientSettings/Resistance/Plus");
        Commands.Run("click PatientTab/PatientSettings/Resistance/Minus");
        // With the value settled at 40, the target becomes 40 + 5 + 5 − 5 = 45.
        Assert.Equal("45", Read("PatientTab/PatientSettings/Resistance/VirtualValue"));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void ComplianceSteppedByPercentWithinLimits(bool isC6)
    {
        Load(isC6);
        Commands.Run("click StartVentilation");
        Commands.Run("wait 15");
        // Static compliance measured before any change is the baseline for the final check.
        float cstat = Measured(mdl_outNum_full_set.Cstat);
        // Twelve steps down go past the limit, and the editor stops at −50%, which asks for a
        // factor of 0.5.
        for (int i = 0; i < 12; i++)
            Commands.Run("click PatientTab/PatientSettings/ComplianceEditor/Minus");
        Assert.Equal("-50%", Read("PatientTab/PatientSettings/ComplianceEditor/VirtualValue"));
        // Forty seconds let the change finish before frc_mod is compared with 0.5 to three decimal
        // places.
        Commands.Run("wait 40");
        Assert.Equal(0.5f, Setting("frc_mod"), 3);
        // from 0.5 the factor may fall only to 0.3: -40%
        Assert.Equal("-40%", Read("PatientTab/PatientSettings/ComplianceEditor/Min"));
        // The measured Cstat must fall below 70% of the baseline, a clear drop.
        Assert.True(Measured(mdl_outNum_full_set.Cstat) < cstat * 0.7f, "measured Cstat follows");
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void EffortAndActivityFollowAndMessageInControlledMode(bool isC6)
    {
        Load(isC6);
        // In standby, pt_motiv takes the Effort slider value at once.
        Commands.Run("set StandbyMenu/PatientSettings/Effort/Slider 4");
        Assert.Equal(4f, Setting("pt_motiv"));
        Commands.Run("set StandbyMenu/PatientSettings/Effort/Slider 0");
        // Effort 0 is shown as Passive.
        Assert.Equal("Passive", Read("StandbyMenu/PatientSettings/Effort/Passive"));

        // The mode is set through the parameter logic before the start, so the later switch to
        // Active happens in (S)CMV.
        VentilatorLogic.Instance.parameterLogic.SetActiveVentilationMode("(S)CMV");
        Commands.Run("click StartVentilation");
        Commands.Run("wait 5");
        Commands.Run("click PatientTab/PatientSettings/Activity/Active");
        // In this mode the message appears, yet the switch is still carried out: the status reads
        // Active.
        Assert.Equal("Spontaneous breathing is not supported in this mode.", Read("UserMessage/Message/Text"));
        Assert.Equal("Active", Read("PatientTab/PatientSettings/Activity/Status"));
        // pt_motiv is 1 right after the switch and only reaches 5 after 25 seconds.
        Assert.Equal(1f, Setting("pt_motiv"));
        Commands.Run("wait 25");
        Assert.Equal(5f, Setting("pt_motiv"));
        // Once that rise has finished, the loading blocker over the Activity control is hidden
        // again.
        Assert.False(Commands.Find("PatientTab/PatientSettings/Activity/LoadingBlocker").activeSelf);
        // The patient counts as breathing if either monitored value is above zero.
        Assert.True(Measured(mdl_outNum_full_set.MDL_O_F_SPONT) > 0f || Measured(mdl_outNum_full_set.MDL_O_P01) > 0f, "the patient breathes");
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void ScenarioChosenChaptersMovedAndPlayerControlled(bool isC6)
    {
        Load(isC6);
        // The show command returns a text listing, which the test searches.
        Assert.Contains("Default patient", Commands.Run("show ScenarioList"));
        Commands.Run("click DefaultScenario");
        // The button of the active scenario is not interactable; choosing another scenario enables
        // it again, as checked further down.
        Assert.False(Commands.Find("ScenarioButtons/ScenarioButton1").GetComponent<Button>().interactable);
        Assert.Equal("Female", Commands.Find("PatientGender").GetComponent<Image>().sprite.name);
        Commands.Run("send ScenarioGUI SetScenarioIndex 1");
        Assert.Contains("Chapter 2", Commands.Run("show ChapterList"));
        // The scenario is chosen here by a message instead of a click; its first chapter sets
        // frc_mod to 0.55.
        Assert.Equal(0.55f, Setting("frc_mod"), 3);

        // With progression toggled, NextChapter applies the next chapter's frc_mod of 0.35 and
        // shows "Chapter: 1/2" within 0.2 seconds; PreviousChapter brings the index back to 0.
        Commands.Run("click ToggleProgression");
        Commands.Run("click NextChapter");
        Commands.Run("wait 0.2");
        Assert.Equal("Chapter: 1/2", Read("UserMessage/Message/Text"));
        Assert.Equal(0.35f, Setting("frc_mod"), 3);
        Commands.Run("click PreviousChapter");
        Assert.Equal(0, VentilatorLogic.Instance.patientModel.getCurrentChapter());

        // Scenario 2 frees button 1 and changes the patient shown to male with Active status.
        Commands.Run("click ScenarioButtons/ScenarioButton2");
        Assert.True(Commands.Find("ScenarioButtons/ScenarioButton1").GetComponent<Button>().interactable);
        Assert.Equal("Male", Commands.Find("PatientGender").GetComponent<Image>().sprite.name);
        Assert.Equal("Active", Read("StandbyMenu/PatientSettings/Activity/Status"));
        // A chapter chosen while running is reset by Stop: the chapter goes back to 0 and r_mech
        // to 22.
        Commands.Run("click PlayRunStop/Run");
        Commands.Run("send ScenarioGUI SetChapterIndex 1");
        Commands.Run("click PlayRunStop/Stop");
        Assert.Equal(0, VentilatorLogic.Instance.patientModel.getCurrentChapter());
        Assert.Equal(22f, Setting("r_mech"));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void CatalogueRowsDescribePlayAndFold(bool isC6)
    {
        Load(isC6);
        // The catalogue content is read as a listing; the Scenario3 row shows no Download and no
        // Test control.
        string rows = Commands.Run("show ScenarioCatalogue/Content");
        Assert.Contains("Header_Available", rows);
        Assert.Contains("Title text=\"Weaning\"", rows);
        Assert.False(Commands.Find("ScenarioCatalogue/Content/Scenario3/Download").activeSelf);
        Assert.False(Commands.Find("ScenarioCatalogue/Content/Scenario3/Test").activeSelf);

        // Clicking a row's description fills the shared description panel with that scenario's
        // title and text.
        Commands.Run("click ScenarioCatalogue/Content/Scenario3/Description");
        Assert.Equal("Weaning", Read("ScenarioCatalogue/Description/Title"));
        Assert.NotEmpty(Read("ScenarioCatalogue/Description/Text"));
        // Play from the catalogue makes scenario 3 current and disables its quick-select button.
        Commands.Run("click ScenarioCatalogue/Content/Scenario3/Play");
        Assert.Equal(3, VentilatorLogic.Instance.patientModel.getCurrentScenario());
        Assert.False(Commands.Find("ScenarioButtons/ScenarioButton3").GetComponent<Button>().interactable);

        // The section header folds and unfolds its rows: the first click hides Scenario3 and the
        // second shows it again.
        Commands.Run("click ScenarioCatalogue/Content/Header_Available");
        Assert.False(Commands.Find("ScenarioCatalogue/Content/Scenario3").activeSelf);
        Commands.Run("click ScenarioCatalogue/Content/Header_Available");
        Assert.True(Commands.Find("ScenarioCatalogue/Content/Scenario3").activeSelf);
    }
}
