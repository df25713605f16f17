using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Triggered by the onviibility of the Volume Layer of the mode specific layout.
/// </summary>
public class LoudnessController : MonoBehaviour
{

    /// <summary>
    /// Set the <see cref="AudioSource"/> of the AlarmAudioSource in the heirarchy
    /// </summary>
    public AudioSource AlarmAudioSource;

    /// <summary>
    /// Contains the 3 lines and the saw.
    /// </summary>
    public TriView myTriView;

    /// <summary>
    /// The label that will display the current volume as a number between 1 and 10.
    /// </summary>
    public Text myLoudnessVal;

    /// Displays the current volume level, when teh enabling the layer.
    private void CheckCurrentVolume() // Displays the current volume level, when teh enabling the layer.
    {
        if (AlarmAudioSource != null)
        {
            float f = AlarmAudioSource.volume * 100;
            if (myTriView != null)
            {
                myTriView.MoveTriWithPercent(f);
            }

            if (myLoudnessVal != null)
            {
                float perc = f;
                perc /= 10.0f;
                string volAsString = perc.ToString("0");
                myLoudnessVal.text = volAsString;
            }
        }
    }

    private void OnEnable()
    {
        CheckCurrentVolume();
    }

    void Update()
    {

    }
}
