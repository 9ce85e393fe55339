using UnityEngine;

namespace Zalritor {
	// Data of this client that outlives scenes: the chosen map and the bucks earned in defend games.
	public class ClientData {
		public static ClientData s;
		public static int chosenMapID = 1;

		public ClientData() {
			s = this;
		}

		public int Bucks {
			get { return PlayerPrefs.GetInt("Bucks"); }
			set { PlayerPrefs.SetInt("Bucks", value); }
		}
	}
}
