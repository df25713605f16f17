/*
 * Converts pressures between mmHg and kPa; for example, 120 mmHg gives about 16.0 kPa, and
 * converting that back gives about 120 mmHg.
 */
using UnityEngine;

public class UnitConverter
{
    public static float Convert_mmHg_to_kPa(float mmHgValue)
    {
        return mmHgValue * 0.13332239f;
    }

    public static float Convert_kPa_to_mmHg(float kPaValue)
    {
        return kPaValue * 7.50062f;
    }
}
