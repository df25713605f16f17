/*
 * Backend compile-time constants: a 20 ms interrupt period, APV test-breath and filter counts, an
 * APV feedback factor, and a 10 mbar pressure difference.
 */
namespace VentBackend
{
    public static class DeviceConstants
    {
        public const int MS_SYSTEM_INTERRUPT = 20;
        public const int APV_TESTBREATH_COUNT = 5;
        public const int APV_FILTER_LEN = 5;
        public const float APV_FEEDBACK_VT = 0.2f;
        public const float DELTA_PHIGH_PLIMIT_MBAR = 10f;
    }
}
