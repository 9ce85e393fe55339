/*
 * Per-option graphics toggles, each saved in PlayerPrefs under "GraphicsPanel.<button name>" and
 * applied to Unity quality settings, the optimizer's terrain, reflection probes, water objects and
 * the camera's LuxWater projector renderer. Awake reads the scene's tree room option. Start builds
 * one ToggleBtn per child of toggleBtnsContainer and defers applying values until Optimizer raises
 * OnOptimizerStarted. Until the player first clicks a toggle, recorded by the "UsedGraphicsPanel"
 * pref, every option reads as on; after that the stored values are used.
 */
using System;
using System.Collections.Generic;
using LuxWater;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Zalritor
{
    public class GraphicsPanel : MonoBehaviour {
        public static GraphicsPanel s;
        [NonSerialized] public UnityEvent OnClose = new UnityEvent();
        public List<ToggleBtn> toggleBtns = new List<ToggleBtn>();
        public GameObject panel;
        public Transform toggleBtnsContainer;
        public Button btnContinue;
        [NonSerialized] public bool clientHasUsedGraphicsPanel;
        string roomOptionTreesEnabled;
        string sceneName;
        Optimizer optimizer;
        ReflectionProbe[] refProbes;

        /// <summary>
        /// State lives in PlayerPrefs, not in the struct: GetPref reads the pref rather than _isOn,
        /// so the copies in toggleBtns and in each click closure stay consistent.
        /// </summary>
        public struct ToggleBtn
        {
            public Button btn;
            public string name;
            bool _isOn;
            public bool isOn
            {
                get => _isOn;
                set
                {
                    _isOn = value;
                    PlayerPrefs.SetInt("GraphicsPanel." + name, _isOn ? 1 : 0);
                    btn.transform.Find("Val").GetComponent<Text>().text = _isOn ? "ON" : "OFF";
                }
            }
        }

        void Awake()
        {
            s = this;
            sceneName = SceneManager.GetActiveScene().name;
            // Without a trees option the value is forced to "true", so SetPref's hidden-button
            // branch always draws trees; with the option but no saved pref, GetString returns "",
            // which SetPref also treats as on.
            if (GameData.s.getMapInfo(sceneName).hasTreesOption)
                roomOptionTreesEnabled = PlayerPrefs.GetString("RoomOption-TreesEnabled-" + sceneName);
            else roomOptionTreesEnabled = "true";
            btnContinue.onClick.AddListener(() => OnClose.Invoke());
        }

        void Start()
        {
            optimizer = Optimizer.s;
            refProbes = FindObjectsOfType<ReflectionProbe>();

            // Restored before AfterStart runs, so returning players get their stored values
            // instead of all-on.
            if (PlayerPrefs.GetInt("UsedGraphicsPanel") == 1)
                DoClientUsedGraphicsPanel();

            foreach (Transform tr in toggleBtnsContainer)
            {
                var toggleBtn = new ToggleBtn();
                toggleBtn.btn = tr.GetComponent<Button>();
                toggleBtn.name = toggleBtn.btn.name;
                // A fresh toggleBtn is declared each iteration, so each closure captures its own
                // button name.
                toggleBtn.btn.onClick.AddListener(() => TogglePref(toggleBtn));
                toggleBtns.Add(toggleBtn);
            }

            //set prefs after optimizer has run over all
            //if this clashes with optimizer, you should test all devices and see where which prefs are getting applied
            optimizer.OnOptimizerStarted.AddListener(AfterStart);
        }

        /// <summary>
        /// Runs only when the pause menu's graphics button is active; otherwise nothing is applied
        /// and the optimizer's own choices stand.
        /// </summary>
        void AfterStart()
        {
            //if graphics are allowed to change, and user hasnt used graphics panel before, then set graphics to optimized
            if (PauseMenuPanel.s.graphicsControlEnabled)
            {
                //set on or off as optimized by optimizer
                foreach (ToggleBtn toggleBtn in toggleBtns)
                    SetPref(toggleBtn, clientHasUsedGraphicsPanel ? GetPref(toggleBtn) : true);
            }
        }

        void DoClientUsedGraphicsPanel()
        {
            clientHasUsedGraphicsPanel = true;
            PlayerPrefs.SetInt("UsedGraphicsPanel", 1);
        }

        void TogglePref(ToggleBtn toggleBtn)
        {
            // Reads before the first-use flag is set. On a first click GetPref returns true, so
            // the option turns off and 0 is saved; once the flag is set, later reads return that
            // 0.
            SetPref(toggleBtn, !GetPref(toggleBtn));
            if (!clientHasUsedGraphicsPanel)
                DoClientUsedGraphicsPanel();
        }

        void SetPref(ToggleBtn toggleBtn, bool toggle)
        {
            toggleBtn.isOn = toggle;
            switch (toggleBtn.name)
            {
                case "Shadows":
                    // Shadows on uses the distance at index 5 and quality level 5. Shadows off
                    // only cuts the distance to 1 and leaves the quality level unchanged. The level
                    // comes first: setting it resets the shadow distance.
                    if (toggle)
                        QualitySettings.SetQualityLevel(5);
                    QualitySettings.shadowDistance = toggle ? Optimizer.s.shadowDistances[5] : 1;
                    break;
                case "Trees":
                    // A visible Trees button applies the player's choice. Otherwise the room
                    // option decides: "true" or empty turns trees on, "false" turns them off, and
                    // any other value falls back to toggle.
                    if (optimizer.t)
                        if (toggleBtn.btn.gameObject.activeInHierarchy)
                            optimizer.t.drawTreesAndFoliage = toggle;
                        else
                        {
                            if (roomOptionTreesEnabled == "true" || roomOptionTreesEnabled.Length == 0)
                                optimizer.t.drawTreesAndFoliage = true;
                            else if (roomOptionTreesEnabled == "false")
                                optimizer.t.drawTreesAndFoliage = false;
                            else
                                optimizer.t.drawTreesAndFoliage = toggle;
                        }
                    break;
                case "Details":
                    // Details are either at the optimizer's maximum density or fully off.
                    if (optimizer.t)
                        optimizer.t.detailObjectDensity = toggle
                            ? optimizer.maxDetailObjectDensity: 0;
                    break;
                case "Reflections":
                    optimizer.enableRefProbes(toggle);
                    break;
                // Swaps the advanced and simple water objects, so when both exist exactly one is
                // active.
                case "HD Water":
                    if (optimizer.advancedWater)
                        optimizer.advancedWater.SetActive(toggle);
                    if (optimizer.simpleWater)
                        optimizer.simpleWater.SetActive(!toggle);
                    break;
                case "Ripples":
                    if (GameManager.s.cam.GetComponent<LuxWater_ProjectorRenderer>())
                        GameManager.s.cam.GetComponent<LuxWater_ProjectorRenderer>().enabled = toggle;
                    break;
            }
        }

        /// <summary>
        /// Returns true for every option until the panel has been used; after that only a stored 1
        /// is on, and a pref never saved reads as 0, so off.
        /// </summary>
        public bool GetPref(ToggleBtn toggleBtn)
        {
            return !clientHasUsedGraphicsPanel || PlayerPrefs.GetInt("GraphicsPanel." + toggleBtn.name) == 1;
        }
        
        /// <summary>
        /// Same rule as the ToggleBtn overload, for callers that know only the option name.
        /// </summary>
        public bool GetPref(string prefName)
        {
            return !clientHasUsedGraphicsPanel || PlayerPrefs.GetInt("GraphicsPanel." + prefName) == 1;
        }
    }
}
