/*
 * Sends a named message with the button's interactable flag each time that flag changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class InteractableMessageSender : MonoBehaviour
{
    private Button myButton;
    public string MessageWithInteracableParam;
    /// <summary>
    /// Starts true, so a button that begins interactable sends nothing until it first turns off.
    /// </summary>
    private bool lastCaughtChange = true;

		// Use this for initialization
	void Start () {
        myButton = gameObject.GetComponent<Button>();
    }
	
	// Update is called once per frame
	void Update () {
        if (myButton != null && lastCaughtChange != myButton.interactable) {
            lastCaughtChange = myButton.interactable;
            gameObject.SendMessage(MessageWithInteracableParam, myButton.interactable);
        }
    }
}
