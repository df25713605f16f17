/*
 * Each test calls Ventilate to start a fresh scene 2 in ventilation, then drives the UI only
 * through Commands strings (click, set, send, wait) and reads back component state. Ventilate
 * registers the scene variant, loads the scene, presses StartVentilation and waits the given time
 * before returning the scene's CurveManager. Commands.Find fetches objects whose texts, flags and
 * transforms are asserted, while Player.Find with false checks whether a display exists after
 * layout or mode changes. Fact tests use the variant selected by true; Theory tests repeat on both
 * variants.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Waveforms, loops, trends, the ASV graph and the layout in scene 2, as the host builds it.
/// </summary>
public class LayoutTests
{
    static CurveManager Ventilate(bool isC6, float seconds)
    {
        Scenes.Register(isC6);
        SceneManager.LoadScene(2);
        Commands.Run("wait 0.5");
        Commands.Run("click StartVentilation");
        // Invariant culture keeps fractional waits such as 0.5 written with a dot, whatever the
        // machine's locale.
        Commands.Run("wait " + seconds.ToString(System.Globalization.CultureInfo.InvariantCulture));
        return Object.FindObjectOfType<CurveManager>();
    }

    static string[] Texts(string name, string label)
    {
        // Gathers every child Text of the named object whose own name equals label, so a count of
        // matches can also be asserted.
        return Commands.Find(name).GetComponentsInChildren<Text>().Where(t => t.name == label).Select(t => t.text).ToArray();
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void WaveformsFollowTheBreathsAndTheSweepTime(bool isC6)
    {
        CurveManager curves = Ventilate(isC6, 6);
        CurveBuffer paw = curves.GetCurveBuffer("Paw"), volume = curves.GetCurveBuffer("Volume");
        // Only the first availableSamples entries of bufferValues hold samples; the rest are left
        // out of the min and max.
        float[] pawSeen = paw.bufferValues.Take(paw.availableSamples).ToArray();
        Assert.True(pawSeen.Max() - pawSeen.Min() > 5f, "pressure swings with the breaths");
        Assert.True(volume.bufferValues.Take(volume.availableSamples).Max() > 100f, "volume rises each breath");
        // Exactly one child Text named Name is expected, showing Paw.
        Assert.Equal(new[] { "Paw" }, Texts("Curve Display Paw", "Name"));

        Commands.Run("set CurveTiming 1");
        Commands.Run("wait 1");
        // Curve timing 1 gives a 22 s sweep with a last x label of "20" on the C6 variant, and a
        // 14 s sweep labelled "14" on the other.
        Assert.Equal(isC6 ? 22f : 14f, paw.TimeScale);
        Assert.Equal(isC6 ? "20" : "14", Texts("Curve Display Paw", "LabelX").Last());
        // Restarted at the change: one second of a 22 s (14 s) sweep
        Assert.InRange(paw.currentSamplePosition, 1024 / (isC6 ? 22 : 14) - 5, 1024 / (isC6 ? 22 : 14) + 5);

        // The trend cursor freezes the waveforms, going back to live restarts them
        Commands.Run("send TrendCursor ActivateCursor");
        int frozenAt = paw.currentSamplePosition;
        Commands.Run("wait 1");
        Assert.Equal(frozenAt, paw.currentSamplePosition);
        Commands.Run("send TrendCursor SetLive");
        Commands.Run("wait 1");
        // After going live the position restarts, so one second later it lies between 30 and the
        // same upper bound as above (51 or 78).
        Assert.InRange(paw.currentSamplePosition, 30, 1024 / (isC6 ? 22 : 14) + 5);
    }

    [Fact]
    public void LoopIsSampledEachBreathAndAReferenceIsKept()
    {
        CurveManager curves = Ventilate(true, 1);
        // Field 7 is chosen before Loop_PV, so the pressure–volume loop is placed in that field.
        Commands.Run("click Field 7");
        Commands.Run("click Loop_PV");
        Commands.Run("wait 8");
        LoopsDisplay loop = Object.FindObjectOfType<LoopsDisplay>();
        Assert.Equal("Volume", loop.MyVerticalCurveBuffer.DisplayName);
        Assert.Equal("Paw", loop.MyHorizontalCurveBuffer.DisplayName);
        Assert.True(loop.MyVerticalCurveBuffer.bufferValues.Count > 0, "points of the current breath");
        // Each loop point pairs one Volume sample with one Paw sample, so both buffers must hold
        // the same count.
        Assert.Equal(loop.MyVerticalCurveBuffer.bufferValues.Count, loop.MyHorizontalCurveBuffer.bufferValues.Count);
        Assert.True(Commands.Find("RightPanel_VolumePaw").activeSelf);

        // Saving the loop and waiting a further 8 s must leave a stored reference on the
        // CurveManager whose volume peaks above 100, that is, a whole breath.
        Commands.Run("click LoopSaveButton");
        Commands.Run("wait 8");
        Assert.NotNull(curves.ref_storedVERBuffer);
        Assert.True(loop.HasStoredBuffer());
        Assert.True(loop.MyVerticalCurveBuffer.storedBufferValues.Max() > 100f, "the reference loop holds a whole breath");
        Assert.True(Commands.Find("LoopDate").activeInHierarchy);
    }

    [Fact]
    public void TrendShowsTheMonitoredValueOverTheTimeRange()
    {
        Ventilate(true, 1);
        Commands.Run("click Dynamic Lung");
        Commands.Run("click Tab_Trends");
        Commands.Run("click Trend_VT");
        Commands.Run("wait 70");
        TrendUI trend = Object.FindObjectOfType<TrendUI>();
        // Exactly one VT series is plotted.
        Assert.Single(trend.valueDataPoints);
        Assert.True(trend.valueDataPoints[0].Count >= 22, "one point a second since the first trend value");
        float vt = VentilatorLogic.Instance.monitorLogic.GetMonitoredParam("MDL_O_VT").GetValue();
        // The newest point must lie within 50% either side of the currently monitored VT.
        Assert.InRange(trend.valueDataPoints[0].Last(), 0.5f * vt, 1.5f * vt);
        Assert.StartsWith("VT : ", trend.GetComponentsInChildren<Text>().First(t => t.name == "Name").text);
        // The x labels count minutes back: the default range ends at -60, and 6 h, 6 × 3600 s,
        // ends at -360.
        Assert.Equal("-60", trend.GetComponentsInChildren<Text>().Where(t => t.name == "LabelX").Select(t => t.text).Last());

        Commands.Run("click TrendTime_6h");
        Assert.Equal(6 * 3600f, trend.timeRange);
        Assert.Equal("-360", trend.GetComponentsInChildren<Text>().Where(t => t.name == "LabelX").Select(t => t.text).Last());
    }

    [Fact]
    public void TrendCursorShowsTheEarlierValueAndLiveTheLatest()
    {
        Ventilate(true, 1);
        foreach (string c in new[] { "click Dynamic Lung", "click Tab_Trends", "click Trend_VT", "wait 70", "click Button Main Bottom Controls", "wait 0.1",
            "click ControlsWindow/Controls/VT", "set ControlEditor/Slider 250", "wait 0.1", "click ControlEditor/Confirm", "wait 40" })
            Commands.Run(c);
        Text name = Object.FindObjectOfType<TrendUI>().GetComponentsInChildren<Text>().First(t => t.name == "Name");
        // Reads the trend's Name text after the "VT : " prefix as an integer; any other text makes
        // int.Parse throw and fails the test.
        int VT() { return int.Parse(name.text.Substring("VT : ".Length)); }
        // VT was confirmed at 250 after 70 s of the earlier setting, so the live value drops into
        // 150–400 while the earlier trend value, shown after CursorBack, is 450–900.
        Assert.InRange(VT(), 150, 400);
        Commands.Run("click TrendCursor/CursorBack");
        Assert.InRange(VT(), 450, 900);
        Commands.Run("click TrendCursor/CursorLive");
        Assert.InRange(VT(), 150, 400);
    }

    [Fact]
    public void TrendsAfterPcuffOpenTheirOwnValue()
    {
        Ventilate(true, 1);
        Commands.Run("click Dynamic Lung");
        Commands.Run("click Tab_Trends");
        Commands.Run("click Trend_ExpMinVol");
        TrendUI trend = Object.FindObjectOfType<TrendUI>();
        // The expiratory minute volume trend must be bound to MDL_O_V_EXP_MIN as its first
        // parameter.
        Assert.Equal("MDL_O_V_EXP_MIN", trend.m_trend.getParameters()[0].UnityID);
    }

    [Fact]
    public void TrendReplacedByACurveStaysAwayAfterSwitchingLayouts()
    {
        Ventilate(true, 1);
        // The VT trend opened in field 7 is replaced there by the Volume curve, then layout 0 and
        // back to layout 1 must rebuild the curve and not the replaced trend.
        foreach (string c in new[] { "click Field 7", "click Trend_VT", "click Trend Object: MDL_O_VT", "click Tab_Waveforms", "click Curve_Volume",
            "click Layout_0", "wait 1", "click Layout_1", "wait 1" })
            Commands.Run(c);
        Assert.NotNull(Player.Find("Curve Display Volume", false));
        Assert.Null(Player.Find("Trend Object", false));
    }

    [Fact]
    public void AsvGraphFollowsTheMeasuredBreaths()
    {
        Ventilate(true, 1);
        VentilatorLogic.Instance.parameterLogic.SetActiveVentilationMode(VentBackend.VentModeID.ASV);
        Commands.Run("click Vent Status");
        Commands.Run("click Tab_Graphics");
        Commands.Run("click Graphic_ASV");
        Commands.Run("wait 20");
        ASVGraph graph = Object.FindObjectOfType<ASVGraph>();
        Assert.NotNull(graph);
        IASVStatus asv = VentilatorLogic.Instance.monitorLogic;
        // The graph shows the target rate and volume truncated by the int cast, so a target of
        // 14.7 is expected as "14".
        Assert.Equal(((int)asv.getTargetRate()).ToString(), graph.TargetHorizText.text);
        Assert.Equal(((int)asv.getTargetVolume()).ToString(), graph.TargetVertText.text);
        Assert.Equal(asv.getVolumeAxisMaxString(), graph.HeightVTString.text);
        Assert.True(asv.getActualRate() > 0 && asv.getActualVolume() > 0);
        Assert.True(graph.lineRend.positionCount > 1, "the minute-volume curve");
        // The upper protection limit must sit above the lower one.
        Assert.True(graph.y2_limits > graph.y1_limits, "the protection limits");
    }

    [Fact]
    public void LeavingAsvBringsBackTheLoopTheAsvGraphReplaced()
    {
        Ventilate(true, 1);
        Commands.Run("click Field 7");
        Commands.Run("click Loop_PV");
        VentilatorLogic.Instance.parameterLogic.SetActiveVentilationMode(VentBackend.VentModeID.ASV);
        // The ASV graph is placed in the field that held the Paw–Volume loop.
        Commands.Run("click Loop Display Paw Volume");
        Commands.Run("click Tab_Graphics");
        Commands.Run("click Graphic_ASV");
        Commands.Run("wait 1");
        Assert.Null(Player.Find("Loop Display Paw Volume", false));
        VentilatorLogic.Instance.parameterLogic.SetActiveVentilationMode(VentBackend.VentModeID.PCMV);
        Commands.Run("wait 1");
        // Returning to PCMV must remove the ASV graph and restore the loop it replaced.
        Assert.Null(Player.Find("ASV Graph", false));
        Assert.NotNull(Player.Find("Loop Display Paw Volume", false));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void LayoutIsKeptWhenSwitchingAwayAndBack(bool isC6)
    {
        Ventilate(isC6, 1);
        Commands.Run("click Field 7");
        Commands.Run("click Loop_FV");
        Assert.NotNull(Player.Find("Loop Display Volume Flow", false));
        Commands.Run("click Layout_0");
        Commands.Run("wait 1");
        Assert.Null(Player.Find("Loop Display Volume Flow", false));
        // Layout 0 shows its own box and drops the Volume–Flow loop; returning to layout 1 must
        // bring back both that loop and the Paw curve.
        Assert.True(Commands.Find("LayoutBox_0").activeSelf);
        Commands.Run("click Layout_1");
        Commands.Run("wait 1");
        Assert.NotNull(Player.Find("Loop Display Volume Flow", false));
        Assert.NotNull(Player.Find("Curve Display Paw", false));
    }

    [Fact]
    public void CameraMovesToTheNamedPosition()
    {
        Ventilate(false, 0.5f);
        CameraController cam = Object.FindObjectOfType<CameraController>();
        Commands.Run("click Camera_Ventilator");
        Commands.Run("wait 0.5");
        // Half a second after the click the camera is still moving and the Ventilator button is
        // disabled.
        Assert.True(cam.Moving);
        Assert.False(Commands.Find("Camera_Ventilator").GetComponent<Button>().interactable);
        Commands.Run("wait 1");
        Assert.Equal("Ventilator", cam.currentPosition);
        // After another second the camera sits exactly at the Frame_Ventilator position and the
        // Room button is enabled again.
        Assert.Equal(Commands.Find("Frame_Ventilator").transform.position, cam.transform.position);
        Assert.True(Commands.Find("Camera_Room").GetComponent<Button>().interactable);
    }
}
