using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using System;
using System.Text.RegularExpressions;


namespace Zalritor { 
	public class SuperChat : MonoBehaviour
	{
		[NonSerialized] public List<MsgBtn> msgBtns = new List<MsgBtn>();
		public static SuperChat s;
		public GameObject msgBtnContainer;
		public GameObject msgBtnPrefab;
		public GameObject chatPanel;
		public ScrollRect scrollRect;
		public InputField inputField;
		[System.NonSerialized] public bool isMod=false;
		private int lastMsgID = 0;
		private bool isGettingLobbyChat = false;
		private float chatUpdateDelay;
		private bool inputHadText;
		private float lastScrollPos;
		private string myMsg = "";


		void Awake()
		{
			s = this;
		}
		void Start ()
		{
			chatUpdateDelay = Game.s.isInLobby ? 5 : 10;
			StartCoroutine(startLobbyChatUpdater());

			inputField.gameObject.SetActive(false);

			if (phpLogin.logged)
			{
				StartCoroutine(checkIfMod());
			}
			
			phpLogin.s.OnBecameLogged.AddListener(()=>{
				chatPanel.SetActive(true);
				StartCoroutine(checkIfMod());
			});

			phpLogin.OnLoggedOut.AddListener(()=>{
				// The chat is fetched again from the first message at the next login.
				lastMsgID = 0;
				isMod = false;
				msgBtns.Clear();
				mgExtensions.DestroyChildren(msgBtnContainer.transform);
				chatPanel.SetActive(false);
			});
		}
		private void enableLobbyInputField()
		{
			inputField.gameObject.SetActive(true);
			inputField.Select ();
			inputField.ActivateInputField();
		}

		private IEnumerator startLobbyChatUpdater()
		{
			while (true)
			{
				if(phpLogin.logged && phpLogin.s) {
					startGetLobbyChat();
					startGetLobbyNicknames();
				}
				else if(SplashUI.s) {
					SplashUI.s.tLobbyNicknames.text = "";
				}
				
				yield return new WaitForSeconds(chatUpdateDelay);
			}
		}

		IEnumerator checkIfMod(){
			if (isMod) yield break;

			WWWForm form = new WWWForm ();
			form.AddField ("formLogin", phpLogin.formLogin);
			form.AddField ("command", "checkIfAdmin");

			UnityWebRequest www = UnityWebRequest.Post (phpLogin.phpChatPath + "chat.php", form);
			
			yield return www.SendWebRequest ();

			if (www.hasError ()) {
				print(www.error);
				www.Dispose ();
				yield break;
			}


			string result = www.text ();
			www.Dispose ();
			isMod = result == "true";
			phpLogin.chatBanned = (result == "chatBanned");
		}
		public IEnumerator modCmd(MsgBtn msgBtn,string command){
			
			string url = phpLogin.phpChatPath + "chat.php";
			WWWForm form = new WWWForm ();
			form.AddField ("formLogin", phpLogin.formLogin);
			form.AddField ("command", command);
			form.AddField ("msgID", msgBtn.id);
			form.AddField ("msgLogin", msgBtn.login);
			form.AddField ("msgNickname", msgBtn.nickname);
			form.AddField ("msgText", msgBtn.msgText);

			print ("formLogin="+phpLogin.formLogin);
			print ("command: "+command);
			print ("msgID="+msgBtn.id);
			print ("msgLogin="+msgBtn.login);
			print ("msgNickname="+msgBtn.nickname);
			print ("msgText="+msgBtn.msgText);

			switch (command) {
				case "delete":
					form.AddField ("fromOwner", msgBtn.login == phpLogin.formLogin ? "1" : "0");
					print("DELETE .. fromOwner=" + (msgBtn.login == phpLogin.formLogin) );
					break;
				case "kick":
				case "ban":
				case "block":
					if(command == "block")
						phpLogin.blockedLogins.Add (msgBtn.login);
					break;
				default:
					Debug.LogError ("command not recognized: "+command);
					break;
			}

			UnityWebRequest www = UnityWebRequest.Post (url, form);
			yield return www.SendWebRequest ();

			if (www.hasError ()) {
				print (url + " : "+www.error + " : " + www.downloadHandler.text);
				www.Dispose ();
				yield break;
			}

			print("www.text=" + www.text());
			www.Dispose ();

			switch (command) {
				case "delete": //remove just this one
					Destroy (msgBtn.gameObject);
					msgBtns.Remove (msgBtn);
					print ("DELETED: " + msgBtn.id + "   msg=" + msgBtn.msgText);
					yield break;
				case "kick":
				case "ban":		
				case "block":
					int i = 0;
					while(i < msgBtns.Count){
						if (msgBtns [i].login == msgBtn.login) { Destroy (msgBtns [i].gameObject); msgBtns.RemoveAt (i); }
						else i++;
					}
					print (command.ToUpper() + "ED: " + msgBtn.id + "   msg=" + msgBtn.msgText);
					break;
			}

		}

		public void startGetLobbyChat ()
		{
			if (!inputField.isActiveAndEnabled){
				enableLobbyInputField();
			}
			if (!isGettingLobbyChat)
				StartCoroutine (getLobbyChat ());
		}

		IEnumerator getLobbyChat(){
			while(!Game.chatEnabled) { yield break; }
			while (isGettingLobbyChat){ yield return null; } //busy, wait in queue
			isGettingLobbyChat = true;
			
			WWWForm form = new WWWForm();
			form.AddField("formLogin", phpLogin.formLogin);
			form.AddField("formNickname", phpLogin.formNickname);
			form.AddField("command", "getLobbyChat" );
			form.AddField("lastMsgID", lastMsgID);

			UnityWebRequest www = UnityWebRequest.Post(phpLogin.phpChatPath + "chat.php", form);
			yield return www.SendWebRequest();

			if (www.hasError())
			{
				print (www.error +":"+www.downloadHandler.text);
			}
			else if(www.text () != "Nothing New")
			{
				string jsonChat = www.text ();

				ChatData[] CD = null;
				try{
				 CD = JsonHelper.FromJson<ChatData> (jsonChat);
				}
				catch {
					print (jsonChat);
					isGettingLobbyChat = false;
					www.Dispose ();
					yield break;
				}

				foreach( ChatData c in CD )
				{
					lastMsgID = c.id;

					if(!phpLogin.blockedLogins.Contains(c.login))
					{			
						GameObject msgObj = Instantiate (msgBtnPrefab);
						msgObj.transform.SetParent (msgBtnContainer.transform, false);
						msgObj.transform.localScale = Vector3.one;

						msgObj.transform.Find("Msg").GetComponent<Text>().text = c.msg;

						MsgBtn msgBtn = msgObj.GetComponent<MsgBtn> ();
						msgBtns.Add (msgBtn);
						msgBtn.id = c.id;
						msgBtn.login = c.login;
						msgBtn.nickname = c.nickname;
						msgBtn.msgText = c.msg;
						msgBtn.ban = c.ban;
					}
				}
			}
			
			www.Dispose();
			isGettingLobbyChat = false;
		}

		IEnumerator sendLobbyChat (){
			WWWForm form = new WWWForm();
			form.AddField ("command", "sendLobbyChat" );
			form.AddField("formLogin", phpLogin.formLogin );
			form.AddField("formNickname", phpLogin.formNickname );
			#if UNITY_EDITOR || UNITY_STANDALONE 
			bool isPC = true;
			#else
			bool isPC = false;
			#endif
			form.AddField("gameVersion", (isPC ? "PC" : "WebGL")+"-"+Game.displayVersion );
			form.AddField("myMessagesTxt", myMsg );

			UnityWebRequest www = UnityWebRequest.Post(phpLogin.phpChatPath + "chat.php", form);
			yield return www.SendWebRequest();

			if (www.hasError())
			{
				print (www.error + ":" + www.text());
			}
			www.Dispose ();
			StartCoroutine(getLobbyChat());
		}

		public void startAddLobbyPlayer()
		{
			if (this==null){ print ("WARNING: mgChat does not exist!"); return; }
			if (Game.chatEnabled)
				StartCoroutine (addLobbyPlayer());
		}
		IEnumerator addLobbyPlayer(){
			WWWForm form = new WWWForm();
			form.AddField ("formLogin", phpLogin.formLogin);
			form.AddField("formNickname", phpLogin.formNickname );
			form.AddField("command", "addLobbyPlayer" );

			UnityWebRequest www = UnityWebRequest.Post (phpLogin.phpChatPath + "chat.php", form);
			yield return www.SendWebRequest ();

			if (www.hasError ()) {
				print ("www.error:" + www.error + " : " + www.text ());
				www.Dispose ();
				yield break;
			}
			www.Dispose ();

			startGetLobbyNicknames ();
			startGetLobbyChat ();
		}

		public void startGetLobbyNicknames () {
			StartCoroutine (getLobbyNicknames ());
		}
		public string[] lobbyNicknames;
		IEnumerator getLobbyNicknames(){
			WWWForm form = new WWWForm();
			form.AddField ("formLogin", phpLogin.formLogin);
			form.AddField("formNickname", phpLogin.formNickname );
			form.AddField("command", "getLobbyNicknames" );

			UnityWebRequest www = UnityWebRequest.Post (phpLogin.phpChatPath + "chat.php", form);
			yield return www.SendWebRequest ();

			if (www.hasError ()) {
				print ("www.error:" + www.error);
				www.Dispose ();
				yield break;
			}

			string result = www.text ();
			www.Dispose ();
			lobbyNicknames = result.Split ('~');
			string lobbyTxt = "";
			if (lobbyNicknames.Length > 0) {
				for (int i = 0; i < lobbyNicknames.Length; i++) {
					if (lobbyNicknames [i].Length > 0) {
						lobbyTxt += Regex.Replace (lobbyNicknames [i], " ", "_") + "\n";
					}
				}
			}
			SplashUI.s.tLobbyNicknames.text = lobbyTxt;
		}

		private bool isRemovedFromLobby;
		public void startRemoveLobbyPlayer()
		{
			if (!isRemovedFromLobby) {
				isRemovedFromLobby = true;
				if (this != null)
					StartCoroutine (removeLobbyPlayer ());
			}
		}
		IEnumerator removeLobbyPlayer(){
			WWWForm form = new WWWForm();
			form.AddField ("formLogin", phpLogin.formLogin );
			form.AddField ("command", "removeLobbyPlayer" );

			UnityWebRequest www = UnityWebRequest.Post (phpLogin.phpChatPath + "chat.php", form);
			yield return www.SendWebRequest ();

			if (www.hasError ()) {
				print ("www.error:" + www.error);
				www.Dispose ();
				yield break;
			}
			www.Dispose ();
		}


		void SendChat(){
			string txt = inputField.text;
			inputField.text = "";

			if(txt.Length > 0) {
				txt = System.Text.RegularExpressions.Regex.Replace(txt, "~", "-");
				txt = txt.Clean ("♥");

				if (phpLogin.formLogin == "zalritor"){
					myMsg = "[ADMIN] " + "[Kestrel] " + txt;
				}else{
					myMsg = "["+phpLogin.curLevel+"] "+"["+phpLogin.formNickname+"] "+txt;
				}
				StartCoroutine (sendLobbyChat ());
				txt = "";
			}
		}


		public void constrainScrollbar()
        {
            Canvas.ForceUpdateCanvases();

			if (scrollRect.verticalNormalizedPosition >= 0.999f){
				scrollRect.verticalNormalizedPosition = lastScrollPos;
			}else{
				lastScrollPos = scrollRect.verticalNormalizedPosition;
			}

			Canvas.ForceUpdateCanvases();
        }

		IEnumerator delayedConstrainScrollbar()
		{
			constrainScrollbar();
			yield return new WaitForEndOfFrame();
			constrainScrollbar();

		}
		public void startDelayedConstrainScrollbar()
		{
			StartCoroutine(delayedConstrainScrollbar());
		}

		void Update () {
			startDelayedConstrainScrollbar();
			if( Input.GetKeyDown(KeyCode.Return) ){
				if (!inputField.isFocused) {
					inputField.Select();
					inputField.ActivateInputField();
				}
				inputHadText = inputField.text.Length > 0;
				if (inputHadText)
					SendChat ();
			}
			Game.s.isChatFocused = inputField.isFocused;
		}
	}

}
