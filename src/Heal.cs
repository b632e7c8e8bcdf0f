using UnityEngine;

public class Heal : MonoBehaviour {
		public Skill skill;
	
		// Use this for initialization
		void Start () {
				PlayerManager otherPlayerManager = skill.userRigidbody.GetComponent<PlayerManager> ();
				Identimon otherIdentimon = skill.userRigidbody.GetComponent<Identimon> ();

				if (otherPlayerManager != null) {
						// Player heals power percent of max HP, integer division; e.g. power 30
						// and hp 200 give +60.
						otherPlayerManager.currentHp += (skill.power * otherPlayerManager.hp) / 100;
						if (otherPlayerManager.currentHp > otherPlayerManager.hp) {
								otherPlayerManager.currentHp = otherPlayerManager.hp;
						}
				} else if (otherIdentimon != null) {
						// Identimon heal uses /150, so the same numbers give +40.
						otherIdentimon.currentHp += (skill.power * otherIdentimon.hp) / 150;
						if (otherIdentimon.currentHp > otherIdentimon.hp) {
								otherIdentimon.currentHp = otherIdentimon.hp;
						}
						otherIdentimon.UpdateHp ();
				}

				Destroy (this.gameObject, 3f);
		}
}
