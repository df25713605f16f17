/*
 * Plays the sound for the device's current alarm and drives the silence indicator and countdown.
 * DeviceEventsCallback, registered with the monitor logic in Start, records the current alarm and
 * its timestamp and hides the alarm button when no alarm is active. Each frame, Update compares
 * the current alarm with the one last started, restarts the play counters when it changes, and
 * lets PlayCurrentAlarm repeat the priority's clip on that priority's timing. SilenceAlarms
 * toggles a mute lasting alarmTimer seconds, during which Update counts down in minutes and
 * seconds.
 */
using UnityEngine;

using UnityEngine.UI;
using System;
using Interface.Enums;

public class AlarmSoundManager : MonoBehaviour {
	public UnityEngine.UI.Image img_hardKey;
    public Text silenceCountDownText;
	
	/// <summary>
	/// Both arrays are indexed by the alarm's Priority, so each needs an entry for every priority
	/// that can occur.
	/// </summary>
	public AudioClip[] AlarmSoundsByPriority;
	public AlarmSoundTiming[] AST_ByPrio;
	
	public Color col_white = Color.white;
	public Color col_red = Color.red;
	
	private AudioSource myAudioSource;
	bool silenceAlarms = false;
	/// <summary>
	/// Length of a silence in seconds; the "2:00" text written by SilenceAlarms matches the default
	/// of 120.
	/// </summary>
	private float alarmTimer = 120;
	float alarmWaitSilencedTime = 0;

	[SerializeField]
	private GameObject go_alarmButton;

	private DeviceAlarm previousAlarm;
	private string previousTimeStamp = "";
	private DeviceAlarm currentAlarm;
	private string currentAlarmTimeStamp = "";
	private float currentAlarmTimeCount = 0;
	private int timesAlarmPlayed = 0;
    private float justPlayedTime = 0;

	public void SilenceAlarms()
	{
		if(!silenceAlarms)
		{
			if(myAudioSource != null && myAudioSource.isPlaying)
			{
				myAudioSource.Stop();
			}
			silenceAlarms = true;
			// Silencing stops any playing sound and sets the time at which Update ends the
			// silence; a second call while silenced cancels it at once.
			alarmWaitSilencedTime = Time.time + alarmTimer;
            if(silenceCountDownText != null)
            {
                if(!silenceCountDownText.IsActive())
                    silenceCountDownText.gameObject.SetActive(true);
                silenceCountDownText.text = "2:00";
            }
            img_hardKey.color = col_red;
		}
		else
		{
			silenceAlarms = false;
            alarmWaitSilencedTime = 0;
            if(silenceCountDownText != null)
            {
                if(silenceCountDownText.IsActive())
                    silenceCountDownText.gameObject.SetActive(false);
                silenceCountDownText.text = "2:00";
            }
            img_hardKey.color = col_white;
        }
	}

	void ChangeVolumeOnParamRefesh()
	{
		if(myAudioSource != null && VentilatorLogic.Instance.SingletonsModeManager.IsParamActive("Loudness_Control", false))
		{
			// The value is divided by ten for AudioSource.volume, so a setting of 7 gives a volume
			// of 0.7.
			float audioVol = VentilatorLogic.Instance.parameterLogic.getControlledParameter(false, "Loudness_Control").GetCurrentValueFloat();
			myAudioSource.volume = audioVol/10.0f;
		}
	}

	void Start () 
	{
		if(myAudioSource == null)
		{
			myAudioSource = gameObject.GetComponent<AudioSource>();
		}
		// This callback is removed again in OnDestroy, but only if VentilatorLogic.Instance still
		// exists then.
		VentilatorLogic.Instance.monitorLogic.registerDeviceEventsCallback(DeviceEventsCallback);
		EventSystemExtension.ParamRefresh.AddListener(ChangeVolumeOnParamRefesh);
		// Applies the current volume at once instead of waiting for the first ParamRefresh event.
		ChangeVolumeOnParamRefesh();
	}

	private void OnDestroy()
	{
		if(VentilatorLogic.Instance != null)
			VentilatorLogic.Instance.monitorLogic.removeDeviceEventsCallback(DeviceEventsCallback);
		EventSystemExtension.ParamRefresh.RemoveListener(ChangeVolumeOnParamRefesh);
	}

	void DeviceEventsCallback(IDeviceEvents sender, DeviceEventEvents events) 
	{
		// An event set without ACTIVE_ALARM hides the alarm button but leaves currentAlarm
		// unchanged, so Update keeps using the last recorded alarm.
		if(events.contains (DeviceEventEvents.ACTIVE_ALARM))
		{
			DeviceAlarm da = sender.getCurrentAlarm();
			if (da != null)
			{
				currentAlarm = da;
				// The timestamp lets Update tell a new occurrence of the same alarm id from the
				// one already playing.
				currentAlarmTimeStamp = da.formatTimestamp();
			}
			else
			{
				currentAlarm = null;
				currentAlarmTimeStamp = "";
                if (go_alarmButton.activeInHierarchy)
                {
                    go_alarmButton.SetActive(false);
                }
			}
		}
        else if (go_alarmButton.activeInHierarchy)
        {
            go_alarmButton.SetActive(false);
        }
	}

	void Update () 
	{
		if(myAudioSource != null)
		{
			if(!silenceAlarms)
			{
				if(currentAlarm != null && AlarmSoundsByPriority != null && AST_ByPrio != null)
				{
					// A change of id or timestamp counts as a new alarm unless the new id is NONE;
					// the first alarm seen always starts fresh.
					if(previousAlarm != null)
					{
						if((currentAlarm.AlarmId != previousAlarm.AlarmId ||
							currentAlarmTimeStamp != previousTimeStamp) && 
							currentAlarm.AlarmId != DeviceAlarmData.AlarmID.NONE)
						{
							StartNewAlarm();
						}
					}
					else
					{
						StartNewAlarm();
					}

					// Runs every frame while an alarm is recorded; PlayCurrentAlarm decides
					// whether a sound is due.
					PlayCurrentAlarm(AlarmSoundsByPriority[currentAlarm.Priority], AST_ByPrio[currentAlarm.Priority]);

                    if (!go_alarmButton.activeInHierarchy)
                    {
                        if (!currentAlarm.AlarmId.Equals(DeviceAlarmData.AlarmID.NONE))
                        {
                            go_alarmButton.SetActive(true);
                        }
                    }
                }
			}
			else
			{
				float countDownNumber = alarmWaitSilencedTime - Time.time;
				// The text stays at "2:00" until less than 119.5 seconds remain.
				if(countDownNumber < 119.5f && silenceCountDownText != null)
				{
					// Example: 75.4 seconds left gives 1 minute and 15 seconds, shown as 1:15.
					float endSec = Mathf.Floor(countDownNumber % 60);
					float endMin = Mathf.Floor(countDownNumber / 60);

					string endTime =  endMin.ToString("0") + ":" + endSec.ToString("00");
					silenceCountDownText.text = endTime;
				}

				// The play counters are not reset when the silence ends, and currentAlarmTimeCount
				// did not advance while silenced.
				if (Time.time >= alarmWaitSilencedTime)
				{
					silenceAlarms = false;
					if(silenceCountDownText != null && silenceCountDownText.IsActive())
					{
						silenceCountDownText.gameObject.SetActive(false);
					}
                    img_hardKey.color = col_white;
				}
			}
		}
		else if(myAudioSource != null && myAudioSource.isPlaying)
		{
			myAudioSource.Stop();
		}
	}

	void StartNewAlarm()
	{
		if(myAudioSource != null && myAudioSource.isPlaying)
		{
			myAudioSource.Stop();
		}
		// Remembering the started alarm means Update calls this only once per new id or timestamp.
		previousAlarm = currentAlarm;
		previousTimeStamp = currentAlarmTimeStamp;
		timesAlarmPlayed = 0;
		currentAlarmTimeCount = 0;

	}

	void PlayCurrentAlarm(AudioClip a, AlarmSoundTiming at)
	{
		if(a != null)
		{
			currentAlarmTimeCount += Time.deltaTime;
            if (Time.time > justPlayedTime + 2)                                 // if we just played a sound we have to wait 2 seconds for the next one, if we want it or not
            {
                if (!myAudioSource.isPlaying)
                {
                    if (currentAlarm.AlarmId.Equals(DeviceAlarmData.AlarmID.APNEAENDED))
                    {
                        return;										// We dont want to hear this alarm
                    }
                    // The first play is immediate when firstRate is at least -0.5; a lower
                    // firstRate skips it and falls through to the rate checks.
                    if (timesAlarmPlayed == 0)
                    {
                        if (at.firstRate > -0.5f)
                        {
                            myAudioSource.PlayOneShot(a);
                            justPlayedTime = Time.time;
                            timesAlarmPlayed++;
                            return;
                        }
                    }
                    // Example: firstRatePlayNumber 3, firstRate 5 and secondRate 20 play once at
                    // once, twice more about five seconds apart, then every twenty seconds; with
                    // secondRate at zero or below, sound stops after the first series, and gaps
                    // are never under two seconds.
                    if (timesAlarmPlayed < at.firstRatePlayNumber && currentAlarmTimeCount >= at.firstRate)
                    {
                        myAudioSource.PlayOneShot(a);
                        currentAlarmTimeCount = 0;
                        timesAlarmPlayed++;
                        justPlayedTime = Time.time;
                    }
                    else if (at.secondRate > 0)
                    {
                        if (currentAlarmTimeCount >= at.secondRate)
                        {
                            myAudioSource.PlayOneShot(a);
                            currentAlarmTimeCount = 0;
                            timesAlarmPlayed++;
                            justPlayedTime = Time.time;
                        }
                    }
                }
            }
        }
	}
}
