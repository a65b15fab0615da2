/*
 * Adds xRotation, yRotation and zRotation degrees every 0.0167 seconds, about 60 times a second.
 * Disabling stops it, and after that only clickOn restarts it.
 */
using UnityEngine;

public class rotation : MonoBehaviour {
	public float xRotation;
	public float yRotation;
	public float zRotation;

	void Start () {
		InvokeRepeating ("rotate", 0.0f, 0.0167f);	
	}

	void OnDisable () {
		CancelInvoke ();
	}

	public void clickOn () {
		CancelInvoke ();
		InvokeRepeating ("rotate", 0.0f, 0.0167f);
	}

	public void clickOff () {
		CancelInvoke ();
	}

	void rotate () {
		transform.localEulerAngles += new Vector3 (xRotation, yRotation, zRotation);
	}
}
