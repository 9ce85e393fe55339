/*
 * Drives the login screen. It shows itself and the connecting view whenever the network status
 * reports not connected, wires its buttons to phpLogin's login, registration and guest flows, and
 * switches which sub-panels are visible by mode. The status handler is subscribed in Awake and
 * removed in OnDestroy, so a destroyed panel is not called.
 */
using UnityEngine;
using UnityEngine.UI;


namespace Zalritor {
	public class LoginPanel : MonoBehaviour
	{
		public static LoginPanel s;
		public GameObject panelInfoBox;
		public GameObject panelLogin;
		public GameObject panelNewAccount;
		public Button btnRegister;
		public Button btnLogin;
		public Button btnPlayAsGuest;
		public InputField inputNickname;
		public Button btnCancelNewAccount;
		public Button btnCreateNewAccount;
		public GameObject panelInputLogin;
		public GameObject panelInputPass;
		public InputField inputLogin;
		public InputField inputPass;

		private int minPasswordLength = 5;

		public Text txtInfo;
		public GameObject lockFormsObj;
		void Awake()
		{
			s = this;
			NetworkStatus.onStatusChange += ShowPanelIfNotLogged;
		}

		void ShowPanelIfNotLogged(NetStatus newNetStatus)
		{
			if (newNetStatus == NetStatus.NotConnected)
			{
				GetComponent<Image>().enabled = true;
				panelInfoBox.SetActive(true);
				SetMode(LoginPanelMode.Connecting);
			}
		}

		void OnDestroy()
		{
			NetworkStatus.onStatusChange -= ShowPanelIfNotLogged;
		}
		
		void Start () {

			btnLogin.onClick.AddListener(()=>{
				// A password shorter than minPasswordLength (5) shows a prompt through phpLogin
				// instead of logging in; a 4-character password gets the prompt.
				if (phpLogin.formPassword.ToCharArray().Length < minPasswordLength) {
					phpLogin.s.formText = "Please enter your Password!";
				} else {
					phpLogin.s.startLogin();
				}
			});
			btnRegister.onClick.AddListener(()=>{
				SetMode(LoginPanelMode.NewAccount);
			});
			btnCancelNewAccount.onClick.AddListener(()=>{
				SetMode(LoginPanelMode.Login);
			});
			btnCreateNewAccount.onClick.AddListener(()=>{
				// Same length check as the login button, but this message states the minimum; both
				// buttons then call the same startLogin.
				if (phpLogin.formPassword.ToCharArray().Length < minPasswordLength) {
					phpLogin.s.formText = "PROBLEM!\nPassword must be at least "+minPasswordLength+" characters!";
				} else {
					phpLogin.s.startLogin();
				}
			});
			btnPlayAsGuest.onClick.AddListener(()=>{
				phpLogin.s.playAsGuest();
			});
		}
		public enum LoginPanelMode
		{
			None,
			Connecting,
			Login,
			NewAccount
		}
		public void SetMode(LoginPanelMode newMode)
		{
			// The password field is cleared on every mode change, including None, which matches no
			// case and changes nothing else.
			inputPass.text = "";
			switch (newMode)
			{
				// Connecting hides every input and form panel, leaving only what
				// ShowPanelIfNotLogged turned on.
				case LoginPanelMode.Connecting:
					panelInputLogin.SetActive(false);
					panelInputPass.SetActive(false);
					panelLogin.SetActive(false);
					panelNewAccount.SetActive(false);
				break;

				case LoginPanelMode.Login:
					panelLogin.SetActive(true);
					panelInputLogin.SetActive(true);
					panelInputPass.SetActive(true);
					panelNewAccount.SetActive(false);
					phpLogin.s.guiMode = "login";
					phpLogin.s.formText = "Please Login or Create an Account";
				break;

				// NewAccount leaves panelInputLogin and panelInputPass as they were.
				case LoginPanelMode.NewAccount:
					panelLogin.SetActive(false);
					panelNewAccount.SetActive(true);
					// Creating an account sets guiMode here; the Login case sets it back.
					phpLogin.s.guiMode = "newAccount";
					phpLogin.s.formText = "Enter a new Login and Password.";
				break;
			}
		}
		
		void Update()
		{
			// Return runs the login button's listeners even while the new-account panel is shown.
			if (Input.GetKeyDown(KeyCode.Return))
			{
				btnLogin.onClick.Invoke();
			}
		}
	}
}
