/*
 * Read access to recorded device events, active alarm buffer, alarm history, and current and
 * recent alarms.
 */
using System.Collections;
using System.Collections.Generic;

public interface IDeviceEvents
{
    IList<DeviceEvent> getAllEvents();
    IList<DeviceAlarm> getActiveAlarmBuffer();
    IList<DeviceAlarm> getAlarmHistory();
    DeviceAlarm getCurrentAlarm();
    DeviceAlarm getRecentAlarm();
}
