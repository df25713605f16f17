/*
 * Plain int trigger source codes: flow 0, pressure 1.
 */
namespace VentBackend
{
    public static class TriggerMode
    {
        public const int FLOW = 0;
        public const int PRESSURE = 1;
    }
}
