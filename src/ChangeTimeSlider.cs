/*
 * When a slider is assigned, logs the current Time.timeScale.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ChangeTimeSlider : MonoBehaviour
{
	public Slider mySlider;

	public void ChangeTimeScaleWithSlider()
	{
		if (mySlider != null)
		{
			Debug.Log("Time scale is " + Time.timeScale);
		}
	}
}
