/*
 * A chase camera: on each physics step it eases toward a point 1 unit above and 3 units behind
 * toFollow, measured along its heading, and eases its rotation to look at the target.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour {
		public PlayerManager toFollow;
	
		// Use this for initialization
		void Start () {
	
		}
	
		// Update is called once per frame
		void FixedUpdate () {
				// The offset is turned by the heading, so with a heading of 90 the camera sits 3
				// units toward -X of the target.
				Vector3 targetPos = toFollow.transform.position + Quaternion.Euler (0f, toFollow.heading, 0f) * new Vector3 (0f, 1f, -3f);
				// Using deltaTime*3 as the blend factor covers only part of the remaining gap each
				// step, which makes the camera lag behind.
				transform.position = Vector3.Slerp (transform.position, targetPos, Time.deltaTime * 3f);
				Quaternion look = Quaternion.LookRotation (toFollow.transform.position - transform.position, Vector3.up);
				transform.rotation = Quaternion.Slerp (transform.rotation, look, Time.deltaTime * 3f);
		}
}
