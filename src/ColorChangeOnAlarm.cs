/*
 * Tints a graphic according to the most urgent active alarm among a chosen set. The component
 * subscribes to device events in Start and unsubscribes in OnDestroy. On each active-alarm event
 * it takes the highest priority among the subscribed alarms and uses it as an index into
 * prioritizedColors.
 */
using UnityEngine;
using UnityEngine.UI;

public class ColorChangeOnAlarm : MonoBehaviour
{
    public DeviceAlarmData.AlarmID[] mySubscribedAlarms;
    public MaskableGraphic myMG;
    public Color[] prioritizedColors;

    void Main()
    {
        if (myMG == null)
            myMG = gameObject.GetComponent<MaskableGraphic>();
    }

    void Start() {
        Main();
        VentilatorLogic.Instance.monitorLogic.registerDeviceEventsCallback(DeviceEventsCallback);
    }

    void OnDestroy() {
        // Guarded because the logic singleton may already be gone when this object is destroyed.
        if (VentilatorLogic.Instance != null)
            VentilatorLogic.Instance.monitorLogic.removeDeviceEventsCallback(DeviceEventsCallback);
    }

    void DeviceEventsCallback(IDeviceEvents sender, DeviceEventEvents events) {
        if (events.contains(DeviceEventEvents.ACTIVE_ALARM)) {
            // Priority 0, and so prioritizedColors[0], is used when no subscribed alarm is active.
            // For example, subscribed alarms active at priorities 1 and 3 select index 3.
            int myAlarmPriority = 0;
            var activeAlarmBuffer = sender.getActiveAlarmBuffer();
            if (activeAlarmBuffer.Count > 0 && mySubscribedAlarms != null) {
                foreach (var activeAlarm in activeAlarmBuffer) {
                    foreach (var mySubscribedAlarm in mySubscribedAlarms) {
                        if (mySubscribedAlarm == activeAlarm.AlarmData.ID && activeAlarm.Priority > myAlarmPriority)
                            myAlarmPriority = activeAlarm.Priority;  
                    }
                }
            }

            if (myMG != null && prioritizedColors != null && myMG.color != prioritizedColors[myAlarmPriority])
                myMG.color = prioritizedColors[myAlarmPriority];
        }
    }
}
