/*
 * A timed damage zone: it counts ttl down each frame and destroys itself at zero. While it exists,
 * anything on layer 8 with a PlayerManager, or on layer 10 with an Identimon, that touches it
 * takes damage from GameManager.CalculateDamage using the attached skill's level, power and type.
 * A hit effect is then spawned and removed two seconds later.
 */
using UnityEngine;

public class AreaOfEffect : MonoBehaviour {
		public Skill skill;
		public GameObject hitEffect;
		public float ttl = 5f;
	
		// Update is called once per frame
		void Update () {
				ttl -= Time.deltaTime;
				if (ttl <= 0f) {
						Destroy (this.gameObject);
				}
		}

		void OnTriggerEnter (Collider other)
		{
				if (other.gameObject.layer == 8) {
						PlayerManager otherPlayerManager = other.GetComponent<PlayerManager> ();
						float typeScale;
						// A scale of 1 adds no extra multiplier; typeScale comes back from the
						// type table and is handed to CrunchDamage along with the damage.
						int attackAmount = GameManager.CalculateDamage (skill.level, skill.power, skill.type, otherPlayerManager.toughness, otherPlayerManager.type, 1f, out typeScale);
						otherPlayerManager.CrunchDamage (attackAmount, typeScale);

						GameObject goHit = Instantiate (hitEffect, transform.position, transform.rotation);
						Destroy (goHit.gameObject, 2f);
				}

				if (other.gameObject.layer == 10) {
						Identimon otherIdentimon = other.GetComponent<Identimon> ();
						float typeScale;
						int attackAmount = GameManager.CalculateDamage (skill.level, skill.power, skill.type, otherIdentimon.toughness, otherIdentimon.type, 1f, out typeScale);
						otherIdentimon.CrunchDamage (attackAmount, typeScale);

						// Player hits spawn the effect at the zone's own position, while Identimon
						// hits spawn it at the target.
						GameObject goHit = Instantiate (hitEffect, other.transform.position, other.transform.rotation);
						Destroy (goHit.gameObject, 2f);
				}
		}

		void OnCollisionEnter (Collision collision)
		{
				// Solid collisions go through the same trigger logic, so the zone works whether or
				// not its collider is a trigger.
				OnTriggerEnter (collision.collider);
		}
}
