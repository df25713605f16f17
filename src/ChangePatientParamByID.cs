/*
 * Applies one increase or decrease step to a parameter as a complete edit. Each call opens an edit
 * on the mode manager, changes the value once and closes the edit with the final flag true.
 * Nothing happens unless both references are set.
 */
using UnityEngine;

public class ChangePatientParamByID : MonoBehaviour
{
	public ButtonRefHolder myBRH;
	public ParamControl myPM;

    public void IncreaseByID()
	{
		if (myBRH != null)
		{
			if (myPM != null)
			{
				VentilatorLogic.Instance.SingletonsModeManager.StartEdit(myBRH, myPM, myBRH.bIsVirtual);
				VentilatorLogic.Instance.SingletonsModeManager.Increase(myBRH, myPM);
				VentilatorLogic.Instance.SingletonsModeManager.EndEdit(myBRH, myPM, myBRH.bIsVirtual, true);
			}
		}
	}

	public void DecreaseByID()
	{
		if (myBRH != null)
		{
			if (myPM != null)
			{
				VentilatorLogic.Instance.SingletonsModeManager.StartEdit(myBRH, myPM, myBRH.bIsVirtual);
				VentilatorLogic.Instance.SingletonsModeManager.Decrease(myBRH, myPM);
				VentilatorLogic.Instance.SingletonsModeManager.EndEdit(myBRH, myPM, myBRH.bIsVirtual, true);
			}
		}
	}
}
