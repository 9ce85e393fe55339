using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Backend;
using Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zalritor;

// The engine stand-in is one static world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests {
	// Each test starts from a clean engine, the game's statics as they were at load, a new backend and the
	// example's scenes, as the start does.
	public abstract class GameTest : IDisposable {
		static readonly List<(FieldInfo field, object value, object[] items)> statics = typeof(Zalritor.Game).Assembly.GetTypes()
			.Where(t => !t.ContainsGenericParameters)
			.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			.Where(f => !f.IsLiteral && !f.IsInitOnly)
			.Select(f => { object v = f.GetValue(null); return (f, v, v is IEnumerable e && !(v is string) ? e.Cast<object>().ToArray() : null); })
			.ToList();

		protected readonly BackendServer backend;

		protected GameTest() {
			Host.Reset();
			foreach (var (field, value, items) in statics) {
				field.SetValue(null, value);
				if (value is IList list) { list.Clear(); foreach (object o in items) list.Add(o); }
				if (value is IDictionary dict) { dict.Clear(); foreach (DictionaryEntry d in items) dict.Add(d.Key, d.Value); }
				value?.GetType().GetMethod("RemoveAllListeners")?.Invoke(value, null);
			}
			backend = BackendServer.Start();
			Scenes.RegisterAll(backend.Host);
		}

		// The lobby, loaded until Photon is connected.
		protected static void Lobby() {
			Host.LoadScene("Lobby");
			Assert.True(Host.RunUntil(() => PhotonNetwork.connected, 300));
			Host.Run(2);
		}

		// The login panel's fields filled in.
		protected static void Fill(string login, string pass) {
			UIHost.Type("LoginField", login);
			UIHost.Type("PasswordField", pass);
			Host.Step();
		}

		// From the lobby into the map as Ann (xp 1000) or as a guest: a new room on the map (or the listed room of that name),
		// the garage's Play, the team where the map offers a choice (null: none, as in a race or a room of others), until the
		// client is there. A round lasts roundSecs.
		protected Player Join(string map, string team = "Red", bool guest = false, string room = null, float roundSecs = 300) {
			if (!guest) backend.AddAccount("ann", "secret", "Ann", 1000);
			Lobby();
			GameData.s.settings.totalTimePerRound = roundSecs;
			if (guest) {
				UIHost.Click("PlayAsGuest");
			} else {
				Fill("ann", "secret");
				UIHost.Click("Login");
			}
			Assert.True(Host.RunUntil(() => GameObject.Find("RoomBtn(Clone)"), 300));
			Program.Command("click " + (room ?? "RoomBtn(Clone)"));
			if (room == null) Assert.True(UIHost.Click("Map_" + map));
			Assert.True(Host.RunUntil(() => UIHost.Click("Play"), 10));
			if (team != null) {
				Assert.True(Host.RunUntil(() => CanvasGame.s && CanvasGame.s.panelChooseTeam.activeSelf, 300));
				Assert.True(UIHost.Click(team));
			}
			Assert.True(Host.RunUntil(() => Game.s.hasClient, 60));
			return Game.s.client;
		}

		// Another player joins the room with the properties GameManager.startClient writes, and spawns its car.
		protected static Player Remote(string nickname, string team = "blue", int xp = 0) => Scenes.RemotePlayer(nickname, team, xp);

		// An RPC from another player's view, as that player's game sends it.
		protected static void From(Player p, string method, params object[] args) =>
			PhotonHost.RemoteRPC(p.netPlayer.photonView, p.netPlayer.photonView.owner, method, args);

		// The requests the game sent to a backend file.
		protected Request[] Posted(string file) => backend.Requests.Where(r => r.File == file).ToArray();

		public void Dispose() {
			backend.Dispose();
		}
	}
}
