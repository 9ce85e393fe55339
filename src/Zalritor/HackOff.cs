/*
 * Watches a human player's car for sustained speed above a limit, and posts reports or detailed
 * analyses to web endpoints. Start removes the component from bots. step then samples horizontal
 * distance every half second into a ten-slot ring, averages it and keeps the highest average. On
 * every twentieth sample it sends a "Speeding" report if that peak exceeds maxSpeed and has risen
 * since the last report. sendReport and analyze share the isSendingReport flag, which blocks a new
 * request while one is pending. analyze asks the owning client by RPC to build a text dump of its
 * car, gun and tank values; the dump comes back by RPC and is posted to the analysis endpoint.
 */
using UnityEngine;
using System;
using System.Collections;
using M8;
using UnityEngine.Networking;




namespace Zalritor{

    public class HackOff : Photon.MonoBehaviour{
        public float  maxSpeed = 260;
        public bool   reported = false;
        int          avgSpeed = 0;
        public int    topAvgSpeed = 0;
        float        cAvgSpeedTime = 0f;
        int          cPrevAvgSpeedSamples = 0;
        int          prevDistTraveled = 0;
        int          cAvgSpeedTimeSample = 0;
        float        reportedTopAvgSpeed  = 0f;
        /// <summary>
        /// Wall-clock time in milliseconds of the previous sample, used to turn distance into speed
        /// per second.
        /// </summary>
        long         timeOfLastSample;
        Vector3      prevAvgSpeedPos = Vector3.zero;
        /// <summary>
        /// Ring of the last ten per-sample speeds. Slots not yet written stay 0 and still count in
        /// the average, so the average ramps up over the first ten samples.
        /// </summary>
        int[]       prevAvgSpeedSamples = new int[10];

        Player       player;
        Game         g;
        bool         isSendingReport;




        void Start() {
            g = Game.s;

            player = GetComponent<Player>();
            if (player.isBot) {
                Destroy(this);
                return;
            }

            // DateTime ticks are 100 ns, so dividing by TicksPerMillisecond gives milliseconds.
            timeOfLastSample = (DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond);

            StartCoroutine( step() );
        }


        IEnumerator step() {
            yield return new WaitForSeconds(0.5f);

            while (true) {
                //------------------------------------------------------
                // measure averageSpeed
                long    now         = (DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond);
                // Elapsed time is measured rather than assumed to be 500 ms, so a late resume of
                // the coroutine does not inflate the speed.
                float   since       = Mathf.RoundToInt(now - timeOfLastSample);
                float   sinceSec    = since * 0.001f;
                Vector3 currPos     = player.drivingCar.tf.position;
                // Height is dropped so that jumps and falls do not count toward speed.
                currPos.y = 0;
                int     distTraveled = Mathf.FloorToInt( Vector3.Distance(currPos, prevAvgSpeedPos) );
                // Growth of more than 400 units over the previous distance is replaced by the
                // previous distance. On the first pass the previous position is the origin, so a
                // car more than 400 units from it records 0.
                if (distTraveled - prevDistTraveled > 400) { // hack for when portal is used
                    distTraveled = prevDistTraveled;
                }

                // The counter runs 1 to 10 and wraps back to 1, and slot counter-1 is written, so
                // the ring cycles through slots 0 to 9.
                if (++cPrevAvgSpeedSamples > 10) {
                    cPrevAvgSpeedSamples = 1;
                }
                // Speed is stored in units per second: 100 units over 0.5 s stores 200.
                prevAvgSpeedSamples[cPrevAvgSpeedSamples - 1] = Mathf.FloorToInt(distTraveled / sinceSec);

                timeOfLastSample = now;

                avgSpeed = 0;
                for (int i=0; i<10; ++i) {
                    avgSpeed += prevAvgSpeedSamples[i];
                }
                // The mean of the ten slots, floored: slots summing to 2655 give 265.
                avgSpeed = Mathf.FloorToInt(avgSpeed * 0.1f);

                // topAvgSpeed only rises here, so it holds the peak over this component's life.
                if (topAvgSpeed < avgSpeed) {
                    topAvgSpeed = avgSpeed;
                }

                // Checked on every 20th sample, which is roughly every 10 seconds at the
                // half-second wait.
                if (++cAvgSpeedTimeSample % 20 == 0) {

                    // A report needs the peak to beat both maxSpeed and the last reported peak.
                    // For example, after a report at 270, nothing more is sent until the peak
                    // exceeds 270.
                    if ( topAvgSpeed > maxSpeed   && reportedTopAvgSpeed < topAvgSpeed) {
                        sendReport("Speeding");
                        reported = true;
                        GetComponent<Player>().reported = true;
                        reportedTopAvgSpeed = topAvgSpeed;
                    }
                }

                prevAvgSpeedPos = currPos;
                prevDistTraveled = distTraveled;

                //.......................................
                cAvgSpeedTime = 0f;

                yield return new WaitForSeconds(0.5f);
            }
        }


        public void sendReport(string type){
            // Drops the call while a report or analysis is pending; the flag clears when the web
            // request returns.
            if (isSendingReport) { return; }

            isSendingReport = true;
            StartCoroutine(sendingReport(type));
        }


        IEnumerator sendingReport(string type) {

            WWWForm form        = new WWWForm();
                    form.AddField("type",           type);
        
            // Uses the IP-based login when one is set, otherwise the form login. The analysis
            // methods repeat the same choice.
            string  useLogin    = (phpLogin.loggedWithIP.Length > 0)    ? phpLogin.loggedWithIP  : phpLogin.formLogin;

                    form.AddField("login",          useLogin);
                    form.AddField("nickname",       g.client.nickname);
                    form.AddField("level",          g.client.curLevel);
                    form.AddField("reportSpeed",    gameObject.GetComponent<HackOff>().topAvgSpeed);
                    // The login and upgrades come from the custom properties of this view's owner,
                    // so they describe the player this component is attached to.
                    form.AddField("reportLogin",    (string)photonView.owner.CustomProperties["login"]);
                    form.AddField("reportLevel",    player.curLevel);
                    form.AddField("reportXP",       player.curXP);
                    form.AddField("game",           GameData.s.settings.title);
                    form.AddField("room",           PhotonNetwork.room.Name);
                    form.AddField("reportUpgrades", (string)photonView.owner.CustomProperties["upgrades"]);
                    form.AddField("reportNickname", player.nickname);
            
            //.....................................................
            // add in chat history if cheating type report
            if (type == "cheating") {
                string chatHistory = "";
                // Messages are concatenated newest first, with no separator added between them.
                for (int m_i = (mgChat.s.messages.Count-1); m_i >= 0; --m_i) {
                    chatHistory += mgChat.s.messages[m_i];
                }

                form.AddField("chat", chatHistory);
            }

            
            UnityWebRequest www = UnityWebRequest.Post(phpLogin.URL_reportPlayer, form);
            yield return www.SendWebRequest();

            // Cleared before the result is checked, so a failed request still lets a new one
            // start.
            isSendingReport = false;

            if ( www.hasError() ) {
                print("www.error="+www.error);
            }
            // Success needs both no error and a body of exactly "success". Only "cheating" reports
            // show a message to the user, on either outcome.
            if ( www.hasError() || !www.text().Equals("success") ) {
                if (type == "cheating") {
                    g.inform("** OOPS: Report Failed! **");
                }
                www.Dispose();
                yield break;
            }
            else{
                if (type == "cheating") {
                    g.inform("Thank You!");
                }
            }
            www.Dispose();
        }


        public void analyze() {
            if (isSendingReport) { return; }

            isSendingReport = true;

            // Sent only to this view's owner, and it carries the local client's own PhotonPlayer
            // so the owner knows where to send the analysis.
            photonView.RPC("RPCanalyzePlayer", photonView.owner, Game.s.client.netPlayer.photonView.owner);
        }


        /// <summary>
        /// Runs on the analyzed player's client and reads that client's current entity. The entity
        /// is cast to mgCar and its gun's projectile prefab is read, so it must be a car with a
        /// gun.
        /// </summary>
        [PunRPC]
        void RPCanalyzePlayer(PhotonPlayer analyzer) {
            //------------------------------------------
            // pack up an analysis of the player
            mgCar car = g.client.curEntity as mgCar;
            RTCTankController tank = car.GetComponent<RTCTankController>();
            mgProjectile proj = car.gun.weaponLauncher.projectilePrefab.GetComponent<mgProjectile>();

            string useLogin    = (phpLogin.loggedWithIP.Length > 0)    ? phpLogin.loggedWithIP  : phpLogin.formLogin;
            
            string analysis = "============ " + g.client.nickname + " ============\n" +
                              " GameObject: "+car.gameObject.name+"\n" +
													" Game Version: "+Game.displayVersion+"\n" +
                          " upgrades: " + (string)photonView.owner.CustomProperties["upgrades"] + "\n" +
                          " room: " + PhotonNetwork.room.Name+"\n" +
                          " map: " + GameData.s.choices.chosenMap.name+"\n" +

                          " curLevel: " + g.client.curLevel + "\n" +
                          " topAvgSpeed: " + topAvgSpeed + "\n" +
                          " damageRecord: " + g.client.damageRecord + "\n" +
                          " flagsWon: " + g.client.flagsWon + "\n" +
                          " killsWon: " + g.client.killsWon + "\n" +
                          " xpEarned: " + g.client.xpEarned + "\n" +
                          " airFrict: " + car.airFrict + "\n" +
                          " airTurboCoef: " + car.airTurboCoef + "\n" +
                          " apparentVel: " + car.apparentVel + "\n" +
                          " curSpeed: " + car.curSpeed + "\n" +
                          " curVelMag: " + car.curVelMag + "\n" +
                          " damageUpgrade: " + car.damageUpgrade + "\n" +
                          " engineThrottle: " + car.engineThrottle + "\n" +
                          " extraGrav: " + car.extraGrav + "\n" +
                          " groundFrict: " + car.groundFrict + "\n" +
                          " healthRegenRate: " + car.healthRegenRate + "\n" +
                          " jumpForce: " + car.jumpForce + "\n" +
                          " jumpInitForce: " + car.jumpInitForce + "\n" +
                          " maxJumpFrames: " + car.maxJumpFrames + "\n" +
                          " recordSpeed: " + car.recordSpeed + "\n" +
                          " rollStuntEnabled: " + car.rollStuntEnabled + "\n" +
                          " startTurboCost: " + car.startTurboCost + "\n" +
                          " throttle: " + car.throttle + "\n" +
                          " throttleCoef: " + car.throttleCoef + "\n" +
                          " turboJuice: " + car.turboJuice + "\n" +
                          " turboJuiceBurnRate: " + car.turboJuiceBurnRate + "\n" +
                          " turboJuicePressedBenefit: " + car.turboJuicePressedBenefit + "\n" +
                          " turboJuicePressedTimeCap: " + car.turboJuicePressedTimeCap + "\n" +
                          " turboJuiceRechargeRate: " + car.turboJuiceRechargeRate + "\n" +
                          " turboThrottleCoef: " + car.turboThrottleCoef + "\n" +
                          " waterFrict: " + car.waterFrict + "\n" +
                          " wheelsOnGround: " + car.wheelsOnGround + "\n" +

                          "\n ==== GUN ====\n" +
                          " baseShootDelay: " + car.baseShootDelay + "\n" +
                          " gunRechargeUpgrade: " + car.gunRechargeUpgrade + "\n" +
                          " proj.damage: " + proj.damage + "\n" +
                          " proj.speed: " + proj.speed
                                              ;


            //............
            if (tank) {
                // The tank section is added only when the car carries an RTCTankController. Its
                // wheel values come from the first left wheel collider.
                analysis += "\n\n ==== TANK ====\n" +
                          " airTurboFrict: " + tank.airTurboFrict + "\n" +
                          " engineTorque: " + tank.engineTorque + "\n" +
                          " fuelInput: " + tank.fuelInput + "\n" +
                          " maxEngineRPM: " + tank.maxEngineRPM + "\n" +
                          " maxSpeed: " + tank.maxSpeed + "\n" +
                          " minEngineRPM: " + tank.minEngineRPM + "\n" +
                          " throttle: " + tank.throttle + "\n" +
                          " wheelSlip: " + tank.wheelSlip + "\n" +
                          " Wheel motorTorque: " + tank.wheelColliders_L[0].motorTorque + "\n" +
                          " Wheel rpm: " + tank.wheelColliders_L[0].rpm

                                              ;
            }

            // send to analyzer
            photonView.RPC("RPCreceiveAnalysis", analyzer, analysis, useLogin);
        }


        [PunRPC]
        void RPCreceiveAnalysis(string analysisTxt, string reportLogin) {
            db.log(analysisTxt);
            
            // Posting runs in a coroutine so the RPC handler returns at once.
            StartCoroutine ( doLogAnalysisToServer(analysisTxt, reportLogin) );
        }


        IEnumerator doLogAnalysisToServer(string analysisTxt, string reportLogin){
            //......................................
            // place report to server
            WWWForm form        = new WWWForm();

            string  useLogin    = (phpLogin.loggedWithIP.Length > 0)    ? phpLogin.loggedWithIP  : phpLogin.formLogin;

                    form.AddField("game",               GameData.s.settings.title);
                    form.AddField("login",              useLogin);
                    form.AddField("nickname",           g.client.nickname);
                    // analyzeLogin is the login of this view's owner, which is the player who was
                    // analyzed.
                    form.AddField("analyzeLogin",       (string)photonView.owner.CustomProperties["login"]);
                    form.AddField("analysis",           analysisTxt);

            UnityWebRequest www = UnityWebRequest.Post(phpLogin.URL_analyzePlayer, form);
            yield return www.SendWebRequest();

            // Clears the flag that analyze set on this same component, letting another report or
            // analysis start.
            isSendingReport = false;

            if ( www.hasError() ) {
                print("www.error="+www.error);
            }
            // Either outcome is shown through informBottom.
            if ( www.hasError() || !www.text().Equals("success") ) {
                g.informBottom("** OOPS: Analysis Failed! **");
                www.Dispose();
                yield break;
            }
            else{
                g.informBottom("Analysis Logged!  Thank You!");
            }
            www.Dispose();
        }

    }
}
