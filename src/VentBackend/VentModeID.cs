/*
 * Ventilation mode IDs: VOID 0, then CMV 1 through NCPAP_PS 14, with _COUNT at 15.
 */
namespace VentBackend
{
    public enum VentModeID
    {
        VOID = 0,
        CMV,
        PCMV,
        SIMV,
        PSIMV,
        SPONT,
        APVCMV,
        APVSIMV,
        ASV,
        IASV,
        DUOPAP,
        APRV,
        NIV,
        NIV_ST,
        NCPAP_PS,
        _COUNT,
    }
}
