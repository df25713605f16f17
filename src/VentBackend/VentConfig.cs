/*
 * Unit choices for CO2, length and pressure; the first member of each is 0 and so the default.
 */
namespace VentBackend
{
    public enum VentConfigCO2
    {
        MMHG = 0,
        TORR,
        KPA,
    }

    public enum VentConfigLength
    {
        CM = 0,
        INCH,
    }

    public enum VentConfigPressure
    {
        HPA = 0,
        MBAR,
        CMH2O,
    }
}
