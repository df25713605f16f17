using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ModeChangeObjectEnableDisable : MonoBehaviour
{

    [SerializeField]
    public List<ModeNameGameObjects> ModeChangingGs = new List<ModeNameGameObjects>();

    /// <summary>
    /// Subscribes to the mode change event of the event system.
    /// </summary>
    private void Start()
    {
        EventSystemExtension.ModeChange.AddListener(ChangeStateOnModeName);
    }

    private void OnDestroy()
    {
        EventSystemExtension.ModeChange.RemoveListener(ChangeStateOnModeName);
    }

    /// <summary>
    /// Listens to mode change event form event system and actives one of the tested layouts for a given mode
    /// </summary>
    public void ChangeStateOnModeName()
    {
        if (GoogleAnalyticsV4.instance)
        {
            GoogleAnalyticsV4.instance.LogEvent("Modes", "Switch mode", VentilatorLogic.Instance.parameterLogic.VirtualVentilationMode.name, 0);
        }

        foreach (ModeNameGameObjects modeObjects in ModeChangingGs)
        {
            if (modeObjects.ModePairedGameObjects != null)
            {
                bool isMenuInThisMode = false;
                if (VentilatorLogic.Instance.parameterLogic.VirtualVentilationMode.name == modeObjects.Mode_Name)
                {
                    isMenuInThisMode = true;
                }

                foreach (GameObject go in modeObjects.ModePairedGameObjects)
                {
                    go.SetActive(isMenuInThisMode);
                }
            }
        }
    }
}

/// <summary>
/// Used as a dictionary for easy show/hide of Menu layers.
/// </summary>
[System.Serializable]
public class ModeKeyValue
{
    /// <summary>
    /// Button in the Tabs
    /// </summary>
    public Button bButton;

    /// <summary>
    /// Layer Gameobject to turn on / off
    /// </summary>
    public GameObject gMode;
}
