/*
 * Starts a dash by adding a Payload with force (0, 3, 1000) to the skill user's Rigidbody, then
 * destroys its own skill object after three seconds.
 */
using UnityEngine;

public class Dash : MonoBehaviour {
		public Skill skill;
	
		// Use this for initialization
		void Start () {
				Payload pl = skill.userRigidbody.gameObject.AddComponent<Payload> ();
				pl.force = new Vector3 (0f, 3f, 1000f);
				pl.myRigidbody = skill.userRigidbody;
				Destroy (this.gameObject, 3f);
		}
}
