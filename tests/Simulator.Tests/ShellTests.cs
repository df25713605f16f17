// The start scene and the application shell, through the scenes as the host builds them.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class ShellTests
{
    const string VersionHost = "www.sim-vendor.example";

    /// <summary>
    /// timeScale is reset first because a test may leave the simulation paused. The seconds are
    /// formatted with the invariant culture, so the wait command gets for example "0.5" and never
    /// "0,5".
    /// </summary>
    static void Load(int scene, bool isC6 = true, float seconds = 4f)
    {
        Time.timeScale = 1f;
        Scenes.Register(isC6);
        SceneManager.LoadScene(scene);
        Commands.Run("wait " + seconds.ToString(CultureInfo.InvariantCulture));
    }

    static void FreshPrefs()
    {
        // Every test starts with empty player prefs, as on a first launch; the module initializer
        // has already pointed the prefs at a fresh folder for the run.
        PlayerPrefs.DeleteAll();
    }

    static string Text(string name) { return Commands.Find(name).GetComponent<Text>().text; }
    /// <summary>
    /// activeInHierarchy is false when a parent is hidden, unlike the activeSelf checks used
    /// elsewhere.
    /// </summary>
    static bool Active(string name) { return Commands.Find(name).activeInHierarchy; }

    [Fact]
    public void SplashGrowsThenTheExpiryCheckStopsTheStart()
    {
        FreshPrefs();
        // One second in, the splash scale must lie between 0.81 and 0.99, so it is still growing;
        // three seconds later it has reached 1 and the expiry window is up.
        Load(1, true, 1f);
        float scale = Commands.Find("SplashScreen").transform.localScale.x;
        Assert.InRange(scale, 0.81f, 0.99f);
        Assert.False(Active("ExpiryWindow"));
        Commands.Run("wait 3");
        Assert.Equal(1f, Commands.Find("SplashScreen").transform.localScale.x, 3);
        Assert.True(Active("ExpiryWindow"));
        // With fresh prefs the date in the message reads as "-".
        Assert.StartsWith("This version of the simulator expired on -.", Text("ExpiryWindow/Message"));
        Assert.Equal(1f, Commands.Find("SplashScreen").GetComponent<CanvasGroup>().alpha);
        Assert.Equal("Version 1.4.2", Text("StartMenu/VersionLabel"));
        // Confirm keeps the app in scene 1 with the expiry window still open, so the start does
        // not go on.
        Commands.Run("click Confirm");
        Commands.Run("wait 1");
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.True(Active("ExpiryWindow"));
    }

    [Fact]
    public void ConsentBoxesAreKeptAndRememberMeStartsUnticked()
    {
        FreshPrefs();
        Load(1);
        Image eula = Commands.Find("EULA").GetComponent<Image>();
        // An unticked EULA box is white with a red outline.
        Assert.Equal(Color.white, eula.color);
        Assert.Equal(Color.red, Commands.Find("EULA").GetComponent<Outline>().effectColor);
        Commands.Find("EULA").GetComponent<EULAAgreement>().Checked(true);
        // The Policy box is ticked and then unticked; only the last state is kept, so after the
        // reload PolicyAgreement is 0 and EULAAgreement is 1.
        Commands.Find("Policy").GetComponent<PolicyAgreement>().Checked(true);
        Commands.Find("Policy").GetComponent<PolicyAgreement>().Checked(false);
        Commands.Find("RememberMe").GetComponent<RememberMe>().Checked(true);
        // Remember-me is active during the session but inactive after the reload, unlike the two
        // consent boxes.
        Assert.True(RememberMe.IsRememberMeActive());
        Load(1);
        Assert.NotEqual(Color.white, Commands.Find("EULA").GetComponent<Image>().color);
        Assert.Equal(Color.white, Commands.Find("Policy").GetComponent<Image>().color);
        Assert.Equal(1, PlayerPrefs.GetInt("EULAAgreement"));
        Assert.Equal(0, PlayerPrefs.GetInt("PolicyAgreement"));
        Assert.False(RememberMe.IsRememberMeActive());
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void TheTrialWelcomesTheGuest(bool isC6)
    {
        FreshPrefs();
        Load(2, isC6, 1f);
        // The label must hold a whole number of days. Five more seconds later the welcome overlay
        // is gone, no expiry menu shows and time runs at normal speed.
        Assert.Matches(@"^Trial version: \d+ days left$", Text("TrialVersion"));
        Assert.Equal("Welcome, guest!", Text("WelcomeMessage"));
        Commands.Run("wait 5");
        Assert.False(Active("WelcomeOverlay"));
        Assert.False(Active("TrialExpiredMenu"));
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void AnExpiredTrialPausesTheSimulationAndTheLoginIsRefused()
    {
        FreshPrefs();
        try
        {
            Load(2, true, 1f);
            // Expiry is triggered by a message instead of a date, then the menu is given one
            // second to fade in.
            Commands.Run("send ApplicationManager TrialHasExpired");
            Commands.Run("wait 1");
            Assert.Equal(1f, Commands.Find("TrialExpiredMenu").GetComponent<CanvasGroup>().alpha);
            Assert.Equal(0f, Time.timeScale);
            // With time stopped, StartVentilation leaves the standby menu in place.
            Commands.Run("click StartVentilation");
            Commands.Run("wait 1");
            Assert.Equal(1f, Commands.Find("StandbyMenu").GetComponent<CanvasGroup>().alpha);
            Commands.Run("click LoginRedirect");
            Commands.Run("wait 1");
            Assert.Equal(1f, Commands.Find("MiniLoginMenu").GetComponent<CanvasGroup>().alpha);
            Assert.False(Active("TrialExpiredMenu"));
            Commands.Run("set UserName someone");
            Commands.Run("set Password secret");
            // The login is refused: the user name is cleared, the button is usable again, the
            // trial label stays and time stays paused.
            Commands.Run("click Login");
            Commands.Run("wait 0.1");
            Assert.Equal("", Commands.Find("UserName").GetComponent<InputField>().text);
            Assert.True(Commands.Find("Login").GetComponent<Button>().interactable);
            Assert.True(Active("TrialVersion"));
            Assert.Equal(0f, Time.timeScale);
        }
        finally
        {
            // Prefs and timeScale are reset even if an assertion fails, so the next test does not
            // start paused.
            FreshPrefs();
            Time.timeScale = 1f;
        }
    }

    [Fact]
    public void FeatureLocksFollowTheLevelEachFeatureNeeds()
    {
        FreshPrefs();
        Load(2, true, 0.5f);
        // The catalogue opens at this access level, while the compliance editor stays closed and a
        // message explains why.
        Commands.Run("click OpenScenarioCatalogue");
        Assert.True(Active("ScenarioCatalogueWindow"));
        Commands.Run("click OpenComplianceEditor");
        Assert.False(Active("ComplianceEditorWindow"));
        Assert.Equal("This function is not available in the simulator.", Text("UserMessage/Message/Text"));
        Assert.True(Active("UserMessage/Message"));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void StartupSettingsAreKeptAndScene2ShowsTheChosenUnits(bool isC6)
    {
        FreshPrefs();
        Load(1, isC6);
        // The codes are set on the start menu's component; ConfirmCodesForNextScene then loads
        // scene 2 within a second.
        SetStartupCodes codes = Commands.Find("StartMenu").GetComponent<SetStartupCodes>();
        codes.SetHeightCode("inches");
        codes.SetPressureCode("hPa");
        codes.SetCO2Code("kPa");
        codes.SetBreathTimingString("I_2_E");
        codes.SetAllowGraphics(1);
        codes.ConfirmCodesForNextScene();
        Commands.Run("wait 1");
        Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
        // The "inches" code is shown as "inch" in scene 2.
        Assert.Equal("inch", Text("Units/HeightUnit"));
        Assert.Equal("hPa", Text("Units/PressureUnit"));
        Assert.Equal("kPa", Text("Units/CO2Unit"));
        // ConfigButton returns to scene 1, where the chosen height button is disabled, centimetres
        // can still be picked and the graphics dropdown keeps value 1.
        Commands.Run("click ConfigButton");
        Commands.Run("wait 1");
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.False(Commands.Find("Height_inches").GetComponent<Button>().interactable);
        Assert.True(Commands.Find("Height_cm").GetComponent<Button>().interactable);
        Assert.Equal(1, Commands.Find("HighGraphicsDropdown").GetComponent<Dropdown>().value);
    }

    [Fact]
    public void TheChosenLanguageTranslatesEveryLabel()
    {
        FreshPrefs();
        Load(1, true, 1f);
        Assert.Equal("Height", Text("Height/Label"));
        // Index 1 of the language dropdown retranslates the labels at once, without a reload.
        Commands.Run("set LanguageDropdown 1");
        Assert.Equal("Größe", Text("Height/Label"));
        Assert.Equal("Zoll", Text("Height_inches/Text"));
        Assert.Equal("Bestätigen", Text("Confirm/Text"));
        Assert.Equal("Nein", Text("HighGraphicsDropdown/Label"));
        Commands.Find("StartMenu").GetComponent<SetStartupCodes>().SetHeightCode("inches");
        // The language survives loading scene 2 and also applies to lookups by key.
        Commands.Run("load 2");
        Commands.Run("wait 0.5");
        Assert.Equal("Willkommen, Gast!", Text("WelcomeMessage"));
        Assert.Equal("Zoll", Text("Units/HeightUnit"));
        Assert.Equal("COPD-Exazerbation", ApplicationManager.Instance.ReturnTranslationWithKey("scenario_copd"));
        // Switching back to index 0 in scene 2 restores the English labels there too.
        Commands.Run("set LanguageDropdown 0");
        Assert.Equal("inch", Text("Units/HeightUnit"));
        Assert.Equal("Settings", Text("ConfigButton/Text"));
    }

    [Fact]
    public void TheDebugChordShowsTheDebugObjectsAndThePerformanceOverlay()
    {
        FreshPrefs();
        Load(2, true, 0.5f);
        Assert.False(Active("DebugConsole"));
        // GUI.drawnTexts collects text drawn through GUI; when it is empty, no performance overlay
        // is showing.
        Assert.Empty(GUI.drawnTexts);
        // D alone does nothing; only the Ctrl+Shift+D chord toggles the debug objects.
        Commands.Run("key D");
        Assert.False(Active("DebugConsole"));
        Commands.Run("key LeftControl+LeftShift+D");
        Commands.Run("wait 1");
        Assert.True(Active("DebugConsole"));
        Assert.True(Active("DebugValues"));
        Assert.Contains("High Graphics: disabled", GUI.drawnTexts);
        Assert.Contains("Current Access Level: Regular", GUI.drawnTexts);
        // While the overlay shows, Q switches high graphics on and the overlay reflects it.
        Commands.Run("key Q");
        Assert.Contains("High Graphics: enabled", GUI.drawnTexts);
        Commands.Run("key LeftControl+LeftShift+D");
        Assert.False(Active("DebugConsole"));
        Assert.Empty(GUI.drawnTexts);
    }

    /// <summary>Runs frames until the condition holds, giving the local server real time to answer.</summary>
    static bool WaitFor(Func<bool> condition)
    {
        // The check runs at most 100 rounds of 0.2 simulated seconds, each followed by a 20 ms
        // real sleep, so the server gets at least two real seconds. The final call reports whether
        // the condition held, and callers assert on it.
        for (int i = 0; i < 100 && !condition(); i++)
        {
            Commands.Run("wait 0.2");
            System.Threading.Thread.Sleep(20);
        }
        return condition();
    }

    static void WithVersionServer(string version, Action<VersionServer> test)
    {
        // The server answers with this JSON from a temporary file.
        string file = Path.GetTempFileName();
        File.WriteAllText(file, "{\"version-number\": \"" + version + "\", \"download-link\": \"https://www.sim-vendor.example/download\"}");
        // The previous SIMULATOR_HOSTS value is saved so the finally block can restore it after
        // mapping the version host to the local server's port. The file is deleted and the server
        // disposed even if the test throws.
        string hosts = Environment.GetEnvironmentVariable("SIMULATOR_HOSTS");
        using (var server = new VersionServer(file))
        {
            Environment.SetEnvironmentVariable("SIMULATOR_HOSTS", VersionHost + "=127.0.0.1:" + server.Port);
            try { test(server); }
            finally { Environment.SetEnvironmentVariable("SIMULATOR_HOSTS", hosts); File.Delete(file); }
        }
    }

    [Fact]
    public void TheUpdateDialogShowsANewerVersionAndRemindLaterHoldsForSevenDays()
    {
        // Version 1.5.0 is newer than the app's 1.4.2, so an update is offered.
        WithVersionServer("1.5.0", server =>
        {
            FreshPrefs();
            Load(1, true, 1f);
            Assert.True(WaitFor(() => Commands.Find("UpdateDialog").activeSelf));
            Assert.Equal("Your version 1.4.2 is out of date. Version 1.5.0 is available.", Text("UpdateDialog/Content"));
            // RemindLater hides the dialog and leaves only the UpdateAvailable marker; on the next
            // start, within seven days, only the marker appears.
            Commands.Run("click RemindLater");
            Assert.False(Active("UpdateDialog"));
            Assert.True(Active("UpdateAvailable"));

            Load(1, true, 1f);
            Assert.True(WaitFor(() => Commands.Find("UpdateAvailable").activeSelf));
            Assert.False(Active("UpdateDialog"));
            // The marker reopens the dialog, and Update opens the download link, which is the last
            // URL in the list.
            Commands.Run("click UpdateAvailable");
            Assert.True(WaitFor(() => Commands.Find("UpdateDialog").activeSelf));
            Commands.Run("click Update");
            Assert.Equal("https://www.sim-vendor.example/download", Application.openedUrls[Application.openedUrls.Count - 1]);

            // RemindLater holds Unix seconds; setting it eight days back passes the seven-day
            // limit, so the dialog shows again.
            PlayerPrefs.SetString("RemindLater", DateTimeOffset.UtcNow.AddDays(-8).ToUnixTimeSeconds().ToString(CultureInfo.InvariantCulture));
            Load(1, true, 1f);
            Assert.True(WaitFor(() => Commands.Find("UpdateDialog").activeSelf));
        });
    }

    [Fact]
    public void NoUpdateIsOfferedWhenTheServerHasTheSameVersion()
    {
        WithVersionServer("1.4.2", server =>
        {
            FreshPrefs();
            Load(1, true, 1f);
            // The test waits until the versioning file has been served; with isC6 set, the request
            // path ends in the C6 Android file.
            Assert.True(WaitFor(() => server.FilesServed > 0));
            Assert.EndsWith("/C6/versioning-file-android.json", server.VersioningPath);
            // WaitFor cannot wait for something to stay hidden, so a real sleep and a one-second
            // wait give the response time to be handled before the dialog and marker are checked.
            System.Threading.Thread.Sleep(200);
            Commands.Run("wait 1");
            Assert.False(Active("UpdateDialog"));
            Assert.False(Active("UpdateAvailable"));
        });
    }

    [Fact]
    public void TheUpdateCheckFinishesWhenTheSimulationWasPaused()
    {
        WithVersionServer("1.5.0", server =>
        {
            FreshPrefs();
            Load(2, true, 1f);
            // With time paused, ConfigButton still starts an update check that completes.
            Commands.Run("click TimeControls/Pause");
            Commands.Run("wait 1");
            Assert.Equal(0f, Time.timeScale);
            Commands.Run("click ConfigButton");
            Assert.True(WaitFor(() => Commands.Find("UpdateDialog").activeSelf));
            Assert.Equal("Your version 1.4.2 is out of date. Version 1.5.0 is available.", Text("UpdateDialog/Content"));
            // timeScale is set back to 1 so later tests do not run paused.
            Time.timeScale = 1f;
        });
    }
}
