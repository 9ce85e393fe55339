using UnityEngine;

namespace Zalritor {
	class BtnSponsorLink : MonoBehaviour {
		private Game g;

		public Texture btnTexture,btnTextureOV; //set in inspector
		public string levelToLoad; //the level to load when this button is pressed
		public AudioClip soundhover; //set in inspector - sound to play when button is hovered
		public AudioClip beep; //set in inspector - sound to play when button is clicked
		public bool QuitButton = false; //Check this out to make this a Quit-Button
		/// <summary>
		/// Used only when no sponsor is configured; the scheme is added on click.
		/// </summary>
		private string parentSiteURL = "games.example";
		private bool isEnabled = true;
		public float br = 0.5f;

		
		void Awake() {
			Game.s.setCursor (true);
			// With a sponsor set, the button only stays on scenes up to offsetLevelNum.
			if (GameData.s.settings.sponsor.Length > 0) {
				parentSiteURL = GameData.s.settings.sponsor;
				if (Application.loadedLevel > Game.offsetLevelNum)
					Destroy (this.gameObject);
			}
		}

		void Start() {
			if (btnTexture)
				GetComponent<Renderer> ().material.mainTexture = btnTexture; //set the btn-texture if assigned
			g = Game.s; //reference to main game-script object
			// Without a hover texture, hover is shown by brightening from br to full white, so br
			// below 1 keeps the two states apart.
			if (!btnTextureOV && GetComponent<Renderer>() != null) {
				GetComponent<Renderer>().material.color = new Color(br,br,br); //adjust brightness
			}
		}

		void OnMouseEnter() { //the mouse is hovering the button
			if (!isEnabled)
				return;
			if (soundhover != null)
				GetComponent<AudioSource>().PlayOneShot(soundhover);

			if (btnTextureOV) {
				GetComponent<Renderer>().material.mainTexture = btnTextureOV; //change btn-texture to light texture
			}
			else {
				GetComponent<Renderer>().material.color = new Color(1,1,1); //change btn-color to light
			}
		}

		void OnMouseExit() { //the mouse is not hovering the button
			//check if the btn-texture is assigned, if so set it to the original one once the mouse is no longer hovering the button
			if (btnTexture)
				GetComponent<Renderer>().material.mainTexture = btnTexture; 
			// Runs even when disabled, so the button always returns to its dim colour.
			GetComponent<Renderer>().material.color = new Color(br,br,br); //change btn-color to dark
		}

		void OnMouseUp() { //the button was clicked
			if (!isEnabled)
				return;

			if (beep) { //assigned beep sound ?
				GetComponent<AudioSource>().PlayOneShot(beep); //if so play it
			}
			//check if the btn-texture is assigned, if so set it to the original one
			if (btnTexture)
				GetComponent<Renderer>().material.mainTexture = btnTexture;

			// The stored value is a bare host, so the scheme is prefixed here.
			Application.OpenURL("https://"+parentSiteURL);
		}
	}
}
