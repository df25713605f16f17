using UnityEngine;

/// <summary>
/// The dots of a parameter button that mark its dynamic limits and its soft limit along the bar
/// (copies of the triangle, made by ButtonRefHolder).
/// </summary>
public class DynamicLimitView : MonoBehaviour
{
	public GameObject minDot;
	public GameObject maxDot;
	public GameObject SoftLimitDot;

	public void MoveMaxLimitWithPercent(float percent)
	{
		MoveDot(maxDot, percent);
	}

	public void MoveMinLimitWithPercent(float percent)
	{
		MoveDot(minDot, percent);
	}

	public void MoveSoftLimitWithPercent(float percent)
	{
		MoveDot(SoftLimitDot, percent);
	}

	private void MoveDot(GameObject go_dot, float percent)
	{
		if (go_dot != null)
			TriView.MoveWithPercent(go_dot.transform as RectTransform, percent);
	}
}
