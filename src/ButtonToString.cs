using UnityEngine;
using UnityEngine.UI;

/*
 * A button paired with the string it stands for (the mode a mode button selects).
 */
[System.Serializable]
public class ButtonToString
{
    public Button b;
    public string s;
}
