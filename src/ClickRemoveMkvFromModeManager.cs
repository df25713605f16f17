/*
 * Handles a pointer click by asking the assigned ModeManager to remove mkvToSend, passing
 * buttonText when one is set. Clicks are ignored unless the pair, the manager, and the pair's
 * bButton and gMode all exist.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ClickRemoveMkvFromModeManager : MonoBehaviour , IPointerClickHandler
{
	public ModeKeyValue mkvToSend;
	public ModeManager modeManagerToSendTo;
	public Text buttonText;

	public void OnPointerClick (PointerEventData eventData)
	{
		if (mkvToSend != null && modeManagerToSendTo != null && mkvToSend.bButton != null && mkvToSend.gMode != null) {
			if (buttonText == null)
				modeManagerToSendTo.RemoveModeKeyValue (mkvToSend);
			else
				modeManagerToSendTo.RemoveModeKeyValue (mkvToSend, buttonText);
		}
	}
}
