/*
 * Curve scale kinds with explicit values 0, 10 and 20.
 */
using System;
using UnityEngine;

[Serializable]
public enum CurveScaleType
{
    PositiveOnly = 0,
    Symmetric = 10,
    PositiveNegative = 20,
}
