using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Swaps a button between its inactive and active look (menu buttons whose window is open, the
/// parameter button that is being edited). On a parameter button the dynamic-limit dots take
/// another colour while it is active, so that they stay visible on the active background.
/// </summary>
public class ActiveStateSpriteSwap : MonoBehaviour
{
	public Button myButton;

	[SerializeField] private Sprite spr_active;
	[SerializeField] private Sprite spr_inactive;
	[SerializeField] private Color col_dynLimActive = Color.white;

	public Image DynMinLim;
	public Image DynMaxLim;

	private bool b_isActive;
	private Color col_dynMinLimInactive;
	private Color col_dynMaxLimInactive;

	public bool IsActive
	{
		get => b_isActive;
	}

	void Awake()
	{
		if (myButton == null)
			myButton = GetComponent<Button>();

		if (spr_inactive == null && myButton != null && myButton.image != null)
			spr_inactive = myButton.image.sprite;
	}

	public void ActiveStateToggle()
	{
		b_isActive = !b_isActive;

		if (myButton == null)
			myButton = GetComponent<Button>();

		if (myButton != null && myButton.image != null)
		{
			Sprite spr = b_isActive ? spr_active : spr_inactive;
			if (spr != null)
				myButton.image.sprite = spr;
		}

		SwapDynLimColor(DynMinLim, ref col_dynMinLimInactive);
		SwapDynLimColor(DynMaxLim, ref col_dynMaxLimInactive);
	}

	private void SwapDynLimColor(Image img, ref Color col_inactive)
	{
		if (img == null)
			return;

		if (b_isActive)
		{
			col_inactive = img.color;
			img.color = col_dynLimActive;
		}
		else
		{
			img.color = col_inactive;
		}
	}
}
