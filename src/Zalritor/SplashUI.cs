/*
 * Lobby and main-menu screen. Start wires the banner, tab, single/multiplayer and fullscreen
 * buttons and fills the resolution dropdown from Game.screenResolutions. It then shows either the
 * logged-out view (init) or the lobby (showLobby), depending on phpLogin.logged. setTab marks the
 * active tab with sprites and text colour, forwards the tab to MainMenu and refreshes its GUI.
 * updateUI fills nickname, level, rank and XP from phpLogin. A once-per-second check shows the
 * fullscreen button again whenever the game becomes windowed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Zalritor
{
    public class SplashUI : MonoBehaviour
    {
        public GameObject canvasSingleplayer;
        public GameObject panel_PlayerInfo, panel_Tabs, countryFlagDisplay, inputField_NewNickname;
        public Button bEditNickname;
        public Slider slider_XP;
        public GameObject panel_RoomListing, panel_leaders, panel_news, panel_createRoom;
        public GameObject roomBtnPrefab, leaderBtnPrefab;
        public Transform roomBtnsParentTF, leaderBtnsParentTF;
        public Sprite btnActiveSprite, btnOffSprite;
        public Button bLobby, bFind, bLeaders, bNews, bSingleplayer, bMultiplayer, bFullscreen,
            bBack, bQuit, bRegisterIDNET, bLoginIDNET, bPlayAsGuest;
        public GameObject imgInstructions, loadingObj;
        public Text tProg, tNickname, tLevel, tXP, tNeed, tRank, tLobbyNicknames, tabTextColor,
            newNicknameField, tVersion, playersRoomsTxt, newsText;

        string assignNickname = "";
        Color origTxtColor;
        public Text dbText;    // contains all DB text, errors, notices

        Game g;
        public static SplashUI s;
        public Dropdown ResolutionD;
        /// <summary>
        /// Formats a resolution as width, "x", height, for example "1920x1080".
        /// </summary>
        string ResToString(Resolution res)
        {
            return res.width + "x" + res.height;
        }

        void Awake()
        {
            s = this;
        }

        void Start()
        {
            g = Game.s;

            // Taken before any tab is recoloured, so setTab can reset every tab label to it.
            origTxtColor = tabTextColor.color;

            tVersion.text = "v" + Game.displayVersion;

            // banner buttons
            bBack.onClick.AddListener(() => {
                phpLogin.logout();
            });

            if (bQuit)
                bQuit.onClick.AddListener(() => {
                    Application.Quit();

                });

            // tabs
            bLobby.onClick.AddListener(() => {
                setTab("Lobby");
            });
            bFind.onClick.AddListener(() => {
                setTab("Find");
            });
            bLeaders.onClick.AddListener(() => {
                setTab("Leaders");
            });

            if (bNews)
                bNews.onClick.AddListener(() => {
                    setTab("News");
                });

            // The two buttons act as one toggle. setTab shows only the button of the mode just
            // chosen, so clicking the visible bMultiplayer selects Singleplayer and swaps in
            // bSingleplayer.
            if (bMultiplayer)
            {
                // singleplayer/multiplayer
                bMultiplayer.onClick.AddListener(() => {
                    setTab("Singleplayer");
                });
                bSingleplayer.onClick.AddListener(() => {
                    setTab("Multiplayer");
                });
            }

            // The button is hidden while it cannot be useful, but its listener is added anyway, since
            // slowUpdate shows it again once the game is windowed.
            bFullscreen.onClick.AddListener(() => {
                g.applyPlayerPreferredScreenResolutionToFullScreen();
                bFullscreen.gameObject.SetActive(false);
            });
            // Hidden when there is no Game, the feature is off, or the game is already fullscreen.
            if (g == null || !g.fullscreenBtnEnabled || Screen.fullScreen)
                bFullscreen.gameObject.SetActive(false);

            // Without a Game the dropdown, nickname limit, login view, slowUpdate and updateUI are
            // all skipped.
            if (g == null)
                return;

            // Populate Resolution Dropdown
            for (int i = 0; i < g.screenResolutions.Length; i++)
            {
                ResolutionD.options.Add(new Dropdown.OptionData(ResToString(g.screenResolutions[i])));
                // Leaves the dropdown on the last entry. The change listener is attached only
                // after this loop, so these assignments save no preference.
                ResolutionD.value = i;
            }

            // set Resolution Dropdown value
            ResolutionD.onValueChanged.AddListener(delegate { updateResolutionPref(); });

            // The stored index is one higher than the dropdown entry, so a stored 3 selects entry
            // 2. The listener is already attached here, so a changed value also runs
            // updateResolutionPref, which writes the same index back.
            if (g.playerPreferredScreenResolutionIndexPlusOne > 0)  // a slot other than Automatic was selected
                ResolutionD.value = g.playerPreferredScreenResolutionIndexPlusOne - 1;
            else
                Debug.LogError("OOPS! playerPreferredScreenResolutionIndexPlusOne is ZERO!");

            // add controllers to all UI Buttons
            foreach (Button btn in gameObject.GetComponentsInChildren<Button>(true))
            {
                // Includes inactive buttons, because of the true argument.
                btn.gameObject.AddComponent<PointerEventsController>();
            }

            inputField_NewNickname.GetComponent<InputField>().characterLimit = GameData.s.settings.nicknameMaxChars;


            if (phpLogin.logged == false)
                init();
            else
                showLobby();


            // slowUpdate runs immediately and then once per second.
            InvokeRepeating("slowUpdate", 0, 1);

            updateUI();
        }

        void updateResolutionPref()
        {
            // The clamp keeps the index inside the resolution list before it is stored plus one.
            // The new resolution is applied at once only in fullscreen.
            int index = Mathf.Clamp(ResolutionD.value, 0, g.screenResolutions.Length - 1);
            g.setPlayerPreferredScreenResolutionIndex(index + 1);
            if (Screen.fullScreen)
                g.applyPlayerPreferredScreenResolutionToFullScreen();
        }

        public void showdbTxt(string txt)
        {
            // Text accumulates line by line in dbText when it exists, and is always printed to the
            // console.
            if (dbText)
                dbText.text += "\n" + txt;
            print(txt);
        }
        void slowUpdate()
        {
            // Only ever shows the button; hiding is left to Start and the button's own click
            // handler.
            if (Game.s.fullscreenBtnEnabled && !Screen.fullScreen)
                bFullscreen.gameObject.SetActive(true);
        }
        
        public void userPressedEsc()
        {
            Cursor.lockState = CursorLockMode.None;
            Game.s.setCursor(true);
        }

        // lobby UI functions
        public void init()
        {
            // Puts the screen in its logged-out state: lobby panels hidden, player texts cleared,
            // and nickname editing back to the edit button.
            panel_PlayerInfo.SetActive(false);
            panel_Tabs.SetActive(false);
            panel_RoomListing.SetActive(false);
            panel_leaders.SetActive(false);
            panel_news.SetActive(false);
            panel_createRoom.SetActive(false);

            // clear all PPlayer info
            tNickname.text = "";
            tLevel.text = "";
            tRank.text = "";
            tXP.text = "";

            inputField_NewNickname.SetActive(false);
            bEditNickname.gameObject.SetActive(true);
            inputField_NewNickname.GetComponent<InputField>().text = "";

            if (phpLogin.logged == false)
            {
                tLobbyNicknames.text = "";
                if (bQuit)
                    bQuit.gameObject.SetActive(true);
            }
        }
        public void restoreCursor()
        {
            Game.s.setCursor(true);
        }
        /// <summary>
        /// The typed text goes through StringExtensions.CleanNickname. If nothing is left, the
        /// field is cleared and the previous formNickname is shown again. Otherwise the trimmed
        /// name is padded with dashes when shorter than 3 characters, for example "ab" becomes
        /// "-ab-", then saved to formNickname and the "nickname" pref. The field keeps the cleaned,
        /// untrimmed text.
        /// </summary>
        public void newNicknameFieldOnChange()
        {
            assignNickname = inputField_NewNickname.GetComponent<InputField>().text;
            assignNickname = StringExtensions.CleanNickname(assignNickname);
            if (assignNickname.Length == 0)
            {
                inputField_NewNickname.GetComponent<InputField>().text = "";
                tNickname.text = phpLogin.formNickname;
                return;
            }

            string nickname = assignNickname.Trim();
            if (nickname.Length < 3)
            {
                nickname = "-" + nickname + "-";
            }
            phpLogin.formNickname = nickname;
            PlayerPrefs.SetString("nickname", nickname);
            inputField_NewNickname.GetComponent<InputField>().text = assignNickname;
            tNickname.text = nickname;
        }
        public void submitNickname()
        {
            inputField_NewNickname.SetActive(false);
            bEditNickname.gameObject.SetActive(true);
        }
        public void showLobby()
        {
            if (phpLogin.logged)
            {
                panel_PlayerInfo.SetActive(true);
                panel_Tabs.SetActive(true);
                if (countryFlagDisplay)
                    countryFlagDisplay.SetActive(true);

                // A logged-in player with a 0- or 1-character name gets "Noob " plus a number from
                // 1 to 9998, since the integer Random.Range excludes its maximum.
                if (phpLogin.formNickname.Length <= 1)
                {
                    phpLogin.formNickname = "Noob " + Random.Range(1, 9999);
                }
            }
            else
            {
                panel_PlayerInfo.SetActive(false);
                panel_Tabs.SetActive(false);
                panel_RoomListing.SetActive(false);
                panel_leaders.SetActive(false);
                panel_news.SetActive(false);
                if (countryFlagDisplay)
                    countryFlagDisplay.SetActive(false);
            }

            // Makes the lobby button the EventSystem's current selection.
            FindObjectOfType<EventSystem>().SetSelectedGameObject(bLobby.gameObject);
            setTab("Lobby");
        }

        public void openURL(string url)
        {
            Application.OpenURL(url);
        }

        /// <summary>
        /// Defaults to highlighting bLobby, so "Lobby", "PlayAsGuest" and unknown names all mark
        /// the lobby tab.
        /// </summary>
        void setTab(string tabName)
        {
            if (btnOffSprite)
            {
                bLobby.GetComponent<Image>().sprite = btnOffSprite;
                bFind.GetComponent<Image>().sprite =
                    bLeaders.GetComponent<Image>().sprite =
                    btnOffSprite;
                if (bNews)
                    bNews.GetComponent<Image>().sprite = btnOffSprite;
            }

            MainMenu.s.setTab(tabName);

            Button btn = bLobby;
            switch (tabName)
            {
                case "Find":
                    btn = bFind;
                    break;
                case "Leaders":
                    btn = bLeaders;
                    break;
                case "News":
                    btn = bNews;
                    break;

                case "Singleplayer":
                    btn = bSingleplayer;
                    bSingleplayer.gameObject.SetActive(true);
                    bMultiplayer.gameObject.SetActive(false);
                    canvasSingleplayer.SetActive(true);
                    break;
                case "Multiplayer":
                    btn = bMultiplayer;
                    bSingleplayer.gameObject.SetActive(false);
                    bMultiplayer.gameObject.SetActive(true);
                    canvasSingleplayer.SetActive(false);


                    break;
                case "PlayAsGuest":
                    phpLogin.s.playAsGuest();
                    break;
            }

            if (btnActiveSprite)
                btn.GetComponent<Image>().sprite = btnActiveSprite;

            // set active tab text color
            foreach (Text txt in panel_Tabs.transform.GetComponentsInChildren<Text>())
            {
                txt.color = origTxtColor;
            }

            btn.transform.Find("Text").GetComponent<Text>().color = new Color(1, 1, 1);

            MainMenu.s.updateGUI();
        }

        public void createRoom(int mapIndex)
        {
            MainMenu.s.createRoom(mapIndex);
        }

        public void updateUI()
        {
            // With a Quit button present, a logged-out player sees only Quit and no player info;
            // without that button the info is filled regardless.
            if (bQuit)
            {
                if (phpLogin.logged == false)
                {
                    bQuit.gameObject.SetActive(true);
                    return;
                }
                bQuit.gameObject.SetActive(false);
            }

            panel_PlayerInfo.SetActive(true);
            tNickname.text = phpLogin.formNickname;
            // hack to not display an empty level for level 0
            string lvlTxt = phpLogin.curLevel.ToString("#,#");
            if (phpLogin.curLevel == 0)
                lvlTxt = "0";
            tLevel.text = "Level: " + lvlTxt;

            tRank.text = "Rank: " + phpLogin.curRank.Commas();

            int xpToShow = Mathf.FloorToInt(phpLogin.xp);
            string xptxt = "0";
            if (xpToShow > 0)
                xptxt = Mathf.FloorToInt(xpToShow * Game.xpCoef).Commas();
            tXP.text = "XP: " + xptxt;

            // Need is xpNeeded minus xp, so xpNeeded is treated as the total XP at which the next
            // level starts.
            int xpNeededToShow = Mathf.FloorToInt(phpLogin.xpNeeded - phpLogin.xp);
            tNeed.text = "Need: " + Mathf.FloorToInt(xpNeededToShow * Game.xpCoef).Commas();

            // show xp bar
            int levelStartXP = Game.calcXPNeededForLevel(phpLogin.curLevel);
            int lvlbasedxp = phpLogin.xp - levelStartXP;
            int lvlbasedneeded = phpLogin.xpNeeded - levelStartXP;

        if (slider_XP)
        {
            slider_XP.gameObject.SetActive(true);
            // For example, a level start of 100, xp of 150 and xpNeeded of 200 give 50/100 = 0.5.
            slider_XP.value = (float)lvlbasedxp / (float)lvlbasedneeded;
        }
        }
    }
}
