namespace Zalritor {
	// ToString().ToLower() gives the team names used in properties: "red", "blue".
	public enum TeamName {
		Red,
		Blue,
		none
	}
}
