/*
 * Three states, NONE (0, the default), MIN_OFF and MAX_OFF.
 */
namespace VentBackend
{
    public enum ControlOffMode
    {
        NONE = 0,
        MIN_OFF,
        MAX_OFF,
    }
}
