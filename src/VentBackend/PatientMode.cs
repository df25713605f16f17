/*
 * Plain int patient category codes: adults 0, paediatrics 1, neonates 2.
 */
namespace VentBackend
{
    public static class PatientMode
    {
        public const int ADULTS = 0;
        public const int PAEDIATRICS = 1;
        public const int NEONATES = 2;
    }
}
