/*
 * Names three directions: forward, right and up.
 */
namespace Zalritor {
	public enum Axis {
		Forward,
		Right,
		Up
	}
}
