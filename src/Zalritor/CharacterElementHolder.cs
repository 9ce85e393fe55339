using System.Collections.Generic;

namespace Zalritor {
	// The avatar parts that can be chosen.
	public class CharacterElementHolder {
		public List<CharacterElement> content = new List<CharacterElement>();
	}
}
