using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;


public class MoveButtonObserver : MonoBehaviour, IPointerClickHandler{
    

	public String checkPositionString;
	[SerializeField]
	public List<String> checkPositionStrings;

	public CameraController sceneCamController;
	public Button myButton;
	private IActivatable myActivatable;

	public bool bDynamicallyMade;
	public enum CamSubStatus{BOTH, START, END, NONE};
	public CamSubStatus myCamSubStatus;

	public bool CheckStatusOnStart = true;
	public bool bUsePointerClickEvent;

	void Start () {
        //Sets the button that this script observes as THIS button, usually set manually
        if (myButton == null)
        {
            myButton = gameObject.GetComponent<Button>();
        }
        //Sets the camera controller that this script observes as the scene camera, usually set manually
        if (sceneCamController == null)
		{
			sceneCamController = FindObjectOfType<CameraController> ();

                //No longer need to add onClick listener for objects with pointer click handlers enabled 
            if (bDynamicallyMade && !bUsePointerClickEvent)
            {
                myButton.onClick.AddListener(delegate { sceneCamController.SetTargetString(checkPositionString); });
            }
        }
        //If this object is using an Image and Buttons but is not a button. Used for switching views (Graphics, Loops) when GO to ICE test, etc.
        myActivatable = gameObject.GetComponent<IActivatable>();
		//Initial check of the status.
		if (CheckStatusOnStart) {
			if (myCamSubStatus == CamSubStatus.BOTH) {
				EventSystemExtension.CameraFinishedMove.AddListener (CheckStatus);
				EventSystemExtension.CameraStartedMove.AddListener (CheckStatus);
			} else if (myCamSubStatus == CamSubStatus.START) {
				EventSystemExtension.CameraStartedMove.AddListener (CheckStatus);
			} else if (myCamSubStatus == CamSubStatus.END) {
				EventSystemExtension.CameraFinishedMove.AddListener (CheckStatus);
			}
			CheckStatus ();
		}
	}

	private void OnDestroy()
	{
		if (CheckStatusOnStart) {
			if (myCamSubStatus == CamSubStatus.BOTH) {
				EventSystemExtension.CameraFinishedMove.RemoveListener (CheckStatus);
				EventSystemExtension.CameraStartedMove.RemoveListener (CheckStatus);
			} else if (myCamSubStatus == CamSubStatus.START) {
				EventSystemExtension.CameraStartedMove.RemoveListener (CheckStatus);
			} else if (myCamSubStatus == CamSubStatus.END) {
				EventSystemExtension.CameraFinishedMove.RemoveListener (CheckStatus);
			}
		}
	}

	void CheckStatus(){
        //Defaults to the button being active at the start of each check. 
		bool turnOn = true;
        //If the camera is moving or if the camera is on the same string that the button checks for it becomes uninteractable and greyed out.
		if (sceneCamController.Moving || sceneCamController.testString == checkPositionString || sceneCamController.currentPosition == checkPositionString || checkPositionStrings.Contains(sceneCamController.currentPosition) || checkPositionStrings.Contains(sceneCamController.testString)) {
			turnOn = false;
		}
        //If it's a button, turn off the button's interactability and set it's visual elements to the correct state.
		if(myButton != null){
			myButton.interactable = turnOn;
			if (myButton.image != null) {
				myButton.image.enabled = turnOn;
			}
        //If it's not a button, but is an activatable object, set it to be active SetActive since desired functionality is GO to the object (might deactivate when shouldn't)
		}else if(myActivatable != null){
			myActivatable.Activate (turnOn);
		}
	}

    //Only used if not a dynamically created button since for Top Panel buttons, don't want it to go off of the current camera settings.
	public void OnPointerClick(PointerEventData eventData)
	{
		if (bUsePointerClickEvent == true) {
			sceneCamController.SetTargetString (checkPositionString);
		}
	}

}
