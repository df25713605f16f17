/*
 * Picks an output range from a min and max, reporting success as a bool.
 */
using UnityEngine;

public interface IRangeSelector
{
    bool SelectRange(float min, float max, out float rangeMin, out float rangeMax);
}
