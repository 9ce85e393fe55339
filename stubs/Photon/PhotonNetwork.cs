// Stand-in for PUN classic's PhotonNetwork: one process is both the Photon server (rooms in a list) and this client; server replies come on the next frame, a leave ends at once.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class PhotonNetwork {
	public static ServerSettings PhotonServerSettings { get; private set; } = new ServerSettings();
	public static HashSet<GameObject> SendMonoMessageTargets;
	/// <summary>
	/// Only stored: nothing here reads it, whereas PUN sends its outgoing messages this many times
	/// per second.
	/// </summary>
	public static int sendRate { get; set; } = 20;
	public static int sendRateOnSerialize { get; set; } = 10;

	internal static int users, sceneViews;
	static ClientState state = ClientState.PeerCreated;
	static Room current;
	static PhotonPlayer local = new PhotonPlayer(true, "");
	internal static readonly List<Room> rooms = new List<Room>();
	internal static readonly List<(object target, int viewID, string method, object[] args)> sent = new List<(object, int, string, object[])>();
	static readonly List<(int frame, Action act)> queue = new List<(int, Action)>();
	static PhotonHandler handler;
	static double nextSerialize;

	static PhotonNetwork() { Host.OnReset += Reset; }
	static void Reset() {
		PhotonServerSettings = new ServerSettings();
		SendMonoMessageTargets = null;
		sendRate = 20; sendRateOnSerialize = 10;
		users = sceneViews = 0;
		state = ClientState.PeerCreated;
		current = null;
		local = new PhotonPlayer(true, "");
		rooms.Clear(); sent.Clear(); queue.Clear();
		handler = null;
		nextSerialize = 0;
	}

	// ---- state

	public static ClientState connectionStateDetailed => state;
	public static ConnectionState connectionState =>
		state == ClientState.PeerCreated || state == ClientState.Disconnected ? ConnectionState.Disconnected
		: state == ClientState.ConnectingToMasterserver ? ConnectionState.Connecting
		: state == ClientState.Disconnecting ? ConnectionState.Disconnecting : ConnectionState.Connected;
	public static bool connected => connectionState == ConnectionState.Connected;
	public static bool connectedAndReady => state == ClientState.JoinedLobby || state == ClientState.Joined;
	public static bool inRoom => state == ClientState.Joined;
	public static Room room => current;
	public static PhotonPlayer player => local;
	public static string playerName { get => local.NickName; set => local.NickName = value; }
	public static PhotonPlayer[] playerList => current == null ? new PhotonPlayer[0] : current.players.ToArray();
	public static PhotonPlayer[] otherPlayers => playerList.Where(p => p != local).ToArray();
	public static PhotonPlayer masterClient => current?.Find(current.masterId);
	public static bool isMasterClient => current != null && current.masterId == local.ID;
	// The server clock: the simulated real time, in whole milliseconds.
	public static int ServerTimestamp => (int)Math.Round(UnityEngine.Time.realD * 1000);
	public static double time => ServerTimestamp / 1000.0;

	// ---- connecting (PUN with autoJoinLobby: the default lobby is joined once connected)

	public static bool ConnectUsingSettings(string gameVersion) {
		if (connectionState != ConnectionState.Disconnected) {
			Debug.LogWarning("ConnectUsingSettings() failed. Can only connect while in state 'Disconnected'. Current state: " + state);
			return false;
		}
		// gameVersion and the server settings are ignored, and the connection always succeeds on
		// the next frame; in PUN the version keeps players of different versions apart, and
		// connecting can fail.
		state = ClientState.ConnectingToMasterserver;
		Later(() => {
			state = ClientState.JoinedLobby;
			Send("OnConnectedToMaster");
			Send("OnJoinedLobby");
			Send("OnReceivedRoomListUpdate");
		});
		return true;
	}

	public static void Disconnect() {
		if (connectionState == ConnectionState.Disconnected) {
			Debug.LogWarning("Can't execute Disconnect() while not connected. Nothing changed. State: " + state);
			return;
		}
		queue.Clear();
		state = ClientState.Disconnecting;
		Later(() => Drop(null, default));
	}

	// The connection ends: fail is OnConnectionFail or OnFailedToConnectToPhoton (or null), then OnLeftRoom if in a room, then OnDisconnectedFromPhoton.
	internal static void Drop(string fail, DisconnectCause cause) {
		queue.Clear();
		if (fail != null) Send(fail, cause);
		LeftRoom();
		state = ClientState.Disconnected;
		Send("OnDisconnectedFromPhoton");
	}

	// ---- rooms

	public static RoomInfo[] GetRoomList() =>
		state == ClientState.JoinedLobby ? rooms.Where(r => r.IsVisible).Select(r => r.Listing()).ToArray() : new RoomInfo[0];

	/// <summary>
	/// typedLobby is ignored and every room goes into the one list, while PUN keeps rooms per
	/// lobby.
	/// </summary>
	public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby) {
		if (!InLobby("CreateRoom")) return false;
		var o = roomOptions ?? new RoomOptions();
		state = ClientState.Joining;
		Later(() => {
			if (rooms.Any(r => r.Name == roomName)) { JoinFailed("OnPhotonCreateRoomFailed", 32766, "A game with the specified id already exist."); return; }
			var r = new Room(roomName, o);
			rooms.Add(r);
			Enter(r);
			Send("OnCreatedRoom");
			Send("OnJoinedRoom");
		});
		return true;
	}

	public static bool JoinRoom(string roomName) {
		if (!InLobby("JoinRoom")) return false;
		state = ClientState.Joining;
		Later(() => {
			var r = rooms.Find(x => x.Name == roomName);
			if (r == null) JoinFailed("OnPhotonJoinRoomFailed", 32758, "Game does not exist");
			else if (!r.IsOpen) JoinFailed("OnPhotonJoinRoomFailed", 32764, "Game closed");
			else if (r.MaxPlayers > 0 && r.PlayerCount >= r.MaxPlayers) JoinFailed("OnPhotonJoinRoomFailed", 32765, "Game full");
			else {
				Enter(r);
				Send("OnJoinedRoom");
				// The room's cached instantiations follow, as PUN hands a joiner the other players' objects.
				foreach (var c in r.cached.ToList()) Spawn(c.owner, c.prefab, c.position, c.rotation, c.data);
			}
		});
		return true;
	}

	public static bool LeaveRoom() {
		if (current == null) {
			Debug.LogWarning("PhotonNetwork.LeaveRoom() failed to leave room because this client is not in a room. State: " + state);
			return false;
		}
		// The leave completes within this call, callbacks included; in PUN the client returns to
		// the master server over later frames and these callbacks come then.
		LeftRoom();
		state = ClientState.JoinedLobby;
		Send("OnJoinedLobby");
		Send("OnReceivedRoomListUpdate");
		return true;
	}

	static bool InLobby(string what) {
		if (state == ClientState.JoinedLobby) return true;
		Debug.LogError(what + " failed. Client is on " + state + " (must be in the lobby on the Master Server for matchmaking).");
		return false;
	}
	static void JoinFailed(string callback, short code, string message) {
		state = ClientState.JoinedLobby;
		Send(callback, new object[] { code, message });
	}
	static void Enter(Room r) {
		r.Add(local);
		current = r;
		state = ClientState.Joined;
	}
	// This client leaves its room: the room goes when nobody is left, and every network-instantiated object here is destroyed, as PUN's cleanup does.
	static void LeftRoom() {
		if (current == null) return;
		Remove(current, local);
		current = null;
		local.ID = -1;
		foreach (PhotonView v in Engine.Find(typeof(PhotonView), true).ToList()) if (v.root) UnityEngine.Object.Destroy(v.root);
		Send("OnLeftRoom");
	}
	internal static void Remove(Room r, PhotonPlayer p) {
		r.players.Remove(p);
		r.cached.RemoveAll(c => c.owner == p);
		if (r.PlayerCount == 0) rooms.Remove(r);
		else if (r.masterId == p.ID) r.masterId = r.players.Min(x => x.ID);
	}

	// ---- objects

	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data = null) {
		if (current == null) {
			Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Client should be in a room. Current connectionStateDetailed: " + state);
			return null;
		}
		// group is ignored here; in PUN it is the interest group that the object's updates go to.
		return Spawn(local, prefabName, position, rotation, data);
	}

	// The clone's views get their ids, owner and data before Awake; OnPhotonInstantiate follows.
	internal static GameObject Spawn(PhotonPlayer owner, string prefabName, Vector3 position, Quaternion rotation, object[] data) {
		var prefab = Host.GetPrefab(prefabName);
		if (prefab == null || prefab.GetComponentInChildren<PhotonView>(true) == null) {
			Debug.LogError("Failed to Instantiate prefab: " + prefabName + (prefab == null ? ". Verify the Prefab is in a Resources folder." : ". Prefab must have a PhotonView component."));
			return null;
		}
		GameObject go;
		Engine.BeginDefer();
		try {
			go = UnityEngine.Object.Instantiate(prefab, position, rotation);
			foreach (var v in go.GetComponentsInChildren<PhotonView>(true)) {
				current.lastViewSub.TryGetValue(owner.ID, out int n);
				current.lastViewSub[owner.ID] = ++n;
				v.viewID = owner.ID * 1000 + n;
				v.ownerId = owner.ID;
				v.instantiationData = data;
				v.root = go;
			}
		} finally { Engine.EndDefer(); }
		go.SendMessage("OnPhotonInstantiate", new PhotonMessageInfo(owner, time, go.GetPhotonView()), SendMessageOptions.DontRequireReceiver);
		if (!owner.IsLocal) PhotonHost.RemoteSpawned?.Invoke(go);
		return go;
	}

	// ---- the per-frame part (PUN's handler)

	// PUN's callbacks go by name to SendMonoMessageTargets, or when it is null to every active object with a MonoBehaviour.
	internal static void Send(string method, object arg = null) {
		var targets = SendMonoMessageTargets != null ? SendMonoMessageTargets.ToArray()
			: Engine.Find(typeof(UnityEngine.MonoBehaviour), false).Select(c => ((Component)c).gameObject).Distinct().ToArray();
		foreach (var g in targets) if (g) g.SendMessage(method, arg, SendMessageOptions.DontRequireReceiver);
	}

	static void Later(Action act) {
		if (!handler) {
			var g = new GameObject("PhotonMono");
			handler = g.AddComponent<PhotonHandler>();
			UnityEngine.Object.DontDestroyOnLoad(g);
		}
		queue.Add((UnityEngine.Time.frameCount, act));
	}

	// Replies queued in an earlier frame, then OnPhotonSerializeView of this client's views every 1/sendRateOnSerialize s,
	// only while another player is in the room (PUN sends no updates to nobody).
	internal static void Tick() {
		var due = queue.FindAll(q => q.frame < UnityEngine.Time.frameCount);
		queue.RemoveAll(q => q.frame < UnityEngine.Time.frameCount);
		foreach (var q in due) q.act();
		if (current == null || current.PlayerCount < 2 || UnityEngine.Time.realD < nextSerialize - 1e-9) return;
		nextSerialize = UnityEngine.Time.realD + 1.0 / Math.Max(1, sendRateOnSerialize);
		foreach (PhotonView v in Engine.Find(typeof(PhotonView), false).ToList())
			if (v.viewID != 0 && v.isMine) {
				var s = new PhotonStream(true, null);
				v.Serialize(s, new PhotonMessageInfo(local, time, v));
				// The written values are only kept in lastWritten for PhotonHost to read and reach
				// no other client, unlike PUN, which sends them to the other players.
				if (s.Count > 0) v.lastWritten = s.ToArray();
			}
	}
}

internal class PhotonHandler : UnityEngine.MonoBehaviour {
	void Update() => PhotonNetwork.Tick();
}
