/// <summary>
/// Gives two flag enums a contains test that is true when the values share any set bit, so (A |
/// B).contains(B) holds.
/// </summary>
public static class ASVStatusEventsExtension
{
    public static bool contains(this ASVStatusEvents me, ASVStatusEvents test)
    {
        return (me & test) != 0;
    }
}

public static class DeviceEventEventsExtension
{
    public static bool contains(this DeviceEventEvents me, DeviceEventEvents test)
    {
        return (me & test) != 0;
    }
}
