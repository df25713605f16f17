/*
 * Runs the splash screen: its scale eases from its current size to a target over waitTime, and
 * then the expiry menu checks the date. When ExpiryMenu reports that the check is done, the splash
 * fades out. It also loads scenes asynchronously on request.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


public class Startup : MonoBehaviour {
    private GameObject go_splashScreen;
    [SerializeField] private float waitTime = 3f;
    [SerializeField] private ExpiryMenu ref_expiryMenu;
    [SerializeField] private CanvasGroup cgr_splashScreen;
    [SerializeField] private Vector3 v3startSize = Vector3.zero;
    [SerializeField] private Vector3 v3TargetSize = Vector3.zero;
    void Start()
    {
        go_splashScreen = cgr_splashScreen.gameObject;
        ExpiryMenu.onDateChecked += OnStartupProceed;
        if (GoogleAnalyticsV4.instance) GoogleAnalyticsV4.instance.LogScreen("Splash");
        StartCoroutine(SplashCoroutine());
    }

    IEnumerator SplashCoroutine()
    {
        float _timer = 0f;
        v3startSize = go_splashScreen.transform.localScale;
        bool hasTriggered = false;
        while (_timer < waitTime)
        {
            _timer += Time.deltaTime;
            float t = _timer / waitTime;
            // Sine easing moves fast early and slows near the end; at half the time, t is about
            // 0.71.
            t = Mathf.Sin(t * Mathf.PI * 0.5f);
            go_splashScreen.transform.localScale = Vector3.Lerp(v3startSize, v3TargetSize, t);
            yield return null;
        }
        // After the loop _timer is at least waitTime, so the date check runs once the scaling has
        // finished.
        if (!hasTriggered && _timer >= waitTime - (waitTime * 0.01f * 66))
        {
            hasTriggered = true;
            CheckForDate();
        }
        yield return null;
    }

    void CheckForDate()
    {
        ref_expiryMenu.CheckDate();
    }

    void OnStartupProceed()
    {
        // Fades over 66% of waitTime, which is 1.98 s with the default of 3.
        Utils.FadeTargetCanvasGroup_SmootherStep(cgr_splashScreen, waitTime * 0.01f * 66, 0, false);
    }

    public void LoadSceneAsyncCoroutine(int scene) {
        StartCoroutine(LoadSceneAsync(scene));
    }

    IEnumerator LoadSceneAsync(int scene) {
        AsyncOperation async = SceneManager.LoadSceneAsync(scene);
        while (!async.isDone) {
            yield return null;
        }
        yield return null;
    }
}
