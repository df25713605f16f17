using UnityEngine;

/// <summary>
/// Defines the various types of events we may record.
/// </summary>
public enum DeviceEventClass: int {
    /// <summary>
    /// No class: an event without a record.
    /// </summary>
    NONE = -1,
    /// <summary>
    /// DeviceEvent needs to contain an alarm record.
    /// </summary>
    ALARM = 0,
    /// <summary>
    /// DeviceEvent traces changes to a controlled setting.
    /// </summary>
    SETTING_CONTROLS = 1,
    /// <summary>
    /// DeviceEvent traces changes to the operational mode.
    /// </summary>
    SETTING_MODE = 2,
    /// <summary>
    /// DeviceEvent traces changes to the control limits.
    /// </summary>
    SETTING_LIMIT = 3,
    /// <summary>
    /// DeviceEvent traces the operation of one of our buttons.
    /// </summary>
    SPECIAL = 4,
    /// <summary>
    /// For state transitions.
    /// </summary>
    DEVICE = 5, 
    _COUNT
}
