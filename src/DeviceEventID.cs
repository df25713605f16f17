/// <summary>
/// 	Device events enumeration
/// </summary>
/// <remarks>
/// 	Made public static class to provide the possibility for
/// 	simple extensibility by inheritance
/// </remarks>
public static class DeviceEventID
{
    /// <summary>Event ID of AlarmLimitEventEvents event</summary>
    public static int ALARM = 0;

    /// <summary>Event ID of SettingLimitEventEvents event</summary>
    public static int SETTING_LIMIT = 1100;

    /// <summary>Event ID of StartupParamEventEvents event</summary>
    public static int SETTING_STARTUP = 1200;

    /// <summary>Event ID of ModeControlEventEvents event</summary>
    public static int SETTING_MODECONTROL = 1300;

    /// <summary>Event ID of ModeControlEventEvents event</summary>
    public static int SPECIAL = 1500;

    /// <summary>Event ID of DeviceEventEvents event</summary>
    public static int DEVICE = 1800;
}
