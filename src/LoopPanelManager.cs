/*
 * On Start, if this GameObject also has a LoopsDisplay, this shows one right-panel object chosen
 * by the loop's two curve names. The key is the vertical buffer's DisplayName followed by the
 * horizontal one's. For example, vertical "Volume" with horizontal "Paw" gives "VolumePaw", which
 * selects index 0.
 */
using UnityEngine;

public class LoopPanelManager : MonoBehaviour {

	private LoopsDisplay MyLoopsDisplay;
	public GameObject[] RightPanelObjects;
	void Start () {
		MyLoopsDisplay = gameObject.GetComponent<LoopsDisplay>();
		if (MyLoopsDisplay != null)
		{
			AnalyzeLoopDisplayToActivateRightPanel(MyLoopsDisplay);
		}
	}
	
    public void AnalyzeLoopDisplayToActivateRightPanel(LoopsDisplay MLD)
    {

        // Order matters: swapping the axes gives "PawVolume", which falls to the default case.
        string compString = MLD.MyVerticalCurveBuffer.DisplayName+MLD.MyHorizontalCurveBuffer.DisplayName;

        // Each case hides every entry before showing one, so at most one panel is visible. The
        // highest case shows index 6, so RightPanelObjects needs at least seven entries.
        switch (compString)
        {
			case "VolumePaw":
				for (int i = 0; i < RightPanelObjects.Length; i++)
				{
					RightPanelObjects[i].SetActive(false);
				}
				RightPanelObjects[0].SetActive(true);
			break;
			case "FlowPaw":
				for (int i = 0; i < RightPanelObjects.Length; i++)
				{
					RightPanelObjects[i].SetActive(false);
				}
				RightPanelObjects[1].SetActive(true);
			break;
			case "FlowVolume":
				for (int i = 0; i < RightPanelObjects.Length; i++)
				{
					RightPanelObjects[i].SetActive(false);
				}
				RightPanelObjects[2].SetActive(true);
			break;
			case "PCO2Volume":
				for (int i = 0; i < RightPanelObjects.Length; i++)
				{
					RightPanelObjects[i].SetActive(false);
				}
				RightPanelObjects[3].SetActive(true);
			break;
			case "FCO2Volume":
				for (int i = 0; i < RightPanelObjects.Length; i++)
				{
					RightPanelObjects[i].SetActive(false);
				}
				RightPanelObjects[4].SetActive(true);
			break;
			case "VolumePes":
				for (int i = 0; i < RightPanelObjects.Length; i++)
				{
					RightPanelObjects[i].SetActive(false);
				}
				RightPanelObjects[5].SetActive(true);
			break;
			case "VolumePtranspulm":
				for (int i = 0; i < RightPanelObjects.Length; i++)
				{
					RightPanelObjects[i].SetActive(false);
				}
				RightPanelObjects[6].SetActive(true);
			break;
			// For an unknown pair, the key is logged and every panel stays hidden.
			default:
				Debug.Log("Invalid value for curves! "+compString);
				for (int i = 0; i < RightPanelObjects.Length; i++)
				{
					RightPanelObjects[i].SetActive(false);
				}
			break;
        }
    }
    
}
