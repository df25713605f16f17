/*
 * Two model codes, C3 and C6, numbered 0 and 1 implicitly.
 */
using UnityEngine;

public enum ModelCode : int
{
    C3,
    C6
}
