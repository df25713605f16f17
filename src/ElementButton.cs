using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A dumb holder on an entry of a <see cref="CreateScrollList"/>: its label, icon, list and item.
/// </summary>
public class ElementButton : MonoBehaviour
{
	public Text readThisName;
	public CreateScrollList myScrollList;
	public Item myItem;
	public Image myImage;

	void OnDestroy()
	{
		if (myScrollList != null)
			myScrollList.RemoveElementButton(this);
	}
}
