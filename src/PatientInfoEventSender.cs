using UnityEngine;
using UnityEngine.UI;

public class PatientInfoEventSender : MonoBehaviour  {
    //Triggers event to activate patient info panel
	public void TrigPatientInfo()
    {
        EventSystemExtension.TriggerActivatePatientInfo();
    }

    //Triggers event to deactivate patient info panel
    //Was going to be used if user clicked out of panel, but currently not used
    public void TrigDeActivatePatientInfo()
    {
        EventSystemExtension.TriggerDeActivatePatientInfo();
    }
}
