/*
 * The three round modes; Arena, being first, is the default value.
 */
namespace Zalritor {
	public enum PlayMode {
		Arena,
		Race,
		Defend
	}
}
