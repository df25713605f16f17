using UnityEngine;
using UnityEngine.UI;

public class OnEnableDisableEnableDefaults : MonoBehaviour
{
    //OnEnable Enable, Disable, and Conditional Family Hosts
    public GameObject[] OnEnableEnableGs;
    public GameObject[] OnEnableDisableGs;
    public GameObject[] OnEnableIfRunning;

    //Same functionality as Enable Disable Enable defaults, but has to be destroyed
    private void OnEnable()
    {
        //When on enable is run, go through all game objects to enable in this array, and enable them
        if (OnEnableEnableGs != null)
        {
            foreach (GameObject hostEnable in OnEnableEnableGs)
            {
                hostEnable.SetActive(true);
            }
        }

        //Goes through all game objects to turn off
        if(OnEnableDisableGs != null)
        {
            foreach(GameObject hostDisable in OnEnableDisableGs)
            {
                hostDisable.SetActive(false);
            }
        }
        
        //Optomizes ON/OFF behavior.....More of an If Then family and not really Enable Disable Enable....
        if(OnEnableIfRunning != null)
        {
            if(VentilatorLogic.Instance.RunModeActive.Equals(RunMode.Running))
            {
                foreach(GameObject hostRun in OnEnableIfRunning)
                {
                    hostRun.SetActive(true);
                }
            }
            else
            {
                foreach(GameObject hostNotRun in OnEnableIfRunning)
                {
                    hostNotRun.SetActive(false);
                }
            }
        }      
    }
}
