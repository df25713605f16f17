using System;
using UnityEngine.UI;

public static class UIEvents
{
	/// <summary>A window was closed with its cancel button; the argument is the menu button it belonged to.</summary>
	public static event Action<Button> ClosedByCancel;

	public static void TriggerClosedByCancel(Button b)
	{
		if (ClosedByCancel == null)
			return;

		foreach (Action<Button> a in ClosedByCancel.GetInvocationList())
		{
			// listeners of a scene that was unloaded are dropped
			UnityEngine.Object target = a.Target as UnityEngine.Object;
			if (a.Target is UnityEngine.Object && target == null)
			{
				ClosedByCancel -= a;
				continue;
			}
			a(b);
		}
	}
}
