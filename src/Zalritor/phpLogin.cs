/*
 * Runs the lobby login against PHP endpoints and the Photon connection, and keeps player state in
 * static fields that other code reads. Awake builds the endpoint URLs. Start fetches the Photon
 * app ID, region and latest version, and only a successful reply runs init and enables the
 * FixedUpdate connect loop. Update shows or hides the login panel and filters its input every
 * frame. Login posts the form, then either parses a JSON reply through readSavedPlayerData or maps
 * a plain-text status to a message. Once XP is known, updateXPstats derives the level, a rank
 * request and spendable bucks from XP and the upgrade levels kept in PlayerPrefs.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

namespace Zalritor
{
	public class phpLogin : MonoBehaviour
	{
		#region public vars
		
		/// <summary>
		/// Raised by becomeLogged after logged is set and the splash UI has switched to the lobby.
		/// </summary>
		public UnityEvent OnBecameLogged = new UnityEvent();
	    public static UnityEvent OnLoggedOut = new UnityEvent();

	    private static bool _logged = false;
	    /// <summary>
	    /// The setter raises OnLoggedOut only on a change from true to false, before storing the
	    /// new value. Setting false while already false raises nothing but still updates
	    /// NetworkStatus.
	    /// </summary>
	    public static bool logged
	    {
		    get
		    {
			    return _logged;
		    }
		    private set
		    {
			    if (!value && _logged) OnLoggedOut.Invoke(); 
			    _logged = value;
				NetworkStatus.curStatus = logged ? NetStatus.Connected : NetStatus.NotConnected;
		    }
	    }
		/// <summary>
		/// Holds the IP that the server returns for a guest login. When it is not empty, it
		/// replaces formLogin as the login name in rank and country-code requests.
		/// </summary>
		public static string loggedWithIP = "";
		public string guiMode = "login";
		[HideInInspector]
		public string formText = "";
	
		public static bool isGuest = false;
		/// <summary>
		/// While true, Update shows the lock overlay and stops reading the input fields.
		/// </summary>
		public static bool lockForms = false;
		public static int curXP = 0;
		public static int initXP = 0;
		/// <summary>
		/// Starts at -1, so the first updateXPstats call always sees a change and requests the rank
		/// in multiplayer.
		/// </summary>
		public static int updateXPstats_prevXP = -1;
		public static bool chatBanned = false;
		public static bool useOldGameLogin = false;
	
		public static string formLogin = "";
		public static string formNickname = "";
		public static string formPassword = "";
		public static string savedLogin = "";
		public static int curLevel = 0;
		public static int curRank = 0;
		public static int xp = 0;
		public static int xpNeeded = 0;
		public static int curMotorBucks = 0;
		public static int totalMotorBucks = 0;
		public static int playerIDnum = 0;
		public static string disconnectCause = "";
		
		/// <summary>
		/// Grows with each login and skips duplicates; logout does not clear it.
		/// </summary>
		public static List<string> blockedLogins = new List<string>();

		[NonSerialized]
		public PlayerLoginData playerLoginData;
		
		#endregion
		
		
		#region private vars
	    private string assignNickname = "";
		private Game g;
		public static string phpPath;
		public static string phpChatPath;
		
		public static string URL_reportPlayer;
		public static string URL_analyzePlayer;
		public static string URL_getPhotonAppID;
		public static string URL_playerUpdate;
		public static string URL_getLeaders;
		public static string URL_getRank;
		public static string URL_playerSetCountryCode;
		
		/// <summary>
		/// Counts FixedUpdate steps spent disconnected once the app ID is known. It is reset to 0
		/// whenever Photon is connected.
		/// </summary>
		private int cPhotonConnectAttempt;
		private bool waitingForPhotonConnect;
		public static SplashUI splashUI;
		/// <summary>
		/// Zero means there is no earlier attempt, so Login skips its 3-second wait.
		/// </summary>
		private float timeOfLastLoginAttempt;
		#endregion
		
		public static phpLogin s;
		
		public static bool isAdmin => false;
		
		#region public funcs

		public static string loginPHPpath;

		/// <summary>
		/// The login-related URLs hang off loginPHPpath, which points at the previous game's title
		/// and folder when useOldGameLogin is set. phpPath always uses the current game. With host
		/// "h", title "T" and folder "p", both become "h/games/T/p/". Run this again after
		/// useOldGameLogin changes, as readSavedPlayerData and logout do.
		/// </summary>
		void updateURLpaths()
		{
			string folder = useOldGameLogin ? GameData.s.settings.prevGamePhpFolder : GameData.s.settings.phpFolder;
			string title = useOldGameLogin ? GameData.s.settings.prevGameTitle : GameData.s.settings.title;
			loginPHPpath = GameData.s.settings.host + "/games/" + title + "/" + folder + "/";
			print("loginPHPpath=" + loginPHPpath);

			phpPath = GameData.s.settings.host + "/games/" + GameData.s.settings.title + "/" + GameData.s.settings.phpFolder + "/";
			phpChatPath = phpPath;
			URL_getPhotonAppID = phpPath + "getPhotonAppIDregion.php";
			URL_reportPlayer = loginPHPpath + "reportPlayer.php";
			URL_analyzePlayer = loginPHPpath + "analyzePlayer.php";
			URL_playerUpdate = loginPHPpath + "playerUpdate.php";
			URL_getLeaders = loginPHPpath + "getLeaders.php";
			URL_getRank = loginPHPpath + "getRank.php";
			URL_playerSetCountryCode = loginPHPpath + "playerSetCountryCode.php";
		}
		#endregion

		
		#region private funcs
		
		void Awake()
		{
			s = this;
			
			// Must come before Start, whose request reads URL_getPhotonAppID.
			updateURLpaths();
			
			guiMode = "login";
			s = this;
			splashUI = FindObjectOfType(typeof(SplashUI)) as SplashUI;
			g = Game.s;
		}

		void Start()
		{
			// Only runs when logged is already false. It goes through the setter, so NetworkStatus
			// becomes NotConnected without raising OnLoggedOut.
			if (!logged) logged = false;
			StartCoroutine(getPhotonAppID());
		}

		bool hasPhotonAppID = false;
		/// <summary>
		/// Once set, Update and FixedUpdate return at once, so no panel updates or connect attempts
		/// happen.
		/// </summary>
		bool isUnableToConnect = false;

		/// <summary>
		/// A reply containing "inform-" is shown as a message with the marker removed, and the
		/// coroutine stops. Otherwise the reply is split on '~' into app ID, region name, latest
		/// version and an optional full game URL. For example, "id~eu~12" with pcVersion "11" sets
		/// the eu region and then takes the wrong-version path.
		/// </summary>
		IEnumerator getPhotonAppID()
		{
			print("REGION>   www url: " + URL_getPhotonAppID);
			WWW www = new WWW(URL_getPhotonAppID);
			// Polls once per frame until the request has finished.
			while (!www.isFinished())
			{
				yield return null;
			}

			print("REGION>   www.text():" + mgExtensions.text(www));

			string reply = mgExtensions.text(www);
			if (reply.Contains("inform-"))
			{
				reply = reply.Replace("inform-", "");
				isUnableToConnect = true;
				LoginPanel.s.txtInfo.text = formText = reply;
				www.Dispose();
				yield break;				
			}

			if (mgExtensions.hasError(www))
			{
				Debug.LogError("www error: " + www.error + ":" + www.text());
				unableToConnect(www.error);
			}
			else
			{
				var bits = mgExtensions.text(www).Split("~"[0]);
				if (bits.Length > 1)
				{
					PhotonNetwork.PhotonServerSettings.AppID = bits[0];
					PhotonNetwork.PhotonServerSettings.PreferredRegion = getCloudRegionByName(bits[1]);
					
					// pcVersion must hold a plain integer, or int.Parse throws.
					int curVersion = int.Parse(GameData.s.settings.pcVersion);
					int latestVersion = int.Parse(bits[2]);
					if (bits.Length >= 4)
					{
						fullGameURL = bits[3];
					}
					print("fullGameURL=" + fullGameURL);
					
					if (curVersion < latestVersion)
					{
						// An outdated client leaves hasPhotonAppID false and isUnableToConnect
						// true, so no connection is ever attempted.
						isUnableToConnect = true;
						
						if (WrongVersionPanel.s && !string.IsNullOrEmpty(fullGameURL))
						{
							WrongVersionPanel.s.HandleWrongVersion(curVersion, latestVersion, fullGameURL);
						}
						else
						{
							LoginPanel.s.txtInfo.text = "You are using version: " + curVersion + "\nPlease download version: " + latestVersion + " from:\n\nstudio.example";
						}
						www.Dispose();
						yield break;
					}
					else
					{
						hasPhotonAppID = true;
						// The only place that sets hasPhotonAppID, which lets FixedUpdate start
						// connecting.
						init();
					}
				}
				else
				{
					unableToConnect("Malformed photon region data");
				}
			}

			www.Dispose();
		}
		
		public void unableToConnect(string cause)
		{
			isUnableToConnect = true;
			LoginPanel.s.txtInfo.text = "Cannot connect!\nContact: support@studio.example\nCause: " + cause;
			// Invoke finds the method by name, so renaming reloadScene breaks the 7-second reload.
			Invoke("reloadScene", 7);
		}
		
		void reloadScene()
		{
			SceneManager.LoadScene("Lobby");
		}

        CloudRegionCode getCloudRegionByName(string regionName)
        {
            switch (regionName)
            {
                case "eu": return CloudRegionCode.eu;
                case "us": return CloudRegionCode.us;
                case "asia": return CloudRegionCode.asia;
                case "jp": return CloudRegionCode.jp;
                case "au": return CloudRegionCode.au;
                case "usw": return CloudRegionCode.usw;
                case "sa": return CloudRegionCode.sa;
                case "cae": return CloudRegionCode.cae;
                case "kr": return CloudRegionCode.kr;
                // Unknown or empty region names fall back to us.
                default: return CloudRegionCode.us;
            }
        }

		void becomeLogged()
		{
			logged = true;
			if (splashUI)
			{
				splashUI.updateUI();
				splashUI.showLobby();
			}
			OnBecameLogged.Invoke();
		}

		/// <summary>
		/// Single player logs in at once as a guest. Multiplayer shows the welcome text and waits
		/// for Login.
		/// </summary>
		public void init()
		{
			if (Game.isSinglePlayer)
			{
				logged = true;
				isGuest = true;
			}
			else
			{
				showWelcome();
			}
			// A missing key returns an empty string, leaving the login field blank; a player already
			// logged in (back from a game) keeps its login, a guest's included.
			if (!logged)
			{
				formLogin = PlayerPrefs.GetString("savedLogin");
			}
			LoginPanel.s.inputLogin.text = formLogin;
			
			// Random.Range with int arguments excludes the upper bound, so this gives "Noob 1000"
			// through "Noob 9998".
			assignNickname = "Noob " + UnityEngine.Random.Range(1000, 9999);
			PhotonNetwork.playerName = assignNickname;
			LoginPanel.s.inputNickname.text = assignNickname;
			// Lobby chat starts here only when the player is already logged in, as in single
			// player or when coming back from a game. Otherwise Login starts it.
			if (logged) SuperChat.s.startAddLobbyPlayer();
		}
		
		private void showWelcome()
		{
			LoginPanel.s.SetMode(LoginPanel.LoginPanelMode.Login);
			formText = "Welcome to " + GameData.s.settings.displayTitle + " !";
		}
		
		public static string fullGameURL;
		
		/// <summary>
		/// Posts disconnectCause to log.php. The cause is cleared only on success, so FixedUpdate
		/// posts a failed one again. The flag stays set for one more second, which spaces the
		/// retries at least a second apart.
		/// </summary>
		IEnumerator LogDisconnect()
		{
			loggingDisconnect = true;
			print("LOGGING DISCONNECT: " + disconnectCause);

			WWWForm form = new WWWForm();
			bool isUnity = true;
			form.AddField("gameVersion", (isUnity ? "PC" : "WebGL") + "-" + Game.displayVersion);
			
			form.AddField("formLogin", formLogin);
			form.AddField("formNickname", formNickname);
			form.AddField("cause", disconnectCause);
			
			UnityWebRequest www = UnityWebRequest.Post(phpPath + "log.php", form);
			yield return www.SendWebRequest();

			var txt = mgExtensions.text(www);
			if (mgExtensions.hasError(www))
			{
				print("www.error=" + www.error + "   :   response=" + txt);
			}
			else
			{
				print("SUCCESSFULLY LOGGED DISCONNECT: " + disconnectCause);
				disconnectCause = "";
			}
			www.Dispose();

			yield return new WaitForSeconds(1);
			loggingDisconnect = false;
		}
		
		private bool loggingDisconnect = false;
		
		/// <summary>
		/// A pending disconnect log takes the whole step. Being inside a room while in the lobby
		/// triggers a disconnect. While disconnected, a connect is tried on the first step and on
		/// every 120th step, and only if the state is exactly Disconnected. At Unity's default 0.02
		/// s fixed step that is about every 2.4 s. Step 700 (about 14 s) gives up and reloads the
		/// scene.
		/// </summary>
		void FixedUpdate()
		{
			if (Game.isSinglePlayer || isUnableToConnect) return;
			if (!loggingDisconnect && disconnectCause.Length > 0)
			{
				StartCoroutine(LogDisconnect());
				return;
			}

			if (PhotonNetwork.inRoom)
			{
				PhotonNetwork.Disconnect();
				print("Photon thinks we are still in a room, so disconnecting...");
			}
			
			if (hasPhotonAppID && !PhotonNetwork.connected)
			{
				cPhotonConnectAttempt++;
				if (cPhotonConnectAttempt == 700)
				{
					if (PhotonNetwork.connectionState != ConnectionState.Disconnecting) 
						PhotonNetwork.Disconnect();
					
					reloadScene();
					return;
				}
				else
				{
					if (PhotonNetwork.connectionState != ConnectionState.Connecting && 
						PhotonNetwork.connectionState != ConnectionState.InitializingApplication && 
						PhotonNetwork.connectionState != ConnectionState.Disconnecting && 
						(cPhotonConnectAttempt <= 1 || 
						cPhotonConnectAttempt % 120 == 0) && 
						PhotonNetwork.connectionState == ConnectionState.Disconnected)
					{
						PhotonNetwork.ConnectUsingSettings(Game.gameVersion);
					}
				}
			}
			else
			{
				// Reached when connected or when there is no app ID yet, so the 700-step limit
				// counts only one unbroken disconnected stretch.
				cPhotonConnectAttempt = 0;
			}
		}

		/// <summary>
		/// Hides the login panel once logged in or in single player. Otherwise it shows formText,
		/// and while Photon is not connected it shows the connection state instead. The welcome
		/// text is restored once, on the first connected frame.
		/// </summary>
		void Update()
		{
			if (isUnableToConnect) return;
			if (logged || Game.isSinglePlayer)
			{
				if (LoginPanel.s.gameObject.activeSelf) LoginPanel.s.gameObject.SetActive(false);
				return;
			}
			
			if (!LoginPanel.s.gameObject.activeSelf) LoginPanel.s.gameObject.SetActive(true);
			LoginPanel.s.txtInfo.text = formText;

			if (!PhotonNetwork.connected)
			{
				waitingForPhotonConnect = true;
				formText = PhotonNetwork.connectionState.ToString();
				return;
			}
			else
			{
				cPhotonConnectAttempt = 0;
				if (waitingForPhotonConnect)
				{
					waitingForPhotonConnect = false;
					showWelcome();
				}
			}
			
			if (lockForms)
			{
				LoginPanel.s.lockFormsObj.SetActive(true);
				return;
			}
			else
			{
				LoginPanel.s.lockFormsObj.SetActive(false);
			}

			if (guiMode != "login")
			{
				if (guiMode == "newAccount")
				{
					formLogin = LoginPanel.s.inputLogin.text;
					// Strips everything except ASCII letters, digits and spaces and writes the
					// result back to the field. formLogin keeps this frame's raw text and picks up
					// the filtered value next frame. For example, "ab_c!" becomes "abc".
					LoginPanel.s.inputLogin.text = Regex.Replace(formLogin, @"[^a-zA-Z0-9 ]", "");

					formPassword = LoginPanel.s.inputPass.text;
					LoginPanel.s.inputPass.text = Regex.Replace(formPassword, @"[^a-zA-Z0-9 ]", "");

					assignNickname = LoginPanel.s.inputNickname.text;
					// The nickname is cleaned only once it has at least two characters.
					if (assignNickname.Length > 1)
					{
						assignNickname = assignNickname.CleanNickname();
						LoginPanel.s.inputNickname.text = assignNickname;

						if (assignNickname.Length == 0)
						{
							assignNickname = "";
						}
						else
						{
							string nn = assignNickname.Trim();
							// Nicknames shorter than 3 characters are padded for the server and
							// PlayerPrefs: "Al" becomes "-Al-". The input field keeps "Al".
							if (nn.Length < 3)
							{
								nn = "-" + nn + "-";
							}
							formNickname = nn;
							PlayerPrefs.SetString("nickname", nn);
						}
					}

					LoginPanel.s.inputNickname.text = assignNickname;
				}
			}
			else
			{
				formLogin = LoginPanel.s.inputLogin.text;
				LoginPanel.s.inputLogin.text = Regex.Replace(formLogin, @"[^a-zA-Z0-9 ]", "");

				formPassword = LoginPanel.s.inputPass.text; 
				LoginPanel.s.inputPass.text = Regex.Replace(formPassword, @"[^a-zA-Z0-9 ]", "");
			}

		}

		/// <summary>
		/// Clears the credentials, then Login sends the fixed guest fields and asks the server for
		/// a nickname.
		/// </summary>
		public void playAsGuest()
		{
			curXP = 0;
			formLogin = "";
			formPassword = "";
			lockForms = true;
			isGuest = true;
			startLogin();
		}

		public void startLogin()
		{
			StartCoroutine(Login());
		}

		/// <summary>
		/// Returns early if already logged in. Outside newAccount mode, it waits in 1-second polls
		/// until 3 seconds have passed since the last attempt. A JSON reply goes through
		/// readSavedPlayerData; a plain-text reply becomes a message or a follow-up action.
		/// </summary>
		IEnumerator Login()
		{
			print("Login()");
			formText = "...Connecting...";

			if (logged)
			{
				print(
					"WARNING:  Already logged in!  (ABORT)");
				splashUI.updateUI();
				splashUI.showLobby();
				yield break;
			}

			lockForms = true;

			if (guiMode != "newAccount")
			{
				while (timeOfLastLoginAttempt > 0 && Time.time - timeOfLastLoginAttempt < 3)
				{
					print("WAITING FOR 3 SECONDS BEFORE CALLING ANOTHER LOGIN()...");
					formText = "...Connecting...";
					yield return new WaitForSeconds(1);
				}
			}

			timeOfLastLoginAttempt = Time.time;
			
			WWWForm form = new WWWForm();
			bool isUnity = true;
			form.AddField("gameVersion", (isUnity ? "PC" : "WebGL") + "-" + Game.displayVersion);
			if (isGuest)
			{
				form.AddField("formLogin", "Guest");
				form.AddField("formPassword", "Guest");
				form.AddField("requestNickname", 1);
			}
			else
			{
				form.AddField("formLogin", formLogin);
				form.AddField("formPassword", formPassword);
				form.AddField("formNickname", formNickname);
				print("AddField:formNickname=" + formNickname);
			}

			form.AddField("guiMode", guiMode);

			var url = loginPHPpath + "playerLogin.php";
			UnityWebRequest www = UnityWebRequest.Post(url, form);
			yield return www.SendWebRequest();

			// Unlocks the forms before the reply is checked, so every error path leaves them
			// usable; the success paths lock them again.
			lockForms = false;

			var response = www.text();
			if (response.Contains("inform-"))
			{
				response = response.Replace("inform-", "");
				formText = response; 
				www.Dispose();
				yield break;
			}

			if (mgExtensions.hasError(www))
			{
				print("www.error=" + www.error + "   :   www.text()=" + mgExtensions.text(www));
				formText = "Cannot Connect! (Sorry)\nEmail support at: support@studio.example\n";
				www.Dispose();
				yield break;
			}

			if (readSavedPlayerData(mgExtensions.text(www)))
			{
				if (alreadyLoggedIn())
				{
					www.Dispose();
					yield break;
				}
				
				// Only non-IP accounts remember their login in PlayerPrefs for the next init.
				if (loggedWithIP.Length == 0)
				{
					PlayerPrefs.SetString("savedLogin", formLogin);
				}

				if (formNickname.Length > 0)
				{
					formText = "Welcome Back, " + formNickname + "!";
				}
				else
				{
					formText = "";
				}

				formText += "\n...Connecting...";

				lockForms = true;
				yield return new WaitForSeconds(1); // MAGIC NUMBER - delay a sec on login

				if (isGuest)
				{
					// A reply of at least 7 characters counts as a newly created guest. Its IP
					// becomes the login and password, and it becomes a normal player. The throttle
					// time is reset so the next login does not wait.
					if (mgExtensions.text(www).Length >= 7)
					{ // new guest created, save login
						www.Dispose();

						formLogin = loggedWithIP;
						formPassword = loggedWithIP;
						Game.login = loggedWithIP;
						becomeLogged();
						isGuest = false; // mark this player as player, NOT guest
						timeOfLastLoginAttempt = 0;
					}
					else
					{
						if (mgExtensions.text(www) == "banned")
						{
							formText = "PROBLEM!\nYou have been banned!\n" +
							    "Contact: support@studio.example";
							isGuest = false;
							logged = false;
							loggedWithIP = "";
							lockForms = true;
							www.Dispose();
							yield break;
						}
						else
						{
							print("WARNING: www.text()==" + mgExtensions.text(www));
							www.Dispose();
							loggedWithIP = "";
						}
					}
				}
				else
				{
					www.Dispose();
					becomeLogged();
					isGuest = false; // mark this player as player, NOT guest
					Game.login = formLogin;
				}

				// Every successful JSON path except the banned one ends here: it refreshes XP and
				// rank, saves the country code and joins lobby chat.
				updateXPstats();
				StartCoroutine(savePlayerCountryCode());
				SuperChat.s.startAddLobbyPlayer();
				yield break;
			}
			else
			{
				print("readSavedPlayerData returned false!");
				// Plain-text replies fail JSON parsing and arrive here as status words. A status
				// not listed leaves formText at "...Connecting...".
				switch (mgExtensions.text(www))
				{
					case "banned":
					{
						formText = "PROBLEM!\nYou have been banned!\nContact: support@studio.example";
						isGuest = false;
						logged = false;
						loggedWithIP = "";
						lockForms = true;
						www.Dispose();
						yield break;
					}
					case "missingLoginOrPass":
						formText = "PROBLEM!\nYou must enter your Login and Password!";
						break;
					case "wrongPassword":
						formText = "PROBLEM!\nYour Login or Password is wrong!";
						formPassword = ""; // clear password
						break;
					case "noAccount":
						formPassword = ""; // clear password
						formText = "PROBLEM!\nWe cannot find that Login.\n" + 
						           "Have you created an account?";
						break;
					case "createdIPAccount":
						guiMode = "login";
						isGuest = false;
						www.Dispose();
						// Retries at once in login mode. timeOfLastLoginAttempt was just set, so
						// the retry waits about 3 seconds first.
						StartCoroutine(Login());
						yield break;
					case "createdAccount":
						formText = "Welcome To " + GameData.s.settings.displayTitle + "!";

						PlayerPrefs.SetString("savedLogin", formLogin);
						PlayerPrefs.SetString("nickname", formNickname.Trim());
						curXP = 0;
						playerLoginData = new PlayerLoginData(); // a new account: no last login
						if (formLogin != null && formLogin.Length > 0)
						{
							PhotonNetwork.playerName = formLogin;
						}

						lockForms = true;
						yield return new WaitForSeconds(1); // MAGIC NUMBER - delay a sec on login
						becomeLogged();
						isGuest = false;
						updateXPstats();
						StartCoroutine(savePlayerCountryCode());
						SuperChat.s.startAddLobbyPlayer();
						break;
					case "accountAlreadyExists":
						formText = "PROBLEM!\nThat Login ID already exists!\n(Please choose another)";
						break;
					case "nicknameTaken":
						formText = "PROBLEM!\nNickname \"" + formNickname + "\" already exists!\n(Please choose another)";
						formNickname = "";
						LoginPanel.s.inputNickname.text = "";
						PlayerPrefs.SetString("nickname", "");
						break;
				}
			}

			www.Dispose();
		}

		/// <summary>
		/// Resets XP, rank and level first, so a failed parse leaves them at zero. It returns false
		/// when JsonUtility.FromJson throws on text that is not valid JSON.
		/// </summary>
		bool readSavedPlayerData(string webdata)
		{
			curXP = 0;
			xp = 0;
			xpNeeded = 0;
			initXP = 0;
			curRank = 0;
			Game.curRank = curRank;
			curLevel = 0;
			Game.curPlayerLevel = curLevel;
			updateXPstats_prevXP = -1;
			PhotonNetwork.playerName = formLogin;

			try
			{
				playerLoginData = JsonUtility.FromJson<PlayerLoginData>(webdata);
			}
			catch (Exception)
			{
				return false;
			}

			// The server lists blocked logins separated by '~'. Empty pieces and logins already
			// held are skipped.
			var bits = playerLoginData.blockedLogins.Split ('~');
			foreach (var login in bits)
			{
				if (login.Length == 0 || blockedLogins.Contains(login)) continue;
				blockedLogins.Add(login);
			}

			assignNickname = playerLoginData.nickname;
			chatBanned = playerLoginData.chatBanned;
			useOldGameLogin = playerLoginData.useOldGameLogin;
			if (useOldGameLogin)
			{
				print("useOldGameLogin!  prevGametitle: " + GameData.s.settings.prevGameTitle);
				// Switching to the old game's login moves the login endpoints to that game's
				// folder.
				updateURLpaths();
			}

			initXP = playerLoginData.xp;
			curXP = initXP;
			if (isGuest)
			{
				loggedWithIP = playerLoginData.ip;
				formNickname = assignNickname;
				PlayerPrefs.SetString("nickname", assignNickname);
				print("IS GUEST!  loggedWithIP=" + loggedWithIP + " assignNickname=" + assignNickname);
			}
			else
			{
				PlayerPrefs.SetString("nickname", assignNickname);
				formNickname = assignNickname;
			}

			updateXPstats();
			return true;
		}

		public bool alreadyLoggedIn()
		{
			return false;
		}

		IEnumerator showDelayedMsg(string msg)
		{
			yield return null;
			formText = msg;
		}

		public static IEnumerator UpdateRank()
		{
			WWWForm form = new WWWForm();

			// A guest with no login name uses its IP as the rank lookup name.
			if (formLogin.Length == 0 && loggedWithIP.Length > 0)
			{
				form.AddField("loginName", loggedWithIP);
			}
			else
			{
				form.AddField("loginName", formLogin);
			}

			UnityWebRequest www = UnityWebRequest.Post(URL_getRank, form);
			yield return www.SendWebRequest();
			if (mgExtensions.hasError(www))
			{
				print(www.error);
				www.Dispose();
			}
			else
			{
				// The rank reply must be a bare integer, otherwise int.Parse throws (the request
				// is disposed before).
				var txt = mgExtensions.text(www);
				www.Dispose();
				curRank = int.Parse(txt);
				Game.curRank = curRank;
				if (splashUI)
				{
					splashUI.updateUI();
				}
			}
		}
		
		/// <summary>
		/// Login fields are cleared here only for IP accounts. init then refills the login field
		/// from PlayerPrefs because logged is now false. Needs s, which Awake sets.
		/// </summary>
		public static void logout()
		{
			formPassword = "";
			isGuest = false;
			logged = false;
			lockForms = false;
			initXP = 0;
			useOldGameLogin = false;
			s.updateURLpaths();
			if (loggedWithIP.Length > 0)
			{
				loggedWithIP = "";
				formLogin = "";
				savedLogin = null;
			}
			LoginPanel.s.inputPass.text = "";
			LoginPanel.s.inputLogin.text = "";
			LoginPanel.s.inputNickname.text = "";
			Game.login = "";
			
			s.init();
			splashUI.init();
			s.guiMode = "login";
		}

		
		/// <summary>
		/// Returns early while formLogin is literally "Guest". The level can be clamped to the
		/// chosen room's maximum, which also resets upgrades when in the garage. Total bucks are
		/// startCash + L(L+1)/2 × bucksPerLevel for level L: L=4 gives startCash + 10 ×
		/// bucksPerLevel. If spent bucks exceed the total, every upgrade is reset and the full
		/// total becomes available.
		/// </summary>
		public static void updateXPstats()
		{
			if (formLogin == "Guest")
			{
				print("ABORT updateXPstats, waiting for formLogin...");
				return;
			}

			xp = curXP;
			xpNeeded = Game.calcXPNeededForNextLevel();
			curLevel = Game.calcLevel(xp);

			// A rank request is made only when XP has changed since the last call.
			if (Game.isMultiplayer && curXP != updateXPstats_prevXP && s)
				s.StartCoroutine(UpdateRank());

			updateXPstats_prevXP = xp;
			int cLevel = curLevel;
			if (GameData.s.choices.chosenRoomMaxLevel > -1 && cLevel > GameData.s.choices.chosenRoomMaxLevel)
			{
				print("Clamping Level to: MainMenu.chosenRoomMaxLevel: " + GameData.s.choices.chosenRoomMaxLevel);
				cLevel = GameData.s.choices.chosenRoomMaxLevel;
				if (Game.s.isInGarage)
				{
					resetCurUpgrades();
				}
			}

			totalMotorBucks = GameData.s.settings.startCash +
				Mathf.FloorToInt(cLevel * (cLevel + 1) / 2f) * GameData.s.settings.bucksPerLevel;
			curMotorBucks = totalMotorBucks - getTotalBucksSpent();
			if (curMotorBucks < 0)
			{
				Debug.LogError("OOPS: curMotorBucks = " + curMotorBucks);
				resetCurUpgrades();
				curMotorBucks = totalMotorBucks;
			}

			Game.curPlayerLevel = curLevel;
			Game game = Game.s;
			if (game && game.hasClient)
			{
				game.client.assignLevel(xp);
			}

			if (splashUI)
			{
				splashUI.updateUI();
			}
		}

		/// <summary>
		/// Uses the key "login.car.upgrade", for example "bob.2.3", and a missing key reads as 0. A
		/// stored value above the per-stat maximum is clamped and written back.
		/// </summary>
		public static int getUpgradePref(int carNum, int upgradeNum)
		{
			var key = formLogin + "." + carNum + "." + upgradeNum;
			int val = PlayerPrefs.GetInt(key);
			if (val > GameData.s.settings.maxUpgradeLevelPerStat)
			{
				val = GameData.s.settings.maxUpgradeLevelPerStat;
				PlayerPrefs.SetInt(key, val);
			}

			return val;
		}
		
		/// <summary>
		/// Upgrades are numbered from 1 to totalUpgrades. An upgrade at level 3 costs
		/// costForUpgrade(2) + costForUpgrade(1) + costForUpgrade(0).
		/// </summary>
		public static int getTotalBucksSpent()
		{
			int res = 0;
			for (int i = 1; i <= Game.totalUpgrades; i++)
			{
				for (int j = getUpgradePref(Game.chosenCarNum, i); j > 0; j--)
				{
					res += Game.costForUpgrade(j-1);
				}
			}
			return res;
		}

		/// <summary>
		/// Resets upgrades for car indices 0 through carPrefabs.Length inclusive, for the current
		/// formLogin.
		/// </summary>
		public static void resetCurUpgrades()
		{
			print(">>>>>>>>>>>> resetCurUpgrades <<<<<<<<<<<<<<");
			for (int i = 1; i <= Game.totalUpgrades; i++)
			{
				for (int j = 0; j <= GameData.s.settings.carPrefabs.Length; j++)
				{
					PlayerPrefs.SetInt(formLogin + "." + j + "." + i, 0);
				}
			}
		}

		/// <summary>
		/// Builds a dot-terminated list such as "2.0.3.". It calls updateXPstats first, which may
		/// start a rank request.
		/// </summary>
		public static string getUpgradesTxt()
		{
			updateXPstats();
			
			string res = "";
			for (int i = 1; i <= Game.totalUpgrades; i++)
			{
				res += getUpgradePref(Game.chosenCarNum, i) + ".";
			}

			return res;
		}

		/// <summary>
		/// Reads the format from getUpgradesTxt; the empty piece after the final dot is ignored.
		/// The text needs at least totalUpgrades integer pieces, or int.Parse or the indexing
		/// throws.
		/// </summary>
		public static int[] getUpgradesList(string upgradesTxt)
		{
			int[] res = new int[Game.totalUpgrades];
			for (int i = 1; i <= Game.totalUpgrades; i++)
			{
				res[i - 1] = int.Parse(upgradesTxt.Split("."[0])[i - 1]);
			}

			return res;
		}

		IEnumerator savePlayerCountryCode()
		{
			var countryCodeTxt = PlayerPrefs.GetString("CountryCode").Trim();
			// Nothing is sent unless the saved code is exactly two characters after trimming.
			if (countryCodeTxt.Length != 2)
			{
				print("WARNING: countryCodeTxt:" + countryCodeTxt + " is missing.  (ABORT)");
				yield break;
			}
			var form = new WWWForm();
			if (loggedWithIP.Length > 0)
			{
				form.AddField("login", loggedWithIP);
			}
			else
			{
				form.AddField("login", formLogin);
			}
			form.AddField("countryCode", countryCodeTxt);
			UnityWebRequest www = UnityWebRequest.Post(URL_playerSetCountryCode, form);
			yield return www.SendWebRequest();
			if (mgExtensions.hasError(www))
			{
				print("countryCode DB ERROR:" + www.error + ":" + mgExtensions.text(www));
			}
			www.Dispose();
		}
		
		#endregion
		
		#region public classes and structures

		/// <summary>
		/// JsonUtility matches these fields to the reply's JSON keys by name, so renaming a field
		/// stops it from being filled.
		/// </summary>
		[Serializable]
		public struct PlayerLoginData
		{
			public string ip;
			public int xp;
			public string nickname;
			public int timeSinceLastLogin;
			public bool chatBanned;
			public string blockedLogins;
			public string blockedIPs;
			public bool useOldGameLogin;
		}

		#endregion
	}
}
