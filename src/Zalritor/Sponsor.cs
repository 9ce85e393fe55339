/*
 * None has ordinal zero, so an unset Sponsor field reads None.
 */
namespace Zalritor {
	public enum Sponsor {
		None,
		CrazyGames
	}
}
