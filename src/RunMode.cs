using System;
using UnityEngine;

/// <summary>
/// Visual Mode tells Unity components which mode is set
/// E.g. animations in menu or gauge panel
/// </summary>
[Serializable]
public enum RunMode
{
    Standby = 0,
    Running,
    Off,
    Ignored
}
