// Stand-in-only (no PUN counterpart): the other players of the one-process Photon server, simulated for the example and the tests.
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using UnityEngine;

public static class PhotonHost {
	// The host's part of another player's game for an object of theirs spawned here (where their game puts it).
	public static Action<GameObject> RemoteSpawned;

	// A room made by other players, listed in the lobby and joinable; its first player is the master (actor 1). Each player has
	// instantiated playerPrefab (if any) at the origin: a joiner gets these objects.
	public static Room AddRemoteRoom(string name, int maxPlayers, Hashtable roomProps, string[] lobbyProps, string playerPrefab, params (string nickname, Hashtable props)[] players) {
		if (PhotonNetwork.rooms.Exists(r => r.Name == name)) throw new ArgumentException("A room named " + name + " exists already.");
		var room = new Room(name, new RoomOptions { MaxPlayers = (byte)maxPlayers, CustomRoomProperties = roomProps, CustomRoomPropertiesForLobby = lobbyProps });
		foreach (var (nickname, props) in players) {
			var p = room.Add(new PhotonPlayer(false, nickname));
			Hashtable.Merge(p.CustomProperties, props);
			if (playerPrefab != null) room.cached.Add((p, playerPrefab, Vector3.zero, Quaternion.identity, null));
		}
		PhotonNetwork.rooms.Add(room);
		if (PhotonNetwork.connectionStateDetailed == ClientState.JoinedLobby) PhotonNetwork.Send("OnReceivedRoomListUpdate");
		return room;
	}

	// Another player joins the room this client is in.
	public static PhotonPlayer AddRemotePlayer(string nickname, Hashtable props) {
		var room = PhotonNetwork.room ?? throw new InvalidOperationException("AddRemotePlayer: this client is in no room.");
		var p = room.Add(new PhotonPlayer(false, nickname));
		Hashtable.Merge(p.CustomProperties, props);
		PhotonNetwork.Send("OnPhotonPlayerConnected", p);
		return p;
	}

	// A player leaves: a new master if it was the master (OnMasterClientSwitched), its network objects are destroyed, then OnPhotonPlayerDisconnected.
	public static void RemoveRemotePlayer(PhotonPlayer player) {
		var room = PhotonNetwork.room;
		if (room == null || player.IsLocal || !room.players.Contains(player)) throw new ArgumentException("RemoveRemotePlayer: " + player + " is not another player in this room.");
		bool wasMaster = player.IsMasterClient;
		PhotonNetwork.Remove(room, player);
		if (wasMaster) PhotonNetwork.Send("OnMasterClientSwitched", PhotonNetwork.masterClient);
		foreach (var v in Host.FindAll<PhotonView>()) if (v.root && v.ownerId == player.ID) UnityEngine.Object.Destroy(v.root);
		PhotonNetwork.Send("OnPhotonPlayerDisconnected", player);
	}

	public static void SetRemotePlayerProperties(PhotonPlayer player, Hashtable props) => player.SetCustomProperties(props);

	// An object that another player instantiated: its views are that player's (isMine false); OnPhotonInstantiate runs here.
	// The room keeps it for this client's next join, as PUN's event cache does.
	public static GameObject InstantiateRemote(PhotonPlayer owner, string prefabName, Vector3 position, Quaternion rotation, object[] data = null) {
		if (PhotonNetwork.room == null || !PhotonNetwork.room.players.Contains(owner)) throw new ArgumentException("InstantiateRemote: " + owner + " is not in this client's room.");
		PhotonNetwork.room.cached.Add((owner, prefabName, position, rotation, data));
		return PhotonNetwork.Spawn(owner, prefabName, position, rotation, data);
	}

	// An RPC from another player arrives at this view.
	public static void RemoteRPC(PhotonView view, PhotonPlayer sender, string method, params object[] args) => view.Execute(method, args, sender);

	// The owner's serialized values arrive: the view's OnPhotonSerializeView reads them.
	public static void Deliver(PhotonView view, params object[] values) =>
		view.Serialize(new PhotonStream(false, values), new PhotonMessageInfo(view.owner ?? PhotonNetwork.masterClient, PhotonNetwork.time, view));

	// What this client's view wrote last (null before its first update; none are sent while this client is alone in the room).
	public static object[] LastSerialized(PhotonView view) => view.lastWritten;

	// RPCs sent to other players, oldest first; target is a PhotonTargets or a PhotonPlayer.
	public static IReadOnlyList<(object target, int viewID, string method, object[] args)> SentRPCs => PhotonNetwork.sent;
	public static void ClearSentRPCs() => PhotonNetwork.sent.Clear();

	// The connection breaks: OnConnectionFail (or OnFailedToConnectToPhoton while connecting), then OnLeftRoom if in a room, then OnDisconnectedFromPhoton.
	public static void LoseConnection(DisconnectCause cause) {
		if (PhotonNetwork.connectionState != ConnectionState.Disconnected)
			PhotonNetwork.Drop(PhotonNetwork.connectionState == ConnectionState.Connecting ? "OnFailedToConnectToPhoton" : "OnConnectionFail", cause);
	}
}
