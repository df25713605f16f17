using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using VentBackend;


/// <summary>
/// This script switches the ventilation mode to the backup mode and back.
/// </summary>
public class BackupModeSwitch : MonoBehaviour
{
  [SerializeField]
  float f_apneaEndedAlarmDuration = 2f;
  public Text[] TextToChange;
  public TextMeshProUGUI[] altTextToChange;
  public Color col_regular;
  public Color col_backup;

  Coroutine cor_apneaEnded;

  string str_realModeID = "";

  bool b_userInput = false;


  /// <summary>
  /// Adds callbacks
  /// </summary>
  void Start()
  {
    EventSystemExtension.BackUp.AddListener(OnBackup);
    EventSystemExtension.UserModeChange.AddListener(OnUserModeChange);
  }


  /// <summary>
  /// Removes callbacks
  /// </summary>
  void OnDestroy()
  {
    EventSystemExtension.BackUp.RemoveListener(OnBackup);
    EventSystemExtension.UserModeChange.RemoveListener(OnUserModeChange);
  }


  /// <summary>
  /// Sets ventilation mode to backup mode if appropriate
  /// </summary>
  void OnBackup(bool backup)
  {
    if (backup)
    {
      SwitchToBackupMode();
    }
    else
    {
      SwitchBackToRealMode();
    }
  }


  void OnUserModeChange(bool userInput)
  {
    b_userInput = userInput;
  }


  /// <summary>
  /// Sets ventilation mode to backup mode
  /// </summary>
  void SwitchToBackupMode()
  {
    VentModeID id = VentilatorLogic.Instance.parameterLogic.GetCurrentModeID();
    str_realModeID = UnityID.MODE_NAMES[(int)id];
    id = VentilatorLogic.Instance.parameterLogic.GetBackupModeID();
    string modeToSwitchTo = UnityID.MODE_NAMES[(int)id];
    VentilatorLogic.Instance.parameterLogic.SetActiveVentilationMode(modeToSwitchTo);

    LangScript langScript = FindObjectOfType<LangScript>();

    foreach (Text t in TextToChange)
    {
      t.text = langScript.GetModeNameTranslation(modeToSwitchTo);
      t.color = col_backup;
    }

    foreach (TextMeshProUGUI t in altTextToChange)
    {
      t.text = langScript.GetModeNameTranslation(modeToSwitchTo);
      t.color = col_backup;
    }
  }


  /// <summary>
  /// Sets ventilation mode to real ventilation mode
  /// </summary>
  void SwitchBackToRealMode()
  {
    if (string.IsNullOrEmpty(str_realModeID) || str_realModeID.Equals(""))
    {
      return;
    }

    if (!b_userInput)
    {
      VentilatorLogic.Instance.parameterLogic.SetActiveVentilationMode(str_realModeID);
    }

    string modeToSwitchTo = VentilatorLogic.Instance.activeModeName;

    LangScript langScript = FindObjectOfType<LangScript>();

    foreach (Text t in TextToChange)
    {
      t.text = langScript.GetModeNameTranslation(modeToSwitchTo);
      t.color = col_regular;
    }

    foreach (TextMeshProUGUI t in altTextToChange)
    {
      t.text = langScript.GetModeNameTranslation(modeToSwitchTo);
      t.color = col_regular;
    }

    str_realModeID = "";

    // Also display an alarm message (so that those GUI can decide whether to fade in / out)
    VentilatorLogic.Instance.monitorLogic.setAlarm(DeviceAlarmData.AlarmID.APNEAENDED);

    if (cor_apneaEnded != null)
    {
      StopCoroutine(cor_apneaEnded);
    }

    cor_apneaEnded = StartCoroutine(StopApneaEndedCoroutine());
  }

  IEnumerator StopApneaEndedCoroutine()
  {
    yield return new WaitForSecondsRealtime(f_apneaEndedAlarmDuration);

    VentilatorLogic.Instance.monitorLogic.clearAlarm(DeviceAlarmData.AlarmID.APNEAENDED);

    yield return null;
  }
}
