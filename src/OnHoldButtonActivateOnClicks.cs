using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class OnHoldButtonActivateOnClicks : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler {

    private float delayForHoldAction = 0.3f;
    private float timeToWait;
    public Button myButton;

    // Use this for initialization
    void Start () {
        //Sets the button for this object, usually carried over from having objects design time
        if (myButton == null) {
            myButton = gameObject.GetComponent<Button>();
        }
    }

    private bool currentlyPressed;

	// Update is called once per frame
	void Update () {
        //Update while informed that button is pressed
        if (currentlyPressed) {
            //make sure there is a button
            if (myButton != null) {
                //If it's time to do some button operation
                if(Time.time > timeToWait) {
                    //If there is an operation, perform it every update
                    if (myButton.onClick != null) {
                        myButton.onClick.Invoke();
                    }
                }
            }
        }
	}

    //When the button has been pressed, tell it the current time and only update the onclick after the delay time has passed
    public void OnPointerDown(PointerEventData eventData)
    {
        currentlyPressed = true;
        timeToWait = Time.time + delayForHoldAction;
    }

    //Let the button know that it's not currently being pressed
    public void OnPointerUp(PointerEventData eventData)
    {
        currentlyPressed = false;
    }

    //Let the button know that it is no longer being pressed, do not try to activate the onclick
    public void OnPointerExit(PointerEventData eventData)
    {
        currentlyPressed = false;
    }
}
