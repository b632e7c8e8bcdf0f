/*
 * A floating text label: Start copies the string, color and font size into the Text, then the
 * object rises one unit per second and destroys itself after three seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class Floater : MonoBehaviour {
		public Text myText;
		public string myString;
		public Color myColor;
		public int myFontSize = 48;
		private float timer = 0f;

		// Use this for initialization
		void Start () {
				// CreateFloater sets these fields right after Instantiate, and Start runs after
				// that, so the values set there are the ones that get applied.
				myText.text = myString;
				myText.color = myColor;
				myText.fontSize = myFontSize;
		}
	
		// Update is called once per frame
		void Update () {
				transform.position += Vector3.up * Time.deltaTime;
				timer += Time.deltaTime;
				
				if (timer > 3f) {
						Destroy (this.gameObject);
				}
		}
}
