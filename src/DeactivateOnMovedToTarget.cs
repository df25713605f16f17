/*
 * Shows or hides its whole GameObject when activated through IActivatable.
 */
using UnityEngine;

public class DeactivateOnMovedToTarget : MonoBehaviour, IActivatable
{
    public void Activate(bool active)
    {
        gameObject.SetActive(active);
    }
}
