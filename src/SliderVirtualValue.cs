/*
 * Swaps a slider's real value Text for a virtual value Text on the same object: DisplayText shows
 * it while running or when bypassed, SetValue formats the number, and HideText restores the real
 * Text.
 */
using UnityEngine;
using UnityEngine.UI;

public class SliderVirtualValue : MonoBehaviour
{

	private Text txt_virtualValue;
	[SerializeField]
	private Text txt_realValue;

	private bool b_isCompliance = false;
	// Start is called before the first frame update
	public void Start()
	{
		txt_virtualValue = GetComponent<Text>();
		txt_virtualValue.enabled = false;
	}

	public void DisplayText(bool bypass = false)
	{
		// The bypass flag also selects compliance formatting for later SetValue calls, so
		// DisplayText should come before SetValue.
		b_isCompliance = bypass;
		// Outside Running mode the swap happens only when bypass is true; otherwise visibility is
		// left as it is.
		if (VentilatorLogic.Instance.RunModeActive.Equals(RunMode.Running) | bypass)
		{
			txt_realValue.enabled = false;
			if (!txt_virtualValue)
			{
				txt_virtualValue = GetComponent<Text>();
			}
			txt_virtualValue.enabled = true;
		}
	}

	public void SetValue(float virtValue)
	{
		if (!txt_virtualValue)
		{
			txt_virtualValue = GetComponent<Text>();
		}
		if (!b_isCompliance)
		{
			txt_virtualValue.text = virtValue.ToString();
		}
		else
		{
			// Compliance values print as whole signed percents: for example, 12.4 gives "+12%", -3
			// gives "-3%" and 0 gives "0%".
			txt_virtualValue.text = (virtValue > 0 ? "+" : "") + virtValue.ToString("0") + "%";
		}
	}

	public void HideText()
	{
		txt_realValue.enabled = true;
		if (!txt_virtualValue)
		{
			txt_virtualValue = GetComponent<Text>();
		}
		txt_virtualValue.enabled = false;
	}
}
