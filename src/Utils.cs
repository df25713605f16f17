/*
 * Small helpers shared by the menus: canvas-group fades, float comparison, dates and epochs,
 * placeholder filling for translated texts, UTF-8 clean-up and a reachability test of a URL.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

public static class Utils
{
    #region FADING

    /*
     * Holds the fade coroutines: a static class cannot run them, and the faded object itself may be
     * inactive when a fade-in starts or be switched off when a fade-out ends.
     */
    private class FadeRunner : MonoBehaviour { }

    private static FadeRunner m_fadeRunner;
    private static readonly Dictionary<CanvasGroup, Coroutine> dict_runningFades = new Dictionary<CanvasGroup, Coroutine>();

    private static FadeRunner Runner
    {
        get
        {
            if (m_fadeRunner == null)
            {
                GameObject go_runner = new GameObject("_UtilsFadeRunner");
                UnityEngine.Object.DontDestroyOnLoad(go_runner);
                m_fadeRunner = go_runner.AddComponent<FadeRunner>();
            }
            return m_fadeRunner;
        }
    }

    /*
     * Fades the alpha of a canvas group to targetAlpha over duration real seconds (menus are often
     * opened while the simulation is paused with timeScale 0), eased with smootherstep.
     * A newer fade of the same group replaces a running one.
     *
     * @param callOnShowFinish: the group's interactable state once the fade has finished
     * @param callOnHideFinish: the group's blocksRaycasts state once the fade has finished
     * @param SetObjectInactiveOnFadeFinish: the fade owns the object's active state: the object is
     *        switched on when a fade to a visible alpha starts, and off when a fade to 0 ends
     *
     * The callers show a window with (true, true) and hide it with (false, false): a shown window
     * takes the clicks, a hidden one lets them through.
     */
    public static void FadeTargetCanvasGroup_SmootherStep(CanvasGroup cgr_target, float duration, float targetAlpha,
        bool callOnShowFinish = false, bool callOnHideFinish = false, bool SetObjectInactiveOnFadeFinish = false)
    {
        if (!cgr_target)
        {
            return;
        }

        Coroutine cor_running;
        if (dict_runningFades.TryGetValue(cgr_target, out cor_running))
        {
            if (m_fadeRunner != null && cor_running != null)
            {
                m_fadeRunner.StopCoroutine(cor_running);
            }
            dict_runningFades.Remove(cgr_target);
        }

        targetAlpha = Mathf.Clamp01(targetAlpha);
        if (SetObjectInactiveOnFadeFinish && targetAlpha > 0f)
        {
            cgr_target.gameObject.SetActive(true);
        }

        if (duration <= 0f)
        {
            FinishFade(cgr_target, targetAlpha, callOnShowFinish, callOnHideFinish, SetObjectInactiveOnFadeFinish);
            return;
        }

        Coroutine cor_fade = Runner.StartCoroutine(FadeCoroutine(cgr_target, duration, targetAlpha,
            callOnShowFinish, callOnHideFinish, SetObjectInactiveOnFadeFinish));
        if (cor_fade != null)
        {
            dict_runningFades[cgr_target] = cor_fade;
        }
    }

    private static IEnumerator FadeCoroutine(CanvasGroup cgr_target, float duration, float targetAlpha,
        bool interactableOnFinish, bool blocksRaycastsOnFinish, bool setInactiveOnFinish)
    {
        float f_startAlpha = cgr_target.alpha;
        float f_timer = 0f;
        while (f_timer < duration)
        {
            if (!cgr_target)
            {
                dict_runningFades.Remove(cgr_target);
                yield break;
            }
            f_timer += Time.unscaledDeltaTime;
            cgr_target.alpha = Mathf.Lerp(f_startAlpha, targetAlpha, SmootherStep(f_timer / duration));
            yield return null;
        }

        dict_runningFades.Remove(cgr_target);
        if (cgr_target)
        {
            FinishFade(cgr_target, targetAlpha, interactableOnFinish, blocksRaycastsOnFinish, setInactiveOnFinish);
        }
    }

    private static void FinishFade(CanvasGroup cgr_target, float targetAlpha,
        bool interactableOnFinish, bool blocksRaycastsOnFinish, bool setInactiveOnFinish)
    {
        cgr_target.alpha = targetAlpha;
        cgr_target.interactable = interactableOnFinish;
        cgr_target.blocksRaycasts = blocksRaycastsOnFinish;
        if (setInactiveOnFinish && targetAlpha <= 0f)
        {
            cgr_target.gameObject.SetActive(false);
        }
    }

    // Ken Perlin's smootherstep: 6t^5 - 15t^4 + 10t^3, flat at both ends.
    private static float SmootherStep(float t)
    {
        t = Mathf.Clamp01(t);
        return t * t * t * (t * (t * 6f - 15f) + 10f);
    }

    #endregion

    /*
     * True when a and b lie within tolerance of each other. A negative tolerance (the callers pass
     * -11111) means no tolerance of one's own: the engine's Mathf.Approximately is used.
     */
    public static bool Approximately(float a, float b, float tolerance)
    {
        if (tolerance < 0f)
        {
            return Mathf.Approximately(a, b);
        }
        return Mathf.Abs(a - b) <= tolerance;
    }

    #region DATES

    // The local date and time in a .NET format ("yyyy-MM-dd HH:mm").
    public static string GetCurrentDateString(string format)
    {
        return DateTime.Now.ToString(format, CultureInfo.InvariantCulture);
    }

    // Seconds since 1970-01-01 UTC, as the text that GetDateFromEpochInt reads back with int.Parse.
    public static string GetEpochAsString()
    {
        return DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString(CultureInfo.InvariantCulture);
    }

    // The local date and time of an epoch in seconds, comparable with DateTime.Now.
    public static DateTime GetDateFromEpochInt(int epoch)
    {
        return DateTimeOffset.FromUnixTimeSeconds(epoch).LocalDateTime;
    }

    #endregion

    /*
     * Fills the placeholders {0}, {1}, ... of a translated text with the values, in order
     * ("Welcome, {0}!"). A placeholder without a value stays as it is.
     */
    public static string ReplaceTagsWith(string text, string[] values)
    {
        if (text == null)
        {
            return "";
        }
        if (values == null)
        {
            return text;
        }
        for (int i = 0; i < values.Length; i++)
        {
            text = text.Replace("{" + i.ToString(CultureInfo.InvariantCulture) + "}", values[i] ?? "");
        }
        return text;
    }

    // Passes the text through UTF-8, so that broken characters become U+FFFD before parsing.
    public static string ToUTF8(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return "";
        }
        return Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(text));
    }

    /*
     * Sends a request to url and hands the result to onResult: 0 reachable, 1 no connection
     * (network error), 2 server reached but it answered with an error.
     */
    public static IEnumerator TestNetworkReachability(Action<int> onResult, string url)
    {
        using (UnityWebRequest uwr = UnityWebRequest.Get(url))
        {
            uwr.timeout = 10;
            yield return uwr.SendWebRequest();

            int result = 0;
            if (uwr.isNetworkError)
            {
                result = 1;
            }
            else if (uwr.isHttpError)
            {
                result = 2;
            }

            if (onResult != null)
            {
                onResult(result);
            }
        }
    }
}
