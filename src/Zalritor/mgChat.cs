/*
 * Runs the in-room chat panel. It keeps the last 25 messages, shows them as newline-joined text in
 * a scroll view held at the bottom, and sends typed lines to the room. In Update, a Return press
 * focuses the field or, if it holds text, calls SendChat; the release after a send unfocuses it.
 * Any focus not started by Return is cancelled. SendChat first offers the text to admin command
 * handling. Otherwise it cleans the text and sends it by RPC with the sender's login, or adds it
 * only locally for a chat-banned user. Blocked nicknames sit in a static list that filters both
 * stored and incoming messages.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using EasyCodeKit;




namespace Zalritor{

    public class mgChat : MonoBehaviour{
        Game g;

        /// <summary>
        /// Set in Awake, except when Game.netOff is true, in which case neither s nor g is set.
        /// </summary>
        public static mgChat   s;
        public Text            chatText;
        public ScrollRect      scrollRect;
        public InputField      inputField;

        public bool            isEnabled         = true;
        public List<string>    messages          = new List<string>();



        string                 _messagesTxt;
        /// <summary>
        /// Setting this also copies the text into chatText and scrolls to the bottom, but only when
        /// chatText is assigned.
        /// </summary>
        public  string messagesTxt {
            get { return _messagesTxt; }
            set{
                _messagesTxt = value;

                if (chatText) {
                    chatText.text = _messagesTxt;
                    forceScrollbarToBottom();
                }
            }
        }


        bool                   inputHadText;
        bool                   focusAllowed;



        //===================================================================
        //
        void Awake() {
            if ( Game.netOff ) { return; }

            g = Game.s;
            s = this;

            messagesTxt = "";

            // Turning the component off stops Update until OnJoinedRoom or OnCreatedRoom turns it
            // back on.
            if (isEnabled == false) {
                enabled = false;
            }
        }


        void Start(){
        }


        void OnEnable(){
            // Invoked by name one second after each enable.
            Invoke("forceScrollbarToBottom", 1);
        }


		static public string myMessagesTxt = "";

        /// <summary>
        /// Static, so blocked nicknames are shared by every instance and are not cleared here.
        /// </summary>
        static List<string> blockedNicks = new List<string>();
        public void removeMsgsWithNick(string nick) {

            blockedNicks.Add(nick);

            for (int m_i=0; m_i<messages.Count; ++m_i) {
                // Matches the "[nick]" form that SendChat builds. A message that contains "[nick]"
                // anywhere else is replaced too.
                if (messages[m_i].Contains("[" + nick+ "]")) {
                    messages[m_i] = "[REMOVED]";
                }
            }
            
            updateMessagesDisplay();
        }


        //===================================================================
        //
        void forceScrollbarToBottom() {

            // Canvases are updated before and after, so the scroll position is applied against the
            // new content size.
            Canvas.ForceUpdateCanvases();

            // 0 is the bottom of a vertical scroll range.
            scrollRect.verticalScrollbar.value = 0;
            scrollRect.verticalNormalizedPosition = 0;

            Canvas.ForceUpdateCanvases();
        }


        //===================================================================
        //
        public void AddMessage(string msg){
            // do not display messages from blocked nicknames
            foreach (string nick in blockedNicks) {
                // Uses the same bracketed match as removeMsgsWithNick; blocked messages are never
                // stored.
                if (msg.Contains("[" + nick + "]")) {
                    print("BLOCKED: " + msg);
                    return;
                }
            }


            messages.Add(msg);

            // Keeps at most 25 messages: adding the 26th removes the oldest.
            if (messages.Count > 25) {
                messages.RemoveAt(0);
            }

            updateMessagesDisplay();
        }


        //===================================================================
        //
        void updateMessagesDisplay() {
            // update local chat
            string chatMessagesTxt = "";
            for (int m_i=0; m_i<messages.Count; ++m_i) {
                chatMessagesTxt += messages[m_i] +"\n";
            }
            messagesTxt = chatMessagesTxt;

            forceScrollbarToBottom();
        }

        
        //===================================================================
        //
        void SendChat(PhotonTargets target) {
            string text = inputField.text;
            inputField.text = "";

            if (text.Length > 0) {  // btn press might trigger without text
                // check for admin cmd
                if (Admin.s.processChatCmd(text)) {
                    print("Processed Cmd: " + text);
                }
                else {
                    // convert tildes to dash to avoid conflict with server file
                    text = System.Text.RegularExpressions.Regex.Replace(text, "~", "-");

                    // clean text of illegal characters
                    text = text.Clean("♥");

                    // send to everyone in room or disconnected locally
                    if (PhotonNetwork.connected) {
                        // Chat goes out only while connected; when offline, the text is dropped
                        // after the admin check.
                        string chatMessage = "["+ phpLogin.formNickname +"] " + text;
                               if (!phpLogin.chatBanned) {
                                  g.client.netPlayer.photonView.RPC("ReceiveProtectedChatMessage", target, chatMessage, phpLogin.formLogin, phpLogin.loggedWithIP);
                               }
                               else {
                                      // A banned sender sees the message locally, but nothing is
                                      // sent to others.
                                      s.AddMessage(chatMessage);
                               }
                    }
                }

                text = "";
            }
        }


        //===================================================================
        //
        void OnLeftRoom() { enabled = false; }


        //===================================================================
        //
        void OnJoinedRoom() { enabled = true; }


        //===================================================================
        //
        void OnCreatedRoom() { enabled = true; }


        //===================================================================
        //
		void Update(){

				if (Input.GetKeyDown(KeyCode.Return)) {
					if (!inputField.isFocused) {
                        inputField.Select();
                        inputField.ActivateInputField();
                        focusAllowed = true;
                    }

                    // Remembered on key down so the key-up branch knows a message was just sent.
                    inputHadText = inputField.text.Length > 0;

					if (inputHadText) {
						SendChat(PhotonTargets.All);
					}
				}
				else if (Input.GetKeyUp(KeyCode.Return)) {
                    if (inputHadText) {
						inputHadText = false;
                        inputField.DeactivateInputField();
                        focusAllowed = false;
                    }
                }
            
            //..............
            Game.s.isChatFocused = inputField.isFocused;

            // Focus gained any way other than the Return branch is undone, and the field is
            // cleared.
            if (Game.s.isChatFocused && !focusAllowed) {
                inputField.text = "";
                inputField.DeactivateInputField();
            }
        }


    }
}
