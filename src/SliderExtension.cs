/*
 * Forwards pointer presses and releases on this UI element to Inspector-configured UnityEvent
 * arrays, invoking every event in onDown on press and every event in onUp on release, in array
 * order.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SliderExtension : MonoBehaviour, IPointerUpHandler, IPointerDownHandler {

	[SerializeField]
	private UnityEvent[] onUp;
	[SerializeField]
	private UnityEvent[] onDown;

	public void OnPointerUp(PointerEventData eventData)
    {
		foreach(UnityEvent ue in onUp)
        {
			ue.Invoke();
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
		foreach (UnityEvent ue in onDown)
		{
			ue.Invoke();
		}
	}
}
