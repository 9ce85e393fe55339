/*
 * Holds a PentityType value on a GameObject, set in the Inspector.
 */
using UnityEngine;

namespace Zalritor
{
	public class TypeTag : MonoBehaviour {

		public PentityType type;

	}
}
