/*
 * Holds the program's events as static UnityEvent fields, one per moment, shared by every
 * component without any reference between them. A component subscribes with AddListener, and the
 * code that owns the moment calls the matching Trigger method. That method invokes the event, so
 * each listener runs at once, in the order it was added. Only listeners already added when a
 * trigger runs are called; one added later misses that occurrence. Because the fields are static
 * they outlive scene loads, and a listener stays registered until RemoveListener takes it off.
 */
using UnityEngine.Events;

/// <summary>
/// The application's events: components listen to these and the code that owns each moment raises it.
/// </summary>
public static class EventSystemExtension
{
    public static UnityEvent ActivatePatientInfo = new UnityEvent();
    public static UnityEvent DeActivatePatientInfo = new UnityEvent();
    public static UnityEvent CameraStartedMove = new UnityEvent();
    public static UnityEvent CameraFinishedMove = new UnityEvent();
    /// <summary>
    /// DummyScenarioImplementor.SetScenario raises this only after the model has switched scenario,
    /// the chapter list has been rebuilt and progression has been set. Listeners therefore read the
    /// new scenario's state, not the old one.
    /// </summary>
    public static UnityEvent ChangeScenario = new UnityEvent();
    public static UnityEvent ChangedCurve = new UnityEvent();
    public static UnityEvent ResetCurves = new UnityEvent();
    public static UnityEvent StartBreath = new UnityEvent();
    public static UnityEvent StartInspiration = new UnityEvent();
    public static UnityEvent EndInspiration = new UnityEvent();
    public static UnityEvent ModeChange = new UnityEvent();
    public static UnityEvent VirtualModeChange = new UnityEvent();
    /// <summary>
    /// Like the other parameterless events it carries no data, so a listener learns only that
    /// something changed and must read what it needs itself.
    /// </summary>
    public static UnityEvent ParamRefresh = new UnityEvent();
    public static UnityEvent RefreshLayoutElements = new UnityEvent();
    public static UnityEvent Standby = new UnityEvent();
    public static UnityEvent StartRunMode = new UnityEvent();
    public static UnityEvent StartPVTool = new UnityEvent();
    public static UnityEvent EndPVTool = new UnityEvent();
    public static UnityEvent CancelPVTool = new UnityEvent();
    public static UnityEvent PVToolManeuverMidPointReached = new UnityEvent();
    public static UnityEvent StartInspHold = new UnityEvent();
    public static UnityEvent EndInspHold = new UnityEvent();
    public static UnityEvent StartExpHold = new UnityEvent();
    public static UnityEvent EndExpHold = new UnityEvent();
    public static UnityEvent SpontBreath = new UnityEvent();
    public static UnityEvent EndedEditingHotControl = new UnityEvent();

    /// <summary>
    /// The generic events hand the trigger's argument to each listener, for example
    /// TriggerChangeTimeScale(0.5f) calls every ChangeTimeScale listener with 0.5f.
    /// </summary>
    public static UnityEvent<bool> BackUp = new UnityEvent<bool>();
    public static UnityEvent<bool> UserModeChange = new UnityEvent<bool>();
    public static UnityEvent<float> ChangeTimeScale = new UnityEvent<float>();
    public static UnityEvent<float> ChangeTrendCursorMode = new UnityEvent<float>();
    public static UnityEvent<float> ChangeTrendTimeRange = new UnityEvent<float>();

    /// <summary>
    /// Each Trigger method is a single Invoke with no checks, so raising an event that has no
    /// listeners does nothing, and a listener that throws stops the call at that point.
    /// </summary>
    public static void TriggerActivatePatientInfo() { ActivatePatientInfo.Invoke(); }
    public static void TriggerDeActivatePatientInfo() { DeActivatePatientInfo.Invoke(); }
    public static void TriggerCameraStartedMove() { CameraStartedMove.Invoke(); }
    public static void TriggerCameraFinishedMove() { CameraFinishedMove.Invoke(); }
    public static void TriggerChangeScenario() { ChangeScenario.Invoke(); }
    public static void TriggerChangedCurve() { ChangedCurve.Invoke(); }
    public static void TriggerResetCurves() { ResetCurves.Invoke(); }
    public static void TriggerStartBreath() { StartBreath.Invoke(); }
    public static void TriggerStartInspiration() { StartInspiration.Invoke(); }
    public static void TriggerEndInspiration() { EndInspiration.Invoke(); }
    public static void TriggerModeChange() { ModeChange.Invoke(); }
    public static void TriggerVirtualModeChange() { VirtualModeChange.Invoke(); }
    public static void TriggerParamRefresh() { ParamRefresh.Invoke(); }
    public static void TriggerStandby() { Standby.Invoke(); }
    public static void TriggerStartRunMode() { StartRunMode.Invoke(); }
    public static void TriggerStartPVTool() { StartPVTool.Invoke(); }
    public static void TriggerEndPVTool() { EndPVTool.Invoke(); }
    public static void TriggerCancelPVTool() { CancelPVTool.Invoke(); }
    public static void TriggerPVToolManeuverMidPointReached() { PVToolManeuverMidPointReached.Invoke(); }
    public static void TriggerStartInspHold() { StartInspHold.Invoke(); }
    public static void TriggerEndInspHold() { EndInspHold.Invoke(); }
    public static void TriggerStartExpHold() { StartExpHold.Invoke(); }
    public static void TriggerEndExpHold() { EndExpHold.Invoke(); }
    public static void TriggerSpontBreath() { SpontBreath.Invoke(); }
    public static void TriggerEndedEditingHotControl() { EndedEditingHotControl.Invoke(); }
    public static void TriggerBackUp(bool value) { BackUp.Invoke(value); }
    public static void TriggerUserModeChange(bool value) { UserModeChange.Invoke(value); }
    public static void TriggerChangeTimeScale(float value) { ChangeTimeScale.Invoke(value); }
    public static void TriggerChangeTrendCursorMode(float value) { ChangeTrendCursorMode.Invoke(value); }
    public static void TriggerChangeTrendTimeRange(float value) { ChangeTrendTimeRange.Invoke(value); }
}
