using UnityEngine;

/// <summary>
/// State shared by the parameter controls: the control the user last clicked, the one that is hot
/// (being edited with the hot-control editor, <see cref="HotButtonControl"/>) and its button.
/// </summary>
public static class GlobalVariables
{
	/// <summary>The control being edited; set and cleared by HotButtonControl, cleared by ParamControl.OnDisable.</summary>
	public static ParamControl hotParamControl;

	/// <summary>The control a user clicked last (ParamControl.OnPointerClick); HotButtonControl takes it up.</summary>
	public static ParamControl clickedParamControl;

	/// <summary>The button of the hot control (its soft limit is checked on every step).</summary>
	public static ButtonRefHolder activeControl;

	/// <summary>True once the hot control's value was stepped; EndEdit clears it.</summary>
	public static bool HotParamIsDirty;
}
