using UnityEngine;
using UnityEngine.UI;

public class PatientInfoEventCatch : MonoBehaviour {

    public GameObject PatientInfoView;

    //Adds listeners to the Event System references
    void Start () {
        EventSystemExtension.ActivatePatientInfo.AddListener(ActivatePatientInfo);
        EventSystemExtension.ChangeScenario.AddListener(DectivatePatientInfo);
        EventSystemExtension.DeActivatePatientInfo.AddListener(DectivatePatientInfo);
    }

    //Removes literners from the Event System
    private void OnDestroy()
    {
        EventSystemExtension.ActivatePatientInfo.RemoveListener(ActivatePatientInfo);
        EventSystemExtension.ChangeScenario.RemoveListener(DectivatePatientInfo);
        EventSystemExtension.DeActivatePatientInfo.RemoveListener(DectivatePatientInfo);
    }

    //Called from Event System
    public void ActivatePatientInfo()
    {
        //Set patient info panel to active
        if (PatientInfoView != null)
        {
            PatientInfoView.SetActive(true);
        } 
    }

    //Called from Event System
    public void DectivatePatientInfo()
    {
        //Set patient info panel to inactive
        if (PatientInfoView != null)
        {
            PatientInfoView.SetActive(false);
        }
    }

}
