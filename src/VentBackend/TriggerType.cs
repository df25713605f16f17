/*
 * Inspiration trigger kind, used by beginInspiration and writePerBreathData; VOID is 0.
 */
namespace VentBackend
{
    public enum TriggerType
    {
        VOID = 0,
        TIME,
        PATIENT_CYCLE,
        PATIENT_SUPPORT,
        PATIENT_SUPPORT_HIGH,
    }
}
