// Stand-in for the CrazyGames SDK's game events: it records whether gameplay runs and counts happy times.
public class CrazyEvents : Singleton<CrazyEvents> {
	public bool gameplayRunning;
	public int happyTimes;

	public void GameplayStart() { gameplayRunning = true; UnityEngine.Debug.Log("CrazyEvents: GameplayStart"); }
	public void GameplayStop() { gameplayRunning = false; UnityEngine.Debug.Log("CrazyEvents: GameplayStop"); }
	public void HappyTime() { happyTimes++; UnityEngine.Debug.Log("CrazyEvents: HappyTime"); }
}
