/*
 * Keeps per-parameter slider state alive while the real PercentSlider UI is disabled, and times
 * how long all sliders stay within range. At start, each child of this object that has no
 * PercentSlider gets one, with the enum value matching its child index, and starts as a hidden
 * virtual copy. Disabling a real slider copies its fields into its virtual copy and activates that
 * copy; enabling it copies the fields back, if they were ever set, and deactivates the copy. A
 * coroutine checks the range every f_checkUpdateRate seconds while running and shows a green frame
 * with an hours:minutes timer.
 */
using SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// This serves as a layer between the UI and the selected percent sliders that are active.
/// Changing between display mode of the virtual value on all sliders triggers a certain slider by the virtual value 
/// </summary>
public class VentStatus : MonoBehaviour
{
	/// <summary>
	/// Parameters of virtual percent slider
	/// </summary>
	public enum PercentSliderParams
	{
		/// <summary>
		/// Order matters, because Start casts each child's index to this enum: the first child maps
		/// to PARAM_OXYGEN, the second to PARAM_PEEP, and so on.
		/// </summary>
		PARAM_OXYGEN,
		PARAM_PEEP,
		PARAM_MINVOL,
		PARAM_PINSP,
		PARAM_RSB,
		PARAM_SPONT,
		PARAM_NONE,
	}

	/// <summary>
	/// Seconds between checks; the same value, truncated to int, is added to the counters on each
	/// check (for example, 2.0 adds 2 and 1.5 adds 1).
	/// </summary>
	[SerializeField]
	private float f_checkUpdateRate;

	/// <summary>
	/// Real sliders currently enabled, with at most one per parameter.
	/// </summary>
	private List<PercentSlider> list_allSliderParameters = new List<PercentSlider>();
	/// <summary>
	/// Virtual copies created in Start, one for each child that had no PercentSlider.
	/// </summary>
	private List<PercentSlider> list_allVirtualSliderParameters = new List<PercentSlider>();
	/// <summary>
	/// Found lazily by the "G-" name prefix among the children of the object tagged VentStatus.
	/// </summary>
	private GameObject go_greenFrame;
	private Text txt_timer;
	private Coroutine cor_CheckValues;
	/// <summary>
	/// Seconds counted within range, shown as hours:minutes.
	/// </summary>
	private int i_secondsCount = 0;
	//used so that when entering compliance mode again via icon, within x seconds, the timer will continue from before
	private int i_timerBeforeReset = 0;
	// Start is called before the first frame update
	void Start()
	{
		
		for (int i = 0; i < transform.childCount; i++)
		{
			GameObject child = transform.GetChild(i).gameObject;
			// Children that already carry a PercentSlider are skipped and get no virtual copy, but
			// their index still counts toward the enum mapping.
			if (!child.GetComponent<PercentSlider>())
			{
				PercentSlider newCon = child.AddComponent<PercentSlider>();
				newCon.myParam = (PercentSliderParams)i;
				// Virtual copies start inactive and become active only when their real slider is
				// disabled.
				newCon.SetAsActive(false);
				list_allVirtualSliderParameters.Add(newCon);
			}
			
		}
		cor_CheckValues = StartCoroutine(CheckForValues());
	}

	public void OnPercentSliderEnable(PercentSlider enabledSlider)
	{
		PercentSlider virtualSlider = list_allVirtualSliderParameters.Find(val => val.myParam.Equals(enabledSlider.myParam));
		
		if (!virtualSlider)
		{
			Debug.LogError("Child of Vent Status with param: " + enabledSlider.myParam.ToString() + " was not found");
		}
		else
		{
			// State is copied back only if the virtual copy has received a param string, so an
			// unused copy leaves the real slider's own settings intact.
			if (virtualSlider.param != null && virtualSlider.param != "")
			{
				enabledSlider.bReversed = virtualSlider.bReversed;
				enabledSlider.b_withinRange = virtualSlider.b_withinRange;
				enabledSlider.fLBMax = virtualSlider.fLBMax;
				enabledSlider.fLBMaxPosition = virtualSlider.fLBMaxPosition;
				enabledSlider.fLBMaxUnityID = virtualSlider.fLBMaxUnityID;
				enabledSlider.fLBMin = virtualSlider.fLBMin;
				enabledSlider.fLBMinPosition = virtualSlider.fLBMinPosition;
				enabledSlider.fLBMinUnityID = virtualSlider.fLBMinUnityID;
				enabledSlider.MaxY = virtualSlider.MaxY;
				enabledSlider.MinY = virtualSlider.MinY;
				enabledSlider.myParam = virtualSlider.myParam;
				enabledSlider.param = virtualSlider.param;
				enabledSlider.m_Parameter = virtualSlider.m_Parameter;
				enabledSlider.m_Param_Max = virtualSlider.m_Param_Max;
				enabledSlider.m_Param_Min = virtualSlider.m_Param_Min;
				enabledSlider.f_resetTimer = virtualSlider.f_resetTimer;
				enabledSlider.weanTimerRaw = virtualSlider.weanTimerRaw;
			}
			virtualSlider.SetAsActive(false);
		}

		// Duplicate parameters are rejected after the virtual copy has been deactivated, so the
		// list keeps one real slider per parameter.
		if (list_allSliderParameters.Find(val => val.myParam.Equals(enabledSlider.myParam)))
        {
			Debug.Log ("real percent slider: " + enabledSlider.myParam.ToString() + " already exists!");
			return;
		}
		
		list_allSliderParameters.Add(enabledSlider);
		
	}
    /// <summary>
    /// Saves the real slider's state into its virtual copy, activates that copy, and drops the real
    /// slider from tracking.
    /// </summary>
    public void OnPercentSliderDisable(PercentSlider toCopy)
	{
		
		PercentSlider virtualSlider = list_allVirtualSliderParameters.Find(val => val.myParam.Equals(toCopy.myParam));
		if (!virtualSlider)
		{
			Debug.LogError("Child of Vent Status with param: " + toCopy.myParam.ToString() + " was not found");
		}
		else
		{
			virtualSlider.bReversed = toCopy.bReversed;
			virtualSlider.b_withinRange = toCopy.b_withinRange;
			virtualSlider.fLBMax = toCopy.fLBMax;
			virtualSlider.fLBMaxPosition = toCopy.fLBMaxPosition;
			virtualSlider.fLBMaxUnityID = toCopy.fLBMaxUnityID;
			virtualSlider.fLBMin = toCopy.fLBMin;
			virtualSlider.fLBMinPosition = toCopy.fLBMinPosition;
			virtualSlider.fLBMinUnityID = toCopy.fLBMinUnityID;
			virtualSlider.MaxY = toCopy.MaxY;
			virtualSlider.MinY = toCopy.MinY;
			virtualSlider.myParam = toCopy.myParam;
			virtualSlider.param = toCopy.param;
			virtualSlider.m_Parameter = toCopy.m_Parameter;
			virtualSlider.m_Param_Max = toCopy.m_Param_Max;
			virtualSlider.m_Param_Min = toCopy.m_Param_Min;
			virtualSlider.f_resetTimer = toCopy.f_resetTimer;
			virtualSlider.weanTimerRaw = toCopy.weanTimerRaw;
			
			virtualSlider.SetAsActive(true);
		}

		if (list_allSliderParameters.Contains(toCopy))
		{
			list_allSliderParameters.Remove(toCopy);
		}
	}

	private IEnumerator CheckForValues()
	{
		// Runs for the life of this component; Start keeps the handle in cor_CheckValues.
		while (true)
		{
			if (VentilatorLogic.Instance.RunModeActive.Equals(RunMode.Running))
			{
				int withinRangeCount = 0;
				bool b_allActive = true; ;
				// If every virtual copy is active, meaning all real sliders are disabled, the
				// range check counts the copies; otherwise it counts only the enabled real
				// sliders.
				foreach (PercentSlider vSlider in list_allVirtualSliderParameters)
				{
					if (!vSlider.IsActive())
					{
						b_allActive = false;
					}
				}
				if (b_allActive)
				{
					foreach (PercentSlider vSlider in list_allVirtualSliderParameters)
					{
						
						withinRangeCount += (vSlider.b_withinRange ? 1 : 0);
					}
				}
				else
				{
					foreach (PercentSlider slider in list_allSliderParameters)
					{
						withinRangeCount += (slider.b_withinRange ? 1 : 0);
					}
				}
				
				// Passing requires every counted slider to be in range: 3 of 3 passes, 2 of 3
				// fails. With an empty list, 0 >= 0 passes.
				if (withinRangeCount >= (b_allActive ? list_allVirtualSliderParameters.Count : list_allSliderParameters.Count))
				{
					i_secondsCount += (int)(f_checkUpdateRate);
					i_timerBeforeReset = 0;
					// The lookup is repeated on each passing check until both objects have been
					// found.
					if (!go_greenFrame || !txt_timer)
					{
						GameObject parentGO = GameObject.FindGameObjectWithTag("VentStatus");
						if (parentGO)
						{
							for (int i = 0; i < parentGO.transform.childCount; i++)
							{
								if (parentGO.transform.GetChild(i).name.StartsWith("G-"))
								{
									go_greenFrame = parentGO.transform.GetChild(i).gameObject;
								}
								if (parentGO.transform.GetChild(i).name.StartsWith("T-"))
								{
									txt_timer = parentGO.transform.GetChild(i).gameObject.GetComponent<Text>();
								}
							}
						}
					}
					if (go_greenFrame && txt_timer)
					{
						go_greenFrame.SetActive(true);
						txt_timer.gameObject.SetActive(true);
						// Integer division drops the seconds: for example, 3725 s gives 62
						// minutes, which becomes 1 hour and 2 minutes, shown as "01:02".
						float minutes = i_secondsCount / 60;
						float hours = 0;

						if (minutes >= 60)
						{
							hours = Mathf.Floor(minutes / 60);
							minutes = minutes % 60;
						}
						txt_timer.text = hours.ToString("00") + ":" + minutes.ToString("00");
					}
				}
				else
				{
					//if max time achieved outside of time barrier, reset timer
					i_timerBeforeReset += (int)(f_checkUpdateRate);
					// Once 120 or more seconds have been counted out of range, the accumulated
					// time resets; shorter dips keep it, so the timer carries on when the sliders
					// return in range.
					if (i_timerBeforeReset >= 120)
					{
						i_secondsCount = 0;
					}
					if (go_greenFrame && txt_timer)
					{
						go_greenFrame.SetActive(false);
						txt_timer.gameObject.SetActive(false);
					}
				}
				
			}
			else
			{
				// Leaving Running clears both counters at once, but the frame and the timer keep
				// their last visibility.
				i_timerBeforeReset = 0;
				i_secondsCount = 0;
			}
			// This is scaled WaitForSeconds, so checks pause while Time.timeScale is 0.
			yield return new WaitForSeconds(f_checkUpdateRate);
		}
	}
}
