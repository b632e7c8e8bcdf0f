/*
 * A spinning gold bar pickup. Once a half-second immunity has passed, a layer-8 object that
 * touches it gets one more goldBars; the gold particle effect plays for two seconds and the bar
 * destroys itself.
 */
using UnityEngine;

public class GoldBarManager : MonoBehaviour
{
		public GameManager gameManager;
		public float heading = 0;
		public float immuneTime = 0.5f;
	
		void Awake() {
				gameManager = FindObjectOfType<GameManager>();
		}

		// Update is called once per frame
		void Update ()
		{
				heading += 60 * Time.deltaTime;
				immuneTime -= Time.deltaTime;
				transform.rotation = Quaternion.Euler (0, heading, 0);
		}

		void OnCollisionEnter (Collision collision)
		{
				// Physical collisions go through the trigger handler, so the pickup works with
				// either kind of collider.
				OnTriggerEnter (collision.collider);
		}

		void OnTriggerEnter (Collider other)
		{
				// immuneTime is counted down in Update, and every contact is ignored until it
				// reaches zero.
				if (immuneTime > 0f) {
						return;
				}
				
				if (other.gameObject.layer == 8) {
						// Player collected the gold
						PlayerManager otherPlayerManager = other.gameObject.GetComponent<PlayerManager> ();
						otherPlayerManager.goldBars++;

						GameObject gGoldBarParticles = Instantiate (gameManager.goldBarParticles, transform.position, Quaternion.identity);
						Destroy (gGoldBarParticles.gameObject, 2f);
						Destroy (this.gameObject);
				}
		}
}
