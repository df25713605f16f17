/*
 * Stands in for MANAGER_UserManagement, the client of the maker's sign-in service (outside code,
 * not in the source). Only the members the project calls are here. It is a plain stand-in that
 * grants nothing: nobody is signed in, every login is refused, no credentials are stored, and
 * the session is a trial whose days are counted in PlayerPrefs from the first StartTrialCount,
 * with no way to extend them. When no trial days are left it calls
 * ApplicationManager.TrialHasExpired, which pauses the simulation behind the expired menu.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using SimpleJSON;
using UnityEngine;

public class MANAGER_UserManagement : MonoBehaviour
{
    /// <summary>The service object, set in Awake and kept across scene loads.</summary>
    public static MANAGER_UserManagement Instance { get; private set; }

    /// <summary>
    /// True while the session is a trial. Nobody can sign in, so every session starts as one;
    /// ApplicationManager clears it before a login attempt, and a refused login sets it back.
    /// </summary>
    public bool b_isTrialVersion = true;

    /// <summary>
    /// The signed-in user. Nobody signs in, so this is an empty user marked as trial (groups
    /// "TRIAL", tier Basic). It is never null, because AccessLevelLock, PerformanceSetter,
    /// WelcomeOverlay and BugReport read it without a null check.
    /// </summary>
    public Object_User CurrentUser;

    /// <summary>Length of the trial in days; fixed, nothing can extend it.</summary>
    private const int TRIAL_PERIOD_DAYS = 14;
    private const string KEY_TRIAL_START = "MANAGER_UserManagement_trialStart";
    private const string KEY_TRIAL_DAYS_USED = "MANAGER_UserManagement_trialDaysUsed";
    private const string DATE_FORMAT = "yyyy-MM-dd";

    /// <summary>The page opened from the trial-expired menu: the vendor page on access levels.</summary>
    private const string URL_ACCESS_LEVELS = "https://www.ventilator-vendor.example/Landingpages/Access-levels";

    private const string MSG_LOGIN_REFUSED = "Login refused: the sign-in service is not available, nobody can sign in.";

    private Coroutine cor_trialWatch;

    void Awake()
    {
        if (Instance && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);

        CurrentUser = new Object_User();
        CurrentUser.SetAsTrial();
    }

    void OnDestroy()
    {
        if (ReferenceEquals(Instance, this)) Instance = null;
    }

    #region TRIAL

    /// <summary>
    /// Starts the trial count: the first call ever stores today's date (UTC) in PlayerPrefs as the
    /// trial's first day; later calls keep that date. Then it watches the days left and calls
    /// ApplicationManager.TrialHasExpired when none are left.
    /// </summary>
    public void StartTrialCount()
    {
        if (!PlayerPrefs.HasKey(KEY_TRIAL_START))
        {
            PlayerPrefs.SetString(KEY_TRIAL_START, DateTime.UtcNow.ToString(DATE_FORMAT, CultureInfo.InvariantCulture));
            PlayerPrefs.SetInt(KEY_TRIAL_DAYS_USED, 0);
        }

        if (cor_trialWatch != null) StopCoroutine(cor_trialWatch);
        cor_trialWatch = StartCoroutine(TrialWatchCoroutine());
    }

    /// <summary>
    /// The trial's days left as {"trial": N}. Before the count has started it is the whole period.
    /// </summary>
    public JSONNode GetTrialPeriod()
    {
        return JSON.Parse("{\"trial\":" + GetTrialDaysLeft().ToString(CultureInfo.InvariantCulture) + "}");
    }

    /// <summary>
    /// Days left of the trial, 0..TRIAL_PERIOD_DAYS. The days used never go down (setting the
    /// clock back gives nothing back), and an unreadable start date counts as an expired trial.
    /// </summary>
    private int GetTrialDaysLeft()
    {
        if (!PlayerPrefs.HasKey(KEY_TRIAL_START)) return TRIAL_PERIOD_DAYS;

        int daysUsed;
        DateTime start;
        if (DateTime.TryParseExact(PlayerPrefs.GetString(KEY_TRIAL_START), DATE_FORMAT, CultureInfo.InvariantCulture,
                DateTimeStyles.None, out start))
        {
            daysUsed = Math.Max(0, (DateTime.UtcNow.Date - start.Date).Days);
        }
        else
        {
            daysUsed = TRIAL_PERIOD_DAYS;
        }

        int storedDaysUsed = PlayerPrefs.GetInt(KEY_TRIAL_DAYS_USED, 0);
        if (daysUsed > storedDaysUsed)
        {
            PlayerPrefs.SetInt(KEY_TRIAL_DAYS_USED, daysUsed);
        }
        else
        {
            daysUsed = storedDaysUsed;
        }

        return Mathf.Clamp(TRIAL_PERIOD_DAYS - daysUsed, 0, TRIAL_PERIOD_DAYS);
    }

    /// <summary>
    /// Checks the days left once a real-time second. When none are left it calls TrialHasExpired
    /// on the scene's ApplicationManager, and calls it again whenever the simulation has been set
    /// running after that, since nobody is signed in to lift the expiry.
    /// </summary>
    private IEnumerator TrialWatchCoroutine()
    {
        bool b_expiryShown = false;
        while (true)
        {
            if (GetTrialDaysLeft() <= 0 && (!b_expiryShown || Time.timeScale > 0f))
            {
                ApplicationManager appManager = FindObjectOfType<ApplicationManager>();
                if (appManager)
                {
                    if (!b_expiryShown) Debug.LogWarning("MANAGER_UserManagement (stand-in): the trial period has expired.");
                    appManager.TrialHasExpired();
                    b_expiryShown = true;
                }
            }
            yield return new WaitForSecondsRealtime(1);
        }
    }

    #endregion

    #region SIGN-IN

    /// <summary>Opens the vendor's page on access levels, where a user learns how to get access.</summary>
    public void OnQuasavelWebsiteOpen()
    {
        Application.OpenURL(URL_ACCESS_LEVELS);
    }

    /// <summary>
    /// Refuses every login: after one frame the callback gets (false, a refusal message). The
    /// session stays the trial it was, so b_isTrialVersion is set back to true first.
    /// </summary>
    public IEnumerator OnLoginCoroutine(Action<KeyValuePair<bool, string>> callback, string user, string password)
    {
        yield return null;

        Debug.LogWarning("MANAGER_UserManagement (stand-in): " + MSG_LOGIN_REFUSED);
        b_isTrialVersion = true;
        if (callback != null) callback(new KeyValuePair<bool, string>(false, MSG_LOGIN_REFUSED));
    }

    /// <summary>No credentials are stored: always null.</summary>
    public JSONNode GetCredentials()
    {
        return null;
    }

    /// <summary>The value of a Basic authorization header: "Basic " + base64 of user:password.</summary>
    public string authenticateBasic(string user, string password)
    {
        return "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password));
    }

    /// <summary>The service's own authorization header, built from placeholders (no real credentials).</summary>
    public string superAuthorization
    {
        get { return authenticateBasic("<SERVICE_USER>", "<SERVICE_PASSWORD>"); }
    }

    #endregion
}
