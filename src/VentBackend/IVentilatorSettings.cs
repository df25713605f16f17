namespace VentBackend
{
    /// <summary>
    /// Exposes the control settings values required by the backend.
    /// </summary>
    public interface IVentilatorSettings
    {
        float getFloat(ModeControlID mcid);
        int getInt(ModeControlID mcid);
    }
}
