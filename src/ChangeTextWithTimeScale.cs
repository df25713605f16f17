/*
 * Shows the time scale as a whole number between preString and postString. It is refreshed by
 * EventSystemExtension.ChangeTimeScale events and shows 0 while paused.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChangeTextWithTimeScale : MonoBehaviour
{
	Text myText;
	public string preString = "";
	public string postString = "";

	// Start is called before the first frame update
	void Start()
    {
		if (myText == null)
		{
			myText = gameObject.GetComponent<Text>();
		}
		if (myText != null)
		{
			myText.text = preString + Time.timeScale.ToString ("0") + postString;
			EventSystemExtension.ChangeTimeScale.AddListener(CatchTimeChangeForText);
		}
	}

	/// <summary>
	/// OnEnable runs before Start, so on the first enable myText is still null and nothing is shown
	/// until Start runs.
	/// </summary>
	private void OnEnable()
	{
		CatchTimeChangeForText(Time.timeScale);
	}

	private void OnDestroy()
	{
		EventSystemExtension.ChangeTimeScale.RemoveListener(CatchTimeChangeForText);
	}

	public void ChangeTextWithPauseToggle(bool paused)
	{
		if (paused)
		{
			CatchTimeChangeForText(0);
		}
		else
		{
			CatchTimeChangeForText(Time.timeScale);
		}
	}

	private void CatchTimeChangeForText(float timeChange)
	{
		if (myText != null)
		{
			// The format "0" rounds to an integer, so 2.4 shows as 2.
			myText.text = preString + timeChange.ToString ("0") + postString;
		}
	}
}
