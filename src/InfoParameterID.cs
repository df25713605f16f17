using UnityEngine;

/// <summary>
/// This is the ID of all parameters displayed in the parameter box.
/// </summary>
/// <remarks>
/// Element IDs in this enumeration are duplicated as strings in ManagerBase and possibly a few other spots.
/// The strings in ManagerBase must match the names in this enumeration.
/// </remarks>
public enum InfoParameterID : int {
    IBW = 0,
    MINVOL,
    VT_P_KG,
    RATE,
    T_INSP,
    T_EXP,
    T_PAUSE,
    T_LOW,
    I_2_E,
    T_PVMANEUVER,
    _COUNT
}
