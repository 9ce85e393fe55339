namespace Zalritor {
	// Round states; the numbers are stored in the room property "curGameState".
	public enum GameState {
		Nothing,
		Countdown,
		Battle,
		Racing,
		FlagCaptured,
		Results,
		FinishRace,
		GoalWon,
		LEVEL_CHANGING
	}
}
