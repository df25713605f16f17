/*
 * Changes an image to show the priority of any active alarm this object subscribes to. It uses a
 * callback registered with the monitor logic in Start and removed in OnDestroy. Index 0 of the
 * sprite array is the default, shown when none of the subscribed alarms is active.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SpriteSwapOnMyAlarmEvent : MonoBehaviour {
    public DeviceAlarmData.AlarmID[] mySubscribedAlarms;
    public Image myImage;

    public Sprite[] prioritizedSprites;

    void Start() {
        VentilatorLogic.Instance.monitorLogic.registerDeviceEventsCallback(DeviceEventsCallback);
    }

    void OnDestroy() {
		VentilatorLogic.Instance.monitorLogic.removeDeviceEventsCallback(DeviceEventsCallback);
    }

    private void DeviceEventsCallback(IDeviceEvents sender, DeviceEventEvents events) {
        // Only active-alarm events are handled; other events leave the sprite as it is.
        if(events.contains(DeviceEventEvents.ACTIVE_ALARM)) {
            bool foundMe = false;
             IList<DeviceAlarm> activeAlarms = sender.getActiveAlarmBuffer();
            if(activeAlarms.Count > 0) {
                // Every active alarm is checked against every subscribed ID, so with several
                // matches the last one in the buffer sets the sprite.
                for(int j = 0; j < activeAlarms.Count; j++) {
                    DeviceAlarm current = activeAlarms[j];
                    if(mySubscribedAlarms != null) {
                        foreach (DeviceAlarmData.AlarmID d in mySubscribedAlarms) {
                            if(d == current.AlarmData.ID) {
                                foundMe = true;
                                SetSpriteByPriority(current.Priority);
                            }
                        }
                    }
                }
            } 

            //If we're not an active alarm and we're not default, set to default
            if(!foundMe && myImage != null && prioritizedSprites != null) {
                if(myImage.sprite != prioritizedSprites[0]) {
                    myImage.sprite = prioritizedSprites[0];
                }
            }
        }
    }

    private void SetSpriteByPriority(int priority) {
        if(prioritizedSprites != null && myImage != null) {
            // A priority beyond the last sprite leaves the image unchanged; priority 2 needs at
            // least three sprites.
            if(prioritizedSprites.Length-1 >= priority) {
                if(myImage.sprite != prioritizedSprites[priority]) {
                    myImage.sprite = prioritizedSprites[priority];
                }
            }
        }
    }
}
