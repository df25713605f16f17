/*
 * Holds a trend time span, 3600 by default, set by ChangeTrendTimeToSend. It reaches the scene's
 * LayoutManager only when SetTrendTime is called.
 */
using UnityEngine;

public class ChangeTrendsTime : MonoBehaviour
{
	LayoutManager myLayoutManager;
	public float fTrendTime = 3600;
    // Start is called before the first frame update
    void Start()
    {
		myLayoutManager = FindObjectOfType<LayoutManager>();
    }

	public void ChangeTrendTimeToSend(float nTime)
	{
		fTrendTime = nTime;
	}

	public void SetTrendTime()
	{
		if (myLayoutManager != null)
		{
			myLayoutManager.SetTrendTimeRange(fTrendTime);
		}
	}
}
