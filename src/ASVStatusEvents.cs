/// <summary>
/// What changed in the ASV status that MonitorLogic sends to its listeners.
/// </summary>
[System.Flags]
public enum ASVStatusEvents
{
    ACTUAL = 1 << 0,
    AXIS = 1 << 1,
    TARGET = 1 << 2,
    MINUTEVOLUME = 1 << 3,
    PROTECTIONLIMITS = 1 << 4,
    _ANY = 0xFFFF
}
