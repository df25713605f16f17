/*
 * Every frame, tints an Image with col_active while a parent Button is interactable and with
 * col_passive otherwise. With no Button assigned, the color changes only through direct
 * SetToActive or SetToPassive calls.
 */
using UnityEngine;
using UnityEngine.UI;

public class SwapSpriteColor : MonoBehaviour
{
	[SerializeField]
	private Image img_myImage;
	[SerializeField]
	private Button btn_parentButton;
	[SerializeField]
	private Color col_active = Color.white;
	[SerializeField]
	private Color col_passive = Color.white;

	void Update()
	{
		if (btn_parentButton)
		{
			UpdateState();
		}
	}

	private void UpdateState()
	{
		if (btn_parentButton.interactable)
		{
			SetToActive();
		}
		else
		{
			SetToPassive();
		}
	}

	public void SetToActive()
	{
		img_myImage.color = col_active;
	}

	public void SetToPassive()
	{
		img_myImage.color = col_passive;
	}
}
