/*
 * A button that sends its clicks to UpgradesUI.change along with its parent's sibling index, and
 * whose OnSelect does nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Zalritor {
	public class UpgradeBtn : Button
	{
		void Start ()
		{
			onClick.AddListener (() => {
				UpgradesUI.s.change (this, transform.parent.GetSiblingIndex());
			});
		}


		public override void OnSelect (BaseEventData eventData) {
		}
	}
}
