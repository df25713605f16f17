/*
 * Closes a dialog. Close reports a cancel for the originating button and toggles it, hides the
 * dialog, then restores a hidden object unless a blocking object is active. CancelVirtualMode
 * drops any pending virtual mode.
 */
using UnityEngine;

public class CloseOrCancel : MonoBehaviour {

	public GameObject gParentToClose;
	public GameObject gObjectToRestore;
	public GameObject gBlockRestoreIfActive;
	public ActiveStateSpriteSwap aButtonToRestore;

	public void Close()
	{
		if (aButtonToRestore != null) {
			UIEvents.TriggerClosedByCancel (aButtonToRestore.myButton);
			aButtonToRestore.ActiveStateToggle ();
		}

		if (gParentToClose != null)
			gParentToClose.SetActive (false);

		if (gObjectToRestore != null) {
			if (gBlockRestoreIfActive != null)
			{
				// Written as a negation so the restored object is also switched off while the
				// blocker is showing.
				gObjectToRestore.SetActive (!gBlockRestoreIfActive.activeSelf);
			}
            else
				gObjectToRestore.SetActive (true);
		}
	}

	public void CancelVirtualMode()
	{
        VentilatorLogic.Instance.parameterLogic.CancelVirtualVentilationMode();
	}
}
