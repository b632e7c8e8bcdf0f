/*
 * Refreshes the HUD every frame from the PlayerManager and GameManager found in Awake. It shows
 * the level, the HP, MP and XP bars as fractions of their maximums, the collected count, the
 * research rate only once gold has been donated, the cooldown only while it is positive, and the
 * elapsed game time.
 */
using UnityEngine;
using UnityEngine.UI;

public class HudManager : MonoBehaviour
{
		public PlayerManager player;
		public GameManager gameManager;
		public Text levelText;
		public Slider hpSlider;
		public Slider mpSlider;
		public Slider xpSlider;
		public Text identidexText;
		public Text ipsCaptionText;
		public Text ipsText;
		public Text timeText;
		public Text cooldownText;
		public Text cooldownCaptionText;

		void Awake() {
				player = FindObjectOfType<PlayerManager>();
				gameManager = FindObjectOfType<GameManager>();
		}

		void Update ()
		{
				levelText.text = player.level.ToString ();

				// Each bar is the current value over the maximum, cast to float first so integer
				// division does not reduce it to 0 or 1.
				hpSlider.value = (float)player.currentHp / (float)player.hp;
				mpSlider.value = (float)player.currentMp / (float)player.mp;
				xpSlider.value = (float)player.currentXp / (float)player.xp;

				// Uses group separators, so 1234567 shows as 1,234,567 in an English culture.
				identidexText.text = gameManager.collectedCount.ToString ("#,##0");
				if (gameManager.goldBarsDonated <= 0) {
						ipsCaptionText.gameObject.SetActive(false);
						ipsText.gameObject.SetActive(false);
				} else {
						// Shows a leading plus sign and two decimals, for example +2.50.
						ipsText.text = gameManager.identimonPerSecond.ToString ("+#,##0.00");
						ipsCaptionText.gameObject.SetActive(true);
						ipsText.gameObject.SetActive(true);
				}

				if (player.skillCooldown > 0f) {
						// "#0" rounds to a whole number, so a cooldown of 0.4 still shows as 0
						// while the caption stays visible.
						cooldownText.text = player.skillCooldown.ToString ("#0");	
						cooldownText.gameObject.SetActive(true);
						cooldownCaptionText.gameObject.SetActive(true);
				} else {
						cooldownText.gameObject.SetActive(false);
						cooldownCaptionText.gameObject.SetActive(false);
				}

				// Only whole seconds are kept, and TimeSpan prints as hh:mm:ss, so 3725 seconds
				// shows as 01:02:05.
				System.TimeSpan interval = new System.TimeSpan(0,0,(int)gameManager.gameTime);
				timeText.text = interval.ToString();
		}
}
