/*
 * Spins the object holding an Image a fixed angle every physics step, but only once Start has
 * found that Image.
 */
using System;
using TMPro;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.UI;

public class SpinImage : MonoBehaviour
{
	public float speed= 10;

	Image myImage;

	// Use this for initialization
	void Start ()
	{
		if(myImage == null)
		{
			myImage = this.gameObject.GetComponent<Image>();
		}
	}

	// Called at the fixed physics timestep
	void FixedUpdate ()
	{
		if(myImage != null)
		{
			// The angle is in degrees per fixed step, so with 0.02 s steps a speed of 10 gives 500
			// degrees per second.
			myImage.gameObject.transform.Rotate(new Vector3(0,0, speed));
		}
	}
}
