/*
 * On start, caches this object's Button and reads the label of its child Text into a local.
 */
using UnityEngine;
using UnityEngine.UI;
namespace Zalritor {
	public class CreateMapBtn : MonoBehaviour 
	{
		public Text lockedTxt;

		private Button btn;
		void Start () { 
			btn = GetComponent<Button>();

			string miscName = btn.GetComponentInChildren<Text>().text;

		}	
	}
}
