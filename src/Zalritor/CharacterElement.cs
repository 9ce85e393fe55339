namespace Zalritor {
	// One avatar part: its name ("male_hair-1_blond") and its bundle ("male_hair-1": character, then category).
	[System.Serializable]
	public class CharacterElement {
		public string name, bundleName;
	}
}
