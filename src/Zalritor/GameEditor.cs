/*
 * Debug hotkeys and test tweaks that work only in the editor or in builds whose product name
 * contains "TEST". Awake registers the singleton and disables the component elsewhere, and Update
 * checks the same condition again. Each frame it first applies the continuous settings: infinite
 * turbo, artificial lag and the target frame rate. Then, unless chat has focus, it reads key
 * presses with modifiers and acts on the client's current entity, the bots, the round and the
 * admin console.
 */
using UnityEngine;

namespace Zalritor {

public class GameEditor : MonoBehaviour
{
    // singleton
    static public GameEditor s;

    // serialized fields
    public int editorTestMapID = 0;
    [Tooltip("Shift-T")] public bool infiniTurbo;
    public bool debugGuns;
    public bool dbResultsScreen;
    public int targetFPS;
    public int forceLag;

    // fields
    BotManager botManager;
    bool botsEnabled = true;
    bool maxUpgrades;
    /// <summary>
    /// Holds the burn rate saved when Shift-T turns infinite turbo on, and restores it when turned
    /// off; if infiniTurbo starts true from the inspector, turning it off restores this default of
    /// 1.
    /// </summary>
    float turboBurnRate = 1; // the car's burn rate before infinite turbo

    // [System.NonSerialized] fields
    [System.NonSerialized] public bool disableBotShooting;
    [System.NonSerialized] public bool pretendSlowFPS;

    // ================================= MonoBehaviour ==================================

    void Awake()
    {
        s = this;

        // A disabled MonoBehaviour gets no Update calls, so outside the editor a build named
        // "Game" loses every hotkey while "Game TEST" keeps them.
        if(Application.isEditor == false && Application.productName.Contains("TEST") == false)
            enabled = false;
    }

    void Start()
    {
        botManager = FindObjectOfType<BotManager>();
    }

    void Update()
    {
        // Repeats the Awake check so the hotkeys stay off even if the component is enabled again
        // later.
        if(Application.isEditor == false && Application.productName.Contains("TEST") == false)
            return;

        // Written every frame, so the rate stays zero even if something else changes it while the
        // flag is on.
        if(infiniTurbo)
            Game.s.client.curEntity.turboJuiceBurnRate = 0;

        // simulate slow FPS
        if(forceLag > 0) {
            db.benchStart();
            // Wasted work that grows linearly with forceLag; the square roots are discarded.
            for(int i=0; i<forceLag; i++)
                Mathf.Sqrt(i);
            db.benchStop();
        }

        // Zero leaves the frame rate untouched, and the property is written only when it differs.
        if(targetFPS > 0 && Application.targetFrameRate != targetFPS)
            Application.targetFrameRate = targetFPS;

        // Returning here keeps keys typed into chat from firing any hotkey below.
        if(Game.s.isChatFocused)
            return;

        bool shiftHeld = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
        bool altHeld   = Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt);
        bool anyModifierHeld = shiftHeld || altHeld;

        if (Input.GetKeyDown(KeyCode.K) && anyModifierHeld)
        {
            Game.s.client.curEntity.addHealth(-100, PlayerEntity.InjuryCause.None);
        }

        if (Input.GetKeyDown(KeyCode.L) && anyModifierHeld)
        {
            Game.s.client.curEntity.rb.isKinematic = !Game.s.client.curEntity.rb.isKinematic;
        }

        // Unlike K, this needs Alt specifically, since Shift does not count.
        if (Input.GetKeyDown(KeyCode.H) && altHeld)
        {
            Game.s.client.curEntity.addHealth(-25, PlayerEntity.InjuryCause.None);
        }

        if (Input.GetKeyDown(KeyCode.I) && anyModifierHeld)
        {
            print("GameEditor: Invincible Client");
            Game.s.client.curEntity.armorCoef = 0;
        }

        if (Input.GetKeyDown(KeyCode.B) && anyModifierHeld)
        {
            botsEnabled = !botsEnabled;
            print("GameEditor: botsEnabled=" + botsEnabled);

            foreach(var bot in botManager.bots)
                bot.curEntity.gameObject.SetActive(botsEnabled);

            BotManager.s.isActive = botsEnabled;
        }

        if (Input.GetKeyDown(KeyCode.F) && shiftHeld)
        {
            pretendSlowFPS = !pretendSlowFPS;
            print("pretendSlowFPS: " + pretendSlowFPS);
        }

        // No modifier is checked, so any X press outside chat flips this flag.
        if (Input.GetKeyDown(KeyCode.X))
        {
            disableBotShooting = !disableBotShooting;
            print("disableBotShooting: " + disableBotShooting);
        }

        if (Input.GetKeyDown(KeyCode.Q) && anyModifierHeld)
        {
            print("GameEditor: Force End-Round");
            Game.s.curTimeLeft = 0;
            Game.s.endRound();
            Game.s.gameManager.masterClientIsReady = false;
        }

        if(Input.GetKeyDown(KeyCode.G) && anyModifierHeld) {
            // Grabs the enemy flag: an enemy team named "blue" gives flagBlue, and any other name
            // gives flagRed.
            Game.s.client.curEntity.grabFlag( Game.s.client.enemyTeamName == "blue" ? FlagManager.s.flagBlue : FlagManager.s.flagRed );
        }

        if (Input.GetKeyDown(KeyCode.T) && shiftHeld)
        {
            infiniTurbo = !infiniTurbo;
            if (infiniTurbo)
                turboBurnRate = Game.s.client.curEntity.turboJuiceBurnRate;
            else
                Game.s.client.curEntity.turboJuiceBurnRate = turboBurnRate;
        }

        if (Input.GetKeyDown(KeyCode.M) && shiftHeld)
        {
            // maxUpgrades is never reset, so only the first Shift-M assigns upgrades.
            if (!maxUpgrades)
            {
                maxUpgrades = true;
                var lvl = GameData.s.settings.maxUpgradeLevelPerStat;
                // Seven entries, each set to the per-stat maximum level from the game settings.
                Game.s.client.curEntity.assignUpgrades(new int[] { lvl, lvl, lvl, lvl, lvl, lvl, lvl });
                print("EDITOR: Maximized Upgrades");
            }
        }

        if (Input.GetKeyDown(KeyCode.C) && anyModifierHeld)
        {
            print("GameEditor: Toggle Console");
            Admin.s.toggleConsole();
        }

        // Ctrl+Shift+C also meets the C-with-modifier check above, so in the same frame the
        // console is toggled and then cleared.
        if (Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown(KeyCode.C) && shiftHeld)
        {
            print("GameEditor: Toggle Console");
            Admin.s.clearConsole();
        }

    }

}


}
