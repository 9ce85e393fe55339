using System;
using Backend;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace Example {
	// The start: the engine's part. It starts the backend stand-in, registers the scenes, loads "Lobby" (or the
	// scene named as an argument) and runs frames, reading typed commands from standard input.
	public static class Program {
		static BackendServer server; // for the "version" command

		public static int Main(string[] args) {
			using BackendServer backend = server = BackendServer.Start();
			Console.WriteLine("backend: " + backend.Host);
			// A chat moderator who last logged in 5 hours ago (level 5): the daily XP offer is due for "racer".
			backend.AddAccount("racer", "racer1", "Racer", 2500).LastLogin = DateTime.UtcNow.AddHours(-5);
			backend.Moderators.Add("racer");
			Scenes.RegisterAll(backend.Host);
			Host.SetMouse(Screen.width / 2f, Screen.height / 2f);
			Host.LoadScene(Options(args));
			Host.Step();
			string line;
			while ((line = Console.ReadLine()) != null) {
				if (!Command(line.Trim())) {
					break;
				}
			}
			return 0;
		}

		// The start's arguments: "TEST" makes a TEST build (its product name holds "TEST", so the developer hotkeys act);
		// "PACED" runs frames at the game's pace by the wall clock (Application.targetFrameRate a second); another names the
		// scene to start in, else the Lobby.
		public static string Options(string[] args) {
			if (Array.IndexOf(args, "TEST") >= 0) {
				Host.ProductName += " TEST";
			}
			Host.Paced = Array.IndexOf(args, "PACED") >= 0;
			return Array.Find(args, a => a != "TEST" && a != "PACED") ?? "Lobby";
		}

		// One typed command; false to stop.
		public static bool Command(string line) {
			string[] w = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0) {
				return true;
			}
			switch (w[0]) {
			case "run": Host.Run(w.Length > 1 ? int.Parse(w[1]) : 1); break;
			case "key": Host.Press(w[1]); Host.Step(); break;
			case "hold": Host.Hold(w[1]); Host.Step(); break;
			case "release": Host.Release(w[1]); Host.Step(); break;
			case "scroll": Host.Scroll(float.Parse(w[1])); Host.Step(); break;
			case "mouse":
				string[] m = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
				if (m.Length > 3) {
					Host.Click(float.Parse(m[1]), float.Parse(m[2]), int.Parse(m[3]));
				} else {
					Host.SetMouse(float.Parse(m[1]), float.Parse(m[2]));
				}
				Host.Step();
				break;
			case "click":
				if (!UIHost.Click(line.Substring(6).Trim()) && !ClickLabel(line.Substring(6).Trim())) {
					Console.WriteLine("no button: " + line.Substring(6).Trim());
				}
				Host.Step();
				break;
			case "hover":
				UIHost.Hover(GameObject.Find(w[1]));
				Host.Step();
				Console.WriteLine("cursor: " + (Host.CursorTexture ? Host.CursorTexture.name : "default"));
				break;
			case "room":
				string[] r = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
				Scenes.RemoteRoom(r[1], r[2], r[3..]);
				Host.Step();
				break;
			case "join":
				if (PhotonNetwork.inRoom) {
					Scenes.RemotePlayer(w[1], w.Length > 2 ? w[2] : "blue");
				} else {
					Console.WriteLine("not in a room");
				}
				Host.Step();
				break;
			case "leave":
				PhotonPlayer left = Array.Find(PhotonNetwork.otherPlayers, p => p.NickName == w[1]);
				if (left != null) {
					PhotonHost.RemoveRemotePlayer(left);
				} else {
					Console.WriteLine("no player: " + w[1]);
				}
				Host.Step();
				break;
			case "load": Host.LoadScene(w[1]); Host.Step(); break;
			case "type":
				if (!UIHost.Type(w[1], w.Length > 2 ? w[2] : "")) {
					Console.WriteLine("no input field: " + w[1]);
				}
				Host.Step();
				break;
			case "gui": GUI.Click(w[1], w.Length > 2 ? int.Parse(w[2]) : 0); Host.Step(); break;
			case "version": // the backend's latest version and download page, told to the next Lobby loaded
				server.LatestVersion = int.Parse(w[1]);
				server.FullGameURL = w.Length > 2 ? w[2] : null;
				break;
			case "show":
				Console.WriteLine("scene: " + SceneManager.GetActiveScene().name);
				foreach (string t in UIHost.Texts()) {
					if (t.Length > 0) {
						Console.WriteLine("  | " + t.Replace("\n", " / "));
					}
				}
				foreach (TextMesh t in Host.FindAll<TextMesh>()) {
					if (t.gameObject.activeInHierarchy && t.text.Length > 0) {
						Console.WriteLine("  3D " + t.text.Replace("\n", " / "));
					}
				}
				break;
			case "quit": return false;
			default: Console.WriteLine("unknown command: " + line); break;
			}
			return true;
		}

		// A click on the first active Button whose label (a Text under it) reads so, such as a listed room's.
		static bool ClickLabel(string label) {
			foreach (Button b in Host.FindAll<Button>()) {
				if (b.isActiveAndEnabled && Array.Exists(b.GetComponentsInChildren<Text>(), t => t.text == label)) {
					b.OnPointerClick(new PointerEventData(EventSystem.current));
					return true;
				}
			}
			return false;
		}
	}
}
