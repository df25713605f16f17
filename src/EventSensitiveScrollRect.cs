using UnityEngine;
using UnityEngine.UI;

public class EventSensitiveScrollRect : MonoBehaviour {
    private Dropdown dd_trends;
    private Scrollbar scrl_trends;

    private bool b_isCorrectObject;
    [SerializeField] private float targetValue;

    void OnEnable() {
        if (gameObject.transform.parent.name.EndsWith("(Clone)")) {
            scrl_trends = GetComponent<Scrollbar>();
            dd_trends = GameObject.Find("TrendsDropdown").GetComponent<Dropdown>();

            float ddValue = 1 - (float)dd_trends.value / (float)(dd_trends.options.Count - 2);

            Debug.Log(ddValue);
            scrl_trends.value = ddValue;
            targetValue = ddValue;

            Invoke("DelayedSet", 0.05f);
        }
    }

    /// <summary>
    /// Called by Invoke in script "EventSensitiveScrollRect" to prevent error message:
    /// IndexOutOfRangeException: Array index is out of range.
    /// UnityEngine.GameObject.SetActive(Boolean value)
    /// </summary>
    private void DelayedSet() {
        scrl_trends.value = targetValue;
    }
}
