/*
 * Makes a button non-interactable while its scenario is the patient model's current one, and
 * interactable otherwise. Start resolves the scenario index, subscribes to ChangeScenario so the
 * state refreshes on each scenario change, and applies it once. OnDestroy removes the
 * subscription.
 */
using UnityEngine;
using UnityEngine.UI;

public class CheckButtonForScenarioNum : MonoBehaviour
{
    Button myButton;
    public int MyScenarioIndex;
    public string Key = "";

    // Start is called before the first frame update
    void Start()
    {
        if (myButton == null)
        {
            myButton = gameObject.GetComponent<Button>();
        }

        // A non-empty Key replaces the inspector index with the one ScenarioGUIManager gives for
        // that key. Without a manager, the inspector index stays.
        if(Key != "")
        {
            int iIndex = MyScenarioIndex;
            ScenarioGUIManager manager = FindObjectOfType<ScenarioGUIManager>();
            if (manager != null)
            { iIndex = manager.GetIndexOfKey(Key); }
            MyScenarioIndex = iIndex;
        }

        EventSystemExtension.ChangeScenario.AddListener(SetByScenarioNum);
        SetByScenarioNum();
    }

    private void OnDestroy()
    {
        EventSystemExtension.ChangeScenario.RemoveListener(SetByScenarioNum);
    }

    private void OnEnable()
    {
    }

    void SetByScenarioNum()
    {
        // Without a Button on this object, nothing changes.
        if (myButton != null)
        {
            bool makeButtonInteractable = true;
            if (MyScenarioIndex == VentilatorLogic.Instance.patientModel.getCurrentScenario())
            {
                makeButtonInteractable = false;
            }

            myButton.interactable = makeButtonInteractable;
        }
    }
}
