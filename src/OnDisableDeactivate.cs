using System;
using UnityEngine;
using UnityEngine.UI;


public class OnDisableDeactivate : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}

    //Handles switching between Caliberation panel and Runtime Panel
	void OnDisable() {
        DisableToDisableObjects();

    }

    //Disable all gameObjects held in Array
    void DisableToDisableObjects() {
        if(ToDisable != null) {
            foreach(GameObject child in ToDisable) {
                child.SetActive(false);
            }
        }
    }

    //Holds all gameObjects that are to be disabled whenever this GameObject is
    public GameObject[] ToDisable;
}
