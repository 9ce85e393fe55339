// Stand-in for the CrazyGames SDK's ads: no ad is shown, an ad break completes at once; a test may make the next one fail.
using System;

public enum CrazyAdType { midgame, rewarded }

public class CrazyAds : Singleton<CrazyAds> {
	public static bool failNextAd;

	public void beginAdBreak(Action completedCallback = null, Action errorCallback = null, CrazyAdType adType = CrazyAdType.midgame) {
		UnityEngine.Debug.Log("CrazyAds: ad break (" + adType + ")");
		if (failNextAd) {
			failNextAd = false;
			errorCallback?.Invoke();
		} else {
			completedCallback?.Invoke();
		}
	}

	public void beginAdBreakRewarded(Action completedCallback = null, Action errorCallback = null) {
		beginAdBreak(completedCallback, errorCallback, CrazyAdType.rewarded);
	}
}
