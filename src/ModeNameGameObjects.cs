using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// Links a Game object with a mode name
/// </summary>
[Serializable]
public struct ModeNameGameObjects
{
    /// <summary>
    /// List of game objects to link with a mode
    /// </summary>
    public GameObject[] ModePairedGameObjects;

    /// <summary>
    /// Var set by the modes which enables GameObject Positioning etc
    /// </summary>
    public String Mode_Name;
}
