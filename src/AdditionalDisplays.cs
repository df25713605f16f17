/*
 * Groups a camera with a canvas so both can be pointed at one display. Every frame it also shows
 * the connected display count and the first pair's camera target in two debug texts.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class AdditionalDisplayElements
{
    public Camera displayCamera;
    public Canvas displayCanvas;

    /// <summary>
    /// Sets both targets together, so the canvas renders on the same display as its camera.
    /// </summary>
    public void SwitchToDisplay(int displayIndex)
    {
        displayCamera.targetDisplay = displayIndex;
        displayCanvas.targetDisplay = displayIndex;
    }
}

public class AdditionalDisplays : MonoBehaviour
{
    [SerializeField]
    private List<AdditionalDisplayElements> list_additionalDisplays = new List<AdditionalDisplayElements>();
    
    [SerializeField] private Text debug;
    [SerializeField] private Text debug1;

    void Start()
    {
        Debug.Log("DISPLAYS: " + Display.displays.Length);
    }
    
    void Update()
    {
        debug.text = Display.displays.Length.ToString();
        // Reads entry 0, so the list needs at least one entry with a camera assigned.
        debug1.text = list_additionalDisplays[0].displayCamera.targetDisplay.ToString();
    }
}
