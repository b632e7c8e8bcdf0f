/*
 * Handles keys on this screen: Space loads nextScene, or just hides this object if nextScene is
 * empty, and Escape loads nextSceneEsc.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameOverManager : MonoBehaviour {
		public string nextScene = "Encounter";
		public string nextSceneEsc = "Menu";

		// Update is called once per frame
		void Update () {
				if (Input.GetKeyDown (KeyCode.Space)) {
						if (!string.IsNullOrEmpty (nextScene)) {
								SceneManager.LoadScene (nextScene);
						} else {
								gameObject.SetActive (false);
						}
				}

				if (Input.GetKeyDown (KeyCode.Escape)) {
						SceneManager.LoadScene (nextSceneEsc);
				}
		}
}
