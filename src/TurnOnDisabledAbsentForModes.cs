using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Beside a <see cref="ButtonRefList"/>: the parameter buttons listed here stay on screen when the
/// mode does not have them, shown disabled (greyed, not clickable) instead of hidden.
/// </summary>
public class TurnOnDisabledAbsentForModes : MonoBehaviour
{
	[SerializeField]
	private List<ButtonRefHolder> list_buttonsToShowDisabled = new List<ButtonRefHolder>();

	/// <summary>Called by ButtonRefList once it has hidden the buttons that the mode does not have.</summary>
	public void CallAfterButtonList()
	{
		foreach (ButtonRefHolder BRH in list_buttonsToShowDisabled)
		{
			if (BRH == null || BRH.PermantentlyOff || BRH.gameObject.activeSelf)
				continue;

			BRH.gameObject.SetActive(true);

			Button btn = BRH.gameObject.GetComponent<Button>();
			if (btn != null)
				btn.interactable = false;
			BRH.ToggleEnabled(false);
		}
	}
}
