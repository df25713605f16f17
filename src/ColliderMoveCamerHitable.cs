/*
 * Makes a 3D collider clickable, so a click moves the scene camera to the position named by the
 * sibling MoveButtonObserver. Activate switches input between this collider and the canvas:
 * enabling the collider disables the canvas GraphicRaycaster, and disabling it turns the raycaster
 * back on.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent (typeof(Collider))]
[RequireComponent (typeof(MoveButtonObserver))]
public class ColliderMoveCamerHitable : MonoBehaviour, IPointerClickHandler, IActivatable {

	public CameraController sceneCamController;
	private MoveButtonObserver myMBObserver;
	private Collider myCollider;
	public Canvas myCanv;
	bool currentlyActive = true;

	void Start () 
	{
		if (sceneCamController == null) 
			sceneCamController = FindObjectOfType<CameraController> ();

		myMBObserver = gameObject.GetComponent<MoveButtonObserver> ();
		myCollider = gameObject.GetComponent<Collider> ();
	}

	public void OnPointerClick (PointerEventData eventData)
	{
		// While inactive, the object ignores any click that still reaches it.
		if (currentlyActive)
			sceneCamController.SetTargetString (myMBObserver.checkPositionString);
	}

	public void Activate (bool active)
	{
		GraphicRaycaster gr = myCanv.GetComponent<GraphicRaycaster> ();
		if (gr != null) {
			gr.enabled = !active;
		}

		currentlyActive = active;
		if (myCollider != null)
			myCollider.enabled = active;
	}
}
