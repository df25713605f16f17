/*
 * Clicking starts scenario 1, but only while the patient model reports scenario 0. If no
 * implementor is assigned, Start uses the first DummyScenarioImplementor found in the scene.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DefaultScenarioOnClick : MonoBehaviour, IPointerClickHandler {

    public DummyScenarioImplementor SceneScenarioImplementor;

	// Use this for initialization
	void Start () {
		
        if(SceneScenarioImplementor == null)
        {
            SceneScenarioImplementor = FindObjectOfType<DummyScenarioImplementor>();
        }

	}
	
	public void OnPointerClick(PointerEventData eventData)
    {
        if (SceneScenarioImplementor != null && VentilatorLogic.Instance.patientModel.getCurrentScenario() == 0) { 
        SceneScenarioImplementor.SetScenario(1);
        }
    }
}
