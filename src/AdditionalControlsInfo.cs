using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using VentBackend;

/// <summary>
/// This script displays different controls, depending on the active ventilation mode.
/// </summary>
public class AdditionalControlsInfo : MonoBehaviour {

	[System.Serializable]
	public class ControlsInfoItem
	{
		public Text txt_myText; // the containing text element
		public AdditionalInfo infoType = AdditionalInfo.NONE; // what info is displayed here
	}

	[System.Serializable]
	public class ControlsInfoMode
	{
		public string modeName = ""; // the mode name
		public List<AdditionalInfo> supportedInfoType = new List<AdditionalInfo>(); // which info does the mode support
	}

	[SerializeField]
	List<ControlsInfoItem> list_controlsInfo = new List<ControlsInfoItem>(); // all possible controls of interest
	[SerializeField]
	List<ControlsInfoMode> list_controlsModes = new List<ControlsInfoMode>(); // a list of modes with the corresponding controls of interest
	bool b_isVirtual;


	/// <summary>
	/// Adds event listeners.
	/// </summary>
	void Start()
	{
		EventSystemExtension.ModeChange.AddListener(OnModeChange);
		EventSystemExtension.TriggerModeChange();

		EventSystemExtension.VirtualModeChange.AddListener(OnVirtualModeChange);
		EventSystemExtension.TriggerVirtualModeChange();
	}


	/// <summary>
	/// Removes event listeners.
	/// </summary>
	void OnDestroy()
	{
		EventSystemExtension.ModeChange.RemoveListener(OnModeChange);
		EventSystemExtension.VirtualModeChange.RemoveListener(OnVirtualModeChange);
	}


	/// <summary>
	/// Callback for the active mode change
	/// </summary>
	void OnModeChange()
	{
		string modeName = VentilatorLogic.Instance.activeModeName;
		if (!b_isVirtual) ResolveModeChange(modeName);
	}


	/// <summary>
	/// Callback for the virtual mode change
	/// </summary>
	void OnVirtualModeChange()
	{
		string modeName = VentilatorLogic.Instance.virtualModeName;
		if (b_isVirtual) ResolveModeChange(modeName);
	}


	/// <summary>
	/// Shows the controls supported by the given mode
	/// </summary>
	/// <param name="curMode">the current mode</param>
	void ResolveModeChange(string curMode)
	{
		ControlsInfoMode curControlsInfoMode = list_controlsModes.Find(CIM => CIM.modeName.Equals(curMode));

		if (curControlsInfoMode != null)
		{
			foreach (ControlsInfoItem contInf in list_controlsInfo)
			{
        if (contInf.infoType.Equals(AdditionalInfo.AF_TI) && !VentilatorLogic.Instance.ConfigTimingPhilosophy.Equals(VentConfigTimingPhilosophy.I2E_PAUSE))
        {
          contInf.txt_myText.transform.parent.parent.gameObject.SetActive(false);
        }
        else if (contInf.infoType.Equals(AdditionalInfo.AF_IE) && VentilatorLogic.Instance.ConfigTimingPhilosophy.Equals(VentConfigTimingPhilosophy.I2E_PAUSE))
        {
          contInf.txt_myText.transform.parent.parent.gameObject.SetActive(false);
        }
        else
        {
          contInf.txt_myText.transform.parent.parent.gameObject.SetActive(curControlsInfoMode.supportedInfoType.Contains(contInf.infoType));
        }
        
			}
		}
		else
		{
			Debug.LogError("Mode not recognized");
		}
	}


	/// <summary>
	/// hard setter for b_isVirtual
	/// </summary>
	/// <param name="isVirtual">the value to set to</param>
	public void IsModeVirtual(bool isVirtual)
	{
		b_isVirtual = isVirtual;
	}


	/// <summary>
	/// Display info or turn all off
	/// </summary>
	/// <param name="display">whether to display the info</param>
	public void Display(bool display)
	{
		if (display)
		{
			ResolveModeChange( b_isVirtual ? VentilatorLogic.Instance.virtualModeName : VentilatorLogic.Instance.activeModeName);
		}
		else
		{

			foreach (ControlsInfoItem contInf in list_controlsInfo)
			{
				contInf.txt_myText.transform.parent.parent.gameObject.SetActive(false);
			}
		}
	}


	// ---------------------------------------- NESTED CLASS(ES) ---------------------------------------- //

	/// <summary>
	/// A list of all useful info.
	/// </summary>
	public enum AdditionalInfo
	{
		AF_TI,
    AF_TE,
    AF_IE,
		AF_TLOW,
		AF_RATE,
		AF_VTIBW,
		AF_PAUSE,
		AF_MINVOL,
    NONE
	}
}
