/*
 * Drives the Defend mode HUD: live counters, two pop-up texts and the end-of-round results screen.
 * init must run first, because it stores the GameManagerDefend that updateStats and showResults
 * read, and it shows the current balance. During play, updateStats copies counts from GameManager,
 * BotManager and the defend manager into the stats panel. showResults swaps to the results panel,
 * prices the round and credits the survival bonus. FixedUpdate then slows global time to a stop,
 * and doResultsContinueBtn restores it before loading the lobby. showInfo and showBucks only set a
 * text and a counter, which Update shrinks and clears.
 */
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace Zalritor {
    public class CanvasDefender : CanvasGame {
        public Text    infoTxt;
        /// <summary>
        /// Counter for the info text: the text's scale follows it once it is below 1, and the text
        /// clears once it decays under 0.1.
        /// </summary>
        private float  infoTxtVel;
        public Text    bucksTxt;
        /// <summary>
        /// The same kind of counter for bucksTxt, set by showBucks.
        /// </summary>
        private float  bucksTxtVel;
        public Text    resultTxt;
        public Text    resultEnemiesKilledTxt;
        public Text    resultVictimsTxt;
        public Text    resultRescuedTxt;
        public Text    resultHomesTxt;
        public Text    resultLifesTxt;
        public Text    scoreTxt;
        public Text    numEnemiesDestroyedTxt;
        public Text    numVictimsTxt;
        public Text    numRescuedTxt;
        public Text    numHomesTxt;
        public Text    numLifesTxt;
        public Text    numBucksTxt;
        public GameObject panelStats;
        public GameObject panelDash;
        public GameObject panelResults;

        private GameManagerDefend gmanDefend;
        private bool              showingResults;

        /// <summary>
        /// Prices read by showResults; values set on the component in the Inspector replace these
        /// defaults.
        /// </summary>
        public int                bucksPerEnemy          = 50;
        public int                bucksPerVictim         = 25;
        public int                bucksPerVictimRescued  = 50;
        public int                bucksPerHome           = 150;
        public int                bucksPerLifeRemaining  = 250;


        public void init(GameManagerDefend gameManagerDefend) {
            base.init();
            gmanDefend = gameManagerDefend;
            // Shows the stored balance without a pop-up, because no increment is passed.
            newBucks(ClientData.s.Bucks);
        }

        /// <summary>
        /// A positive increment also pops a "+$" text for 3 seconds, so newBucks(1200, 50) shows
        /// the 1200 balance and pops "+$50".
        /// </summary>
        public void newBucks(int bucks, int increment = 0) {
            numBucksTxt.text = "$" + bucks.Commas();

            if(increment > 0) {
                showBucks("+$" + increment, 3f);
            }
        }

        public void showInfo(string txt, float duration, Color clr) {
            infoTxt.text    = txt;
            infoTxt.color   = clr;
            // Six counter units per second of duration: a duration of 2 gives 12, which keeps full
            // scale until Update's decay brings it to 1, then shrinks the text away.
            infoTxtVel      = duration * 6f;
        }

        private void hideInfo() {
            infoTxt.text = "";
            infoTxtVel = 0;
        }

        public void showBucks(string txt, float duration) {
            bucksTxt.text   = txt;
            // Two units per second of duration, so the 3 seconds from newBucks gives 6.
            bucksTxtVel     = duration * 2f;
        }

        private void hideBucksTxt() {
            bucksTxt.text   = "";
            bucksTxtVel     = 0;
        }

        public override void updateStats() {
            // gmanDefend stays null until init runs, and until then this call only logs.
            if(gmanDefend == null) {
                print("updateStats: OOPS! gman=" + gmanDefend);
                return;
            }


            // stats/dash update
            if(showingResults){
                return;
            }


            // Turns the stats panel back on if it was hidden.
            if(!panelStats.GetActive()) {
                panelStats.SetActive(true);
            }

            numEnemiesDestroyedTxt.text  = GameManager.s.totalEnemiesKilled + "/" + BotManager.s.maxSpawnCount;
            // Victims still on the field are the total minus the abducted, so 12 - 3 shows 9.
            numVictimsTxt.text           = "" + (gmanDefend.totalVictims - gmanDefend.totalVictimsAbducted);
            numRescuedTxt.text           = "" + gmanDefend.numVictimsRescued;
            numHomesTxt.text             = "" + gmanDefend.victimHomes.Count;
            numLifesTxt.text             = "" + gmanDefend.playerLivesRemaining;
        }

        /// <summary>
        /// Sets showingResults to show; showing stops stats updates and starts the slow-motion in
        /// FixedUpdate until the continue button resets it.
        /// </summary>
        public void showResults(bool show) {
            showingResults = show;
            panelResults.SetActive(show);
            panelStats.SetActive(!show);
            panelDash.SetActive(!show);

            // Each kill pays bucksPerEnemy, so 10 kills at 50 show $500.
            resultEnemiesKilledTxt.text  = GameManager.s.totalEnemiesKilled + " Destroyed = $" + (GameManager.s.totalEnemiesKilled * bucksPerEnemy);

            int totalBucks = 0;
            // The round counts as lost when lives, homes or victims reach 0. That branch only
            // lists kills and rescues and credits no bucks, since those were paid during play.
            if(gmanDefend.playerLivesRemaining == 0 || gmanDefend.victimHomes.Count == 0 || gmanDefend.victims.Count == 0) {
                // took a beating :(
                resultVictimsTxt.text       = gmanDefend.numVictimsRescued + " Rescued = $" + gmanDefend.totalBucksEarnedForRescues.Commas();
                resultRescuedTxt.text       = "";
                resultHomesTxt.text         = "" + gmanDefend.victimHomes.Count;
                resultLifesTxt.text         = "" + gmanDefend.playerLivesRemaining;

                totalBucks = GameManager.s.totalEnemiesKilled * bucksPerEnemy + gmanDefend.totalBucksEarnedForRescues;
            }

            else {
                // everyone survived! :)
                resultVictimsTxt.text       = gmanDefend.victims.Count + " Survived = $" + (gmanDefend.victims.Count * bucksPerVictim).Commas();
                resultRescuedTxt.text       = gmanDefend.numVictimsRescued + " Rescued = $" + gmanDefend.totalBucksEarnedForRescues.Commas();
                resultHomesTxt.text         = gmanDefend.victimHomes.Count + " Intact = $" + (gmanDefend.victimHomes.Count * bucksPerHome).Commas();
                resultLifesTxt.text         = gmanDefend.playerLivesRemaining + " Remaining = $" + (gmanDefend.playerLivesRemaining * bucksPerLifeRemaining).Commas();

                // Full round value, for example 10 kills (500) + 8 victims (200) + rescues 200 + 2
                // homes (300) + 1 life (250) = 1450. The 700 already earned is subtracted, so 750
                // is credited.
                totalBucks = GameManager.s.totalEnemiesKilled * bucksPerEnemy + gmanDefend.victims.Count * bucksPerVictim + gmanDefend.totalBucksEarnedForRescues + gmanDefend.victimHomes.Count * bucksPerHome + gmanDefend.playerLivesRemaining * bucksPerLifeRemaining;

                // kills and rescues were already paid during play, only add the survival bonuses
                int alreadyEarned = GameManager.s.totalEnemiesKilled * bucksPerEnemy + gmanDefend.totalBucksEarnedForRescues;
                // In the example above only 1350 - (500 + 200) = 650 is credited, since the rest
                // was paid during play. Hiding the results pays nothing.
                if(show)
                    ClientData.s.Bucks += totalBucks - alreadyEarned;
            }

            // Shows the full round value, including what was already paid during play.
            scoreTxt.text = "+$" + totalBucks.Commas();

            string winTxt = "";
            // The checks run in order, so lost barns outrank a full rescue and both outrank lost
            // trucks. Hiding the results clears the headline.
            if(show) {
                if(gmanDefend.victimHomes.Count == 0) {
                    winTxt = "All your Barns were destroyed!";
                } else if(gmanDefend.numVictimsRescued == gmanDefend.totalVictims) {
                    winTxt = "All your cows are rescued!";
                } else if(gmanDefend.playerLivesRemaining == 0) {
                    winTxt = "All your trucks were destroyed!";
                } else if(gmanDefend.victims.Count>0) {
                    // Uses the first victim's nickname as the plural noun, with an s appended.
                    winTxt = "You Defended " + gmanDefend.victims.Count + " " + gmanDefend.victims[0].nickname + "s!";
                } else {
                    winTxt = "All your cows were abducted!";
                }
            }
            resultTxt.text = winTxt;

        }

        private void FixedUpdate() {
            // Each fixed step takes 0.01 off the global time scale, about 90 steps from 1 down to
            // 0.1, and then the scale snaps to 0. At 0 Unity stops calling FixedUpdate, so time
            // stays frozen until doResultsContinueBtn resets it.
            if(showingResults) {
                if(Time.timeScale > 0.1f) {
                    Time.timeScale -= 0.01f;
                } else
                    Time.timeScale = 0;
            }
        }

        private void Update() {

            if(infoTxtVel > 0) {

                // Counter values above 1 keep full size, so a pop-up first shows at full scale and
                // only shrinks over its last stretch.
                if(infoTxtVel <= 1)
                    infoTxt.transform.localScale = Vector3.one * infoTxtVel; // scale == velocity at first
                else
                    infoTxt.transform.localScale = Vector3.one;

                // Frame-rate scaled decay: a counter of 12 takes roughly 1.7 seconds to reach 1
                // and about 1.5 more to fall under 0.1.
                infoTxtVel *= 1f - (Time.deltaTime*1.5f);

                // end
                if(infoTxtVel < 0.1f) {
                    hideInfo();
                }
            }

            if(bucksTxtVel > 0) {

                if(bucksTxtVel <= 1)
                    bucksTxt.transform.localScale = Vector3.one * bucksTxtVel; // scale == velocity at first
                else
                    bucksTxt.transform.localScale = Vector3.one;

                // Faster decay: a counter of 6 stays at full size for about 0.9 seconds, then
                // shrinks for about 1.2 seconds.
                bucksTxtVel *= 1f - (Time.deltaTime * 2f);

                // end
                if(bucksTxtVel < 0.1f) {
                    hideBucksTxt();
                }
            }

        }




        public void doResultsContinueBtn() {
            panelResults.SetActive(false);
            showingResults = false;
            // Time.timeScale is global and carries across scene loads, so it is restored before
            // the lobby loads.
            Time.timeScale = 1f;

            SceneManager.LoadScene("Lobby");
        }

    }



}
