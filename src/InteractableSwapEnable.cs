/*
 * Shows a set of objects while a button is not interactable and hides them when it is, taking the
 * first object's active state as the state of the whole set.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class InteractableSwapEnable : MonoBehaviour {
    private Button _myButton;
    public GameObject[] myGameObjectsToActivate;

	// Use this for initialization
	void Start ()
    {
        _myButton = gameObject.GetComponent<Button>();
        if (myGameObjectsToActivate.Length == 0)
        {
            // Destroy takes effect at the end of the frame, so Update can still run once, and its
            // length check keeps the index valid.
            Destroy(this);
            Debug.LogError("The interaction activate swap has no objects to activate{0}", gameObject);
        }
	}
	
	// Update is called once per frame
	void Update ()
    {
        if (myGameObjectsToActivate.Length == 0) return;
        // Switches only when the first object disagrees with the button, so other objects toggled
        // elsewhere stay as they are until the next swap.
        if (!myGameObjectsToActivate[0].activeSelf && !_myButton.interactable)
        {
            foreach (GameObject go in myGameObjectsToActivate)
            {
                go.SetActive(true);
            }
        } else if (myGameObjectsToActivate[0].activeSelf && _myButton.interactable)
        {
            foreach (GameObject go in myGameObjectsToActivate)
            {
                go.SetActive(false);
            }
        }
	}
}
