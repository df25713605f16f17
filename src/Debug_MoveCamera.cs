/*
 * Pans the camera's local position with a right-mouse drag or W/A/S/D, and Space eases it back to
 * its starting point. Drag and key input shift both target and current by the same delta, so they
 * act instantly; only the Space reset is smoothed.
 */
using UnityEngine;

public class Debug_MoveCamera : MonoBehaviour {

    Vector3 startPos;
    Vector3 startRot;
    Vector3 targetPos;
    Vector3 targetRot;

    Vector3 currentPos;
    Vector3 currentRot;

	// Use this for initialization
	void Start () {
        startPos = transform.localPosition;
        startRot = transform.parent.eulerAngles;

        targetPos = startPos;
        targetRot = startRot;

        currentPos = startPos;
        currentRot = startRot;
    }
	
	// Update is called once per frame
	void Update () {

        if(Input.GetMouseButton(1))
        {
            Vector3 direction = new Vector3(-Input.GetAxis("Mouse X"), -Input.GetAxis("Mouse Y"), 0f) * 0.2f;
            targetPos += direction;
            currentPos += direction;
        }

        if (Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.A))
        {
            Vector3 direction = new Vector3(-Input.GetAxis("Horizontal"), -Input.GetAxis("Vertical"), 0f) * 0.2f;
            targetPos += direction;
            currentPos += direction;
        }

        if (Input.GetKeyDown(KeyCode.Space))
        {
            targetPos = startPos;
            targetRot = startRot;
        }

        // Each frame closes deltaTime*4 of the remaining gap, e.g. about 6.7 percent at 60 fps.
        // The rotation target never leaves the start angles, so the parent's rotation is held
        // there.
        currentPos += (targetPos - currentPos) * Time.deltaTime * 4f;
        currentRot += (targetRot - currentRot) * Time.deltaTime * 4f;

        transform.localPosition = currentPos;
        transform.parent.eulerAngles = currentRot;
	}
}
