using UnityEngine;
using UnityEngine.UI;

namespace Zalritor.UI.LinksWebGL {
	// Opens its url when the button on its object is clicked.
	public class Link : MonoBehaviour {
		public string url;

		void Start() {
			GetComponent<Button>().onClick.AddListener(() => Application.OpenURL(url));
		}
	}
}
