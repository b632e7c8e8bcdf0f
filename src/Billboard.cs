/*
 * Turns the object each frame to face the same way as the main camera, using the camera's up as
 * its up, so it keeps facing the view.
 */
using UnityEngine;

public class Billboard : MonoBehaviour {
		public Camera myCamera;
	
		void Awake () {
				myCamera = Camera.main;	
		}
		// Update is called once per frame
		void Update () {
				transform.LookAt (transform.position + myCamera.transform.rotation * Vector3.forward, myCamera.transform.rotation * Vector3.up);
		}
}
