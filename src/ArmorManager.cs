/*
 * A spinning armor pickup that turns 60 degrees per second and ignores contacts until immuneTime
 * runs out. After that, a layer-8 object that touches it gains this armor's toughness on its
 * PlayerManager, and the armor becomes a child of that object.
 */
using UnityEngine;

public class ArmorManager : MonoBehaviour {
		public GameManager gameManager;
		public float heading = 0;
		public int toughness;
		public float immuneTime = 0.5f;
	
		void Awake() {
				gameManager = FindObjectOfType<GameManager>();
		}

		// Use this for initialization
		void Start () {

		}
	
		// Update is called once per frame
		void Update () {
				heading += 60 * Time.deltaTime;
				immuneTime -= Time.deltaTime;
				transform.rotation = Quaternion.Euler (0, heading, 0);
		}

		void OnCollisionEnter (Collision collision)
		{
				OnTriggerEnter (collision.collider);
		}

		void OnTriggerEnter (Collider other)
		{
				// immuneTime keeps falling in Update, so every contact in the first half second is
				// ignored.
				if (immuneTime > 0f) {
						return;
				}
				
				if (other.gameObject.layer == 8) {
						// Player collected the armor
						PlayerManager otherPlayerManager = other.gameObject.GetComponent<PlayerManager> ();
						otherPlayerManager.toughness += toughness;
						// The Rigidbody and Collider are removed before reparenting, so physics no
						// longer moves the armor and no further contacts can add the toughness
						// again.
						Rigidbody rb = GetComponent<Rigidbody> ();
						Destroy (rb);
						Collider collider = GetComponent<Collider> ();
						Destroy (collider);
						gameObject.transform.SetParent (other.gameObject.transform);

						GameObject gPowerupParticles = Instantiate (gameManager.powerupParticles, transform.position, Quaternion.identity);
						Destroy (gPowerupParticles.gameObject, 2f);
						// Only this component is destroyed; the GameObject stays on as a child of
						// the player.
						Destroy (this);
				}
		}

		
}
