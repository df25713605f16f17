using UnityEngine;
using UnityEngine.UI;

public class ButtonInteractableVentRunning : MonoBehaviour
{
	Button myButton;
	// Start is called before the first frame update
	void Start()
    {
		myButton = gameObject.GetComponent<Button>();
    }

    // Update is called once per frame
    void Update()
    {
		if (myButton != null)
		{
			if (!myButton.interactable)
			{
				if (VentilatorLogic.Instance.RunModeActive == RunMode.Running)
				{
					myButton.interactable = true;
				}
			}
			else
			{
				if (VentilatorLogic.Instance.RunModeActive == RunMode.Standby)
				{
					myButton.interactable = false;
				}
			}
		}
	}
}
