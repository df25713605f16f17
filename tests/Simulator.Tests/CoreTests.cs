// The simulator core: VentilatorLogic ventilates the patient model, through scene 2 as the host builds it.
using UnityEngine.SceneManagement;
using VentBackend;
using Xunit;

public class CoreTests
{
    /// <summary>
    /// Registers the scenes for the chosen product (C6 when isC6 is true, else C3), loads scene 2
    /// and waits briefly before returning the singleton, so each test starts from a freshly built
    /// core.
    /// </summary>
    static VentilatorLogic Load(bool isC6)
    {
        Scenes.Register(isC6);
        SceneManager.LoadScene(2);
        Commands.Run("wait 0.1");
        return VentilatorLogic.Instance;
    }

    static float Measured(mdl_outNum_full_set id) { return VentilatorLogic.Instance.monitorLogic.GetMonitoredParamValue(id); }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void VentilationStartsFromStandbyAndReturnsToIt(bool isC6)
    {
        VentilatorLogic vl = Load(isC6);
        Commands.Run("wait 5");
        // A negative total rate is how the monitor reports that no breath has been measured.
        Assert.True(Measured(mdl_outNum_full_set.MDL_O_F_TOTAL) < 0, "no breath measured in standby");
        Commands.Run("click StartVentilation");
        Commands.Run("wait 20");
        Assert.Equal(RunMode.Running, vl.RunModeActive);
        Assert.Equal("APVsimv", vl.activeModeName);
        Assert.InRange(Measured(mdl_outNum_full_set.MDL_O_F_TOTAL), 5f, 40f);
        // The standby menu is hidden by alpha 0 while running and shown again by alpha 1 once in
        // standby.
        Assert.Equal(0f, Commands.Find("StandbyMenu").GetComponent<UnityEngine.CanvasGroup>().alpha);
        Commands.Run("click Standby");
        Assert.Equal(RunMode.Standby, vl.RunModeActive);
        Assert.Equal(1f, Commands.Find("StandbyMenu").GetComponent<UnityEngine.CanvasGroup>().alpha);
        // The tidal volume read at standby must be unchanged after 10 more seconds, so monitoring
        // holds still in standby.
        float vte = Measured(mdl_outNum_full_set.MDL_O_VT);
        Commands.Run("wait 10");
        Assert.Equal(vte, Measured(mdl_outNum_full_set.MDL_O_VT));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void GenderAndHeightGiveIbwAndItsDefaults(bool isC6)
    {
        ParameterLogic pl = Load(isC6).parameterLogic;
        // At 180 cm, gender 0 gives an IBW of 74–76 and gender 1 gives 70–72.
        pl.SetGender(0);
        pl.GetParam(ModeControlID.BODYHEIGHT_CM).ChangeValue(180f);
        float male = pl.GetParam(ModeControlID.IBW).GetCurrentValueFloat();
        Assert.InRange(male, 74f, 76f);
        pl.SetGender(1);
        float female = pl.GetParam(ModeControlID.IBW).GetCurrentValueFloat();
        Assert.InRange(female, 70f, 72f);
        pl.GetParam(ModeControlID.BODYHEIGHT_CM).ChangeValue(172f);
        // One click from 172 shows 174, a step of 2 cm; IBW must then equal calculateIBW(1, 174)
        // to two decimals, since gender 1 is still set.
        Commands.Run("click StandbyMenu/HeightPlus");
        Assert.Equal("174", Commands.Find("StandbyMenu/Height_cm/Value").GetComponent<UnityEngine.UI.Text>().text);
        Assert.Equal(VentilatorLogic.Instance.patientModel.calculateIBW(1, 174f), pl.GetParam(ModeControlID.IBW).GetCurrentValueFloat(), 2);
        float adultRate = pl.GetParam(ModeControlID.RATE_BPM).GetCurrentValueFloat();
        // Dropping to 110 cm lowers IBW, which must raise the default rate.
        pl.GetParam(ModeControlID.BODYHEIGHT_CM).ChangeValue(110f);
        Assert.True(pl.GetParam(ModeControlID.RATE_BPM).GetCurrentValueFloat() > adultRate, "the rate default follows the smaller IBW");
    }
}
