// Stand-in for UnityEngine's Sprite, only so that Image builds here: the render stand-in's Sprite takes its place.
namespace UnityEngine {
	public partial class Sprite : Object { }
}
