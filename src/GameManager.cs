/*
 * The central game state, found by other scripts through FindObjectOfType. It holds prefabs and
 * effects, computes type-scaled damage, spawns Identimon, loot, skills and floating text, and
 * tracks progress. Progress is the number of distinct defeated ids plus a research total that
 * grows each second by identimonPerSecond, and Donate recalculates that rate from the gold bars
 * donated. Update advances research and the clock, and calls Win once the combined count exceeds
 * 4294967295. Methods that use player depend on Awake having filled it in.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
		public AudioClip[] identimonCries;
		public Floater floaterPrefab;
		public GameObject hitParticles;
		public ParticleSystem killParticles;
		public GameObject captureParticles;
		public GameObject levelUpParticles;
		public GameObject hpUpParticles;
		public GameObject mpUpParticles;
		public GameObject speedUpParticles;
		public GameObject powerupParticles;
		public GameObject goldBarParticles;
		public Identimon identimonPrefab;
		public GameObject[] drops;
		public Skill[] skills;
		public int goldBarsDonated;
		public decimal identimonPerSecond;
		public decimal identimonResearched;
		public float researchTimer = 0f;
		public GameObject gameOverUI;
		public GameObject winUI;
		public bool hasWon = false;
		public float gameTime = 0f;
		public PlayerManager player;
		/// <summary>
		/// Maps each defeated id to how many times it was defeated; only the number of keys feeds
		/// collectedCount, so repeat defeats add nothing.
		/// </summary>
		private Dictionary<uint, int> _defeated = new Dictionary<uint, int> ();
		/// <summary>
		/// Indexed as [attackType, defendType]; CalculateDamage multiplies by the entry it finds,
		/// so both types must be in the range 0 to 15.
		/// </summary>
		private static float[,] _typeDamageMultiplier = new float[16, 16] {
				{ 0.5f, 2.0f, 0.5f, 0.5f, 0.5f, 2.0f, 1.0f, 1.0f, 2.0f, 1.0f, 1.0f, 0f, 0.5f, 2.0f, 0.5f, 0.5f },
				{ 2.0f, 0.5f, 1.0f, 1.0f, 1.0f, 1.0f, 1.0f, 2.0f, 2.0f, 1.0f, 0.5f, 1.0f, 0f, 1.0f, 0.5f, 1.0f },
				{ 0.5f, 1.0f, 0.5f, 1.0f, 1.0f, 2.0f, 1.0f, 1.0f, 0.5f, 1.0f, 1.0f, 1.0f, 2.0f, 1.0f, 0.5f, 0.5f },
				{ 1.0f, 1.0f, 1.0f, 0.5f, 2.0f, 0.5f, 1.0f, 1.0f, 1.0f, 1.0f, 0.5f, 1.0f, 1.0f, 1.0f, 2.0f, 2.0f },
				{ 1.0f, 1.0f, 1.0f, 1.0f, 0.5f, 1.0f, 1.0f, 0.5f, 1.0f, 1.0f, 2.0f, 0.5f, 1.0f, 1.0f, 1.0f, 2.0f },
				{ 2.0f, 1.0f, 1.0f, 1.0f, 1.0f, 0.5f, 2.0f, 1.0f, 1.0f, 2.0f, 1.0f, 1.0f, 2.0f, 1.0f, 1.0f, 1.0f },
				{ 1.0f, 1.0f, 2.0f, 1.0f, 1.0f, 1.0f, 0.5f, 0.5f, 1.0f, 2.0f, 0.5f, 2.0f, 1.0f, 1.0f, 0.5f, 1.0f },
				{ 1.0f, 0.5f, 1.0f, 1.0f, 0.5f, 1.0f, 2.0f, 0.5f, 1.0f, 0.5f, 2.0f, 1.0f, 1.0f, 1.0f, 2.0f, 1.0f },
				{ 0.5f, 2.0f, 2.0f, 0.5f, 1.0f, 0.5f, 1.0f, 1.0f, 0.5f, 1.0f, 2.0f, 1.0f, 0.5f, 1.0f, 1.0f, 1.0f },
				{ 1.0f, 1.0f, 1.0f, 1.0f, 1.0f, 0.5f, 1.0f, 1.0f, 1.0f, 0.5f, 2.0f, 2.0f, 0.5f, 2.0f, 1.0f, 0.5f },
				{ 1.0f, 2.0f, 1.0f, 1.0f, 1.0f, 1.0f, 0.5f, 1.0f, 1.0f, 0.5f, 0.5f, 0.5f, 1.0f, 1.0f, 2.0f, 2.0f },
				{ 2.0f, 1.0f, 1.0f, 1.0f, 2.0f, 1.0f, 1.0f, 1.0f, 1.0f, 2.0f, 1.0f, 0.5f, 0.5f, 1.0f, 0.5f, 1.0f },
				{ 1.0f, 1.0f, 2.0f, 0.5f, 1.0f, 0.5f, 1.0f, 1.0f, 2.0f, 1.0f, 1.0f, 1.0f, 0.5f, 2.0f, 1.0f, 1.0f },
				{ 1.0f, 0.5f, 1.0f, 2.0f, 1.0f, 2.0f, 1.0f, 1.0f, 1.0f, 1.0f, 0.5f, 1.0f, 2.0f, 0.5f, 1.0f, 1.0f },
				{ 1.0f, 1.0f, 2.0f, 0.5f, 1.0f, 1.0f, 1.0f, 1.0f, 1.0f, 2.0f, 0.5f, 2.0f, 1.0f, 1.0f, 0.5f, 1.0f },
				{ 1.0f, 1.0f, 1.0f, 0.5f, 2.0f, 1.0f, 1.0f, 2.0f, 1.0f, 2.0f, 1.0f, 0.5f, 1.0f, 1.0f, 1.0f, 0.5f }
		};
		public static int CalculateDamage (int attackLevel, int attackPower, int attackType, int defendToughness, int defendType, float scale, out float typeScale)
		{
				// The level term uses integer math. For example, level 10 gives 2*10/5+2 = 6; with
				// scale 1, power 50 and toughness 20, 6*10*50/20 = 150, and 150/50 = 3.
				int result = (int)((2 * attackLevel / 5 + 2) * scale * 10 * attackPower / defendToughness) / 50;
				// A type of -1 on either side means there is no type effect: the base damage is
				// returned and typeScale is 1.
				if (attackType == -1 || defendType == -1) {
						typeScale = 1f;
						return result;
				}
				
				typeScale = _typeDamageMultiplier [attackType, defendType];
				// The result is truncated, so a base of 3 with a 0.5 multiplier gives 1.
				return (int)(result * typeScale);
		}

		private static readonly Color xpColor = new Color (0.5f, 0f, 1f);
		private static readonly Color captureColor = new Color (1f, 0.75f, 0f);

		void Awake() {
				player = FindObjectOfType<PlayerManager>();
		}

		void Update ()
		{
				if (identimonPerSecond > 0) {
						researchTimer += Time.deltaTime;
						// Whole seconds are paid out one at a time and the remainder is kept. A
						// 2.5 s total makes two payments and leaves 0.5; exactly 1 s waits for the
						// next frame.
						while (researchTimer > 1) {
								identimonResearched += identimonPerSecond;
								researchTimer--;
						}
				}
				// The clock stops at the moment of winning, so the HUD keeps showing the winning
				// time.
				if (!hasWon)
				gameTime = Time.timeSinceLevelLoad;

				// hasWon makes Win run only once. collectedCount is capped at 4294967296, so the
				// condition holds only when that cap is reached.
				if (collectedCount > 4294967295L && !hasWon) {
						Win ();
				}
		}

		public long collectedCount{
				get{
						// The number of distinct defeated ids plus the research total truncated to
						// a whole number, capped at 2^32.
						return System.Math.Min(_defeated.Count+(long)identimonResearched,4294967296L);
				}
		}
		public void CreateFloater (Vector3 position, string text, Color color)
		{
				Floater floater = Instantiate (floaterPrefab, position, Quaternion.identity);
				floater.myString = text;
				floater.myColor = color;
				floater.myFontSize = 48;
		}

		public void CreateFloater (Vector3 position, string text, Color color, int fontSize)
		{
				Floater floater = Instantiate (floaterPrefab, position, Quaternion.identity);
				floater.myString = text;
				floater.myColor = color;
				floater.myFontSize = fontSize;
		}

		public void AwardKillXp (int targetLevel)
		{
				int earnedXp = targetLevel;
				// The XP earned equals the target's level; the floater appears up to half a unit
				// to either side of the player and half a unit above.
				CreateFloater (player.transform.position + new Vector3 (Random.Range (-0.5f, 0.5f), 0.5f, Random.Range (-0.5f, 0.5f)), earnedXp + " XP", xpColor);
				player.AwardXp (earnedXp);
		}

		public Identimon SpawnIdentimon (Vector3 positionXZ, int level, byte typeBias)
		{
				// The ray starts at height 1000 and travels 1001 units down, so it finds layer-13
				// ground between y = -1 and 1000. The spawn point is placed half a unit above the
				// hit; if nothing is hit, the Identimon spawns at height 1000.
				positionXZ.y = 1000f;
				RaycastHit hitInfo;
				if (Physics.Raycast (positionXZ, Vector3.down, out hitInfo, 1001f, 1 << 13)) {
						positionXZ.y = hitInfo.point.y + 0.5f;
				}

				Identimon identimon = Instantiate (identimonPrefab, positionXZ, Quaternion.identity);
				identimon.level = level;
				identimon.typeBias = typeBias;
				return identimon;
		}

		public void DropLoot (int index, Vector3 position)
		{
				GameObject lootDrop = Instantiate (drops [index], position, Quaternion.identity);
				// The drop is pushed directly away from the player with a velocity change of 2
				// units per second; if it spawns at the player's position, the direction is zero
				// and there is no push.
				Vector3 direction = position - player.transform.position;
				Rigidbody lootRigidbody = lootDrop.GetComponent<Rigidbody> ();

				lootRigidbody.AddForce (direction.normalized * 2f, ForceMode.VelocityChange);
		}

		public void UpdateDefeated (uint id)
		{
				if (_defeated.ContainsKey (id))
						_defeated [id]++;
				else
						_defeated [id] = 1;
		}
		
		public void UpdateCaptured (uint id, int skillId, Material capturedMaterial, int type, string capturedName)
		{
				// A capture also counts as a defeat for collectedCount, and then player.Capture
				// receives the skill id, material and type.
				UpdateDefeated (id);
				player.Capture (skillId, capturedMaterial, type);

				CreateFloater (player.transform.position + new Vector3 (Random.Range (-0.5f, 0.5f), 0.5f, Random.Range (-0.5f, 0.5f)), "Captured " + capturedName, captureColor, 24);
		}

		public float LaunchSkillAt (int skillId, Vector3 launchFrom, Vector3 launchTo, int projectileLayer, int level, Rigidbody user)
		{
				Quaternion rotation = Quaternion.LookRotation (launchTo - launchFrom, Vector3.up);
				// Turns the target point into a rotation that looks from launchFrom toward
				// launchTo, then calls the rotation overload.
				return LaunchSkillAt (skillId, launchFrom, rotation, projectileLayer, level, user);
		}

		public float LaunchSkillAt (int skillId, Vector3 launchFrom, Quaternion rotation, int projectileLayer, int level, Rigidbody user)
		{
				// Level, layer and user are set right after Instantiate, so they are already in
				// place when Start methods on the new object run, such as those in Dash and Heal
				// that read userRigidbody.
				Skill skill = Instantiate (skills [skillId], launchFrom, rotation);
				skill.level = level;
				skill.gameObject.layer = projectileLayer;
				skill.userRigidbody = user;

				// Returns the new skill's cooldown value to the caller.
				return skill.cooldown;
		}

		public void GameOver(){
				SceneTransition transition = FindObjectOfType<SceneTransition>();
				// Fades using the scene's SceneTransition, then shows the game-over panel.
				transition.Fade(false, 0.33f);
				gameOverUI.SetActive(true);
		}

		public void Win ()
		{
				hasWon = true;
				winUI.SetActive(true);

		}

		public float Donate(int donation)
		{
				this.goldBarsDonated += donation;
				// Rate formula, computed in float and then converted to decimal: 1 bar gives
				// (1-1)/0.5*1.5+1 = 1, 2 bars give 2.5 and 3 bars give (2.25-1)/0.5*1.5+1 = 4.75.
				decimal newIps = (decimal)((Mathf.Pow(1.5f, goldBarsDonated - 1) - 1f) / 0.5f * 1.5f + 1f);
				decimal deltaIps = newIps - identimonPerSecond;
				identimonPerSecond = newIps;

				// Returns how much the rate rose, for example 1.5 when it goes from 1 to 2.5.
				return (float)deltaIps;
		}
}
