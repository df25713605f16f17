using UnityEngine;
using UnityEngine.UI;

public class LoopSaveButton : MonoBehaviour {

	/// <summary>
	/// A reference to the button controller script.
	/// </summary>
	Button btn_saveLoop;
	/// <summary>
	/// A reference to the button image.
	/// </summary>
	Image img_buttonImage;
	/// <summary>
	/// A reference to the parent object with LoopsDisplay script attatched.
	/// </summary>
	LoopsDisplay ref_loopDisplay;
	[SerializeField]
	GameObject go_dateObject;
	[SerializeField]
	GameObject go_timeObject;
	[SerializeField]
	Sprite spr_normal;
	[SerializeField]
	Sprite spr_pressed;
	[SerializeField]
	Sprite spr_normalSelected;
	[SerializeField]
	Sprite spr_pressedSelected;

	void Start () 
	{
		ref_loopDisplay = transform.parent.GetComponent<LoopsDisplay> ();
		btn_saveLoop = GetComponent<Button> ();
		img_buttonImage = GetComponent<Image> ();

		Toggle (ref_loopDisplay.HasStoredBuffer());
	}

	public void OnClick(bool toggle)
	{
		//clear the stored curve buffers
		CurveManager cMan = GameObject.FindObjectOfType<CurveManager> ();
		cMan.ref_storedHorBuffer = null;
		cMan.ref_storedVERBuffer = null;

		Toggle (toggle);
	}

	void Toggle(bool toggle)
	{
		go_dateObject.SetActive (toggle);
		go_timeObject.SetActive (toggle);

		if (toggle)
		{
			//if there is not currently a stored buffer then store the current date and time
			if (!ref_loopDisplay.HasStoredBuffer ())
			{
				ref_loopDisplay.SetDateAndTime (go_dateObject.GetComponent<Text> ().text, go_timeObject.GetComponent<Text> ().text);
			}
			else
			{
				string[] dateAndTime = ref_loopDisplay.GetDateAndTime ();
				go_dateObject.GetComponent<DisplayCurrentDate> ().SetText (dateAndTime [0]);
				go_timeObject.GetComponent<DisplayCurrentDate> ().SetText (dateAndTime [1]);
			}
		}

		ref_loopDisplay.OnEnableReferenceLoop (toggle);

		//toggle the onClickEvent
		btn_saveLoop.onClick.RemoveAllListeners ();
		btn_saveLoop.onClick.AddListener (delegate {OnClick (!toggle);});

		//switch out the sprites
		img_buttonImage.sprite = toggle ? spr_pressed : spr_normal;

		SpriteState spriteState = new SpriteState ();
		spriteState.highlightedSprite = toggle ? spr_pressedSelected : spr_normalSelected;
		spriteState.pressedSprite = toggle ? spr_normal : spr_pressed;
		spriteState.disabledSprite = btn_saveLoop.spriteState.disabledSprite;
		btn_saveLoop.spriteState = spriteState;
	}
}
