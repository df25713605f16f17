/*
 * Inspector-serialized settings for one curve: display name and unit, ID, color, sign handling
 * through CurveScaleType, and scale data given both as flat arrays and as ScaleDefinition entries,
 * with int default scale indexes.
 */
using UnityEngine;

[System.Serializable]
public struct CurveDefinition
{
    public string DisplayName;
    public string DisplayUnit;
    public string ID;
    public Color CurveColor;
    public bool ShowNegativeValues;
    public CurveScaleType myCurveScaleType;

    public bool ShowPMaxAndPLimit;
    
    [Header("• Curve Scale definitions")]
    public float[] Scales;

    [Space()]
    public ScaleDefinition[] ScaleDefinitions;
    
    [Space()]
    public int DefaultScale;
    public int DefaultNegativeScale;

    [Range(1,100)]
    public int ScaleDivisions;
    /// <summary>
    /// Unity applies a Range attribute on an array to each element, so every marker position is
    /// kept between -1000 and 1000 in the Inspector.
    /// </summary>
    [Range(-1000f, 1000f)]
    public float[] ScaleMarkerPositions;
    [Range(1, 100)]
    public int ScaleLabelsEvery;
    [Range(-1000, 1000)]
    public float[] ScaleLabels;

    public AdditionalLine[] AdditionalLines;
}
