/*
 * Builds and edits a player's cartoon avatar from a pipe-separated config string of the form
 * character|category|element|category|element. Awake indexes every CharacterElement by character
 * and then by category. Start waits for the parent car's player, then builds a random avatar for a
 * bot or waits for avatarConfig for a human. createCharacter turns on the matching child objects
 * of one shared prefab instance and assigns their materials. PrepareConfig parses the same string
 * into currentConfiguration, which the OnGUI arrows step through with wraparound. GetConfig turns
 * it back into a string, which is saved under prefName in PlayerPrefs before the avatar is
 * rebuilt.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Game2Scene;

namespace Zalritor
{
	//IMPORTANT: MAIN CLASS THAT'S USED FOR Game.s AVATAR
	public class MTAvatar : MonoBehaviour {
		
		public bool isDataLocal = false;
		public bool isEditor = true;

		public GameObject allFabs;
		public Texture bgPanel;

		string characterType = "male";
		bool newCharacterRequested = true;
		private bool firstCharacter = true;

		public bool avatarEnabled=true;
		[Header("Ignore In Inspector")]
		public string avatarConfig="";
		GameObject allFabsObj;
		Material[] _materials;

		#region Data
		/// <summary>
		/// Shared by all instances. Awake appends male and female, then any further character
		/// prefix found in element names, and the GUI cycles through this list in order.
		/// </summary>
		static List<string> availableCharacters = new List<string>();
		/// <summary>
		/// Maps character name to category to elements and is rebuilt in Awake. PrepareConfig and
		/// the GUI cycling both look elements up here, so a character or category missing from it
		/// makes those lookups throw.
		/// </summary>
		static Dictionary<string, Dictionary<string, List<CharacterElement>>> sortedElements;
		public static string prefName = "MotorToonsAvatar";
		#endregion

		#region Current Config
		/// <summary>
		/// Maps each category to the element chosen for currentCharacter. GetConfig serialises it
		/// back to a config string.
		/// </summary>
		Dictionary<string, CharacterElement> currentConfiguration = new Dictionary<string, CharacterElement>();
		GameObject character;
		string currentCharacter;
		#endregion

		bool usingLatestConfig;

		#region GUI THings
		const float fadeLength = 0.6f;
		const int typeWidth = 80;
		const int buttonWidth = 20;
		#endregion

		mgCar car;
		Game g;


		// Use this for initialization
		void Awake ()
		{
			g = Game.s;
			avatarConfig = "";

			availableCharacters.Add("male");
			availableCharacters.Add("female");
	        
			//validate element names, create a master list of them
			CharacterElementHolder elementDB = new CharacterElementHolder();

			sortedElements = new Dictionary<string, Dictionary<string, List<CharacterElement>>>();
			foreach (CharacterElement element in elementDB.content) {
				
				//validate the name
				string[] words = element.bundleName.Split('_');
				// A bundle name such as male_hair-1_blond gives character male and category hair,
				// because the second underscore part is cut at its first hyphen. A name without an
				// underscore throws here.
				string characterName = words[0];
				string category = words[1].Split('-')[0];

				if(!availableCharacters.Contains(characterName))
					availableCharacters.Add(characterName);

				//construct the data tree
				if(!sortedElements.ContainsKey(characterName))
					sortedElements[characterName] = new Dictionary<string, List<CharacterElement>>();

				if(!sortedElements[characterName].ContainsKey(category))
					sortedElements[characterName][category] = new List<CharacterElement>();

				sortedElements[characterName][category].Add(element);
			}

			// In the garage the avatar is built at once from the saved config. createCharacter
			// tests isInGarage first, so car does not need to be set yet.
			if (Game.s.isInGarage) {
				avatarConfig = getLocalAvatarConfig();
				createCharacter (avatarConfig);
			} 
		}

		IEnumerator Start()
		{
			// Nothing is built outside play levels or when the avatar is disabled.
			if(!avatarEnabled || !g.isPlayLevel){
				yield break;
			}
			if (avatarEnabled && Game.isSinglePlayer)
			{
				// Hack:  Forces single player to use its local avatar.
				avatarConfig = getLocalAvatarConfig();
			}

			car = (mgCar)GetComponentInParent (typeof(mgCar));

			// The car's player may not be assigned yet, so this checks once per frame until it is.
			while (car.player == null) 
			{
				yield return null;
			}

			if (!isEditor) {
	            if (car.player.isBot) {
					createCharacter(getRndAvatarConfig()); 
				}
				else { 
					// A human player's avatar waits, checking every half second, until
					// avatarConfig is non-empty. In single player it was already filled from
					// PlayerPrefs above.
					while (avatarConfig.Length == 0) {
						yield return new WaitForSeconds(0.5f);
					}
					createCharacter(avatarConfig); 
				}
			}
		}
			
	    public void createCharacter (string config)
	    {
			// Only local players (the garage, or the client's own car) save the config. The ||
			// short-circuits in the garage, where car may still be unset.
			if (g.isInGarage || car.player.isClient)
			{
				//These are all local players so we should set the avatarConfig based on the prefName that is stored to disk if the Player is locally run
				PlayerPrefs.SetString (prefName, config);
			}
			#region Prep Character
			// The prefab holding every character is instantiated once per avatar and reused on
			// later rebuilds. It is re-parented with an identity local transform each time.
			if (allFabsObj == null)
			{
				allFabsObj = Instantiate (allFabs);
			}
			allFabsObj.transform.parent = transform;
			allFabsObj.transform.localPosition = Vector3.zero;
			allFabsObj.transform.localRotation = Quaternion.identity;
			allFabsObj.transform.localScale = new Vector3(1, 1, 1);
			_materials = allFabsObj.GetComponent<MaterialPack> ().materials;
	        #endregion
			//create all characters, disable them 'select' one, apply config

			//Configuration: Male|Eyes|Eyes_Blue|Face|Face-1|Hair|Hair-1_Red|Pants|pants-1_blue|Shoes|Shoes-1_yellow|top|top-1_Yellow

			string[] words = config.Split('|');

	        //character type
	        string characterType = words[0];

	        //configuration
	        if (character != null)
	        {
				// Hides the previously built character, so switching from male to female leaves
				// only one visible.
				character.SetActive(false);
			}
	        
	        // The first config word must name a direct child of the prefab instance. Otherwise
	        // Find returns null and .gameObject throws.
	        character = allFabsObj.transform.Find(characterType).gameObject;
			character.SetActive(true);

			//Disable all children
			for (int i = 0; i < character.transform.childCount; i++)
			{
				// Every part starts hidden. Only the parts named in the config are switched back
				// on below.
				character.transform.GetChild(i).gameObject.SetActive(false);
			}
				
			// Pairs start at odd indexes 1, 3, 5 and so on. The i++ inside the body and the loop's
			// own i++ together advance by two.
			for (int i = 1; i < words.Length; i++)
			{
				string type = words[i++];
				string name = words[i];
				// Shoes entries are skipped, so every shoe child stays hidden.
				if (type != "shoes")
				{
					// For male_hair-1_blond the child looked up is hair-1, while the whole name
					// selects the material. If no material has that name, the renderer gets null.
					string[] temp_words = name.Split ('_');
					GameObject go = character.transform.Find (temp_words [1]).gameObject;
					go.SetActive (true);
					go.GetComponent<Renderer> ().material = getMaterialNamed (name);
				}
			}

	        #region Data prep for GUI
	        // Keeps currentConfiguration in step with the built avatar, so the GUI arrows start
	        // from it.
	        PrepareConfig(config);
	        #endregion
	    }
			
		/// <summary>
		/// Linear search by exact material name over the MaterialPack list. Returns null when
		/// nothing matches.
		/// </summary>
		Material getMaterialNamed (string matName)
		{
			foreach (Material m in _materials) {
				if (m.name == matName) {
					return m;
				}
			}
			return null;
		}

		public string getLocalAvatarConfig() {

			// With nothing saved, a random preset is stored and returned, so later calls give the
			// same avatar.
			if (PlayerPrefs.GetString (prefName).Length == 0) {
				print("GET RANDOM!");
				string ranConfig = getRndAvatarConfig();
				PlayerPrefs.SetString (prefName, ranConfig);
				return ranConfig;
			} 

			return PlayerPrefs.GetString (prefName);
		}

		public static string getRndAvatarConfig() {
			// HACK: Just for when there are bots in rooms
			int rndConfigNum = Random.Range (1, 9);
			string rndConfig = "";
			switch (rndConfigNum) {
				case 1:
				rndConfig = "male|eyes|male_eyes_blue|face|male_face-2|hair|male_hair-1_blond|pants|male_pants-1_green|shoes|male_shoes-1_black|top|male_top-2_orange";
				break;
			case 2:
				rndConfig = "male|eyes|male_eyes_brown|face|male_face-1|hair|male_hair-1_orange|pants|male_pants-2_blue|shoes|male_shoes-1_black|top|male_top-1_blue";
				break;
			case 3:
				rndConfig = "male|eyes|male_eyes_green|face|male_face-1|hair|male_hair-2_blond|pants|male_pants-2_purple|shoes|male_shoes-2_red|top|male_top-1_pink";
				break;
			case 4:
				rndConfig = "male|eyes|male_eyes_green|face|male_face-2|hair|male_hair-1_blond|pants|male_pants-1_blue|shoes|male_shoes-1_black|top|male_top-2_gray";
				break;
			case 5:
				rndConfig = "female|eyes|female_eyes_green|face|female_face-1|hair|female_hair-1_brown|pants|female_pants-1_dark|shoes|female_shoes-1_blue|top|female_top-1_blue";
				break;
			case 6:
				rndConfig = "female|eyes|female_eyes_green|face|female_face-2|hair|female_hair-2_cyan|pants|female_pants-2_orange|shoes|female_shoes-2_yellow|top|female_top-2_orange";
				break;
			case 7:
				rndConfig = "female|eyes|female_eyes_brown|face|female_face-2|hair|female_hair-1_brown|pants|female_pants-1_green|shoes|female_shoes-1_yellow|top|female_top-1_pink";
				break;
			case 8:
				rndConfig = "female|eyes|female_eyes_brown|face|female_face-1|hair|female_hair-1_red|pants|female_pants-2_black|shoes|female_shoes-2_blue|top|female_top-2_green";
				break;
			}
			return rndConfig;
		}

		#region Extra GUI Stuff
		void OnGUI()
		{
			// The editing panel is drawn only outside play levels.
			if (g.isPlayLevel)
				return;
			// With typeWidth 80, the area begins 160 pixels from the right edge and 60 pixels
			// down, and it is 128 pixels wide.
			GUILayout.BeginArea (new Rect(Screen.width - typeWidth - typeWidth, 60, 128, 500)); 
			GUILayout.BeginHorizontal ();
			if (GUILayout.Button ("<", GUILayout.Width (buttonWidth)))
				ChangeCharacter (false);
			GUILayout.Box ("Character", GUILayout.Width (typeWidth));       
			if (GUILayout.Button (">", GUILayout.Width (buttonWidth)))
				ChangeCharacter (true);
			GUILayout.EndHorizontal ();
			
			// Each category gets its own row of arrows. Shoes have no row, which matches
			// createCharacter never showing them.
			AddCategory("face", "Head", null);
			AddCategory("eyes", "Eyes", null);
			AddCategory("hair", "Hair", null);
			AddCategory("top", "Shirt", "item_shirt");
			AddCategory("pants", "Pants", "item_pants");

					GUILayout.EndArea ();

		}

		/// <summary>
		/// Draws one category row. Clicking an arrow saves and rebuilds at once through
		/// ChangeElement.
		/// </summary>
		void AddCategory (string category, string displayName, string anim)
		{
			GUILayout.BeginHorizontal ();
			if (GUILayout.Button ("<", GUILayout.Width (buttonWidth))) {
				ChangeElement (category, false, anim);
			}
			GUILayout.Box (displayName, GUILayout.Width (typeWidth));        
			if (GUILayout.Button (">", GUILayout.Width (buttonWidth))) {
			ChangeElement (category, true, anim);
			}
			GUILayout.EndHorizontal ();
		}
		#endregion


		/// <summary>
		/// Moves to the neighbouring character with a random outfit, saves that config to
		/// PlayerPrefs and rebuilds the avatar from the same string.
		/// </summary>
		void ChangeCharacter (bool next)
		{
			GenChangeCharacter(next);

			PlayerPrefs.SetString (prefName, GetConfig ());
			usingLatestConfig = false;
			newCharacterRequested = true;
			createCharacter(GetConfig());
		}

		/// <summary>
		/// Steps one category to its neighbouring element, then saves and rebuilds the same way
		/// ChangeCharacter does.
		/// </summary>
		void ChangeElement (string catagory, bool next, string anim)
		{
			GenChangeElement(catagory, next);
			PlayerPrefs.SetString (prefName, GetConfig ());
			usingLatestConfig = false;
			createCharacter(GetConfig());
		}

		#region Configuration Management
		public void PrepareConfig(string config)
		{
			// Because of this lowercasing, the character, category and element names stored in
			// sortedElements must be lowercase to match.
			config = config.ToLower();
			string [] words = config.Split ('|');
			
			//character type
			currentCharacter = words[0];
			
			//configuration
			currentConfiguration = new Dictionary<string, CharacterElement>();
			for (int i=1;i<words.Length;i++)
			{
				string type = words[i++];
				string name = words[i];
				
				CharacterElement target = null;
				// A character or category absent from sortedElements throws KeyNotFoundException
				// here. An unknown element name throws below, and a repeated category makes Add
				// throw.
				foreach(CharacterElement element in sortedElements[currentCharacter][type])
				{
					if (element.name == name)
					{
						target = element;
						break;
					}
				}
				if (target == null)
				{
					throw new System.Exception("Element not found: "+name);
				}

				currentConfiguration.Add(type, target);
			}
		}

		public string GetConfig()
		{
			// Produces the character followed by category|element-name pairs, the same shape that
			// PrepareConfig and createCharacter read.
			string ret = currentCharacter;
			foreach(KeyValuePair<string, CharacterElement> element in currentConfiguration)
			{
				ret+="|"+element.Key+"|"+element.Value.name;
			}
			return ret;
		}

		public void GenChangeCharacter (bool next)
		{
			string newCharacter = null;
			// Wraps at both ends. With male and female listed, next from female gives male, and
			// previous from male gives female.
			for (int i=0;i<availableCharacters.Count;i++)
			{
				if (availableCharacters[i] == currentCharacter)
				{
					if (next)
					{
						newCharacter = (i < availableCharacters.Count - 1) ? availableCharacters[i+1] : availableCharacters[0];
						break;
					}
					else
					{
						newCharacter = (i > 0) ? availableCharacters[i-1] : availableCharacters[availableCharacters.Count-1];
						break;
					}
				}
			}
			
			// The new character gets a random outfit, since element choices are stored per
			// character and do not carry over.
			characterType = newCharacter;
			PrepareRandomConfig (characterType);
		}

		public void GenChangeElement (string catagory, bool next)
		{
			// The neighbour is found by reference to the element currently chosen for this
			// category, with the same wraparound as GenChangeCharacter.
			List<CharacterElement> catagoryElements = sortedElements[currentCharacter][catagory];
			
			//find the new location in the newElement array
			CharacterElement target = null;
			for (int i=0;i<catagoryElements.Count;i++)
			{
				if (catagoryElements[i] == currentConfiguration[catagory])
				{
					if (next)
					{
						target = (i < catagoryElements.Count - 1) ? catagoryElements[i+1] : catagoryElements[0];
						break;
					}
					else
					{
						target = (i > 0) ? catagoryElements[i-1] : catagoryElements[catagoryElements.Count-1];
						break;
					}
				}
			}
			
			currentConfiguration[catagory] = target;
		}
		#endregion

		public void PrepareRandomConfig ()
		{
			// Integer Random.Range excludes the upper bound, so any index from 0 to Count-1 can be
			// drawn.
			PrepareRandomConfig (availableCharacters [Random.Range (0, availableCharacters.Count)]);
		}

		public void PrepareRandomConfig (string _characterType)
		{
			print ("_characterType=" + _characterType);
			// Clearing first means every category of the new character ends up with exactly one
			// random element.
			currentConfiguration.Clear ();

			currentCharacter = _characterType;
			print("currentCharacter=" + currentCharacter);
			print("sortedElements="+sortedElements.ToStringFull());

			foreach (KeyValuePair<string, List<CharacterElement>> e in sortedElements[currentCharacter]) {
				currentConfiguration.Add (e.Key, e.Value [Random.Range (0, e.Value.Count)]);
			}

		}

		/// <summary>
		/// Uses the same stepping as GenChangeElement but is public. It changes only
		/// currentConfiguration and neither saves nor rebuilds.
		/// </summary>
		public void ChangeElement (string catagory, bool next)
		{
			List<CharacterElement> catagoryElements = sortedElements [currentCharacter] [catagory];
			
			//find the new location in the newElement array
			CharacterElement target = null;
			for (int i = 0; i < catagoryElements.Count; i++) {
				if (catagoryElements [i] == currentConfiguration [catagory]) {
					if (next) {
						target = (i < catagoryElements.Count - 1) ? catagoryElements [i + 1] : catagoryElements [0];
						break;
					} else {
						target = (i > 0) ? catagoryElements [i - 1] : catagoryElements [catagoryElements.Count - 1];
						break;
					}
				}
			}
			currentConfiguration [catagory] = target;
		}
		
	}

	//For JSON
	[System.Serializable]
	class LoginData {
		/// <summary>
		/// Holds an id plus game, version and time strings as a serializable record.
		/// </summary>
		public int id;
		public string gameVersion;
		public string time;
		public string game;
	}
}
