/*
 * Holds a one-time initial slider value: Initialize stores only the first value after construction
 * or Reset, and Reset clears it back to 0; Start and OnValueChange do nothing.
 */
using UnityEngine;

public class SliderInterface : MonoBehaviour {

	[SerializeField]
	private HotButtonControl myHotBtnControl;

	private float currentValue = 0;
	private bool hasInitialized = false;

	public void Start()
    {
	}

	public void Initialize(float val)
    {
		if (!hasInitialized)
        {
			hasInitialized = true;
			currentValue = val;
		}
    }

	public void Reset()
    {
		if (hasInitialized)
		{
			hasInitialized = false;
			currentValue = 0;
		}
	}

	public void OnValueChange(float val)
    {

    }

}
