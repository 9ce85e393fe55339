/*
 * Hooks the anti-cheat library's speed hack detector and, on the first detection, posts a
 * "SpeedHack" report about the local client to the report endpoint. sendReport sets reported, so
 * later detections are ignored. sendingReport waits until the game instance and its client exist
 * before building the form. The form includes the chat history and the PlayerPrefs value under the
 * "PL" key; that value is then replaced with the current login.
 */
using UnityEngine;
using System.Collections;
using M8;
using CodeStage.AntiCheat.ObscuredTypes;
using CodeStage.AntiCheat.Detectors;
using UnityEngine.Networking;




namespace Zalritor{
    public class HackOffSpeed : Photon.MonoBehaviour{
        public bool  reported = false;

        Game          g;
        bool          isSendingReport;


        void Start() {
            g = Game.s;
            // OnSpeedHackDetected is the callback for each detection; its reported check limits
            // the component to one report.
            SpeedHackDetector.StartDetection(OnSpeedHackDetected);
        }


        void OnSpeedHackDetected() {
            if (!reported) {
                sendReport("SpeedHack");
            }
        }

        
        public void sendReport(string type){
            if (isSendingReport) { return; }
            if (gameObject == null) {
                print("Speed report ignored because the gameObject HackOffSPeed is attached to does not exist!");
                return;
            }

            isSendingReport = true;
            StartCoroutine(sendingReport(type));
            // Set right after the coroutine starts, so even a report that fails still blocks later
            // ones.
            reported = true;
        }


        IEnumerator sendingReport(string type) {
            // Polls every half second, so a detection that arrives before the game instance or its
            // client exists is held rather than dropped.
            while (g == null) {
                yield return new WaitForSeconds(.5f);
                g = Game.s;
            }
            while (!g.hasClient) {
                yield return new WaitForSeconds(.5f);
            }

            WWWForm form        = new WWWForm();
                    form.AddField("login",          phpLogin.formLogin);
                    // Both login fields hold the local form login, because the reported player is
                    // this client.
                    form.AddField("reportLogin",    phpLogin.formLogin);
                    form.AddField("type",           type);
                    form.AddField("nickname",       g.client.nickname);
                    form.AddField("level",          g.client.curLevel);
                    form.AddField("reportSpeed",    g.client.GetComponent<HackOff>().topAvgSpeed);
                    form.AddField("reportLevel",    g.client.curLevel);
                    form.AddField("reportXP",       g.client.curXP);
                    form.AddField("game",           GameData.s.settings.title);

            // The room field is left out when the client is not in a room.
            if (PhotonNetwork.room != null) {
                form.AddField("room",           PhotonNetwork.room.name);
            }


            form.AddField("reportUpgrades",     (string)g.client.netPlayer.photonView.owner.customProperties["upgrades"]);
            form.AddField("reportNickname",     g.client.nickname);
            form.AddField("previousLogin",      PlayerPrefs.GetString("PL"));
            PlayerPrefs.SetString("PL", phpLogin.formLogin);

            //.....................................................
            // add in chat history
            string chatHistory = "";
            for (int m_i = (mgChat.s.messages.Count-1); m_i >= 0; --m_i) {
                // Messages are concatenated newest first, with no separator added between them.
                chatHistory += mgChat.s.messages[m_i];
            }
            form.AddField("chat", chatHistory);
            

            UnityWebRequest www = UnityWebRequest.Post(phpLogin.URL_reportPlayer, form);
                            www.chunkedTransfer = false;
                            www.useHttpContinue = false;

            yield return www.SendWebRequest();
            // The response is never read: the request is disposed and the flag cleared whatever
            // the outcome.
            www.Dispose();

            isSendingReport = false;
        }

    }
}
