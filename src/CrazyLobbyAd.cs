using UnityEngine;
using Zalritor;


public class CrazyLobbyAd : MonoBehaviour
{
    public UnityEngine.Events.UnityEvent onAdStart;
    public UnityEngine.Events.UnityEvent onAdCompleted;

    // Start is called before the first frame update
    void Start()
    {
        // Tracking is optional; without it the garage check is skipped.
        if (PlayerActionTracking.s) {
            var recentAction = PlayerActionTracking.s.GetMostRecentAction(PlayerActionTracking.ActionType.ClickedReturnToLobbyFromGarage);
            if (recentAction != null) {
                var elapsedTimeSinceGarage = recentAction.elapsedTime;
                // Skips the ad entirely when the return from the garage was under ten seconds ago.
                if (elapsedTimeSinceGarage < 10f) {

                    print("Aborting ad request because elapsedTimeSinceGarage = " + elapsedTimeSinceGarage);

                    return;
                }
            }
        }
        
        // Ads and gameplay events apply only when the build targets this sponsor.
        if (GameData.s.settings.targetSponsor == Sponsor.CrazyGames) {

            print("timeSinceStartup: " + Time.realtimeSinceStartup);


            //Send the required GameplayStop event, this removes our need to track the muted event or list it in our config
            Singleton<CrazyEvents>.Instance.GameplayStop();
            //check if the CrazyAds script is loaded and then call an ad from it, you can edit the CrazyAds script to change how you want your ads to work
            if (Singleton<CrazyAds>.Instance && Time.realtimeSinceStartup > 90f)
            {
                // Runs only after 90 seconds since startup; onAdStart fires right after the
                // request, before the ad finishes.
                Singleton<CrazyAds>.Instance.beginAdBreak(adCompleted, null, CrazyAdType.midgame);
                onAdStart.Invoke();

            }


        }

    }

    private void adCompleted()
    {
        // Completion listeners run before gameplay is reported as resumed.
        onAdCompleted.Invoke();

        if (GameData.s.settings.targetSponsor == Sponsor.CrazyGames)
        {
            Singleton<CrazyEvents>.Instance.HappyTime();
        }


    }
}
