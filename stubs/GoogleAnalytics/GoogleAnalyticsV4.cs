/*
 * Stands in for GoogleAnalyticsV4, the analytics service plugin (outside code, not in the
 * source). Only the members the project calls are here: the scene instance, LogScreen and
 * LogEvent. It is a plain stand-in: each call is written to the log with Debug.Log and nothing
 * is sent anywhere.
 */
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
    /// <summary>
    /// The live analytics object, set in Awake; callers test it as a bool before each call, so
    /// without one in the scene nothing is logged.
    /// </summary>
    public static GoogleAnalyticsV4 instance;

    void Awake()
    {
        if (instance && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
    }

    void OnDestroy()
    {
        if (ReferenceEquals(instance, this)) instance = null;
    }

    /// <summary>Records that a screen was shown; only logged.</summary>
    public void LogScreen(string title)
    {
        Debug.Log("GoogleAnalyticsV4 (stand-in, not sent): screen \"" + title + "\"");
    }

    /// <summary>Records one event; only logged.</summary>
    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
    {
        Debug.Log("GoogleAnalyticsV4 (stand-in, not sent): event \"" + eventCategory + "\" / \"" + eventAction
            + "\" / \"" + eventLabel + "\" / " + value);
    }
}
