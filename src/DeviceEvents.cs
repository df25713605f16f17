/*
 * Defines the alarm catalogue, the base event type and its setting-change and tool subclasses, and
 * a Unity log manager that turns device notifications into UI rows. The manager registers a
 * callback with the monitor logic in Start and removes it in OnDestroy. On each callback it
 * gathers the flagged sources (event history, active alarm buffer, alarm history) into a temporary
 * map keyed by time plus label. It then compares that map with a map it keeps across callbacks, so
 * only events not seen before get a row. New rows are inserted as first sibling, so the row
 * created last sits on top.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = System.Random;
using UnityEngine.UI;
using System.Linq;

public class DeviceAlarmData
{
    /// <summary>
    /// Items lists one entry per value here, in the same order and without _COUNT, so each entry's
    /// array position equals the numeric value of its ID (NONE at 0, P_LIMITED at 21).
    /// </summary>
    public enum AlarmID
    {
        NONE,
        MINVOL_HIGH,
        MINVOL_LOW,
        RATE_HIGH,
        RATE_LOW,
        VT_HIGH,
        VT_LOW,
        PETCO2_HIGH,
        PETCO2_LOW,
        PAW_HIGH,
        PAW_LOW,
        SPO2_HIGH,
        SPO2_LOW,
        PULSE_HIGH,
        PULSE_LOW,
        APNEA,
        APNEAVENT,
        APNEAENDED,
        SPO2_LOW_HIGHPRIO,
        ASV_TARGET,
        INVERSE_RATIO,
        P_LIMITED,
        _COUNT
    }

    /// <summary>
    /// Levels 1 to 3 are the values CreateNewAlarmEventEntry switches on to pick the low, medium or
    /// high label and colours; any other number there gets no label and white colours.
    /// </summary>
    public static int alarmPriorityLow = 1;
    public static int alarmPriorityMedium = 2;
    public static int alarmPriorityHigh = 3;
    /// <summary>
    /// These properties read the static fields on each access, but Items copied the int values once
    /// when it was initialised, so reassigning the fields later does not change the table.
    /// </summary>
    public static class Prio { public static int LOW => alarmPriorityLow; public static int MEDIUM => alarmPriorityMedium; public static int HI => alarmPriorityHigh; }

    /// <summary>
    /// Columns are ID, label language key, help language key, Priority, PriorityOnSilence,
    /// SilenceTimeoutPriority, then four flags. PAW_HIGH and P_LIMITED drop to low priority on
    /// silence. In this table only APNEA sets SilenceReset, and no entry sets the last three flags.
    /// SPO2_LOW_HIGHPRIO reuses the SPO2_LOW language keys at high priority.
    /// </summary>
    public static DeviceAlarmData[] Items =
    {
        new DeviceAlarmData(AlarmID.NONE,            "",                                              "",                                                   0, 0, 0, false, false, false, false),
        new DeviceAlarmData(AlarmID.MINVOL_HIGH,     "LM_LanguageID_Alarm_highminutevolume",          "LM_LanguageID_Label_HelpAlarm_highminutevolume",     alarmPriorityHigh, alarmPriorityHigh, alarmPriorityHigh, false, false, false, false),
        new DeviceAlarmData(AlarmID.MINVOL_LOW,      "LM_LanguageID_Alarm_lowminutevolume",           "LM_LanguageID_Label_HelpAlarm_lowminutevolume",      alarmPriorityHigh, alarmPriorityHigh, alarmPriorityHigh, false, false, false, false),
        new DeviceAlarmData(AlarmID.RATE_HIGH,       "LM_LanguageID_Alarm_highfrequency",             "LM_LanguageID_Label_HelpAlarm_highfrequency",        alarmPriorityMedium, alarmPriorityMedium, alarmPriorityMedium, false, false, false, false),
        new DeviceAlarmData(AlarmID.RATE_LOW,        "LM_LanguageID_Alarm_lowfrequency",              "LM_LanguageID_Label_HelpAlarm_lowfrequency",         alarmPriorityMedium, alarmPriorityMedium, alarmPriorityMedium, false, false, false, false),
        new DeviceAlarmData(AlarmID.VT_HIGH,         "LM_LanguageID_Alarm_VThigh",                    "LM_LanguageID_Label_HelpAlarm_VThigh",               alarmPriorityMedium, alarmPriorityMedium, alarmPriorityMedium, false, false, false, false),
        new DeviceAlarmData(AlarmID.VT_LOW,          "LM_LanguageID_Alarm_VTlow",                     "LM_LanguageID_Label_HelpAlarm_VTlow",                alarmPriorityMedium, alarmPriorityMedium, alarmPriorityMedium, false, false, false, false),
        new DeviceAlarmData(AlarmID.PETCO2_HIGH,     "LM_LanguageID_Alarm_PetCO2high",                "LM_LanguageID_Label_HelpAlarm_PetCO2high",           alarmPriorityMedium, alarmPriorityMedium, alarmPriorityMedium, false, false, false, false),
        new DeviceAlarmData(AlarmID.PETCO2_LOW,      "LM_LanguageID_Alarm_PetCO2low",                 "LM_LanguageID_Label_HelpAlarm_PetCO2low",            alarmPriorityMedium, alarmPriorityMedium, alarmPriorityMedium, false, false, false, false),
        new DeviceAlarmData(AlarmID.PAW_HIGH,        "LM_LanguageID_Alarm_highpressure",              "LM_LanguageID_Label_HelpAlarm_highpressure",         alarmPriorityHigh, alarmPriorityLow, alarmPriorityHigh, false, false, false, false),
        new DeviceAlarmData(AlarmID.PAW_LOW,         "LM_LanguageID_Alarm_lowpressure",               "LM_LanguageID_Label_HelpAlarm_lowpressure",          alarmPriorityHigh, alarmPriorityHigh, alarmPriorityHigh, false, false, false, false),
        new DeviceAlarmData(AlarmID.SPO2_HIGH,       "LM_LanguageID_Alarm_HighSpO2",                  "LM_LanguageID_Label_HelpAlarm_HighSpO2",             alarmPriorityLow, alarmPriorityLow, alarmPriorityLow, false, false, false, false),
        new DeviceAlarmData(AlarmID.SPO2_LOW,        "LM_LanguageID_Alarm_LowSpO2",                   "LM_LanguageID_Label_HelpAlarm_LowSpO2",              alarmPriorityMedium, alarmPriorityMedium, alarmPriorityMedium, false, false, false, false),
        new DeviceAlarmData(AlarmID.PULSE_HIGH,      "LM_LanguageID_Alarm_HighPulse",                 "LM_LanguageID_Label_HelpAlarm_HighPulse",            alarmPriorityMedium, alarmPriorityMedium, alarmPriorityMedium, false, false, false, false),
        new DeviceAlarmData(AlarmID.PULSE_LOW,       "LM_LanguageID_Alarm_LowPulse",                  "LM_LanguageID_Label_HelpAlarm_LowPulse",             alarmPriorityMedium, alarmPriorityMedium, alarmPriorityMedium, false, false, false, false),
        new DeviceAlarmData(AlarmID.APNEA,           "LM_LanguageID_Alarm_apnea",                     "LM_LanguageID_Label_HelpAlarm_apnea",                alarmPriorityHigh, alarmPriorityHigh, alarmPriorityHigh, true, false, false, false),
        new DeviceAlarmData(AlarmID.APNEAVENT,       "LM_LanguageID_Alarm_apneaventilation",          "LM_LanguageID_Label_HelpAlarm_apneaventilation",     alarmPriorityLow, alarmPriorityLow, alarmPriorityLow, false, false, false, false),
        new DeviceAlarmData(AlarmID.APNEAENDED,      "LM_LanguageID_Alarm_Apneaventilationended",     "LM_LanguageID_Label_HelpAlarm_Apneaventilationended", alarmPriorityLow, alarmPriorityLow, alarmPriorityLow, false, false, false, false),
        new DeviceAlarmData(AlarmID.SPO2_LOW_HIGHPRIO, "LM_LanguageID_Alarm_LowSpO2",                  "LM_LanguageID_Label_HelpAlarm_LowSpO2",              alarmPriorityHigh, alarmPriorityHigh, alarmPriorityHigh, false, false, false, false),
        new DeviceAlarmData(AlarmID.ASV_TARGET,      "LM_LanguageID_Alarm_ASVCannotmeettarget",       "LM_LanguageID_Label_HelpAlarm_ASVCannotmeettarget",  alarmPriorityLow, alarmPriorityLow, alarmPriorityLow, false, false, false, false),
        new DeviceAlarmData(AlarmID.INVERSE_RATIO,   "LM_LanguageID_Alarm_IRV",                       "LM_LanguageID_Label_HelpAlarm_IRV",                  alarmPriorityLow, alarmPriorityLow, alarmPriorityLow, false, false, false, false),
        new DeviceAlarmData(AlarmID.P_LIMITED,       "LM_LanguageID_Alarm_pressurelimitation",        "LM_LanguageID_Label_HelpAlarm_pressurelimitation",   alarmPriorityMedium, alarmPriorityLow, alarmPriorityMedium, false, false, false, false),
    };

    public AlarmID ID;
    public string ids_Label;
    public string ids_Help;
    /// <summary>
    /// Uses the 1 to 3 scale of the static priority fields above; NONE carries 0.
    /// </summary>
    public int Priority;
    public int PriorityOnSilence;
    /// <summary>
    /// Priority given by the table for when a silence period times out.
    /// </summary>
    public int SilenceTimeoutPriority;
    public bool SilenceReset;
    public bool PendingOnSilence;    // indicates to keep the alarm pending after pressing the silence button even though the density condition is not longer detected
    public bool PreventAlarmSilence; // indicates not to stop the alarm sound after pressing the silence button
    public bool PendingOnGuiConfirmation; // indicates to keep the alarm pending after pressing the user confirmation, the alarm sound is also silenced and will be restarted on the second press of the silence button

    /// <summary>
    /// Arguments are assigned positionally, so table rows must keep this exact order of the three
    /// priorities and four flags.
    /// </summary>
    public DeviceAlarmData(AlarmID alarmId, string langId, string langHelpId, int alarmPriority, int alarmPriorityOnSilence, int alarmSilenceTimeoutPriority, bool alarmSilenceReset, bool alarmPendingOnSilence, bool alarmPreventAlarmSilence, bool alarmPendingOnGuiConfirmation)
    {
        ID = alarmId;
        ids_Label = langId;
        ids_Help = langHelpId;
        Priority = alarmPriority;
        PriorityOnSilence = alarmPriorityOnSilence;
        SilenceTimeoutPriority = alarmSilenceTimeoutPriority;
        SilenceReset = alarmSilenceReset;
        PendingOnSilence = alarmPendingOnSilence;
        PreventAlarmSilence = alarmPreventAlarmSilence;
        PendingOnGuiConfirmation = alarmPendingOnGuiConfirmation;
    }
}

/// <summary>
/// Common base for everything shown in the log. Subclasses supply formatLabel, which the log
/// manager uses both as row text and as part of its duplicate-detection key.
/// </summary>
public abstract class DeviceEvent
{

    public int ID;
    public DeviceEventClass EventClass;
    public DateTime Timestamp;
    /// <summary>
    /// Not set by this constructor, so it stays 0 unless a subclass or caller assigns it;
    /// comparePriorities and the alarm row colour switch read it.
    /// </summary>
    public int Priority;
    public Parameter Param;
    public abstract string formatLabel();

    protected DeviceEvent(DeviceEventClass eventClass, int id, Parameter param)
    {
        // Captured once at construction in local time. It breaks priority ties in
        // comparePriorities and feeds every displayed or keyed timestamp.
        Timestamp = DateTime.Now;
        ID = id;
        EventClass = eventClass;
        Param = param;
    }

    /// <summary>
    /// Compares two alarms based on priority and/or timestamps.
    /// 
    /// The objects are ordered in the order for appearance of the list:
    /// - lower priority objects to be placed BEFORE higher priority objects in the list
    /// - for equal priority, earlier alarms are placed BEFORE later ones in the list
    /// </summary>
    public int comparePriorities(DeviceEvent y)
    {
        // Example: priority 3 against 2 returns 1, so the higher-priority event sorts after the
        // lower one.
        if (Priority < y.Priority)
        {
            return -1;
        }
        if (Priority > y.Priority)
        {
            return 1;
        }
        // Only reached for equal priorities. Equal priority and identical timestamps return 0.
        if (Timestamp < y.Timestamp)
        {
            return -1;
        }
        if (Timestamp > y.Timestamp)
        {
            return 1;
        }
        return 0;
    }

    public string formatTimestamp()
    {
        // Second resolution. The log manager joins this with the label, so two events with the
        // same label in the same second share one key and end up in one list.
        return Timestamp.ToString("HH:mm:ss");
    }

    /// <summary>
    /// Default help text is empty; subclasses may override.
    /// </summary>
    public virtual string formatHelp()
    {
        return "";
    }
}

/// <summary>
/// One alarm row in the log. CreateNewAlarmEventEntry fills it with translated text and the colours
/// for the alarm's priority.
/// </summary>
public class DeviceEventLogItem : MonoBehaviour
{
    [SerializeField]
    Text txt_timeStamp;
    [SerializeField]
    Text txt_type;
    [SerializeField]
    Text txt_msg;

    [SerializeField]
    Image img_bufferEntryBG;

    /// <summary>
    /// Expects at least three strings: [0] time, [1] type, [2] message. A shorter array throws. All
    /// three texts get the same colour.
    /// </summary>
    public void Set(string[] stringArray, Color colorBG, Color colorText)
    {
        txt_timeStamp.text = stringArray[0];
        txt_type.text = stringArray[1];
        txt_msg.text = stringArray[2];

        txt_timeStamp.color = colorText;
        txt_type.color = colorText;
        txt_msg.color = colorText;

        img_bufferEntryBG.color = colorBG;
    }
}

public class DeviceEventLogManager : MonoBehaviour
{
    /// <summary>
    /// Overwritten in Start with whatever LangScript is found in the scene.
    /// CreateNewAlarmEventEntry calls it without a null check, so a LangScript must exist before
    /// alarms arrive.
    /// </summary>
    public LangScript L;
    /// <summary>
    /// Optional for text rows, which stay unparented if it is null. CreateNewAlarmEventEntry reads
    /// its transform without a check, so alarm rows require it.
    /// </summary>
    public GameObject EventTextParent;
    /// <summary>
    /// Prefab for non-alarm events; alarms use go_eventEntryPrefab below.
    /// </summary>
    public GameObject EventTextPrefab;

    [SerializeField] GameObject go_eventEntryPrefab;
    
    /// <summary>
    /// The low colours serve priorities 1 and 2; the high colours serve only priority 3.
    /// </summary>
    [SerializeField]
    Color col_lowEventBG = Color.white;
    [SerializeField]
    Color col_highEventBG = Color.white;
    [SerializeField]
    Color col_lowEventText = Color.white;
    [SerializeField]
    Color col_highEventText = Color.white;
    /// <summary>
    /// Non-alarm events that already have a row. Checked before creating one so an event never gets
    /// two rows.
    /// </summary>
    private Dictionary<DeviceEvent, DeviceEventTextLogItem> deviceEventToText = new Dictionary<DeviceEvent, DeviceEventTextLogItem>();
    /// <summary>
    /// Text records of the non-alarm rows in creation order, oldest first, while the UI shows the
    /// newest on top.
    /// </summary>
    private List<EventTextClass> list_allEventTexts = new List<EventTextClass>();
    /// <summary>
    /// Consulted before an alarm row is created.
    /// </summary>
    private Dictionary<DeviceAlarm, DeviceAlarmLogItem> deviceAlarmToText = new Dictionary<DeviceAlarm, DeviceAlarmLogItem>();
    /// <summary>
    /// Persistent record across callbacks of every event already processed, keyed like the
    /// temporary map. An event is acted on only when it is missing from its key's list here.
    /// </summary>
    private Dictionary<string, List<DeviceEvent>> timeToAllEvents = new Dictionary<string, List<DeviceEvent>>();
    /// <summary>
    /// Maps each alarm collected in a callback to itself; an alarm is added once.
    /// </summary>
    private Dictionary<DeviceEvent, DeviceAlarm> alarmCheck = new Dictionary<DeviceEvent, DeviceAlarm>();

    private void Start()
    {
        // Requires VentilatorLogic and its monitorLogic to exist by Start.
        VentilatorLogic.Instance.monitorLogic.registerDeviceEventsCallback(DeviceEventsCallback);
        L = FindObjectOfType<LangScript>();
    }

    private void OnDestroy()
    {
        // Skips unregistering when the singleton is already gone, avoiding a null dereference
        // during teardown.
        if (VentilatorLogic.Instance != null)
        {
            VentilatorLogic.Instance.monitorLogic.removeDeviceEventsCallback(DeviceEventsCallback);
        }
    }

    private void Update()
    {

    }

    private void DeviceEventsCallback(IDeviceEvents sender, DeviceEventEvents events)
    {
        // Rebuilt from scratch on every callback; only the categories flagged in events contribute
        // to it.
        Dictionary<string, List<DeviceEvent>> tempTimeToEvent = new Dictionary<string, List<DeviceEvent>>();
        //if changes in events are registered
        if (events.contains(DeviceEventEvents.EVENT_HISTORY))
        {
            IList<DeviceEvent> eventHistory = sender.getAllEvents();
            int count = eventHistory.Count;
            foreach (DeviceEvent e in eventHistory)
            {
                // Key is the HH:mm:ss time joined directly to the label, e.g. "12:03:07" + "PV
                // tool started" gives "12:03:07PV tool started". Contains then keeps the same
                // object from being listed twice under one key.
                string timeStamp = e.formatTimestamp() + e.formatLabel();
                //if not registered before, start a new list in that dictionary entry
                if(!tempTimeToEvent.ContainsKey(timeStamp))
                {
                    tempTimeToEvent[timeStamp] = new List<DeviceEvent>();
                    tempTimeToEvent[timeStamp].Add(e);
                }
                else if(!tempTimeToEvent[timeStamp].Contains(e))
                {
                    tempTimeToEvent[timeStamp].Add(e);
                }
            }
        }

        // DeviceAlarm objects go into the same map as plain events, keyed the same way, so the
        // later loop must branch on type.
        if (events.contains(DeviceEventEvents.ACTIVE_ALARM))
        {
            DeviceAlarm curAlarm = sender.getCurrentAlarm();
            IList<DeviceAlarm> alarmList = sender.getActiveAlarmBuffer();

            int count = alarmList.Count;
            if (count > 0)
            {
                string newAlarms = "DeviceEventsUI: Active alarms, sorted by priority ascending: ";
                foreach (DeviceAlarm tmp in alarmList)
                {
                    newAlarms += tmp.ToString() + ", ";
                    // Same key scheme as the event history, so an alarm appearing in both the
                    // active buffer and alarm history collapses to one entry when the object is
                    // equal.
                    string timeStamp = tmp.formatTimestamp() + tmp.formatLabel();
                    if (!tempTimeToEvent.ContainsKey(timeStamp))
                    {
                        tempTimeToEvent[timeStamp] = new List<DeviceEvent>();
                        tempTimeToEvent[timeStamp].Add(tmp);

                        if(!alarmCheck.ContainsKey(tmp))
                        {
                            alarmCheck[tmp] = tmp;
                        }
                    }
                    else if (!tempTimeToEvent[timeStamp].Contains(tmp))
                    {
                        tempTimeToEvent[timeStamp].Add(tmp);

                        if (!alarmCheck.ContainsKey(tmp))
                        {
                            alarmCheck[tmp] = tmp;
                        }
                    }
                }
            }
        }

        // Alarm history is merged like the active buffer; an alarm already collected from the
        // buffer in this callback is skipped by Contains.
        if (events.contains(DeviceEventEvents.ALARM_HISTORY))
        {
            foreach (DeviceAlarm tmp in sender.getAlarmHistory())
            {
                string timeStamp = tmp.formatTimestamp() + tmp.formatLabel();
                if (!tempTimeToEvent.ContainsKey(timeStamp))
                {
                    tempTimeToEvent[timeStamp] = new List<DeviceEvent>();
                    tempTimeToEvent[timeStamp].Add(tmp);

                    if (!alarmCheck.ContainsKey(tmp))
                    {
                        alarmCheck[tmp] = tmp;
                    }
                }
                else if (!tempTimeToEvent[timeStamp].Contains(tmp))
                {
                    tempTimeToEvent[timeStamp].Add(tmp);

                    if (!alarmCheck.ContainsKey(tmp))
                    {
                        alarmCheck[tmp] = tmp;
                    }
                }

            }
        }

        // Diff step. A key is processed if it is new, or if its temporary list holds an event not
        // yet stored for it. The Where clause then selects exactly those unseen events.
        foreach (string ts in tempTimeToEvent.Keys)
        {
            if (!timeToAllEvents.ContainsKey(ts) || tempTimeToEvent[ts].Any(x => !timeToAllEvents[ts].Contains(x)))
            {
                foreach (DeviceEvent de in tempTimeToEvent[ts].Where(x => !timeToAllEvents.ContainsKey(ts) || !timeToAllEvents[ts].Contains(x)))
                {
                    // Alarms get a coloured alarm row; other events get a plain text row.
                    if (de is DeviceAlarm)
                    {
                        DeviceAlarm da = (DeviceAlarm)de;
                        if (!deviceAlarmToText.ContainsKey(da))
                        {
                            CreateNewAlarmEventEntry(da);
                        }
                    }
                    else if (!deviceEventToText.ContainsKey(de))
                    {
                        // Events of class NONE are still recorded in timeToAllEvents below but
                        // never get a row.
                        if (de.EventClass != DeviceEventClass.NONE)
                        {
                            deviceEventToText[de] = CreateTextOfEvent(de);
                        }
                    }
                }
                // Union keeps the stored order, appends new events and drops duplicates. Example:
                // stored [A] and temporary [A, B] give a row only for B, and [A, B] is stored, so
                // the next callback skips both.
                timeToAllEvents[ts] = timeToAllEvents.ContainsKey(ts) ? timeToAllEvents[ts].Union(tempTimeToEvent[ts]).ToList() : tempTimeToEvent[ts];
            }
        }
    }

    /// <summary>
    /// Returns the live list itself, so callers see later additions and can modify it.
    /// </summary>
    public List<EventTextClass> List_AllEventTexts { get { return list_allEventTexts; } }

    /// <summary>
    /// Appends a text record, then instantiates a row and fills the same three strings into it. The
    /// time uses MM-dd HH:mm, which is coarser than the seconds used for the key.
    /// </summary>
    private DeviceEventTextLogItem CreateTextOfEvent(DeviceEvent de)
    {
        list_allEventTexts.Add(new EventTextClass(de.Timestamp.ToString("MM-dd HH:mm"),
                                                  TranslateType(de.EventClass.ToString().Replace("SETTING_", "")),
                                                  de.formatLabel()));

        GameObject go_eventText = Instantiate(EventTextPrefab);
        DeviceEventTextLogItem logItem = go_eventText.GetComponent<DeviceEventTextLogItem>();
        if (logItem == null)
        {
            // Falls back to adding the component when the prefab lacks one.
            logItem = go_eventText.AddComponent<DeviceEventTextLogItem>();
        }

        if(EventTextParent != null)
        {
            // Passing false keeps the prefab's local transform relative to the new parent instead
            // of its world position.
            go_eventText.transform.SetParent(EventTextParent.transform, false);
            // First sibling places the row created last at the top of the list.
            go_eventText.transform.SetAsFirstSibling();
        }

        logItem.Time_Stamp.text = de.Timestamp.ToString("MM-dd HH:mm");
        logItem.Type.text = TranslateType(de.EventClass.ToString().Replace("SETTING_", ""));
        logItem.Value.text = de.formatLabel();

        return logItem;
    }

    [Serializable]
    public class EventTextClass
    {
        public string str_timeStamp = "";
        public string str_type = "";
        public string str_content = "";

        public EventTextClass(string str_timeStamp, string str_type, string str_content)
        {
            this.str_timeStamp = str_timeStamp;
            this.str_type = str_type;
            this.str_content = str_content;
        }
    }

    /// <summary>
    /// Maps CONTROLS to "Control" and LIMIT to "Alarm". Any other name is lowercased with its first
    /// letter raised, e.g. "MODE" becomes "Mode". An empty string throws at charArray[0].
    /// </summary>
    public string TranslateType(string type)
    {
        string strType = type.ToLower();
        
        // The switch tests the original upper-case string, while the default branch works on the
        // lowercased copy.
        switch (type)
        {
            case "CONTROLS":
                strType = "Control";
                break;
            case "LIMIT":
                strType = "Alarm";
                break;
            default:
                char[] charArray = strType.ToCharArray();
                strType = charArray[0].ToString().ToUpper();
                for (int i = 1; i < charArray.Length; i++)
                {
                    strType += charArray[i];
                }
                break;
        }

        return strType;
    }

    private void CreateNewAlarmEventEntry(DeviceAlarm da)
    {
        int priorityIndex = da.AlarmData.Priority - 1;
        if(priorityIndex > 2 || priorityIndex < 0)
        {
            priorityIndex = 0;
        }
        string strType = TranslateType(da.EventClass.ToString().Replace("SETTING_", ""));
        
        // Parented and raised to first sibling at once, so alarm rows share the newest-on-top
        // order with text rows.
        GameObject newEntry = Instantiate(go_eventEntryPrefab, EventTextParent.transform);
        newEntry.transform.SetAsFirstSibling();
        DeviceEventLogItem logItem = newEntry.GetComponent<DeviceEventLogItem>();
        if(logItem == null)
        {
            logItem = newEntry.AddComponent<DeviceEventLogItem>();
        }
        string tempAlarmString = "";
        Color tempAlarmBG = Color.white;
        Color tempAlarmText = Color.white;
        // Switches on the event's own Priority, not AlarmData.Priority. Priorities 1 and 2 share
        // the low colours and differ only in label key. Any value outside 1 to 3 leaves an empty
        // key and white colours.
        switch (da.Priority)
        {
            case 1:
                tempAlarmString = "LM_LanguageID_Label_EventGroupLowPrioAlarm";
                tempAlarmBG = col_lowEventBG;
                tempAlarmText = col_lowEventText;
                break;
            case 2:
                tempAlarmString = "LM_LanguageID_Label_EventGroupMediumPrioAlarm";
                tempAlarmBG = col_lowEventBG;
                tempAlarmText = col_lowEventText;
                break;
            case 3:
                tempAlarmString = "LM_LanguageID_Label_EventGroupHighPrioAlarm";
                tempAlarmBG = col_highEventBG;
                tempAlarmText = col_highEventText;
                break;
        }
        string[] array = new string[3] { "", "", "" };
        array[0] = da.Timestamp.ToString("MM-dd HH:mm");
        // The group label is a language key and is translated. The message on the next line passes
        // the formatted label through the same translator.
        array[1] = L.GetTranslatedText(tempAlarmString);
        array[2] = L.GetTranslatedText(da.formatLabel());
        logItem.Set(array, tempAlarmBG, tempAlarmText);
    }
}

/// <summary>
/// Plain holder for the three Text fields that CreateTextOfEvent fills.
/// </summary>
public class DeviceEventTextLogItem : MonoBehaviour
{
    public Text Time_Stamp;
    public Text Type;
    public Text Value;
}

/// <summary>
/// Captures old value, new value and unit of a controlled parameter when constructed. The label is
/// built from those stored strings, not read from the parameter later.
/// </summary>
public abstract class DeviceSettingEvent : DeviceEvent
{
    public string SetValOld;
    public string SetValNew;
    public string SetValUnit;

    /// <summary>
    /// Tests the ID against the upper bound first. Each later branch therefore catches only IDs
    /// below every earlier bound: limits, then mode controls, then startup settings.
    /// </summary>
    public static DeviceEvent CreateModeControChange(ControlledParameter param)
    {
        VentBackend.ModeControlID controlType = (VentBackend.ModeControlID)param.ID;
        if (controlType >= VentBackend.ModeControlID._LIMITS_FIRST)
        {
            return new DeviceLimitSettingEvent(param);
        }
        else if (controlType >= VentBackend.ModeControlID._MODECONTROL_FIRST)
        {
            return new ModeControlEvent(param);
        }
        else
        {
            return new StartupSettingEvent(param);
        }
    }
    protected DeviceSettingEvent(DeviceEventClass eventClass, int id, ControlledParameter param) : base(eventClass, id, param)
    {
        // New value and unit are read before FinalizeEventLog runs, and its return value becomes
        // the old value.
        this.SetValNew = param.GetCurrentValueString();
        this.SetValUnit = param.Unit;
        this.SetValOld = param.FinalizeEventLog();
    }

    public override string ToString()
    {
        return formatTimestamp() + " " + Param.Name + " " + SetValOld + " -> " + SetValNew + " " + SetValUnit;
    }

    /// <summary>
    /// Example: name "Rate", old "12", new "15", unit "b/min" gives "Rate 12 -&gt; 15 b/min". An
    /// empty unit leaves a trailing space.
    /// </summary>
    public override string formatLabel()
    {
        return Param.Name + " " + SetValOld + " -> " + SetValNew + " " + SetValUnit  ;
    }
}



public class DeviceLimitSettingEvent : DeviceSettingEvent
{
    /// <summary>
    /// The ID is the SETTING_LIMIT base plus the parameter ID. Its class SETTING_LIMIT is shown as
    /// "Alarm" by TranslateType.
    /// </summary>
    public DeviceLimitSettingEvent(ControlledParameter param) : base(DeviceEventClass.SETTING_LIMIT, DeviceEventID.SETTING_LIMIT + param.ID, param)
    {
    }
}

public class StartupSettingEvent : DeviceSettingEvent
{
    /// <summary>
    /// Startup settings use class SETTING_MODE, shown as "Mode", with the SETTING_STARTUP base
    /// added to the parameter ID.
    /// </summary>
    public StartupSettingEvent(ControlledParameter param) : base(DeviceEventClass.SETTING_MODE, DeviceEventID.SETTING_STARTUP + param.ID, param)
    {

    }
}

public class ModeControlEvent : DeviceSettingEvent
{
    /// <summary>
    /// Class SETTING_CONTROLS is shown as "Control"; the ID is offset from the SETTING_MODECONTROL
    /// base.
    /// </summary>
    public ModeControlEvent(ControlledParameter param) : base(DeviceEventClass.SETTING_CONTROLS, DeviceEventID.SETTING_MODECONTROL + param.ID, param)
    {
    }
}

/// <summary>
/// Tool events carry no parameter (Param is null) and class SPECIAL, which TranslateType shows as
/// "Special". Subclasses pick their label by comparing ID with the constants below.
/// </summary>
public abstract class ToolsEvent : DeviceEvent
{
    public const int ID_PVTOOL_START = 1501;
    public const int ID_PVTOOL_END = 1502;
    public const int ID_PVTOOL_CANCELLED = 1503;
    public const int ID_INSPHOLD_START = 1504;
    public const int ID_INSPHOLD_END = 1505;
    public const int ID_EXPHOLD_START = 1506;
    public const int ID_EXPHOLD_END = 1508;

    protected ToolsEvent(int id) : base(DeviceEventClass.SPECIAL, id, null)
    {
    }
}
public class ToolStartedEvent : ToolsEvent
{
    public ToolStartedEvent(int id) : base( id)
    {
    }

    /// <summary>
    /// Only the three start IDs produce text. Any other ID yields an empty label, so the log key
    /// becomes the timestamp alone.
    /// </summary>
    public override string formatLabel()
    {
        string str = "";
        switch (this.ID)
        {
            case ID_PVTOOL_START:
                str = "PV tool started";
                break;
            case ID_INSPHOLD_START:
                str = "Insp hold Started";
                break;
            case ID_EXPHOLD_START:
                str = "Exp hold started";
                break;
            default:
                break;
        }
        return str;
    }
}
public class ToolEndedEvent : ToolsEvent
{
    /// <summary>
    /// Seconds, supplied by the caller; shown with one decimal.
    /// </summary>
    private float m_duration;
    public ToolEndedEvent(int id, float duration) : base(id)
    {
        m_duration = duration;
    }

    public override string formatLabel()
    {
        string str = "";
        switch (this.ID)
        {
            case ID_PVTOOL_END:
                // Example: 3.46 is formatted as "PV tool 3.5 s". The decimal separator follows the
                // current culture.
                str = string.Format("PV tool {0:0.0} s", m_duration);
                break;
            case ID_INSPHOLD_END:
                str = string.Format("Insp hold {0:0.0} s", m_duration);
                break;
            case ID_EXPHOLD_END:
                str = string.Format("Exp hold {0:0.0} s", m_duration);
                break;
            default:
                break;
        }
        return str;
    }
}
public class ToolCancelledEvent : ToolsEvent
{
    public ToolCancelledEvent(int id) : base( id)
    {
    }

    /// <summary>
    /// Only the PV tool has a cancelled label; any other ID returns an empty string.
    /// </summary>
    public override string formatLabel()
    {
        string str = "";
        switch (this.ID)
        {
            case ID_PVTOOL_CANCELLED:
                str = "PV tool cancelled";
                break;
        }

        return str;
    }
}
