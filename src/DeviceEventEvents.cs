/// <summary>
/// Event Dispatcher for interested events
/// </summary>
public enum DeviceEventEvents
{
    EVENT_HISTORY = 1 << 0,
    ALARM_HISTORY = 1 << 1,
    ACTIVE_ALARM = 1 << 2,
    _ANY = 0xFF
}
