/*
 * Maps each configured button to a mode panel, and optionally to a submenu panel and an
 * ActiveStateSpriteSwap view, so that pressing one button opens its panel and closes the others,
 * like a tab group. Initialize builds these maps from gModeKeyVal and hides every registered
 * panel. Refresh is the click handler: it toggles panels, shows one of four blocker objects, and
 * shows or hides gDefault depending on whether anything was opened. AddModeKeyValue and
 * RemoveModeKeyValue change the entries at runtime and then call CheckModeViewState to restore the
 * default view. The backup and tab methods look up per-mode rows by the mode name VentilatorLogic
 * reports.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ModeManager : MonoBehaviour
{
    /// <summary>
    /// Its key set drives every loop in Refresh, CloseAll and AreAnyActive, so a button without an
    /// entry here is ignored by those methods.
    /// </summary>
    private Dictionary<Button, GameObject> buttonToMode = new Dictionary<Button, GameObject>();
	/// <summary>
	/// Filled only by AddSubMenu; the first panel registered for a button wins.
	/// </summary>
	private Dictionary<Button, GameObject> buttonToSubMenu = new Dictionary<Button, GameObject>();
	/// <summary>
	/// Holds only buttons that carry an ActiveStateSpriteSwap. ActiveStateToggle flips the view, so
	/// each call is paired with one panel actually opening or closing, which keeps the sprite in
	/// step.
	/// </summary>
	private Dictionary<Button, ActiveStateSpriteSwap> buttonToActiveView = new Dictionary<Button, ActiveStateSpriteSwap>();

	/// <summary>
	/// When true, gDefault is shown only while the run mode is Standby, and VoidGDefault leaves it
	/// set.
	/// </summary>
	[SerializeField]
	private bool b_isStandbyScreen;

	public GameObject gDefault;

	public bool bTriggerFirst;

	/// <summary>
	/// Entry order matters: FirstStart opens only index 0.
	/// </summary>
	public ModeKeyValue[] gModeKeyVal;

	[SerializeField]
	private GameObject go_blockerRegular;
	[SerializeField]
	private GameObject go_blockerGraphics;
	[SerializeField]
	private GameObject go_blockerControls;
	[SerializeField]
	private GameObject go_blockerModes;

	[SerializeField]
	private GameObject go_moreTab_active;
	[SerializeField]
	private GameObject go_moreTab_virtual;

	[SerializeField]
	private List<CanvasGroup> list_cgrToToggle = new List<CanvasGroup>();
	[SerializeField]
	private List<CanvasGroup> list_cgrToToggleVirtual = new List<CanvasGroup>();

	[SerializeField]
	private List<TabsPerMode> list_tabsPerModes = new List<TabsPerMode>();

	[SerializeField]
	private List<ModeBackupEnabled> list_backupStatusForModes = new List<ModeBackupEnabled>();

	/// <summary>
	/// Clearing gDefault stops Refresh, CheckModeViewState and ButtonDeactivated from showing or
	/// hiding any default view.
	/// </summary>
	public void VoidGDefault()
	{
		if(!b_isStandbyScreen)
			gDefault = null;
	}

	void Start()
	{
		Initialize();
	}

	private void OnDestroy()
	{
		UIEvents.ClosedByCancel -= ButtonDeactivated;
	}

	/// <summary>
	/// Lets Refresh build the maps lazily if a click arrives before Start has run.
	/// </summary>
	bool initialized = false;

	private void Initialize()
	{
		// Removing the handler before adding it keeps a single subscription even when Initialize
		// runs twice, once from Start and once from Refresh.
		UIEvents.ClosedByCancel -= ButtonDeactivated;
		UIEvents.ClosedByCancel += ButtonDeactivated;

		// Entries with a null button or panel are skipped. For a repeated button the first entry
		// wins. Each newly registered panel starts hidden.
		foreach (var item in gModeKeyVal)
			if (item.bButton != null && item.gMode != null)
				if(!buttonToMode.ContainsKey(item.bButton))
                {
					buttonToMode[item.bButton] = item.gMode;
					item.gMode.SetActive(false);

					var temp = item.bButton.GetComponent<ActiveStateSpriteSwap>();
                    if (temp != null)
						buttonToActiveView[item.bButton] = temp;
				}

		initialized = true;
		if (this.bTriggerFirst)
			FirstStart();
	}

	bool triggeredChangeOfFirstOnEnable = false;
	bool OriginalFirstOnEnable;
	bool OriginalbTriggerOnFirst;
	/// <summary>
	/// Suppresses the automatic first opening for the next enable only; the saved flags are put
	/// back in OnDisable.
	/// </summary>
	public void NotFirstOnEnableThisTime()
	{
		OriginalFirstOnEnable = FirstOnEnable;
		OriginalbTriggerOnFirst = bTriggerFirst;
		this.FirstOnEnable = false;
		this.bTriggerFirst = false;
		triggeredChangeOfFirstOnEnable = true;
	}

	private void OnDisable()
	{
		if (triggeredChangeOfFirstOnEnable)
		{
			this.FirstOnEnable = OriginalFirstOnEnable;
			this.bTriggerFirst = OriginalbTriggerOnFirst;
			triggeredChangeOfFirstOnEnable = false;
		}
	}

	public bool FirstOnEnable;
	/// <summary>
	/// Unity calls OnEnable before Start, so on the very first activation buttonToActiveView is
	/// still empty and FirstStart does nothing; the call through Initialize covers that case.
	/// </summary>
	private void OnEnable()
	{
		if (FirstOnEnable)
			if (bTriggerFirst)
				FirstStart();
	}

	/// <summary>
	/// Entries are matched by button, not by entry instance. The button is made non-interactable
	/// and its label is dimmed to a fixed dark blue. A panel that is open stays active but is no
	/// longer counted by AreAnyActive.
	/// </summary>
	public void RemoveModeKeyValue(ModeKeyValue mkvNew, UnityEngine.UI.Text t = null)
	{
		if (mkvNew.bButton.interactable == true)
		{
			mkvNew.bButton.interactable = false;
			if (t != null)
				t.color = new Color(0.1137f, 0.192f, 0.4274f);
		}
		List<ModeKeyValue> temp = new List<ModeKeyValue>();
		temp.AddRange(gModeKeyVal);
		for (int i = 0; i < temp.Count; i++)
			if (temp[i].bButton == mkvNew.bButton)
			{
				buttonToMode.Remove(temp[i].bButton);
				buttonToActiveView.Remove(temp[i].bButton);
				temp.Remove(temp[i]);
			}
		this.gModeKeyVal = temp.ToArray();
		// Because the removed button has left buttonToMode, gDefault is shown again if no other
		// registered panel is open.
		CheckModeViewState();

	}

	/// <summary>
	/// Re-enables the button, whitens its label and appends the entry. If the button is already
	/// registered, it keeps its old panel even though the new entry is still appended to the array.
	/// </summary>
	public void AddModeKeyValue(ModeKeyValue mkvNew, UnityEngine.UI.Text t = null)
	{
		if (mkvNew.bButton.interactable == false)
		{
			mkvNew.bButton.interactable = true;
			if (t != null)
				t.color = new Color(1, 1, 1);
		}
		List<ModeKeyValue> temp = new List<ModeKeyValue>();

		temp.AddRange(gModeKeyVal);
		temp.Add(mkvNew);
		this.gModeKeyVal = temp.ToArray();

		foreach (var item in gModeKeyVal)
			if (item.bButton != null && item.gMode != null)
				if (!buttonToMode.ContainsKey(item.bButton))
				{
					buttonToMode[item.bButton] = item.gMode;
					item.gMode.SetActive(false);

					var temparr = item.bButton.GetComponent<ActiveStateSpriteSwap>();
					if (temparr != null)
						buttonToActiveView[item.bButton] = temparr;
				}

		CheckModeViewState();
	}

	public void AddSubMenu(UnityEngine.UI.Button b, GameObject g)
	{
		if (!buttonToSubMenu.ContainsKey(b))
			buttonToSubMenu[b] = g;
	}
	
	/// <summary>
	/// Other buttons have their open panel and submenu closed, with one sprite flip per closed
	/// object. The pressed button toggles: an open panel closes; an open submenu closes; otherwise
	/// its panel opens. ib_temp records whether this call opened anything.
	/// </summary>
	public void Refresh(Button button)
	{
		if (!initialized)
			Initialize();

		bool ib_temp = false;
		// For an unregistered button the loop is skipped, ib_temp stays false, and the default
		// view is shown.
		if (buttonToMode.ContainsKey(button))
			foreach (var item in buttonToMode)
			{
				if (item.Key != button)
				{
					if (buttonToMode[item.Key].activeSelf)
					{
						buttonToMode[item.Key].SetActive(false);
						if (buttonToActiveView.ContainsKey(item.Key))
							buttonToActiveView[item.Key].ActiveStateToggle();
					}
					if (buttonToSubMenu.ContainsKey(item.Key))
						if (buttonToSubMenu[item.Key].activeSelf)
						{
							buttonToSubMenu[item.Key].SetActive(false);
							if (buttonToActiveView.ContainsKey(item.Key))
								buttonToActiveView[item.Key].ActiveStateToggle();
						}
				}
				else
					if (buttonToMode[item.Key].activeSelf)
					{
						// Pressing the button of the open panel closes it and hides all blockers.
						buttonToMode[item.Key].SetActive(false);
						ToggleBlocker(null);
					}
					else
						if (buttonToSubMenu.ContainsKey(item.Key))
						{
							// With a submenu open, pressing closes only the submenu. ib_temp stays
							// false, so the default view comes back.
							if (buttonToSubMenu[item.Key].activeSelf)
								buttonToSubMenu[item.Key].SetActive(false);
							else
							{
								buttonToMode[item.Key].SetActive(true);
								ib_temp = true;
							}
						}
						else
						{
							buttonToMode[item.Key].SetActive(true);
							// The blocker is chosen by the exact GameObject name; any other name
							// leaves the blockers unchanged.
							switch (item.Key.name)
							{
								case "Button Main Down Graphics":
									ToggleBlocker(go_blockerGraphics);
									break;
								case "Button Main Bottom Controls":
									ToggleBlocker(go_blockerControls);
									break;
								case "Button Main Top Modes":
									ToggleBlocker(go_blockerModes);
									break;
								case "Button Main Down Monitoring":
								case "Button Main Down Tools":
								case "Button Main Down Events":
								case "Button Main Down System":
								case "Button Main Bottom Alarms":
									ToggleBlocker(go_blockerRegular);
									break;
							}
							ib_temp = true;
						}
			}

		// For example, closing the only open panel leaves ib_temp false, so gDefault is shown (on
		// the standby screen only in Standby mode). Opening any panel hides gDefault.
		if (!ib_temp)
        {
			if (gDefault != null)
			{
				if (b_isStandbyScreen)
				{
					if (VentilatorLogic.Instance.RunModeActive.Equals(RunMode.Standby))
						gDefault.SetActive(true);
				}
				else
					gDefault.SetActive(true);
			}
		}
		else if (gDefault != null)
			gDefault.SetActive(false);
     }

	private void ButtonDeactivated(Button b)
	{
		// raised while the cancelled panel is still open; it closes right after
		if (buttonToMode.ContainsKey(b) && AreAnyActive())
			ActivateDefault();
	}

	public void CheckModeViewState()
	{
		if (!AreAnyActive())
			ActivateDefault();
	}

	/// <summary>
	/// Checks mode panels only; open submenus do not count.
	/// </summary>
	private bool AreAnyActive()
	{
		bool isActive = false;
		foreach (var item in buttonToMode)
			if (buttonToMode[item.Key].activeSelf)
				isActive = true;

		return isActive;
	}

	/// <summary>
	/// Only ever shows gDefault; hiding it is done in Refresh.
	/// </summary>
	private void ActivateDefault()
	{
		if (gDefault != null)
		{
			if (b_isStandbyScreen)
			{
				if (VentilatorLogic.Instance.RunModeActive.Equals(RunMode.Standby))
					gDefault.SetActive(true);
			}
			else
				gDefault.SetActive(true);
		}
	}

	/// <summary>
	/// Acts only when the first entry's button has a sprite view and is interactable; its
	/// GameObject is reactivated first. The sprite is flipped before Refresh opens the panel.
	/// </summary>
	public void FirstStart()
	{
		if (this.gModeKeyVal.Length > 0)
			if (buttonToActiveView.ContainsKey(gModeKeyVal[0].bButton))
			{
				if (!gModeKeyVal[0].bButton.gameObject.activeSelf)
					gModeKeyVal[0].bButton.gameObject.SetActive(true);
                if (buttonToActiveView[gModeKeyVal[0].bButton].gameObject.GetComponent<Button>().interactable)
                {
					buttonToActiveView[gModeKeyVal[0].bButton].ActiveStateToggle();
					Refresh(gModeKeyVal[0].bButton);
				}
			}
	}
	
	/// <summary>
	/// Hides all four blockers, then shows the given one; null leaves none visible. All four fields
	/// must be assigned.
	/// </summary>
	public void ToggleBlocker(GameObject blocker)
    {
		go_blockerRegular.SetActive(false);
		go_blockerGraphics.SetActive(false);
		go_blockerControls.SetActive(false);
		go_blockerModes.SetActive(false);
		if (blocker)
			blocker.SetActive(true);
	}

	/// <summary>
	/// Closes panels and submenus with matching sprite flips, but leaves gDefault and the blockers
	/// as they are.
	/// </summary>
	public void CloseAll()
    {
		foreach (var item in buttonToMode)
        {
			if (buttonToMode[item.Key].activeSelf)
			{
				buttonToMode[item.Key].SetActive(false);
				if (buttonToActiveView.ContainsKey(item.Key))
					buttonToActiveView[item.Key].ActiveStateToggle();
			}
			if (buttonToSubMenu.ContainsKey(item.Key))
				if (buttonToSubMenu[item.Key].activeSelf)
				{
					buttonToSubMenu[item.Key].SetActive(false);
					if (buttonToActiveView.ContainsKey(item.Key))
						buttonToActiveView[item.Key].ActiveStateToggle();
				}
		}
	}

	/// <summary>
	/// The apnea backup flag on parameterLogic is set even when no row matches. The per-mode flag
	/// and the canvas fades apply only to a row whose name matches exactly, case included.
	/// </summary>
	public void EnableBackupForMode(bool isVirtual)
    {
		string modeName = isVirtual ? VentilatorLogic.Instance.virtualModeName : VentilatorLogic.Instance.activeModeName;
		var entry = list_backupStatusForModes.Find(cur => cur.modeName.Equals(modeName));

		VentilatorLogic.Instance.parameterLogic.setApneaBackup(true);
		if (entry != null)
        {
			entry.isEnabled = true;

			if (!isVirtual)
			{
				Debug.Log("ENABLE REAL");
				foreach (CanvasGroup cgr in list_cgrToToggle)
					Utils.FadeTargetCanvasGroup_SmootherStep(cgr, 0.01f, 1.0f,true , true);
            }
            else
            {
				Debug.Log("ENABLE VIRTUAL");
				foreach (CanvasGroup cgr in list_cgrToToggleVirtual)
					Utils.FadeTargetCanvasGroup_SmootherStep(cgr, 0.01f, 1.0f, true, true);
			}
		}
    }

	public void DisableBackupForMode(bool isVirtual)
	{
		string modeName = isVirtual ? VentilatorLogic.Instance.virtualModeName : VentilatorLogic.Instance.activeModeName;
		var entry = list_backupStatusForModes.Find(cur => cur.modeName.Equals(modeName));

		VentilatorLogic.Instance.parameterLogic.setApneaBackup(false);
		if (entry != null)
        {
			entry.isEnabled = false;

			if (!isVirtual)
			{
				Debug.Log("DISABLE REAL");
				foreach (CanvasGroup cgr in list_cgrToToggle)
					Utils.FadeTargetCanvasGroup_SmootherStep(cgr, 0.01f, 0.0f, false, false);
			}
			else
			{
				Debug.Log("DISABLE VIRTUAL");
				foreach (CanvasGroup cgr in list_cgrToToggleVirtual)
					Utils.FadeTargetCanvasGroup_SmootherStep(cgr, 0.01f, 0.0f, false, false);
			}
		}
	}

	/// <summary>
	/// Has a side effect: the stored per-mode flag is pushed into parameterLogic before it is read
	/// back. An unknown mode returns the current global value.
	/// </summary>
	public bool IsBackupEnabledForMode(string modeName)
    {
		var entry = list_backupStatusForModes.Find(cur => cur.modeName.Equals(modeName));
		if (entry != null)
			VentilatorLogic.Instance.parameterLogic.setApneaBackup(entry.isEnabled);
		return VentilatorLogic.Instance.parameterLogic.getApneaBackup();
	}

	/// <summary>
	/// Matches mode names without regard to case and sets both tabs to the same value. An unknown
	/// mode logs an error and leaves the tabs as they are.
	/// </summary>
	public void EnableTabsForCurrentMode(bool isVirtual)
	{
		string modeName = isVirtual ? VentilatorLogic.Instance.virtualModeName : VentilatorLogic.Instance.activeModeName;
		
		var entry = list_tabsPerModes.Find((cur) => cur.modeName.ToUpper().Equals(modeName.ToUpper()));

		if (entry != null)
		{
			this.go_moreTab_active.SetActive(entry.enabled_more);
			this.go_moreTab_virtual.SetActive(entry.enabled_more);
		}
		else
			Debug.LogError("MODE ENTRY WAS NOT FOUND: " + modeName);
	}
}

/// <summary>
/// An inspector row holding the stored backup flag for one mode name.
/// </summary>
[System.Serializable]
public class ModeBackupEnabled
{
	public string modeName;
	[SerializeField] public bool isEnabled = false;
}

/// <summary>
/// An inspector row giving tab visibility for one mode; the tab is visible unless it is unticked.
/// </summary>
[System.Serializable]
public class TabsPerMode
{
	public string modeName;

	[SerializeField] public bool enabled_more = true;
}
