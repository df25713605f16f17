/*
 * Inspector-serialized trend setup: a control name, three parameter IDs and scale values.
 */
using UnityEngine;
using VentBackend;

[System.Serializable]
public struct TrendDefinition
{
    [SerializeField]  public string ControlName;
    public string FirstID;
    public string SecondID;
    public string ThirdID;
    public float[] Scales_Def;
}
