/*
 * Fades a CanvasGroup in and out with the ventilator's run mode. Standby events show it unless it
 * is a side menu, and StartRunMode events hide it. While in Standby, Check and Cancel set it in
 * opposite directions. Only alpha changes; interactable and raycast blocking keep their settings.
 */
using UnityEngine;
using UnityEngine.UI;

public class StandbyMenu : MonoBehaviour
{

	[SerializeField]
	private bool b_isSideMenu = false;
	[SerializeField]
	private CanvasGroup cgr_myCanvasGroup;
	// Start is called before the first frame update
	void Start()
	{
		EventSystemExtension.Standby.AddListener(OnStandby);
		EventSystemExtension.StartRunMode.AddListener(OnRun);
	}

	void OnDestroy()
	{
		EventSystemExtension.Standby.RemoveListener(OnStandby);
		EventSystemExtension.StartRunMode.RemoveListener(OnRun);
	}

	/// <summary>
	/// Side menus ignore the Standby event and are shown only through Check.
	/// </summary>
	public void OnStandby()
	{
		if (!b_isSideMenu)
		{
			cgr_myCanvasGroup.alpha = 1;
		}
	}

	public void OnRun()
	{
		cgr_myCanvasGroup.alpha = 0;
	}

	/// <summary>
	/// In Standby, Check shows a side menu and hides a main menu; Cancel reverses exactly this.
	/// </summary>
	public void Check()
	{
		if (b_isSideMenu)
		{
			if (VentilatorLogic.Instance.RunModeActive.Equals(RunMode.Standby))
			{
				cgr_myCanvasGroup.alpha = 1;
			}
		}
		else
		{
			if (VentilatorLogic.Instance.RunModeActive.Equals(RunMode.Standby))
			{
				cgr_myCanvasGroup.alpha = 0;
			}
		}
	}

	public void Cancel()
	{
		if (b_isSideMenu)
		{
			if (VentilatorLogic.Instance.RunModeActive.Equals(RunMode.Standby))
			{
				cgr_myCanvasGroup.alpha = 0;
			}
		}
		else
		{
			if (VentilatorLogic.Instance.RunModeActive.Equals(RunMode.Standby))
			{
				cgr_myCanvasGroup.alpha = 1;
			}
		}
	}
}
