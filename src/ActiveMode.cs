using UnityEngine;

/*
 * Whether a control is active in one ventilation mode, by the mode's name.
 */
[System.Serializable]
public class ActiveMode
{
    public string mode;
    public bool active;
}
