/*
 * Startup control IDs from _FIRST (1) to 7, with NONE at 0 and _COUNT at 8.
 */
namespace VentBackend
{
    public enum StartupControlID
    {
        NONE = 0,
        _FIRST = 1,
        /// <summary>
        /// Aliasing _FIRST keeps BODYHEIGHT_CM at 1, and BODYHEIGHT_INCH continues at 2.
        /// </summary>
        BODYHEIGHT_CM = _FIRST,
        BODYHEIGHT_INCH,
        PATIENTMODE,
        GENDER,
        IBW,
        ACTIVEMODE,
        LOUDNESS_CONTROL,
        _COUNT,
    }
}
