/*
 * Plain int codes for four flow patterns, SQUARE through DECEL100, numbered 0 to 3.
 */
namespace VentBackend
{
    public static class FlowPattern
    {
        public const int SQUARE = 0;
        public const int DECEL50 = 1;
        public const int SINE = 2;
        public const int DECEL100 = 3;
    }
}
