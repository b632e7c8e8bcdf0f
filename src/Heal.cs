/*
 * A heal skill that, in Start, restores the skill user's health once. A PlayerManager gets a
 * percentage of its max HP and an Identimon a smaller share, and the skill object is destroyed
 * after three seconds.
 */
using UnityEngine;

public class Heal : MonoBehaviour {
		public Skill skill;
	
		// Use this for initialization
		void Start () {
				PlayerManager userPlayerManager = skill.userRigidbody.GetComponent<PlayerManager> ();
				Identimon userIdentimon = skill.userRigidbody.GetComponent<Identimon> ();

				if (userPlayerManager != null) {
						// Integer math, capped at max HP: power 30 with 200 HP restores 60 for a
						// player, while an Identimon gets 30*200/150 = 40.
						userPlayerManager.currentHp += (skill.power * userPlayerManager.hp) / 100;
						if (userPlayerManager.currentHp > userPlayerManager.hp) {
								userPlayerManager.currentHp = userPlayerManager.hp;
						}
				} else if (userIdentimon != null) {
						userIdentimon.currentHp += (skill.power * userIdentimon.hp) / 150;
						if (userIdentimon.currentHp > userIdentimon.hp) {
								userIdentimon.currentHp = userIdentimon.hp;
						}
						// Only the Identimon path calls UpdateHp after the change.
						userIdentimon.UpdateHp ();
				}

				Destroy (this.gameObject, 3f);
		}
}
