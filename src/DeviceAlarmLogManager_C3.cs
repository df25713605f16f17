/*
 * Shows device alarms in two top windows, one for HI alarms and one for all others, and in a log
 * whose rows come from a prefab chosen by priority. Every device event rebuilds the rotation list
 * and restarts the coroutine that switches between the windows. While alarms are active the log
 * lists just them; after they clear it lists the history gathered since the last reset, which
 * OnResetButtonClick empties.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DeviceAlarmLogManager_C3 : MonoBehaviour
{
    /// <summary>
    /// Seconds each alarm stays in its window before the next one is shown.
    /// </summary>
    [SerializeField]
    private float f_alarmToggleEvery = 3;

    [SerializeField]
    private Color col_lowToMedPrioBG = Color.white;

    [SerializeField]
    private Color col_highPrioBG = Color.white;
    [SerializeField]
    private Color col_lowToMedPrioText = Color.white;

    [SerializeField]
    private Color col_highPrioText = Color.white;

    [SerializeField]
    private Color col_resetTextEnabled = Color.white;
    [SerializeField]
    private Color col_resetTextDisabled = Color.white;

    public LangScript L;
    public GameObject AlarmTextParent;
    public GameObject LPAlarmBarWindow;
    public Text LPAlarmBarWindowText;
    public GameObject HPAlarmBarWindow;
    public Text HPAlarmBarWindowText;


    [SerializeField]
    private GameObject go_infoButton;

    /// <summary>
    /// HI alarms use this row prefab; all other priorities use go_LPBufferEntryPrefab.
    /// </summary>
    [SerializeField]
    private GameObject go_HPBufferEntryPrefab;
    [SerializeField]
    private GameObject go_LPBufferEntryPrefab;

    [SerializeField]
    private Button btn_reset;

    private AlarmPopUp ref_APU;

    private Dictionary<string, DeviceAlarmLogItem> timeOfAlarmToText = new Dictionary<string, DeviceAlarmLogItem>();

    /// <summary>
    /// Each alarm seen since the last reset, held once; this becomes the log once no alarm is
    /// active.
    /// </summary>
    private List<DeviceAlarm> list_historyBuffer = new List<DeviceAlarm>();
    /// <summary>
    /// The rotation list for the two windows, rebuilt on every device event.
    /// </summary>
    private List<DeviceAlarm> list_currentAlarmsToDisplay = new List<DeviceAlarm>();
    private List<DeviceAlarm> list_currentBufferToDisplay = new List<DeviceAlarm>();
    /// <summary>
    /// Position of the shown alarm within list_currentAlarmsToDisplay.
    /// </summary>
    private int i_displayAlarmIndex = 0;
    /// <summary>
    /// Kept so the next event can stop the running rotation before starting a new one.
    /// </summary>
    private Coroutine cor_toggleAlarmsCoroutine;



    // Start is called before the first frame update
    private void Start()
    {
        // Subscribes to device events; OnDestroy unsubscribes.
        VentilatorLogic.Instance.monitorLogic.registerDeviceEventsCallback(DeviceEventsCallback);
        L = FindObjectOfType<LangScript>();
        // The popup must sit on this same GameObject, since every row receives this reference.
        ref_APU = GetComponent<AlarmPopUp>();
    }


    private void OnDestroy()
    {
        // wir sind schon unburned, aber es kann sein dass es spaeter
        // anfaengt zu piepsen bzw event handler koennten
        // nachgereicht werden und wir koennen null teilen...

        if ((VentilatorLogic.Instance != null))
        {
            VentilatorLogic.Instance.monitorLogic.removeDeviceEventsCallback(DeviceEventsCallback);
        }
    }

    /// <summary>
    /// Clears the history and every log row and disables reset and info. The windows and their
    /// rotation keep running.
    /// </summary>
    public void OnResetButtonClick()
    {
        list_historyBuffer.Clear();
        list_currentBufferToDisplay.Clear();
        go_infoButton.SetActive(false);
        btn_reset.interactable = false;
        btn_reset.GetComponentInChildren<Text>().color = col_resetTextDisabled;
        // Destroy is deferred to the end of the frame, so the child count stays fixed during this
        // loop.
        for (int i = 0; i < AlarmTextParent.transform.childCount; i++)
        {
            Destroy(AlarmTextParent.transform.GetChild(i).gameObject);
        }
    }
    /// <summary>
    /// Takes a snapshot of the active alarm buffer and rebuilds the rotation and log lists from it
    /// on every event.
    /// </summary>
    private void DeviceEventsCallback(IDeviceEvents sender, DeviceEventEvents events)
    {
        List<DeviceAlarm> listOfAlarms = new List<DeviceAlarm>(sender.getActiveAlarmBuffer());
        //when there are no alarms clear the list as we have set HB to 0
        list_currentAlarmsToDisplay.Clear();
        list_currentBufferToDisplay.Clear();

        if (listOfAlarms.Count > 0)
        {
            // Reset stays disabled while any alarm is active, so the history can only be cleared
            // after alarms end.
            btn_reset.interactable = false;
            go_infoButton.SetActive(false);
            btn_reset.GetComponentInChildren<Text>().color = col_resetTextDisabled;



            // An alarm with a priority other than HI, MEDIUM or LOW ends up in none of these
            // lists.
            List<DeviceAlarm> highPriorityAlarms = new List<DeviceAlarm>(listOfAlarms.FindAll(alarm => alarm.Priority.Equals(DeviceAlarmData.Prio.HI)));

            List<DeviceAlarm> mediumPriorityAlarms = new List<DeviceAlarm>(listOfAlarms.FindAll(alarm => alarm.Priority.Equals(DeviceAlarmData.Prio.MEDIUM)));
            List<DeviceAlarm> lowPriorityAlarms = new List<DeviceAlarm>(listOfAlarms.FindAll(alarm => alarm.Priority.Equals(DeviceAlarmData.Prio.LOW)));


            int i_listBufferLength = listOfAlarms.Count;
            int i_HighPriorityCount = highPriorityAlarms.Count;
            int i_MediumPriorityCount = mediumPriorityAlarms.Count;
            int i_LowPriorityCount = lowPriorityAlarms.Count;

            //if there are no HI or MED priority alarms, you can only show the LOW priority alarms and so on..
            if ((i_MediumPriorityCount <= 0) && (i_HighPriorityCount <= 0))//none Hi or med
            {
                // LOW alarms rotate only if no HI or MEDIUM alarm exists. For example, {LOW,
                // MEDIUM} rotates only the MEDIUM alarm, though both are logged.
                list_currentAlarmsToDisplay.AddRange(lowPriorityAlarms);
            }
            else
            {
                list_currentAlarmsToDisplay.AddRange(highPriorityAlarms);
                list_currentAlarmsToDisplay.AddRange(mediumPriorityAlarms);
                // Sorts by the Priority enum's underlying value. List.Sort is unstable, so the
                // order of equal-priority alarms is not preserved.
                list_currentAlarmsToDisplay.Sort((DeviceAlarm a, DeviceAlarm b) => { return a.Priority.CompareTo(b.Priority); });
            }

            // Reset to 0 so the restarted rotation never starts past the end of a shorter list.
            i_displayAlarmIndex = 0;
            if (cor_toggleAlarmsCoroutine != null)
            {
                StopCoroutine(cor_toggleAlarmsCoroutine);
            }
            //toggle the HP and LP popup bars
            cor_toggleAlarmsCoroutine = StartCoroutine(ToggleAlarmsCoroutine());

            list_currentBufferToDisplay.AddRange(listOfAlarms);


            foreach (DeviceAlarm alarm in listOfAlarms)
            {
                // Equals-based Contains keeps an alarm reported on repeated events from being
                // added twice.
                if (!list_historyBuffer.Contains(alarm))
                {
                    list_historyBuffer.Add(alarm);
                }
            }

            //destroy the buffer before populating again
            for (int i = 0; i < AlarmTextParent.transform.childCount; i++)
            {
                // Old rows are removed so the log is rebuilt from scratch rather than appended to.
                Destroy(AlarmTextParent.transform.GetChild(i).gameObject);
            }

            // Each new row is made first sibling, so the last alarm in the list is shown at the
            // top.
            foreach (DeviceAlarm alarm in list_currentBufferToDisplay)
            {
                CreateBufferEntry(alarm);
            }


        }
        else
        {
            //reset the top alarm bar
            if (cor_toggleAlarmsCoroutine != null)
            {
                // Stopped first so the coroutine cannot reopen a window after both are hidden.
                StopCoroutine(cor_toggleAlarmsCoroutine);
            }
            LPAlarmBarWindow.SetActive(false);
            HPAlarmBarWindow.SetActive(false);


            //if there are entries in the history buffer then you can populate them
            if (list_historyBuffer.Count > 0)
            {
                // With alarms gone, the history fills the log and reset becomes available.
                btn_reset.interactable = true;
                btn_reset.GetComponentInChildren<Text>().color = col_resetTextEnabled;
                go_infoButton.SetActive(true);


                list_currentBufferToDisplay.AddRange(list_historyBuffer);

                //destroy the buffer before populating again
                for (int i = 0; i < AlarmTextParent.transform.childCount; i++)
                {
                    Destroy(AlarmTextParent.transform.GetChild(i).gameObject);
                }
                


                foreach (DeviceAlarm alarm in list_currentBufferToDisplay)
                {
                    CreateBufferEntry(alarm);
                }
            }
            else
            {
                btn_reset.interactable = false;
                btn_reset.GetComponentInChildren<Text>().color = col_resetTextDisabled;
                go_infoButton.SetActive(false);
            }


        }
    }

    private void CreateBufferEntry(DeviceAlarm alarm)
    {
        string[] arrayOfAlarmStrings = new string[] { "", "", "" };

        // Shows only hours and minutes on a 24-hour clock, for example 09:30.
        string alarm_timstamp = alarm.Timestamp.ToString("HH:mm");


        // Label and help are translated through LangScript before they reach the row.
        string alarm_label = L.GetTranslatedText(alarm.formatLabel());
        string alarm_help = L.GetTranslatedText(alarm.formatHelp());

        arrayOfAlarmStrings[0] = alarm_timstamp;
        arrayOfAlarmStrings[1] = alarm_label;
        arrayOfAlarmStrings[2] = alarm_help;

        Color bgColor = alarm.Priority.Equals(DeviceAlarmData.Prio.HI) ? col_highPrioBG : col_lowToMedPrioBG;
        Color textColor = alarm.Priority.Equals(DeviceAlarmData.Prio.HI) ? col_highPrioText : col_lowToMedPrioText;

        // HI alarms get the high-priority row prefab; MEDIUM, LOW and any other priority get the
        // other one.
        GameObject prefab = alarm.Priority.Equals(DeviceAlarmData.Prio.HI) ? go_HPBufferEntryPrefab : go_LPBufferEntryPrefab;
        GameObject newEntry = Instantiate(prefab, AlarmTextParent.transform);
        newEntry.transform.SetAsFirstSibling();
        // The row's Set receives only the strings and the popup.
        newEntry.GetComponent<DeviceAlarmLogItem_C3>().Set(arrayOfAlarmStrings, ref_APU);
    }
    /// <summary>
    /// Shows each alarm in the rotation list for f_alarmToggleEvery seconds and wraps around. For
    /// example, {HI, MEDIUM} at 3 seconds alternates the HI window and the other window every 3
    /// seconds. The loop ends only when stopped, or when the list is empty at the start of a pass.
    /// </summary>
    private IEnumerator ToggleAlarmsCoroutine()
    {

        DeviceAlarm tempAlarm = null;

        while (list_currentAlarmsToDisplay.Count > 0)
        {
            tempAlarm = list_currentAlarmsToDisplay[i_displayAlarmIndex];

            // Only one window is active at a time: HI alarms use the HP window, everything else
            // uses the LP window.
            if (tempAlarm.Priority.Equals(DeviceAlarmData.Prio.HI))
            {
                LPAlarmBarWindow.SetActive(false);
                HPAlarmBarWindow.SetActive(true);
                HPAlarmBarWindowText.text = L.GetTranslatedText(tempAlarm.formatLabel());
            }
            else
            {
                HPAlarmBarWindow.SetActive(false);
                LPAlarmBarWindow.SetActive(true);
                LPAlarmBarWindowText.text = L.GetTranslatedText(tempAlarm.formatLabel());
            }

            yield return new WaitForSeconds(f_alarmToggleEvery);

            i_displayAlarmIndex++;

            // Wraps to 0 after the last alarm; an equality test works because the index grows by
            // exactly one per pass.
            if (i_displayAlarmIndex.Equals(list_currentAlarmsToDisplay.Count))
            {
                i_displayAlarmIndex = 0;
            }
        }

        yield return null;
    }
}
