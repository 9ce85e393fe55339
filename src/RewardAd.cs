/*
 * Starts a rewarded ad break through the CrazyAds singleton and passes its result on to events set
 * in the inspector. The most recently awakened instance is reachable through s. startRewardAd
 * hands over the private completion and failure handlers as callbacks; each one logs a message and
 * then invokes OnAdCompleted or OnAdFailed.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class RewardAd : MonoBehaviour
{
    public static RewardAd s;

    public UnityEngine.Events.UnityEvent OnAdCompleted = new UnityEngine.Events.UnityEvent();
    public UnityEngine.Events.UnityEvent OnAdFailed = new UnityEngine.Events.UnityEvent();

    private void Awake() {
        s = this;
    }

 

    public void startRewardAd() {
        Singleton<CrazyAds>.Instance.beginAdBreakRewarded(adCompleted, adFailed);
    }

    private void adCompleted()
    {
        print("Reward Ad Completed!");
        OnAdCompleted.Invoke();
    }

    private void adFailed()
    {
        print("Reward Ad Failed!");
        OnAdFailed.Invoke();
    }
}
