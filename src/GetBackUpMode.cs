using UnityEngine;
using VentBackend;

/// <summary>
/// Tells whether the active (or, with bIsVirtual, the previewed) ventilation mode falls back to an
/// apnea backup mode.
/// </summary>
public class GetBackUpMode : MonoBehaviour
{
	public bool bIsVirtual;

	public bool ModeHasBackUpMode()
	{
		ParameterLogic pl = VentilatorLogic.Instance.parameterLogic;
		VentModeID mode = bIsVirtual ? pl.GetVirtualModeID() : pl.GetCurrentModeID();
		return mode.BackupMode() != VentModeID.VOID;
	}
}
