/*
 * Shows a chapter message whenever the patient model's current chapter changes, checked on each
 * physics step. Start and OnEnable record the chapter, so a change made while disabled is not
 * announced on re-enable.
 */
using UnityEngine;

public class ChapterChangeMessage : MonoBehaviour
{
	public UserMessage myUM;
	public int currentChap;
	private string messageForChapChange = "Chapter: ";

	void Start()
	{
		currentChap = VentilatorLogic.Instance.patientModel.getCurrentChapter();
	}

	private void OnEnable()
	{
		currentChap = VentilatorLogic.Instance.patientModel.getCurrentChapter();
	}

	void FixedUpdate()
	{
		if (VentilatorLogic.Instance.patientModel.getCurrentChapter() != currentChap)
		{
			currentChap = VentilatorLogic.Instance.patientModel.getCurrentChapter();
			ChapMessag();
		}
	}

	void ChapMessag()
	{
		if (myUM != null)
		{
			// The shown total is the chapter count minus one: with 5 chapters and chapter 2
			// current, the text is Chapter: 2/4.
			int lastChapter = VentilatorLogic.Instance.patientModel.getChapterCount() - 1;
			myUM.SetActiveAndSetText(messageForChapChange + VentilatorLogic.Instance.patientModel.getCurrentChapter().ToString() + "/" + lastChapter.ToString());
		}
	}
}
