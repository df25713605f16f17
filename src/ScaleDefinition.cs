/*
 * One selectable scale: minimum, maximum, marker positions and label values.
 */
using UnityEngine;

[System.Serializable]
public struct ScaleDefinition
{
    public float MinScale;
    public float MaxScale;
    public float[] ScaleMarkerPositions;
    public float[] ScaleLabels;
}
