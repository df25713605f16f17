/*
 * Moves the main camera between named framing poses and fits its field of view to each pose's
 * frame quad. SetTargetString sets the wanted name. While that name differs from currentPosition,
 * Update calls SetCameraPositionByName, which advances the shared percentMoved and lerps position,
 * rotation and FOV from StartingCameraPostion and OldFOV toward the target quad. When all three
 * arrive, the target becomes the new start and the finished-move event fires. A screen resize
 * re-fits the FOV to the start quad.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// A named pose. Its Transform gives the camera position and rotation, and its local X and Y scale
/// give the frame width and height.
/// </summary>
[System.Serializable]
public class CameraPosition
{
    public string positionName;
    public Transform frameQuad;
}

public class CameraController : MonoBehaviour
{
    public string currentPosition = "";
    public string testString;
    public bool Moving;
    public float duration = 3.0f;
    public CameraPosition[] CameraPositions;

    /// <summary>
    /// Distance at which frame quads are fitted: a height h fills the view at a vertical FOV of
    /// 2·atan(h / (2·dist)).
    /// </summary>
    [SerializeField] private float dist = 100;

    private CameraPosition StartingCameraPostion;

    float increment;
    /// <summary>
    /// Move progress, 0 at the start and 1 or more on arrival; it is reset to 0 when a move
    /// completes.
    /// </summary>
    public float percentMoved = 0;

    public float referenceAspectRatio = 4.0f / 3.0f;
    public float referenceFOV = 60f;

    /// <summary>
    /// Returns the vertical FOV that fits a frameWidth by frameHeight frame in both directions. The
    /// width's angle is turned into a vertical angle through the screen's height/width ratio, and
    /// the larger angle wins. Example: dist 100 and a 200 by 100 frame on 1920x1080 give heightFOV
    /// 53.13, widthFOV 90 and calc 2·atan(0.5625) ≈ 58.72, so 58.72 is returned.
    /// </summary>
    public float RecalculateFOV(float frameHeight, float frameWidth)
    {

        float fov = Camera.main.fieldOfView;

        //We have too keep track of the current settings of teh screen so we can recalculate again if something changes.
        oldScreenHeight = Screen.height;
        oldScreenWidth = Screen.width;

        float final = 0;
        float sreenAR = (float)Screen.height / (float)Screen.width;
        float heightFOV = 2 * Mathf.Rad2Deg * Mathf.Atan(frameHeight / (2 * dist));
        float widthFOV = 2 * Mathf.Rad2Deg * Mathf.Atan(frameWidth / (2 * dist));
        float calc = 2 * Mathf.Rad2Deg * Mathf.Atan(Mathf.Tan((Mathf.Deg2Rad * (widthFOV)) / 2) * (sreenAR));

        final = calc;
        if (heightFOV > calc)
        {
            final = heightFOV;
        }

        final = Mathf.Clamp(final, 1, 179);
        return final;
    }

    private float f_startYPos;

    #region Bobbing animimation
    [SerializeField] private           float f_bobbingDuration;
    [SerializeField] private           float f_bobbingMin;
    [SerializeField] private           float f_bobbingMax;
    #endregion
    #region TIC Settings 
    [SerializeField] private CanvasGroup cgr_buttonPanel;
    #endregion

    private void Start()
    {
        f_startYPos = transform.position.y;

        oldScreenHeight = Screen.height;
        oldScreenWidth = Screen.width;
        OldFOV = Camera.main.fieldOfView;

        // With no start pose and no configured name, the camera's own transform becomes the start
        // pose, named _startedHere.
        if (StartingCameraPostion == null && currentPosition == "")
        {
            StartingCameraPostion = new CameraPosition();
            StartingCameraPostion.frameQuad = transform;
            currentPosition = "_startedHere";
            StartingCameraPostion.positionName = "_startedHere";
            Debug.Log("Starting camera position " + StartingCameraPostion.frameQuad);
        }
        else if (StartingCameraPostion == null)
        {
            // Otherwise the entry named currentPosition becomes the start pose, the last one if
            // several match. With no match, the camera's own transform is wrapped under that name.
            for (int i = 0; i < CameraPositions.Length; i++)
            {
                if (CameraPositions[i].positionName == currentPosition)
                {
                    StartingCameraPostion = CameraPositions[i];
                }
            }
            if (StartingCameraPostion == null)
            {
                StartingCameraPostion = new CameraPosition();
                StartingCameraPostion.frameQuad = transform;

                if (currentPosition == "")
                {
                    currentPosition = "_startedHere";
                    StartingCameraPostion.positionName = "_startedHere";
                }
                else
                {
                    StartingCameraPostion.positionName = currentPosition;
                }
            }
        }
    }

    public void SetTargetString(string targetName)
    {
        // Ignored while moving, so the target cannot change mid-move.
        if (!Moving)
        {
            testString = targetName;

            //Fade the canvasgroup to show that it will be worked with.
            if (cgr_buttonPanel)
            { Utils.FadeTargetCanvasGroup_SmootherStep(cgr_buttonPanel, 0.5f, 0f); }
        }
    }
    private float OldFOV;
    private float oldScreenHeight;
    private float oldScreenWidth;
    void Update()
    {
        #region Bobbing animation
        if (!Moving)
        {
            currentPosition.Equals("Room");
        }
        #endregion

        #region Resizing the screen

        // When the screen size differs from the one recorded by the last FOV calculation, the FOV
        // is re-fitted to the start quad and becomes the zoom base.
        if (!Mathf.Approximately(oldScreenHeight, Screen.height) || !Mathf.Approximately(oldScreenWidth, Screen.width) && StartingCameraPostion != null)
        { 
            Camera.main.fieldOfView = RecalculateFOV(StartingCameraPostion.frameQuad.localScale.y, StartingCameraPostion.frameQuad.localScale.x);
            Debug.Log("redoing fov");
            OldFOV = Camera.main.fieldOfView;
        }
        #endregion
        if (currentPosition != testString)
        {
            SetCameraPositionByName(testString);
        }
    }

    void SetCameraPositionByName(string name)
    {
        if (StartingCameraPostion != null)
        {
            for (int i = 0; i < CameraPositions.Length; i++)
            {
                // An unknown name, or an entry without a frame quad, leaves the camera still.
                if (testString == CameraPositions[i].positionName && currentPosition != CameraPositions[i].positionName && CameraPositions[i].frameQuad != null)
                {
                    if (!Moving)
                    {
                        EventSystemExtension.TriggerCameraStartedMove();
                        Moving = true;
                    }

                    // Time.deltaTime already includes the time scale, so dividing by it makes a
                    // move last duration real seconds at any speed. Near-zero time scales use the
                    // unscaled delta instead. Example: duration 3 at 60 frames per second adds
                    // about 0.0056 per frame.
                    float time_scale = Time.timeScale;
                    float delta_time = Time.deltaTime;
                    if (time_scale < 0.01f)
                    {
                        time_scale = 1.0f;
                        delta_time = Time.unscaledDeltaTime;
                    }

                    increment = delta_time / time_scale / duration;
                    percentMoved += increment;

                    // All three lerps run on each step before the completion check, and each snaps
                    // to its target once progress reaches 1.
                    bool fovDone = ChangeZoom(RecalculateFOV(CameraPositions[i].frameQuad.localScale.y, CameraPositions[i].frameQuad.localScale.x));
                    bool rotDone = LerpRotation(CameraPositions[i].frameQuad);
                    if (LerpPosition(CameraPositions[i].frameQuad.position) && rotDone && fovDone)
                    {
                        OldFOV = Camera.main.fieldOfView;
                        currentPosition = testString;
                        percentMoved = 0;
                        StartingCameraPostion = CameraPositions[i];
                        Moving = false;
                        EventSystemExtension.TriggerCameraFinishedMove();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Lerps from the start quad's position and snaps to the target, returning true, once progress
    /// reaches 1. The rotation methods follow the same pattern.
    /// </summary>
    bool LerpPosition(Vector3 targetPos)
    {
        if (percentMoved >= 1)
        {
            transform.position = targetPos;
            return true;
        }

        Vector3 pos = Vector3.Lerp(StartingCameraPostion.frameQuad.position, targetPos, percentMoved);
        transform.position = pos;

        return false;
    }

    bool LerpRotation(Transform targetTrans)
    {
        if (percentMoved >= 1)
        {
            transform.rotation = targetTrans.rotation;
            return true;
        }

        Quaternion rot = Quaternion.Lerp(StartingCameraPostion.frameQuad.rotation, targetTrans.rotation, percentMoved);
        transform.rotation = rot;

        return false;
    }

    bool LerpRotation(Vector3 targetRot)
    {
        if (percentMoved >= 1)
        {
            transform.eulerAngles = targetRot;
            return true;
        }
        Vector3 rot = Vector3.Lerp(StartingCameraPostion.frameQuad.rotation.eulerAngles, targetRot, percentMoved);
        transform.eulerAngles = rot;
        return false;
    }

    /// <summary>
    /// Blends from OldFOV, which stays fixed for the whole move, toward the target FOV.
    /// </summary>
    bool ChangeZoom(float targetFov)
    {
        if (percentMoved >= 1)
        {
            Camera.main.fieldOfView = targetFov;
            return true;
        }
        else
        {
            float val = Mathf.Lerp(OldFOV, targetFov, percentMoved);
            Camera.main.fieldOfView = val;
            return false;
        }
    }
}
