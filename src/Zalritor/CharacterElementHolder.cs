/*
 * Builds the list of selectable avatar parts once, when the holder is constructed, from a single
 * space-separated string. Each entry becomes a CharacterElement whose bundle name is its first two
 * underscore-separated fields.
 */
using System.Collections.Generic;

namespace Zalritor {
	// The avatar parts that can be chosen: each is named "character_category-model_colour", its bundle the first two fields.
	public class CharacterElementHolder {
		public List<CharacterElement> content = new List<CharacterElement>();

		public CharacterElementHolder() {
			foreach (string name in "male_eyes_blue male_eyes_brown male_eyes_green male_face-1 male_face-2 male_hair-1_blond male_hair-1_orange male_hair-2_blond male_pants-1_blue male_pants-1_green male_pants-2_blue male_pants-2_purple male_shoes-1_black male_shoes-2_red male_top-1_blue male_top-1_pink male_top-2_gray male_top-2_orange female_eyes_brown female_eyes_green female_face-1 female_face-2 female_hair-1_brown female_hair-1_red female_hair-2_cyan female_pants-1_dark female_pants-1_green female_pants-2_black female_pants-2_orange female_shoes-1_blue female_shoes-1_yellow female_shoes-2_blue female_shoes-2_yellow female_top-1_blue female_top-1_pink female_top-2_green female_top-2_orange".Split(' ')) {
				string[] words = name.Split('_');
				// A name with only two fields keeps itself as its bundle name: "male_face-1" gives
				// "male_face-1". "male_eyes_blue" splits into three words and gives "male_eyes".
				content.Add(new CharacterElement { name = name, bundleName = words[0] + "_" + words[1] });
			}
		}
	}
}
