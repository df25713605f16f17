/*
 * Lets a parameter value shown on a ButtonRefHolder be changed with the mouse wheel. Awake reads
 * the current, minimum and maximum values from the holder's text fields. While ChangeValid is set,
 * each scroll step moves the value by one, clamps it and writes it to the text, a grey bar or a
 * pointer triangle. A Max and a Min control can be paired through _myOppositeInputCatch so neither
 * passes the other, and a click reports the changed value to ParameterLogic.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class InputCatch : MonoBehaviour, IScrollHandler, IPointerClickHandler
{
	bool _changeVal;
	private float fMin = -2000000;
	private float fMax = 20000000;
	private float fMaxPosPercent = 100;
	private float fMinDegree = 118;
	private float fMaxDegree = -118;
	/// <summary>
	/// Left at its default of 0, so in CalcTriCurrentVal a value at or below fMin gives the full
	/// fMinDegree turn.
	/// </summary>
	private float fMaxNegPercent;

	public InputCatch _myOppositeInputCatch;
	ButtonRefHolder _myBR;
	ParameterLogic _sceneParamLog;
	public enum ParamValType
	{
		Current = 0,
		Max = 1,
		Min = 2,
	}

	public bool ChangeValid
	{
		get
		{
			return _changeVal;
		}
		set
		{
			_changeVal = value;
		}
	}

	private string valueTemp;
	private bool bIsFloat;
	private float fCurrentVal, fOriginalVal;
	public RectTransform _myGreyBar;
	public ParamValType _myType;
	private ParamControlButton _myParamButton;

	void Awake()
	{
		_myParamButton = gameObject.GetComponent<ParamControlButton>();
		if (_myParamButton == null)
		{
			ParamControlButton[] parentPCs = gameObject.GetComponentsInParent<ParamControlButton>();
			if (parentPCs.Length > 0)
			{
				_myParamButton = parentPCs[0];
			}
		}


		_sceneParamLog = VentilatorLogic.Instance.myPM;
		if (_myBR == null)
		{

			_myBR = gameObject.GetComponent<ButtonRefHolder>();

			// With a holder on this object, the control edits its current value, reading Value or,
			// when that is unassigned, altValue. The parsed number is also kept as the reset
			// value. Unparsable text leaves bIsFloat false, which blocks ChangeValues, and
			// unparsable limits keep the wide defaults.
			if (_myBR != null)
			{
				if (_myBR.Value != null)
				{
					bIsFloat = float.TryParse(_myBR.Value.text, out float fParse);
					if (bIsFloat)
					{
						fCurrentVal = fParse;
						fOriginalVal = fParse;
					}
				}
				else
				{
					bIsFloat = float.TryParse (_myBR.altValue.text, out float fParse);
					if (bIsFloat)
					{
						fCurrentVal = fParse;
						fOriginalVal = fParse;
					}
				}

				if (_myBR.minValue != null)
				{
					if (float.TryParse(_myBR.minValue.text, out float fParse))
					{
						fMin = fParse;
					}
				}
				else
				{
					if (float.TryParse(_myBR.altMinValue.text, out float fParse))
					{
						fMin = fParse;
					}
				}
				if (_myBR.maxValue != null)
				{
					if (float.TryParse(_myBR.maxValue.text, out float fParse))
					{
						fMax = fParse;
					}
				}
				else
				{
					if (float.TryParse(_myBR.altMaxValue.text, out float fParse))
					{
						fMax = fParse;
					}
				}

				if (_myBR.tri != null)
				{
					MoveTri(fCurrentVal);
				}
			}
			else
			{
				// Otherwise the holder comes from a parent, and the object's name picks the role.
				// A name containing top edits the maximum with a limit 50 above it, and bottom
				// edits the minimum with a limit 50 below it. Example: a maximum of 30 gives fMax
				// 80.
				ButtonRefHolder[] parentBRs = gameObject.GetComponentsInParent<ButtonRefHolder>();
				if (parentBRs.Length > 0)
				{
					_myBR = parentBRs[0];
				}
				if (_myBR != null)
				{
					if (gameObject.name.ToLower().Contains("top"))
					{
						if (float.TryParse(_myBR.maxValue ? _myBR.maxValue.text : _myBR.altMaxValue.text, out float fParse))
						{
							fCurrentVal = fParse;
							bIsFloat = true;
							_myType = ParamValType.Max;
							fMax = fCurrentVal + 50;
						}
					}
					else if (gameObject.name.ToLower().Contains("bottom"))
					{
						if (float.TryParse(_myBR.minValue ? _myBR.minValue.text : _myBR.altMinValue.text, out float fParse))
						{
							fCurrentVal = fParse;
							bIsFloat = true;
							_myType = ParamValType.Min;
							fMin = fCurrentVal - 50;
						}
					}
				}
			}
		}
	}

	public void SetToOriginalValue()
	{
		fCurrentVal = fOriginalVal;
		_myBR.SetValueText(fCurrentVal.ToString());
	}

	bool valueChanged = false;
	public void OnPointerClick(PointerEventData eventData)
	{
		// Reports only when a scroll has changed the value since the last report.
		if (valueChanged && _sceneParamLog != null)
		{
			_sceneParamLog.CatchValueChange(_myBR.unity_ID, fCurrentVal);
			valueChanged = false;
		}
	}

	public void OnScroll(PointerEventData eventData)
	{
		if (_changeVal)
		{
			// Normalizing keeps only the direction, so a vertical scroll changes the value by one
			// whatever the wheel speed.
			ChangeValues(eventData.scrollDelta.normalized.y);
		}
	}

	public void ChangeValues(float valDelta)
	{
		if (_myBR != null && bIsFloat)
		{
			fCurrentVal += valDelta;

			if (valDelta != 0)
			{
				valueChanged = true;
			}

			// A Max control uses the paired control's current value as its floor, and a Min
			// control uses it as its ceiling, so the two can meet but not cross. Example: with min
			// at 10 and max at 12, scrolling max down three times stops it at 10.
			if (_myType == ParamValType.Max)
			{
				if (_myOppositeInputCatch != null)
				{
					fMin = _myOppositeInputCatch.fCurrentVal;
				}
			}
			if (fCurrentVal <= fMin)
			{
				fCurrentVal = fMin;
			}
			if (_myType == ParamValType.Min)
			{
				if (_myOppositeInputCatch != null)
				{
					fMax = _myOppositeInputCatch.fCurrentVal;
				}
			}
			if (fCurrentVal >= fMax)
			{
				fCurrentVal = fMax;
			}

			if (_myBR.tri != null)
			{
				MoveTri(fCurrentVal);
			}

			if (_myParamButton != null)
			{
				_myParamButton.TakeValueFromControl(fCurrentVal, gameObject.name);
			}

			switch (_myType)
			{
				case ParamValType.Current:
					if (_myBR.Value)
					{
						_myBR.SetValueText(fCurrentVal.ToString());
					}
					else
					{
						_myBR.altValue.text = fCurrentVal.ToString();
					}
					break;
				case ParamValType.Max:
					if (_myBR.maxValue)
					{
						_myBR.maxValue.text = fCurrentVal.ToString();
					}
					else
					{
						_myBR.altMaxValue.text = fCurrentVal.ToString();
					}

					MoveMaxBar(fCurrentVal);
					break;
				case ParamValType.Min:
					if (_myBR.minValue)
					{
						_myBR.minValue.text = fCurrentVal.ToString();
					}
					else
					{
						_myBR.altMinValue.text = fCurrentVal.ToString();
					}

					MoveMinBar(fCurrentVal);
					break;
			}
		}
	}

	/// <summary>
	/// The bar height equals the percentage of the range above the current maximum. Example: fMax
	/// 150, paired fMin -50 and current max 110 give (40 / 200) * 100 = 20.
	/// </summary>
	void MoveMaxBar(float currentMax)
	{
		float totalValue = fMax - (_myOppositeInputCatch != null ? _myOppositeInputCatch.fMin : fMin);
		float finalPercent = ((fMax - currentMax) / totalValue) * 100;

		float desiredHeight = 100 * finalPercent * 0.01f;

		if (_myGreyBar != null)
		{
			_myGreyBar.sizeDelta = new Vector2(_myGreyBar.sizeDelta.x, desiredHeight);
		}
	}

	/// <summary>
	/// Mirrors MoveMaxBar from the bottom: with fMin -50, paired fMax 150 and current min 10, the
	/// height is 30.
	/// </summary>
	void MoveMinBar(float currentMin)
	{
		float totalValue = (_myOppositeInputCatch != null ? _myOppositeInputCatch.fMax : fMax) - fMin;
		float finalPercent = ((currentMin - fMin) / totalValue) * 100;

		float desiredHeight = 100 * finalPercent * 0.01f;
		if (_myGreyBar != null)
		{
			_myGreyBar.sizeDelta = new Vector2(_myGreyBar.sizeDelta.x, desiredHeight);
		}
	}

	void MoveTri(float currentVal)
	{
		float rotInfo = CalcTriCurrentVal(currentVal);
		Debug.LogError("Input catch was used. Do not depricate! This is to test if it is still used in dynamic objects.");
		_myBR.tri.transform.rotation = Quaternion.Euler(new Vector3(0, 0, rotInfo));
	}

	/// <summary>
	/// Maps the value's position in fMin..fMax to a Z rotation. At 50% the rotation is 0, and each
	/// percent away turns 2.36 degrees, positive below the middle and negative above, reaching ±118
	/// at the ends. Example: range 0..100 and value 75 give (75 - 50) * -2.36 = -59.
	/// </summary>
	float CalcTriCurrentVal(float currentVal)
	{
		float fTotalVal = fMax - fMin;
		Debug.LogError("Input catch was used. Do not depricate! This is to test if it is still used in dynamic objects.");

		float realPercent = ((currentVal - fMin) / fTotalVal) * 100;

		float triRot = 0;
		if (realPercent <= fMaxNegPercent)
		{
			triRot = fMinDegree;
		}
		else if (realPercent >= fMaxPosPercent)
		{
			triRot = fMaxDegree;
		}
		else if (Mathf.Approximately(realPercent,50))
		{
			triRot = 0f;
		}
		else if (realPercent > 50)
		{
			triRot = (realPercent - 50) * -2.36f;
		}
		else
		{
			triRot = Mathf.Abs(realPercent - 50) * 2.36f;
		}

		return triRot;
	}
}
