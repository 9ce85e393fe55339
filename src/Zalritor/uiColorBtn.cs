/*
 * Fetches the Button on its own GameObject at Start, registers clicked as its listener, and
 * exposes an integer colorID.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Zalritor {
	public class uiColorBtn : MonoBehaviour {

		public int colorID;
        Button btn;
        bool inited = false;

		void Start () {
            btn = GetComponent<Button>();
            btn.onClick.AddListener(clicked);
		}
        void Update () {
        if (!inited)
            init();
        }
        void init () {

        }
        void clicked () {
        }


    }

}
