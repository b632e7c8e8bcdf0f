/*
 * A spinning health pickup that can be collected after half a second. A layer-8 object that
 * touches it regains a third of its max HP, capped at max; the HP particle effect then plays for
 * two seconds and the pickup is destroyed.
 */
using UnityEngine;

public class HealthReplenishManager : MonoBehaviour {
		public GameManager gameManager;
		public float heading = 0;
		public float immuneTime = 0.5f;
	
		void Awake() {
				gameManager = FindObjectOfType<GameManager>();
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
				// Because Update counts immuneTime down, contacts in the first half second after
				// spawning do nothing.
				if (immuneTime > 0f) {
						return;
				}
				
				if (other.gameObject.layer == 8) {
						// Player collected the health
						PlayerManager otherPlayerManager = other.gameObject.GetComponent<PlayerManager> ();
						// Integer division: with a max HP of 100 this adds 33, and a player at 80
						// HP is capped back to 100.
						otherPlayerManager.currentHp += otherPlayerManager.hp/3;
						if(otherPlayerManager.currentHp>otherPlayerManager.hp){
								otherPlayerManager.currentHp = otherPlayerManager.hp;
						}

						GameObject gHpUpParticles = Instantiate (gameManager.hpUpParticles, transform.position, Quaternion.identity);
						Destroy (gHpUpParticles.gameObject, 2f);
						Destroy (this.gameObject);
				}
		}
}
