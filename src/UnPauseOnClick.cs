/*
 * A click on this object passes nTimeScale to EventSystemExtension.TriggerChangeTimeScale, 1 by
 * default.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UnPauseOnClick : MonoBehaviour, IPointerClickHandler
{
    public float nTimeScale = 1.0f;

    public void OnPointerClick(PointerEventData eventData)
    {
        EventSystemExtension.TriggerChangeTimeScale(nTimeScale);
    }
}
