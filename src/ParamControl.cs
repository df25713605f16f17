/*
 * Connects a parameter button to the ventilator's edit manager. BecameHotControl opens an edit,
 * EndHotControl closes it, and disabling the object closes an edit it still holds. Clicks record
 * this control in GlobalVariables.clickedParamControl.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ParamControl : MonoBehaviour, IPointerClickHandler
{
	Button myButton;
	public ButtonRefHolder myBRef;
	public Text myLabel;
	public Text myAltLabel;
	public ParamControlledType _myParamControlType;
	DummyParamSingletonsModeManager _sceneDM;
	public enum ParamControlledType
	{
		Current = 0,
		Max = 1,
		Min = 2,
	}
	// Start is called before the first frame update
	public void Start()
    {
		if (VentilatorLogic.Instance != null)
		{
			_sceneDM = VentilatorLogic.Instance.SingletonsModeManager;
			myButton = gameObject.GetComponent<Button>();
		}
	}

	public void BecameHotControl()
	{
		if (_sceneDM != null)
		{
			_sceneDM.StartEdit(myBRef, this, myBRef.bIsVirtual);
		}
	}

	public void EndHotControl()
	{
		// The edit ends with the final flag true only while this control is
		// GlobalVariables.hotParamControl; otherwise the flag is false.
		if (GlobalVariables.hotParamControl == this)
		{
			if (_sceneDM != null)
			{
				_sceneDM.EndEdit(myBRef, this, myBRef.bIsVirtual, true);
			}
		}
		else
		{
			if (_sceneDM != null)
			{
				_sceneDM.EndEdit(myBRef, this, myBRef.bIsVirtual, false);
			}
		}
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		// A non-interactable button is not recorded. With no Button found in Start, the click is
		// logged and recorded anyway.
		if (myButton != null)
		{
			if (myButton.interactable)
			{
				GlobalVariables.clickedParamControl = this;
			}
		}
		else
		{
			Debug.LogError("Param Control clicked where Button was null ", gameObject);
			GlobalVariables.clickedParamControl = this;
		}
	}

	void OnDisable()
	{
		// Clears the hot reference before ending the edit with false, so a disabled control does
		// not stay hot.
		if (GlobalVariables.hotParamControl == this)
		{
			GlobalVariables.hotParamControl = null;
			if (_sceneDM != null)
			{
				_sceneDM.EndEdit(myBRef, this, myBRef.bIsVirtual, false);
			}
		}
	}

	public void SetLabelText(string displayText)
	{
	}

	public bool CheckVirtualMode()
	{
		return myBRef.bIsVirtual;
	}
}
