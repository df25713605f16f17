// Scene 1, the start scene (splash, expiry check, startup settings, consent boxes, version and update
// check), and the application shell of scene 2 (trial and sign-in, welcome, languages, units, debug
// mode, feature locks, clock, config button), with their inspector values.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Colour that ShellCheckbox passes as col_selected to every consent and remember-me box it
    /// builds.
    /// </summary>
    static readonly Color ShellSelected = new Color(0.2f, 0.6f, 1f);

    /// <summary>Scene 1: the objects of the start scene, under its canvas.</summary>
    static void BuildStartScene()
    {
        // The services come before any label, so the translation table and LangScript are in the
        // scene when the TranslateRefHolders below are added; ShellServices skips each service
        // that already exists.
        ShellServices();
        // The start scene's first canvas is reused when one exists, otherwise one is created, and
        // every start-scene object is placed under it.
        Transform canvas = (Object.FindObjectOfType<Canvas>() ?? Add<Canvas>("Canvas")).transform;

        // The settings menu, under the splash screen and the expiry menu
        SetStartupCodes codes = Add<SetStartupCodes>("StartMenu", canvas);
        // Every row, label and button of the settings menu is parented to this transform, so
        // hiding the menu hides all of them.
        Transform menu = codes.transform;

        Dropdown languages = ShellLanguageChoice(menu);
        // The codes component receives the caption Text rather than the index i, so it reads the
        // chosen language code (enGB or deDE) from the caption.
        languages.onValueChanged.AddListener(i => codes.SetLanguageCodeWithText(languages.captionText));

        ShellLabel("UnitsLabel", menu, "startup_units_h");
        // Each ShellRadio row ties a player-setting key (cmCode here) to the strings that the
        // setter receives; these strings also name the buttons and serve as their fallback text,
        // while the ids translate that text.
        ShellRadio("Height", menu, "cmCode", "startup_height_h", codes.SetHeightCode,
            new[] { "cm", "inches" }, new[] { "LM_LanguageID_Label_PtUnitscm", "LM_LanguageID_Label_PtUnitinch" });
        // The buttons for "I_2_E" and "Peak_flow" show "I 2 E" and "Peak flow" until translated,
        // because ShellRadio swaps underscores for spaces in the text; SetBreathTimingString still
        // receives the underscored string.
        ShellRadio("Timing", menu, "TICode", "startup_timing_h", codes.SetBreathTimingString,
            new[] { "TI", "I_2_E", "Peak_flow" }, new[] { "LM_LanguageID_Label_PtCapTinsp", "LM_LanguageID_Label_PtCapIE", "LM_LanguageID_Label_PtCapPeakFlow" });
        ShellRadio("Pressure", menu, "pressure", "startup_pressure_h", codes.SetPressureCode,
            new[] { "cmH2O", "hPa", "mbar" },
            new[] { "LM_LanguageID_Label_PtUnitPressurecmH20", "LM_LanguageID_Label_PtUnitPressurehPa", "LM_LanguageID_Label_PtUnitPressurembar" });
        // The CO2 row uses the same pattern: key CO2, three units, one translation id per unit.
        ShellRadio("CO2", menu, "CO2", "startup_co2_h", codes.SetCO2Code,
            new[] { "mmHg", "Torr", "kPa" }, new[] { "LM_LanguageID_Label_PtUnitmmHg", "LM_LanguageID_Label_PtUnitTorr", "LM_LanguageID_Label_PtUnitkPa" });

        ShellLabel("GraphicsLabel", menu, "startup_graphics_h");
        // Option 0 is "No" and option 1 is "Yes", so SetAllowGraphics receives 1 when high-quality
        // graphics are chosen.
        Dropdown graphics = ShellDropdown("HighGraphicsDropdown", menu, "No", "Yes");
        graphics.onValueChanged.AddListener(codes.SetAllowGraphics);
        // Besides the listener, the codes component is also given the dropdown itself under
        // dd_allowHighQuality.
        codes.Set("dd_allowHighQuality", graphics);

        // The last argument adds an outline only to the two consent boxes; the remember-me box
        // gets none.
        ShellCheckbox<EULAAgreement>("EULA", menu, "startup_eula_h", true);
        PolicyAgreement policy = ShellCheckbox<PolicyAgreement>("Policy", menu, "startup_policy_h", true);
        // The privacy-policy button calls OpenPolicy on the PolicyAgreement returned just above,
        // so it has to be built after that box.
        ShellTranslate(AddButton("PrivacyPolicy", menu, policy.OpenPolicy).GetComponentInChildren<Text>(true), "startup_privacypolicy_btn");
        ShellCheckbox<RememberMe>("RememberMe", menu, "startup_rememberme_h", false);

        Button confirm = AddButton("Confirm", menu, codes.ConfirmCodesForNextScene);
        ShellTranslate(confirm.GetComponentInChildren<Text>(true), "startup_confirm_btn");
        // The loading label starts hidden; codes receives it, together with the confirm button,
        // under go_loading and btn_confirm.
        GameObject loading = ShellLabel("Loading", menu, "startup_loading_h").gameObject;
        loading.SetActive(false);
        codes.Set("btn_confirm", confirm).Set("go_loading", loading);
        ShellVersion(menu);

        // The splash screen grows over the menu; the expiry menu covers everything when the check fails.
        CanvasGroup splash = Add<CanvasGroup>("SplashScreen", canvas);
        // The Image gives the splash something to draw once it is stretched over the canvas.
        splash.gameObject.AddComponent<Image>();
        ShellStretch(splash.transform);
        // The splash starts at 80 % of the canvas size; Startup below is given Vector3.one as
        // v3TargetSize, the scale it grows to.
        splash.transform.localScale = new Vector3(0.8f, 0.8f, 1f);

        ExpiryMenu expiry = Add<ExpiryMenu>("ExpiryMenu", canvas);
        GameObject expiryWindow = Add("ExpiryWindow", expiry.transform);
        expiryWindow.AddComponent<Image>();
        // The expiry menu and its window are both stretched to full size, and the window has an
        // Image, so once shown it takes the clicks on everything beneath it.
        ShellStretch(expiry.transform);
        ShellStretch(expiryWindow.transform);
        expiry.Set("go_expiryMenu", expiryWindow).Set("txt_expiryMessage", Add<Text>("Message", expiryWindow.transform));

        // The update check: the dialog, and the notice that stays after "remind me later"
        UpdateMenu update = Add<UpdateMenu>("UpdateMenu", canvas);
        GameObject dialog = Add("UpdateDialog", update.transform);
        Text content = Add<Text>("Content", dialog.transform);
        // Update and RemindLater are created without an action; UpdateMenu receives both buttons
        // by name in the Set chain below.
        Button updateButton = AddButton("Update", dialog.transform, null);
        ShellTranslate(updateButton.GetComponentInChildren<Text>(true), "startup_update_btn");
        Button remindLater = AddButton("RemindLater", dialog.transform, null);
        ShellTranslate(remindLater.GetComponentInChildren<Text>(true), "startup_remindlater_btn");
        // The dialog, the available notice and the loading object all start hidden, so nothing of
        // the update check shows until UpdateMenu activates it.
        dialog.SetActive(false);
        // The notice that remains after "remind me later" is itself a button that starts the check
        // again through ForceUpdateCheck.
        Button available = AddButton("UpdateAvailable", update.transform, update.ForceUpdateCheck);
        ShellTranslate(available.GetComponentInChildren<Text>(true), "startup_updateavailable_h");
        available.gameObject.SetActive(false);
        GameObject updateLoading = Add("UpdateLoading", update.transform);
        updateLoading.SetActive(false);
        update.Set("go_menu", dialog).Set("go_updateAvailable", available.gameObject).Set("go_loading", updateLoading)
            .Set("txt_content", content).Set("btn_update", updateButton).Set("btn_remindLater", remindLater)
            .Set("f_timeOutOnCheck", 30f);

        // Startup is placed at the scene root, not under the canvas, and is given the expiry menu,
        // the splash group, a wait time of 3 and the splash target size.
        Add<Startup>("Startup").Set("ref_expiryMenu", expiry).Set("cgr_splashScreen", splash)
            .Set("waitTime", 3f).Set("v3TargetSize", Vector3.one);
    }

    /// <summary>Scene 2: the application shell, under the canvas.</summary>
    static void BuildShell(Transform canvas)
    {
        ShellServices();
        // An ApplicationManager that is already in the scene is reused, and only its values are
        // assigned, so no second instance is created.
        ApplicationManager app = Object.FindObjectOfType<ApplicationManager>() ?? Add<ApplicationManager>("ApplicationManager");
        app.isC6 = IsC6;
        app.keys = Resources.Load<TextAsset>("Translations/keys");
        app.enDefault = Resources.Load<TextAsset>("Translations/enDefault");
        // Only the deDE table is listed as a non-machine language; keys and enDefault are loaded
        // separately.
        app.LanguagesNonMachine = new List<TextAsset> { Resources.Load<TextAsset>("Translations/deDE") };
        // The debug chord is LeftControl together with LeftShift.
        app.Set("list_debugModeKeys", new List<KeyCode> { KeyCode.LeftControl, KeyCode.LeftShift });

        // Debug mode: the console and the patient model's debug values, shown by the key chord
        GameObject console = Add("DebugConsole", canvas);
        console.AddComponent<LangFixTest>();
        Add<Text>("Text", console.transform).text = "Debug mode";
        // The debug object list is replaced here and starts with the console.
        app.list_debugObjects = new List<GameObject> { console };
        Transform debugValues = canvas.Find("DebugValues");
        // Transform.Find searches only the canvas's direct children, so DebugValues is added only
        // when a child with exactly that name is there.
        if (debugValues != null) app.list_debugObjects.Add(debugValues.gameObject);
        Add<PerformanceSetter>("PerformanceSetter");

        // The monitoring windows that the bug report shows
        GameObject monitoring = Add("MonitoringWindow", canvas);
        app.Set("go_monitoringWindow", monitoring);
        // The loop runs i = 1..4 and gives go_monitoringWindow1 to go_monitoringWindow4 the
        // children Window1 to Window4; their parent is hidden afterwards.
        for (int i = 1; i <= 4; i++) app.Set("go_monitoringWindow" + i, Add("Window" + i, monitoring.transform));
        monitoring.SetActive(false);

        // The welcome overlay
        WelcomeOverlay welcome = Add<WelcomeOverlay>("WelcomeOverlay", canvas);
        // The overlay's CanvasGroup sits on the overlay object itself, and WelcomeOverlay receives
        // it together with the message text.
        welcome.Set("cgr_overlay", welcome.gameObject.AddComponent<CanvasGroup>()).Set("txt_welcomeMsg", Add<Text>("WelcomeMessage", welcome.transform));

        // The languages: the ventilator's labels (LangScript) and the simulator's own texts
        ShellLanguageData(Object.FindObjectOfType<LangScript>() ?? Add<LangScript>("LangScript"));
        if (Object.FindObjectOfType<GUITranslationTable>() == null) Add<GUITranslationTable>("GUITranslationTable");
        // A UserMessage is built only when the scene has none; its Text sits inside a Message box
        // that starts hidden.
        if (Object.FindObjectOfType<UserMessage>() == null)
        {
            UserMessage message = Add<UserMessage>("UserMessage", canvas);
            GameObject box = Add("Message", message.transform);
            message.myText = Add<Text>("Text", box.transform);
            box.SetActive(false);
        }

        Dropdown languages = ShellLanguageChoice(canvas);
        // LanguageChanger lives on the dropdown's own object, and ChangeLanguage is called on
        // every change without the index.
        LanguageChanger changer = languages.gameObject.AddComponent<LanguageChanger>();
        languages.onValueChanged.AddListener(i => changer.ChangeLanguage());

        // The units chosen at the start, on the unit labels of the patient panel
        ButtonRefHolder units = Add<ButtonRefHolder>("Units", canvas);
        // Each pair names a Text under Units and the id it starts with: the cm, cmH2O and mmHg ids
        // used by the start scene's unit rows.
        foreach (string[] unit in new[] { new[] { "HeightUnit", "LM_LanguageID_Label_PtUnitscm" },
                     new[] { "PressureUnit", "LM_LanguageID_Label_PtUnitPressurecmH20" }, new[] { "CO2Unit", "LM_LanguageID_Label_PtUnitmmHg" } })
            units.idTexts.Add(new IdText { id = unit[1], T = Add<Text>(unit[0], units.transform) });

        // Feature locks: the features and the level each needs; a denied feature shows the message
        FeatureAccessLevel features = Add<FeatureAccessLevel>("FeatureAccessLevel");
        // ScenarioCatalogue requires the Basic access level and ComplianceEditor requires
        // Advanced; ShellLock below adds the buttons that check these levels.
        features.Set("list_featureLevels", new List<FeatureAccessLevel.FeatureLevel> {
            new FeatureAccessLevel.FeatureLevel { feature = FeatureAccessLevel.FeatureID.ScenarioCatalogue, accessLevel = Object_User.UserAccessLevel.Basic },
            new FeatureAccessLevel.FeatureLevel { feature = FeatureAccessLevel.FeatureID.ComplianceEditor, accessLevel = Object_User.UserAccessLevel.Advanced } });
        Add<AccessLevelMessage>("AccessLevelMessage", canvas);
        ShellLock("ScenarioCatalogue", canvas, FeatureAccessLevel.FeatureID.ScenarioCatalogue);
        ShellLock("ComplianceEditor", canvas, FeatureAccessLevel.FeatureID.ComplianceEditor);

        // Clock, date, version and the config button back to the start scene
        Text clock = Add<Text>("Clock", canvas);
        DateTimeText clockTime = clock.gameObject.AddComponent<DateTimeText>();
        clockTime.myDateTimeText = clock;
        // A 24-hour clock with minutes, for example 14:05.
        clockTime.DTCSHARPFormat = "HH:mm";
        Text date = Add<Text>("Date", canvas);
        // The date Text is kept current through b_onUpdateLoop, in day.month.year order.
        date.gameObject.AddComponent<DisplayCurrentDate>().Set("txt_target", date).Set("format", "dd.MM.yyyy").Set("b_onUpdateLoop", true);
        ShellVersion(canvas);
        // This Startup is added disabled, so Unity calls neither its Start nor its Update.
        Add<Startup>("SceneLoader").enabled = false;
        Button config = AddButton("ConfigButton", canvas, null);
        // AddButton received no action, so ConfigButton.LoadScene is the button's only listener.
        config.onClick.AddListener(config.gameObject.AddComponent<ConfigButton>().LoadScene);
        ShellTranslate(config.GetComponentInChildren<Text>(true), "startup_config_btn");

        // Trial: the corner message, the expired menu and the mini login, drawn over all the rest
        Transform trial = Add("TrialCanvas", canvas).transform;
        // The trial canvas covers the whole canvas, and its windows are stretched over it in turn.
        ShellStretch(trial);
        Text trialText = Add<Text>("TrialVersion", trial);
        // The trial text stays hidden until ApplicationManager, which receives it as
        // txt_trialVersion, shows it.
        trialText.gameObject.SetActive(false);
        // ShellWindow returns the window transparent, non-interactive, not blocking raycasts and
        // inactive, so ApplicationManager has to make it visible.
        CanvasGroup expired = ShellWindow("TrialExpiredMenu", trial);
        ShellLabel("Message", expired.transform, "startup_trialexpired_h");
        Button redirect = AddButton("LoginRedirect", expired.transform, app.OnRedirectionToQuasavel);
        ShellTranslate(redirect.GetComponentInChildren<Text>(true), "startup_login_btn");
        ShellTranslate(AddButton("ReadManual", expired.transform, app.OnReadManual).GetComponentInChildren<Text>(true), "startup_manual_btn");
        ShellTranslate(AddButton("Quit", expired.transform, app.OnQuit).GetComponentInChildren<Text>(true), "startup_quit_btn");
        CanvasGroup login = ShellWindow("MiniLoginMenu", trial);
        ShellLabel("UserNameLabel", login.transform, "startup_username_h");
        InputField user = Add<InputField>("UserName", login.transform);
        ShellLabel("PasswordLabel", login.transform, "startup_password_h");
        InputField password = Add<InputField>("Password", login.transform);
        // Password content type masks the characters the user types.
        password.contentType = InputField.ContentType.Password;
        // A second RememberMe box, without an outline, belongs to the mini login.
        ShellCheckbox<RememberMe>("RememberMe", login.transform, "startup_rememberme_h", false);
        Button loginButton = AddButton("Login", login.transform, app.OnLogin);
        ShellTranslate(loginButton.GetComponentInChildren<Text>(true), "startup_login_btn");
        GameObject loginLoading = ShellLabel("LoginLoading", login.transform, "startup_loading_h").gameObject;
        loginLoading.SetActive(false);
        // ApplicationManager receives every trial and login object by name; the input fields go in
        // as if_credentials and if_password.
        app.Set("go_trialCanvas", trial.gameObject).Set("txt_trialVersion", trialText)
            .Set("cgr_trialExpiredMenu", expired).Set("cgr_miniLoginMenu", login)
            .Set("btn_redirectionToQuasavel", redirect).Set("btn_login", loginButton).Set("go_loginLoading", loginLoading)
            .Set("if_credentials", user).Set("if_password", password);
    }

    /// <summary>The services of both scenes: analytics and the translation table.</summary>
    static void ShellServices()
    {
        // Each service is created only when none exists, so calling this from both scenes never
        // adds a second one.
        if (Object.FindObjectOfType<GoogleAnalyticsV4>() == null) Add<GoogleAnalyticsV4>("GoogleAnalytics");
        if (Object.FindObjectOfType<GUITranslationTable>() == null) Add<GUITranslationTable>("GUITranslationTable");
        // Language data is set here only for a LangScript created in this call; BuildShell sets it
        // again for an existing one.
        if (Object.FindObjectOfType<LangScript>() == null) ShellLanguageData(Add<LangScript>("LangScript"));
    }

    /// <summary>The language script's mapping of text ids and its texts (Resources/Languages).</summary>
    static void ShellLanguageData(LangScript lang)
    {
        lang.LangMapping = Resources.Load<TextAsset>("Languages/LanguageMapping");
        // The texts list is replaced with enGB followed by deDE.
        lang.languageTexts = new List<TextAsset> { Resources.Load<TextAsset>("Languages/enGB"), Resources.Load<TextAsset>("Languages/deDE") };
        // A null enableOnReady becomes an empty array; an array that is already set is left
        // unchanged.
        if (lang.enableOnReady == null) lang.enableOnReady = new GameObject[0];
    }

    /// <summary>The language dropdown (language codes), and the code kept, whose change makes LangScript translate again.</summary>
    static Dropdown ShellLanguageChoice(Transform parent)
    {
        ShellLabel("LanguageLabel", parent, "startup_language_h");
        // The options are language codes, with index 0 = enGB and index 1 = deDE.
        Dropdown languages = ShellDropdown("LanguageDropdown", parent, "enGB", "deDE");
        languages.gameObject.AddComponent<GUITranslationDropDown>().Set("dd_languages", languages);
        Text langCode = Add<Text>("LangCode", parent);
        // The LangCode Text is linked to the dropdown through ChangeToCurrentLangCode and to the
        // player setting "langCode" through PlayerSettingsString.
        langCode.gameObject.AddComponent<ChangeToCurrentLangCode>().d = languages;
        PlayerSettingsString langSetting = langCode.gameObject.AddComponent<PlayerSettingsString>();
        langSetting.playerSettingsString = "langCode";
        langSetting.TranslateText = langCode;
        return languages;
    }

    static Text ShellLabel(string name, Transform parent, string id)
    {
        // The label gets no literal text; its text comes only from the translation id.
        Text text = Add<Text>(name, parent);
        ShellTranslate(text, id);
        return text;
    }

    /// <summary>A text translated by id: GUITranslationTable's ids, or LangScript's LM_LanguageID_ ids.</summary>
    static void ShellTranslate(Text text, string id)
    {
        // The TranslateRefHolder is added to the text's own object and holds both the id and the
        // Text.
        TranslateRefHolder trh = text.gameObject.AddComponent<TranslateRefHolder>();
        trh.id = id;
        trh.T = text;
    }

    static Dropdown ShellDropdown(string name, Transform parent, params string[] options)
    {
        Dropdown dropdown = Add<Dropdown>(name, parent);
        // The caption is a new child Text named Label.
        dropdown.captionText = Add<Text>("Label", dropdown.transform);
        // Options are added in argument order, so the first argument becomes index 0.
        dropdown.AddOptions(new List<string>(options));
        return dropdown;
    }

    /// <summary>A row of unit buttons, named after the player setting's values; the chosen one is not interactable.</summary>
    static void ShellRadio(string name, Transform parent, string prefKey, string labelId, UnityEngine.Events.UnityAction<string> choose, string[] values, string[] ids)
    {
        Transform row = Add(name, parent).transform;
        ShellLabel("Label", row, labelId);
        RadioButtonManager radio = row.gameObject.AddComponent<RadioButtonManager>();
        // bDefaultSet is false, so the pressed button is chosen from the player setting (see
        // SetButtonByPlayerPref below).
        radio.bDefaultSet = false;
        var buttons = new List<Button>();
        for (int i = 0; i < values.Length; i++)
        {
            // Copying the value into a variable inside the loop gives each lambda its own value; a
            // lambda that captured i would see the loop's final value instead.
            string value = values[i];
            Button button = AddButton(name + "_" + value, row, () => choose(value));
            // A button click runs two listeners: it passes its value to the setter and tells the
            // radio manager which button was pressed.
            button.onClick.AddListener(() => radio.ButtonClicked(button));
            Text text = button.GetComponentInChildren<Text>(true);
            text.text = value.Replace('_', ' ');
            // A null id leaves the fallback text untranslated; ids must contain at least as many
            // entries as values.
            if (ids[i] != null) ShellTranslate(text, ids[i]);
            buttons.Add(button);
        }
        radio.MyRadioButtons = buttons.ToArray();
        // The SetButtonByPlayerPref component reads the player setting under prefKey, for example
        // cmCode for the height row.
        row.gameObject.AddComponent<SetButtonByPlayerPref>().PlayerPrefCode = prefKey;
    }

    /// <summary>A consent or remember-me box: the button, its box image and (for consent) the outline.</summary>
    static T ShellCheckbox<T>(string name, Transform parent, string labelId, bool outline) where T : Component
    {
        Button box = AddButton(name, parent, null);
        ShellTranslate(box.GetComponentInChildren<Text>(true), labelId);
        // T may be any Component, and its fields are filled by name, so the component type must
        // have btn_checkBox, img_checkBox and col_selected fields.
        T checkbox = box.gameObject.AddComponent<T>();
        checkbox.Set("btn_checkBox", box).Set("img_checkBox", box.GetComponent<Image>()).Set("col_selected", ShellSelected);
        // ref_outline is set only when outline is true, and the Outline goes on the button's own
        // object.
        if (outline) checkbox.Set("ref_outline", box.gameObject.AddComponent<Outline>());
        return checkbox;
    }

    static CanvasGroup ShellWindow(string name, Transform parent)
    {
        CanvasGroup window = Add<CanvasGroup>(name, parent);
        window.gameObject.AddComponent<Image>();
        ShellStretch(window.transform);
        window.alpha = 0f;
        window.interactable = window.blocksRaycasts = false;
        // A window is hidden twice, by alpha and raycast settings and by being inactive, so
        // showing it takes both steps.
        window.gameObject.SetActive(false);
        return window;
    }

    /// <summary>A window stretched over its parent: with an image, it takes the clicks on what it covers.</summary>
    static void ShellStretch(Transform t)
    {
        // The cast throws when the object has a plain Transform instead of a RectTransform.
        RectTransform r = (RectTransform)t;
        r.anchorMin = Vector2.zero;
        r.anchorMax = Vector2.one;
        // With anchors at 0 and 1 and a sizeDelta of zero, the rect has exactly the size of its
        // parent.
        r.sizeDelta = Vector2.zero;
    }

    static void ShellVersion(Transform parent)
    {
        Text label = Add<Text>("VersionLabel", parent);
        // b_isSimNumber is true for both version labels.
        label.gameObject.AddComponent<VersionNumber>().Set("txt_versionNumber", label).Set("b_isSimNumber", true);
    }

    /// <summary>A button opening a feature's window when the user's level allows it.</summary>
    static void ShellLock(string feature, Transform parent, FeatureAccessLevel.FeatureID id)
    {
        GameObject window = Add(feature + "Window", parent);
        // The feature window starts hidden and is shown only through the allowed event.
        window.SetActive(false);
        var allowed = new UnityEngine.Events.UnityEvent();
        allowed.AddListener(() => window.SetActive(true));
        Button button = AddButton("Open" + feature, parent, null);
        AccessLevelLock lockOf = button.gameObject.AddComponent<AccessLevelLock>();
        // The denied event is empty, so a refused click does nothing on this button;
        // AccessLevelMessage is created separately.
        lockOf.Set("featureID", id).Set("ToExecuteIfAllowed", allowed).Set("ToExecuteIfDenied", new UnityEngine.Events.UnityEvent());
        // Each click runs AccessLevelLock.Process, which checks the level of featureID.
        button.onClick.AddListener(lockOf.Process);
    }
}
