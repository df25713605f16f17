using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class ActivableRadioButton : MonoBehaviour, IActivatable
{
	//if preset index is -1, register without index
	public int presetIndex = -1;

	private Button myButton;
	public RadioManagerActivables parentRadioButtonManager;

	public void Activate(bool active)
	{
		//activate
		if (myButton != null)
		{
			myButton.interactable = active;
		}
	}

	public void RadioButtonClicked()
	{
		//call parent radio button manager
		if (parentRadioButtonManager != null)
		{
			parentRadioButtonManager.ActivatableClicked(this);
		}
	}

	void Start()
	{
		myButton = gameObject.GetComponent<Button>();
		parentRadioButtonManager = gameObject.GetComponentInParent<RadioManagerActivables>();

		if (parentRadioButtonManager != null)
		{
			//first, register radio button, with index if possible
			if (presetIndex > -1)
			{
				parentRadioButtonManager.RegisterRadioButton(this, presetIndex);
			}
			else
			{
				parentRadioButtonManager.RegisterRadioButton(this);
			}

			//add a click listener for clicking the button
			myButton.onClick.AddListener(RadioButtonClicked);
		}
	}
}
