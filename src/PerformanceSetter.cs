/*
 * Adjusts anti-aliasing at run time from the measured frame rate, up to a ceiling taken from the
 * saved AllowHighGraphics preference. In debug mode it draws the current state and lets the Q key
 * toggle high graphics. Each sample ends after FramesToMeasure frames or TimeToMeasure seconds,
 * whichever comes first.
 */
using UnityEngine;
using UnityEngine.UI;
public class PerformanceSetter : MonoBehaviour {

    public float MinFPS = 24f;
    public float MaxFPS = 30f;
    public int FramesToMeasure = 25;
    public float TimeToMeasure = 2f; //seconds
    public int maxAA = 8; 
    public int minAA;
    private int frameNum;
    private float frameTime;
    private int qualityAASetting;

    public int QualityIndex { get { return qualityAASetting; } }
    [SerializeField] private Image img_allowExtraPerformance;
    [SerializeField] private Sprite spr_allowTrue;
    [SerializeField] private Sprite spr_allowFalse;
    public bool b_allowHighGraphics;
    void Start(){
        qualityAASetting = UnityEngine.QualitySettings.antiAliasing;
        if (PlayerPrefs.HasKey("AllowHighGraphics")) {
            // Any nonzero stored value enables high graphics; the ceiling is 8 with it and 4
            // without.
            b_allowHighGraphics = (PlayerPrefs.GetInt("AllowHighGraphics").Equals(0)) ? false : true;

        }
        else
        {
            b_allowHighGraphics = false;
        }
        
        maxAA = (b_allowHighGraphics) ? 8 : 4;
    }

    private float fps;
    void OnGUI() {
        if(ApplicationManager.Instance.b_debug)
        {
            GUI.Box(new Rect(15, 0, 280, 125), "");
            GUI.Label(new Rect(25, 0, 250, 25), "Detected Quality Index: " + qualityAASetting.ToString());
            GUI.Label(new Rect(25, 25, 250, 25), "Anti Aliasing: x" + UnityEngine.QualitySettings.antiAliasing.ToString());
            GUI.Label(new Rect(25, 50, 250, 25), "High Graphics: " + ((b_allowHighGraphics) ? "enabled" : "disabled"));
            GUI.Label(new Rect(25, 75, 250, 25), "FPS: " + fps.ToString());
            if(MANAGER_UserManagement.Instance) GUI.Label(new Rect(25, 100, 250, 25), "Current Access Level: " + MANAGER_UserManagement.Instance.CurrentUser.GetAccessLevelString(Object_User.UserAccessLevel.NONE));
        }
    }

    void Update() {
        if (Input.GetKeyDown(KeyCode.Q) && ApplicationManager.Instance.b_debug) {
            b_allowHighGraphics = (!b_allowHighGraphics);
            maxAA = (b_allowHighGraphics) ? 8 : 4;
            // Toggling also jumps anti-aliasing straight to the new ceiling instead of waiting for
            // the next sample.
            qualityAASetting = maxAA;
            QualitySettings.antiAliasing = qualityAASetting;
        }
        frameNum++;
        // Unscaled time keeps the measurement independent of Time.timeScale.
        frameTime += Time.unscaledDeltaTime;
        if (frameNum >= FramesToMeasure || frameTime >= TimeToMeasure) {
            // Example: 25 frames over 1.25 s gives 20 FPS, which is at or below MinFPS 24, so a
            // setting of 4 drops to 3 and is applied as at least minAA.
            fps = frameNum / frameTime;
            //Turns down anti aliasing by 1 notch when FPS is too low
            if (fps <= MinFPS) {
                qualityAASetting = Mathf.Max(qualityAASetting - 1, 0);
                QualitySettings.antiAliasing = Mathf.Max(qualityAASetting, minAA);
            }
            //Turns up anti aliasing by 1 notch (up to maxAA) when there is extra performance
            if (fps >= MaxFPS) {
                // Steps up by one per sample until maxAA; with the default thresholds, a rate
                // between 24 and 30 FPS leaves the setting unchanged.
                qualityAASetting = Mathf.Min(qualityAASetting + 1, maxAA);
                QualitySettings.antiAliasing = Mathf.Min(qualityAASetting, maxAA);
            }
            // Both counters restart so each sample is measured on its own.
            frameNum = 0;
            frameTime = 0;
        }
    }


}
