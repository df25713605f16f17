/*
 * Pulses a Text's alpha every frame while keeping its RGB, and uses the Text on this object when
 * none is assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class AlphaPingPong : MonoBehaviour {

    [SerializeField]
    private Text txt_toPingPong;
    [SerializeField]
    private float f_maxValue;
    [SerializeField]
    private float f_minValue;
    [SerializeField]
    private float f_duration;

    private void Start()
    {
        if (!txt_toPingPong)
            txt_toPingPong = GetComponent<Text>();
    }

    private void Update()
    {
        // PingPong makes each leg of the sweep last f_duration seconds; SmoothStep eases it
        // between the two bounds.
        Color newColor = new Color(txt_toPingPong.color.r, txt_toPingPong.color.g, txt_toPingPong.color.b, Mathf.SmoothStep(f_minValue, f_maxValue, Mathf.PingPong(Time.time / f_duration, 1.0f)));
        txt_toPingPong.color = newColor;
    }
}
