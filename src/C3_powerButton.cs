/*
 * Shows or hides the toggleObjects according to the ventilator's run mode.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class C3_powerButton : MonoBehaviour, IPointerClickHandler
{
	public GameObject[] toggleObjects;

	/// <summary>
	/// Shows the objects only when the ventilator is in Standby.
	/// </summary>
	public void TurnOn()
	{
		if (VentilatorLogic.Instance.RunModeActive == RunMode.Standby)
		{
			foreach (GameObject obj in toggleObjects)
			{
				obj.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Hides the objects in any mode, but first switches a running ventilator to Standby.
	/// </summary>
	public void TurnOff()
	{
		if (VentilatorLogic.Instance.RunModeActive == RunMode.Running)
		{
			VentilatorLogic.Instance.SetModeStandby();
			foreach (GameObject obj in toggleObjects)
			{
				obj.SetActive(false);
			}
		}
		else
		{
			foreach (GameObject obj in toggleObjects)
			{
				obj.SetActive(false);
			}
		}
	}

	/// <summary>
	/// In Standby, each object's active state is flipped. While running, the only effect is a
	/// switch to Standby, and the objects are left as they are. A pointer click behaves the same
	/// way.
	/// </summary>
	public void TurnOffAndOn()
	{
		if (VentilatorLogic.Instance.RunModeActive == RunMode.Standby)
		{
			foreach (GameObject obj in toggleObjects)
			{
				obj.SetActive(!obj.activeSelf);
			}
		}
		else
		{
			VentilatorLogic.Instance.SetModeStandby();
		}
	}

	#region IPointerClickHandler implementation

	public void OnPointerClick(PointerEventData eventData)
	{
		if (VentilatorLogic.Instance.RunModeActive == RunMode.Standby)
		{
			foreach (GameObject obj in toggleObjects)
			{
				obj.SetActive(!obj.activeSelf);
			}
		}
		else
		{
			VentilatorLogic.Instance.SetModeStandby();
		}
	}

	#endregion
}
