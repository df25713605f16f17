/*
 * Shows or hides the tab buttons and picks a visible tab panel to match the layout manager's
 * selected field and current display object. OnEnable runs CheckPropertabs, which reads the
 * selected field's availability flags into ActivateAppropriateTabs and then maps the display
 * object's kind to SetActiveTab. The Graphics button follows the field's DynamicLungAvailable
 * flag.
 */
using UnityEngine;

public class LayoutUITabs : MonoBehaviour{
	public enum FieldType {Graphic, Waveform, Loop, Trend, NONE}
	public LayoutManager sceneLayoutManager;
	public GameObject WaveFormsButton, TrendsButton, LoopsButton, GraphicsButton;
	public GameObject WaveFormsTab, TrendsTab, LoopsTab, GraphicsTab;

	//------------------------------------------------------------------
	void OnEnable () {
		CheckPropertabs();
	}
	//------------------------------------------------------------------
	public void CheckPropertabs()
	{
		// sceneLayoutManager must be assigned, or this line throws when the component is enabled.
		if (sceneLayoutManager.SelectedField != null)
		{
			Field sF = sceneLayoutManager.SelectedField;
			if (sF != null)
				ActivateAppropriateTabs(sF.WaveFormsAvailable, sF.TrendsAvailable, sF.LoopsAvailable, sF.DynamicLungAvailable);

			// NOW SETUP ACTIVE TAB !!!!!!
		
			if (sceneLayoutManager.curDisplayObj != null)
			{
				// Checks run in this order and the first match wins; if no kind matches, the tab
				// panels keep their current state.
				if (sceneLayoutManager.curDisplayObj.IsGraphic())
					SetActiveTab(FieldType.Graphic);
				else if (sceneLayoutManager.curDisplayObj.IsLoop())
					SetActiveTab(FieldType.Loop);
				else if (sceneLayoutManager.curDisplayObj.IsWaveForm().Key)
					SetActiveTab(FieldType.Waveform);
				else if (sceneLayoutManager.curDisplayObj.isTrend())
					SetActiveTab(FieldType.Trend);
			}
		}

	}
	//------------------------------------------------------------------
	public void ActivateAppropriateTabs(bool WaveFormsAvailable, bool TrendsAvailable, bool LoopsAvailable, bool GraphicsAvailable) {
		
		// Buttons are optional: an unassigned one is skipped rather than throwing.
		if (WaveFormsButton != null)
			WaveFormsButton.SetActive(WaveFormsAvailable);
		if (TrendsButton != null)
			TrendsButton.SetActive(TrendsAvailable);
		if (LoopsButton != null)
			LoopsButton.SetActive(LoopsAvailable);
		if (GraphicsButton != null)
			GraphicsButton.SetActive(GraphicsAvailable);


	}
	//------------------------------------------------------------------
	public void SetActiveTab(FieldType fieldType) {
		// Outside C6 mode the tab panels are left exactly as they are.
		if (!ApplicationManager.Instance.isC6)
			return;

		// Unlike the buttons, all four panels must be assigned. Hiding every panel first leaves at
		// most one visible, and FieldType.NONE leaves all four hidden.
		WaveFormsTab.SetActive(false);
		TrendsTab.SetActive(false);
		LoopsTab.SetActive(false);
		GraphicsTab.SetActive(false);

		switch (fieldType) {
			case FieldType.Waveform:
				WaveFormsTab.SetActive(true);
				break;
			case FieldType.Trend:
				TrendsTab.SetActive(true);
				break;
			case FieldType.Loop:
				LoopsTab.SetActive(true);
				break;
			case FieldType.Graphic:
				GraphicsTab.SetActive(true);
				break;
		}
	}
	//------------------------------------------------------------------
}															// CLASS END	LayoutUITabs
