using UnityEngine;

/// <summary>
/// The triangle marker of a parameter button: stands at a percent of its parent's width.
/// </summary>
public class TriView : MonoBehaviour
{
	private RectTransform rt_tri;

	public void MoveTriWithPercent(float percent)
	{
		if (rt_tri == null)
			rt_tri = transform as RectTransform;

		MoveWithPercent(rt_tri, percent);
	}

	/// <summary>
	/// Puts rt's pivot at percent (0..100) of its parent's width, keeping its height.
	/// </summary>
	public static void MoveWithPercent(RectTransform rt, float percent)
	{
		if (rt == null)
			return;

		RectTransform parent = rt.parent as RectTransform;
		if (parent == null)
			return;

		float width = parent.rect.width;
		float anchorX = (rt.anchorMin.x + rt.anchorMax.x) * 0.5f;
		float x = width * (Mathf.Clamp(percent, 0f, 100f) * 0.01f - anchorX);
		rt.anchoredPosition = new Vector2(x, rt.anchoredPosition.y);
	}
}
