using System;
using UnityEngine.UI;

public static class UIEvents
{
	/// <summary>A window was closed with its cancel button; the argument is the menu button it belonged to.</summary>
	public static event Action<Button> ClosedByCancel;

	public static void TriggerClosedByCancel(Button b)
	{
		if (ClosedByCancel != null)
			ClosedByCancel(b);
	}
}
