/*
 * Offers a logged-in player XP for watching a rewarded ad, and only when the game's sponsor
 * setting matches one value. Start hides the open button, wires the confirm button to start the
 * ad, and resets the offer on logout. The player qualifies at once if the static flag is still set
 * from an earlier instance, or else once login completes and enough hours have passed.
 * qualifyLogin fills in the button and description text and rebinds the ad's completion and
 * failure events to handleReward. On success, handleReward grants the XP through the game's save
 * call and hides the offer.
 */
using M8;
using UnityEngine;
using UnityEngine.UI;




namespace Zalritor{
    public class DailyEarnXP : MonoBehaviour{
        /// <summary>
        /// Static, so it outlives this component and a later instance's Start can see it. It is
        /// cleared on logout or after a successful reward.
        /// </summary>
        public static bool  loginIsQualified;
        public float        rewardIntervalHrs = 4;
        public bool         editorOverride = true;

        public Text         offerDescriptionText;
        public Button       openBtn;
        public Button       confirmBtn;
        public GameObject   offerRewardPanel;

        Text earnTxt;
        int earnXP;


        //===================================================================
        //
        void Start() {
            openBtn.gameObject.SetActive(false);

            // With any other sponsor the button stays hidden and no listeners are registered.
            if (GameData.s.settings.targetSponsor != Sponsor.CrazyGames) {
                return;
            }

            confirmBtn.onClick.AddListener(RewardAd.s.startRewardAd);
            phpLogin.OnLoggedOut.AddListener(() => {
                loginIsQualified = false;
                if (openBtn != null) openBtn.gameObject.SetActive(false);
                if (offerRewardPanel != null) offerRewardPanel.SetActive(false);
            });

            if (phpLogin.logged && loginIsQualified) {
                qualifyLogin();
                return;
            }
            phpLogin.s.OnBecameLogged.AddListener(checkOffer);
        }


        //===================================================================
        //
        void checkOffer() {
            if (openBtn == null) {
                return;
            }

            // timeSinceLastLogin is divided by 60 twice, so it is read as seconds. For example,
            // 18000 gives 5 hours, which beats the default 4.
            float hrsSinceLastLogin = phpLogin.s.playerLoginData.timeSinceLastLogin / 60f / 60f;
            if (hrsSinceLastLogin > rewardIntervalHrs) {
                qualifyLogin();
            }
        }


        //===================================================================
        //
        void qualifyLogin() {
            if (openBtn == null) {
                return;
            }

            loginIsQualified = true;

            earnTxt = openBtn.GetComponentInChildren<Text>(true); // the button is still hidden here
            // The reward grows by 75 XP per level: level 10 gives 5000 + 750 = 5750.
            earnXP = 5000 + (phpLogin.curLevel * 75);
            earnTxt.text       = "EARN " +      earnXP.Commas() + " XP";
            offerDescriptionText.text = "Watch an Ad for " + earnXP.Commas() + " XP?";

            openBtn.gameObject.SetActive(true);

            // remove listeners to prevent multi-rewarding
            RewardAd.s.OnAdCompleted.RemoveAllListeners();
            RewardAd.s.OnAdCompleted.AddListener(() => {
                handleReward(true);
            });
            RewardAd.s.OnAdFailed.RemoveAllListeners();
            RewardAd.s.OnAdFailed.AddListener(() => {
                handleReward(false);
            });
        }


        //===================================================================
        //
        void handleReward(bool succeeded) {

            if (succeeded) {
                loginIsQualified = false;

                print("handleReward : Give player XP: " + earnXP);

                Game.s.updateAndSaveClientXP(phpLogin.curXP + earnXP, handleXpSaved);

                openBtn.gameObject.SetActive(false);
            }
            else {
                print("RewardAd Failed!");
            }

            offerRewardPanel.SetActive(false);
        }


        //===================================================================
        //
        void handleXpSaved() {
            SplashUI.s.updateUI();
        }


        //===================================================================
        //
        public void test() {

        }

    } // class
}
