/*
 * Holds an inspector-edited list of time dropdowns paired with their timing controllers and runs
 * no logic of its own.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class TimeScaleDropDownController : MonoBehaviour
{
  #region MonoBehaviour

  [SerializeField]
  public List<TimeScaleControllers> CurveTimeControllers;

  // Use this for initialization
  void Start()
  {
  }

  // Update is called once per frame
  void Update()
  {

  }

  #endregion
}
