using System;

/// <summary>
/// Connection between ShortCut parameter from string (ParameterEvents,SettingEvents,MonitorEvents,StandbyEvents)
/// to facade
/// </summary>
[Serializable]
public struct ParamKeyToLabel
{
    public string key;
    public string label;
}
