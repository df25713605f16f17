/*
 * Shows the patient tab while the ventilator runs and hides it in standby. This is re-evaluated
 * whenever the Standby or StartRunMode event fires; any other run mode leaves the tab unchanged.
 */
using UnityEngine;

public class ControlsPatientTab : MonoBehaviour
{	
    [SerializeField]
    private GameObject go_patientTab;

    void Awake()
    {
        EventSystemExtension.Standby.AddListener(OnStandbyChange);
        EventSystemExtension.StartRunMode.AddListener(OnStandbyChange);
    }

    void OnDestroy()
    {
        EventSystemExtension.Standby.RemoveListener(OnStandbyChange);
        EventSystemExtension.StartRunMode.RemoveListener(OnStandbyChange);
    }

    private void OnStandbyChange()
    {
        if (VentilatorLogic.Instance.RunModeActive.Equals(RunMode.Running))
        {
            go_patientTab.SetActive(true);
        }
        else if (VentilatorLogic.Instance.RunModeActive.Equals(RunMode.Standby))
        {
            go_patientTab.SetActive(false);
        }
    }
}
