using VentBackend;

/// <summary>
/// Holds the data of one device alarm.
/// </summary>
[System.Serializable]
public class DeviceAlarm : DeviceEvent
{
    /// <summary>
    /// The alarm data
    /// </summary>
    public DeviceAlarmData AlarmData;

    /// <summary>
    /// Constructor from ID and parameter object
    /// </summary>
    /// <param name="id">Alarm's ID</param>
    /// <param name="param">Reference to the parameter object</param>
    public DeviceAlarm(DeviceAlarmData.AlarmID id, Parameter param) : base(DeviceEventClass.ALARM, (DeviceEventID.ALARM + (int)id), param)
    {
        AlarmData = DeviceAlarmData.Items[(int)id];
        Priority = AlarmData.Priority;
    }

    /// <summary>
    /// This alarm's ID (or "NONE" on failure)
    /// </summary>
    public DeviceAlarmData.AlarmID AlarmId
    {
        get
        {
            if (AlarmData != null)
            {
                return AlarmData.ID;
            }

            return DeviceAlarmData.AlarmID.NONE;
        }

    }

    /// <summary>
    /// Build alarm label
    /// </summary>
    /// <returns>Label to display</returns>
    public override string formatLabel()
    {
        return AlarmData.ids_Label;
    }

    /// <summary>
    /// Build alarm help text
    /// </summary>
    /// <returns>Help  to display</returns>
    public override string formatHelp()
    {
        return AlarmData.ids_Help;
    }
}
