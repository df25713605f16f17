/*
 * Turns a chosen sweep time such as "7 s" into seconds, applies it to the curve manager and the
 * layout's fields, then restarts drawing. When the dropdown is visible, a coroutine hides
 * parentToCloseForC6 after a short delay scaled by the latest time-scale event.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ChangeCurveTiming : MonoBehaviour
{
    public LayoutManager sceneLayoutManager;
    public CurveManager sceneCurveManager;
    public Text TimeText;

    public CloseOrCancel CloseScript;
    public Dropdown MyDropDown;
    private int timesValueChanged;
    public bool shouldConvert = false;

    public GameObject parentToCloseForC6;

  /// <summary>
  /// Preselects the dropdown option whose text is the default width, "11 s" on the variant device
  /// and "7 s" otherwise; if several options match, the last one wins.
  /// </summary>
  void Awake()
    {
        EventSystemExtension.ChangeTimeScale.AddListener(OnChangeTime);
        MyDropDown = gameObject.GetComponent<Dropdown>();
        bool isC6 = ApplicationManager.Instance.isC6;

        for (int i = 0; i < MyDropDown.options.Count; i++)
        {
            if (MyDropDown.options[i].text.Equals(isC6 ? "11 s" : "7 s"))
            {
                MyDropDown.value = i;
            }
        }
    }

  void OnDestroy()
  {
    EventSystemExtension.ChangeTimeScale.RemoveListener(OnChangeTime);
  }

  public void CheckValues()
  {

  }

    public void SetTime()
    {
        if (TimeText != null)
            SetSecondsWithText(TimeText);
    }

    public void SetSecondsWithText( Text t)
    {
        float tmpValue = ParseSecondsStringWithText(t);
        ChangeTiming(tmpValue);
       
    }
    
    public float ParseSecondsStringWithText(Text t)
    {
        return ParseSecondsString(t.text);
    }

    /// <summary>
    /// Strips the " s" suffix and parses the rest, so "5 s" gives 5; text that cannot be parsed
    /// falls back to 11 or 7, like the startup default.
    /// </summary>
    public float ParseSecondsString(string seconds)
    {
        float tmpValue;

        if (float.TryParse(seconds.Replace(" s", ""), out tmpValue))
            return tmpValue;

        return ApplicationManager.Instance.isC6 ? 11f : 7f;
    }
    /// <summary>
    /// The curve manager gets the width before the layout fields are updated and drawing is
    /// restarted, so the restart clears buffers that already use the new width; if either manager
    /// is missing, all three steps are skipped.
    /// </summary>
    public void ChangeTiming(float f)
    {
        if (sceneLayoutManager && sceneCurveManager )
        {
            sceneCurveManager.SetTimeAxisWidth(f);
            sceneLayoutManager.ChangeAllFieldTimes(f);
            sceneCurveManager.RestartDrawingCurves();

        }

        if (MyDropDown.gameObject.activeInHierarchy)
        {
          StartCoroutine(WaitForClose());
        }
    }

    float f_curTimeMultiplier = 1.0f;
    /// <summary>
    /// Stores the latest ChangeTimeScale value, which stretches the close delay: a value of 2 makes
    /// it 0.5 s.
    /// </summary>
    private void OnChangeTime(float newTime)
    {
     f_curTimeMultiplier = newTime;
    }
    IEnumerator WaitForClose()
    {
      yield return new WaitForSeconds(.25f * f_curTimeMultiplier);
      if (parentToCloseForC6 != null)
      {
        parentToCloseForC6.SetActive(false);
      }
      yield return null;
    }
 
}


/// <summary>
/// Pairs a time dropdown with the controller that applies its choice, for lists edited in the
/// inspector.
/// </summary>
[System.Serializable]
public class TimeScaleControllers
{
  public Dropdown TimeDropDown;
  public ChangeCurveTiming CCT;
}
