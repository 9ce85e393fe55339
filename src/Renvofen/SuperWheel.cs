using UnityEngine;

namespace Renvofen {
	// A wheel block; a uni car takes the wheels of the chunk it is built in.
	public class SuperWheel : MonoBehaviour {
	}
}
