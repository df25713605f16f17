/*
 * Shows a warning text while the time scale is high, and removes itself if no text is assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpeedText : MonoBehaviour {
    public Text SpeedDisplayWarning;

    void Start() {
        if(SpeedDisplayWarning == null){
            Destroy(this);
            Debug.LogError("Speed warning text not referenced", this.gameObject);
        }
    }

    void Update() {
        if(SpeedDisplayWarning != null) {
            // The gap between 5.5 and 5.4 keeps the warning from flickering when the scale hovers
            // near one value.
            if(!SpeedDisplayWarning.enabled && Time.timeScale >= 5.5f) {
                SpeedDisplayWarning.enabled = true;
            } else if(SpeedDisplayWarning.enabled && Time.timeScale < 5.4f) {
                SpeedDisplayWarning.enabled = false;
            }
        }
    }
}
