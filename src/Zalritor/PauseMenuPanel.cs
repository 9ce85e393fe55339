/*
 * Pause menu opened and closed with Escape, backquote or F1. It shows the button list and player
 * info panel and, when pauseTime is set, freezes Time.timeScale. The graphics and report panels on
 * the same object open by hiding the button list in their place. The switch-team, self-destruct
 * and lobby actions each hide the menu before calling into GameManager or the client. It also
 * saves the backwards-steering inversion to PlayerPrefs and enables Switch Team only when the
 * other team is the weaker one.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Zalritor
{
    /// <summary>
    /// Guarantees that GetComponent&lt;GraphicsPanel&gt; in Awake finds a component.
    /// </summary>
    [RequireComponent(typeof(GraphicsPanel))]
    public class PauseMenuPanel : MonoBehaviour
    {
        public static PauseMenuPanel s;

        public bool pauseTime;
        float origTimeScale = 1f;
        public GameObject btnsPanel;
        GraphicsPanel graphicsPanel;
        ReportPanel reportPanel;
        
        [Space(15)]
        public Button btnContinue;
        public Button btnGraphics;
        public Button btnSwitchTeam;
        public Button btnSelfDestruct;
        public Button btnSteeringInvert;
        public Button btnLobby;
        public Button btnReport;
        
        [Space(15)]
        [System.NonSerialized] public bool isVisible = false;
        [System.NonSerialized] public bool graphicsControlEnabled;

        [Header("Player Info Panel")]
        public GameObject playerInfoPanel;
        public Slider slider_XP;
        public Text tLevel, tNeed, tXP;

        void Awake()
        {
            s = this;
            graphicsPanel = GetComponent<GraphicsPanel>();
            reportPanel = GetComponent<ReportPanel>();
            // Whether graphics control is enabled depends on the graphics button being active at
            // Awake; GraphicsPanel.AfterStart reads this flag to decide whether to apply its
            // prefs.
            graphicsControlEnabled = btnGraphics.gameObject.activeSelf;
            // A missing key reads as 0, so steering starts uninverted.
            GameData.s.settings.invertBackwardsSteering = PlayerPrefs.GetInt("invertBackwardsSteering")>0;
            updateSteeringPrefUI();
            print("invertBackwardsSteering : " + GameData.s.settings.invertBackwardsSteering);
        }

        void Start()
        {
            // Captured once at Start; unpausing restores this value rather than whatever timeScale
            // was just before the pause.
            if (pauseTime)
                origTimeScale = Time.timeScale;

            // With graphics control disabled, the graphics button gets no listener at all.
            if (graphicsControlEnabled)
            {
                btnGraphics.onClick.AddListener(() => showGraphicsPanel(true));
                graphicsPanel.OnClose.AddListener(() => showGraphicsPanel(false));
            }

            if(btnReport)
                btnReport.onClick.AddListener(()=>showReportPanel(true));
            // Closing the report panel hides the whole menu, via showReportPanel(false).
            reportPanel.OnClose.AddListener(()=>showReportPanel(false));
            
            btnContinue.onClick.AddListener(() => setVisible(false));

            if (btnSwitchTeam)
                btnSwitchTeam.onClick.AddListener(() => switchTeam());

            if (btnSelfDestruct)
                btnSelfDestruct.onClick.AddListener(() => selfDestroy());

            if (btnSteeringInvert)
                btnSteeringInvert.onClick.AddListener(invertSteering);
            
            btnLobby.onClick.AddListener(() => gotoLobby());

            Game.s.OnTeamStatsChanged.AddListener(HandleTeamStatsChanged);
        }

        void HandleTeamStatsChanged()
        {
            if(!Game.s.hasClient) return;
            if (Game.isMultiplayer)
            {
                // Switching is allowed only when the weaker team is the other one; for example, a
                // Blue client can switch only while GetWeakerTeam returns Red.
                if (Game.s.client.teamNameEnum == TeamName.Blue)
                    btnSwitchTeam.interactable = GameManager.s.GetWeakerTeam(Game.s.client.teamNameEnum) ==
                                                 TeamName.Red;
                else
                    btnSwitchTeam.interactable = GameManager.s.GetWeakerTeam(Game.s.client.teamNameEnum) ==
                                                 TeamName.Blue;
                
                // The label is blanked while the button is not interactable.
                btnSwitchTeam.GetComponentInChildren<Text>(true).text = btnSwitchTeam.interactable ? "Switch Team" : "";
            }
        }

        void invertSteering()
        {
            var inverted = !GameData.s.settings.invertBackwardsSteering;
            GameData.s.settings.invertBackwardsSteering = inverted;
            PlayerPrefs.SetInt("invertBackwardsSteering", inverted ? 1 : 0);
            print("SET invertBackwardsSteering=" + PlayerPrefs.GetInt("invertBackwardsSteering"));
            updateSteeringPrefUI();
        }

        void updateSteeringPrefUI()
        {
            if(btnSteeringInvert)
            btnSteeringInvert.GetComponentInChildren<Text>(true).text = "Steering " + (GameData.s.settings.invertBackwardsSteering ? "Inverted" : "Normal");
        }
        
        /// <summary>
        /// Closing the graphics panel returns to the button list and keeps the menu open, unlike
        /// the report panel.
        /// </summary>
        void showGraphicsPanel(bool toggle)
        {
            btnsPanel.SetActive(!toggle);
            graphicsPanel.panel.SetActive(toggle);
        }
        
        void showReportPanel(bool toggle)
        {
            btnsPanel.SetActive(!toggle);
            reportPanel.panel.SetActive(toggle);
            if (toggle)
                reportPanel.showMainPanel();
            else
                setVisible(false);
        }

        void switchTeam()
        {
            setVisible(false);
            // Team switch and lobby both leave the room and differ only in the argument passed to
            // LeaveRoom.
            GameManager.s.LeaveRoom(true);
        }

        void selfDestroy()
        {
            setVisible(false);
            Game.s.client.selfDestroy();
        }

        void gotoLobby()
        {
            setVisible(false);
            GameManager.s.LeaveRoom(false);
        }

        /// <summary>
        /// Single point that syncs Game.pauseMenuVisible, the panels, the cursor and time scale.
        /// Hiding also closes both sub-panels, so the next open starts at the button list.
        /// </summary>
        void setVisible(bool visible)
        {
            isVisible = visible;
            Game.s.pauseMenuVisible = isVisible;
            btnsPanel.SetActive(isVisible);
            playerInfoPanel.SetActive(isVisible);
            
            if (isVisible)
            {
                if(Game.s.hasClient && Game.s.client.curEntity.gun)
                    Game.s.client.curEntity.gun.reset();
                
                updatePlayerInfoPanel();
            }
            else
            {
                //if graphics panel was open, then set it hidden
                graphicsPanel.panel.SetActive(false);
                reportPanel.panel.SetActive(false);
            }

            Game.s.setCursor(isVisible);

            if (pauseTime)
                Time.timeScale = isVisible ? 0 : origTimeScale;
        }

        /// <summary>
        /// The slider shows progress inside the current level. For example, with 150 XP, a level
        /// start of 100 and the next level at 200, it shows 50/100 = 0.5 and Need shows 50, scaled
        /// by xpCoef.
        /// </summary>
        private void updatePlayerInfoPanel()
        {
            int curXP = Game.s.client.curXP;
            int lvl = Game.calcLevel(curXP);
            int lvlXPNeeded = Game.calcXPNeededForLevel(lvl);
            int lvlNext = Game.calcXPNeededForLevel(lvl + 1);
            int xpNeeded = Mathf.FloorToInt(lvlNext - curXP);
            int lvlbasedxp = curXP - lvlXPNeeded;
            int lvlbasedneeded = lvlNext - lvlXPNeeded;

            // Level string
            string lvlTxt = lvl.ToString("#,#");
            // The "#,#" format renders zero as an empty string, hence the explicit "0".
            if (lvl == 0)
                lvlTxt = "0";
            tLevel.text = "Level: " + lvlTxt;

            // XP string
            string xptxt = "0";
            if (curXP > 0)
                xptxt = Mathf.FloorToInt(curXP * Game.xpCoef).Commas();
            tXP.text = "XP: " + xptxt;

            // Need string
            tNeed.text = "Need: " + Mathf.FloorToInt(xpNeeded * Game.xpCoef).Commas();

            // XP 
            if (slider_XP)
            {
                slider_XP.gameObject.SetActive(true);
                slider_XP.value = (float) lvlbasedxp / (float) lvlbasedneeded;
            }
        }

        // handle close onescape
        void Update()
        {
            // handle ESCAPE press
            if (   Input.GetKeyDown(KeyCode.Escape)
                || Input.GetKeyDown("`")
                || Input.GetKeyDown(KeyCode.F1)) //mac keyboards are different
                    setVisible(!isVisible);
        }
    }
}
