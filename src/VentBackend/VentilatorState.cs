/*
 * Device state; STANDBY is 0 and so the default.
 */
namespace VentBackend
{
    public enum VentilatorState
    {
        STANDBY = 0,
        VENTILATION,
        BACKUP_VENTILATION,
    }
}
