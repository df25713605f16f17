/*
 * Stores a chapter's text and number in myChap. ChangeToMyChapter only logs them, and only when
 * the text is set.
 */
using UnityEngine;

public class ChangeScenarioChapter : MonoBehaviour
{
    public Chapter myChap;

	public void SetMyChapter (string sForText, int chapInt)
	{
		myChap.sChapter = sForText;
		myChap.iChapter = chapInt;
	}

	public void ChangeToMyChapter()
	{
		if (myChap.sChapter != null)
		{
			Debug.Log($"Change to my scenario chapter {myChap.sChapter} my chapter int {myChap.iChapter}");
		}
	}
}
