/*
 * Chooses which of two objects ActivateGO switches on or off. Selecting one also deactivates the
 * other, and the default object is used until a swap is made.
 */
using UnityEngine;

public class SwapObjectActivate : MonoBehaviour {
    public GameObject dGameObject;
    public GameObject SwappedGameObject;
    public GameObject toActivateGameObject;

    void Start() {
        if(toActivateGameObject == null) toActivateGameObject = dGameObject;
    }

    public void ChangeToDefault() {
        toActivateGameObject = dGameObject;
        if(SwappedGameObject != null) SwappedGameObject.SetActive(false);
    }

    public void ChangeToSwapped() {
        toActivateGameObject = SwappedGameObject;
        if (dGameObject != null)  dGameObject.SetActive(false);
    }

    /// <summary>
    /// Needs a target object set, so at least one of the two must be assigned.
    /// </summary>
    public void ActivateGO(bool activate) {
        toActivateGameObject.SetActive(activate);
    }

}
