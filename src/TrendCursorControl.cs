using UnityEngine;

/// <summary>
/// The trend cursor: while it is shown, the waveforms and loops are frozen and the cursor moves
/// over the trends. Raises ChangeTrendCursorMode with the cursor step, or -1e6 when it goes back to live.
/// </summary>
public class TrendCursorControl : MonoBehaviour
{
    public const float LIVE = -1e6f;

    public static bool b_freezeIsActive = false;

    void OnDisable()
    {
        if (b_freezeIsActive)
            SetLive();
    }

    public void ToggleCursor()
    {
        if (b_freezeIsActive)
            SetLive();
        else
            ActivateCursor();
    }

    public void ActivateCursor()
    {
        b_freezeIsActive = true;
        EventSystemExtension.TriggerChangeTrendCursorMode(0f);
    }

    /// <summary>Moves the cursor by the given seconds (negative: back in time).</summary>
    public void MoveCursor(float increment)
    {
        if (!b_freezeIsActive)
            ActivateCursor();
        EventSystemExtension.TriggerChangeTrendCursorMode(increment);
    }

    public void SetLive()
    {
        // The flag goes first, so the curve buffers can be cleared when drawing restarts.
        b_freezeIsActive = false;
        EventSystemExtension.TriggerChangeTrendCursorMode(LIVE);
    }
}
