// Stand-in for PUN classic's RoomOptions, RoomInfo, Room and PhotonPlayer: rooms and players of the in-process Photon server.
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;

public class RoomOptions {
	public Hashtable CustomRoomProperties;
	public string[] CustomRoomPropertiesForLobby;
	public byte MaxPlayers; // 0: no limit
	public bool IsVisible = true, IsOpen = true;
}

// A room as the lobby lists it; Room is the one this client is in.
public class RoomInfo {
	internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
	public string Name { get; internal set; }
	public string name => Name;
	public int PlayerCount => players.Count;
	public byte MaxPlayers { get; internal set; }
	public bool IsOpen { get; internal set; }
	public bool IsVisible { get; internal set; }
	public Hashtable CustomProperties { get; internal set; } = new Hashtable();
	public override string ToString() => "Room: '" + Name + "' " + (IsVisible ? "visible" : "hidden") + "," + (IsOpen ? "open" : "closed") + " " + PlayerCount + "/" + MaxPlayers + " players.";
}

public class Room : RoomInfo {
	internal string[] lobbyProps;
	internal int masterId, nextActor = 1;
	internal readonly Dictionary<int, int> lastViewSub = new Dictionary<int, int>(); // per actor, for view ids actor*1000+n
	// PUN's event cache: what the other players instantiated, handed to this client when it joins.
	internal readonly List<(PhotonPlayer owner, string prefab, UnityEngine.Vector3 position, UnityEngine.Quaternion rotation, object[] data)> cached =
		new List<(PhotonPlayer, string, UnityEngine.Vector3, UnityEngine.Quaternion, object[])>();

	internal Room(string roomName, RoomOptions o) {
		Name = roomName; MaxPlayers = o.MaxPlayers; IsOpen = o.IsOpen; IsVisible = o.IsVisible;
		lobbyProps = o.CustomRoomPropertiesForLobby ?? new string[0];
		Hashtable.Merge(CustomProperties, o.CustomRoomProperties);
	}

	public void SetCustomProperties(Hashtable propertiesToSet) =>
		PhotonNetwork.Send("OnPhotonCustomRoomPropertiesChanged", Hashtable.Merge(CustomProperties, propertiesToSet));

	internal PhotonPlayer Find(int id) => players.FirstOrDefault(p => p.ID == id);
	internal PhotonPlayer Add(PhotonPlayer p) {
		p.ID = nextActor++;
		players.Add(p);
		if (Find(masterId) == null) masterId = p.ID;
		return p;
	}
	// What GetRoomList shows: only the custom properties named for the lobby.
	internal RoomInfo Listing() {
		var r = new RoomInfo { Name = Name, MaxPlayers = MaxPlayers, IsOpen = IsOpen, IsVisible = IsVisible };
		r.players.AddRange(players);
		foreach (var k in lobbyProps) if (CustomProperties.ContainsKey(k)) r.CustomProperties[k] = CustomProperties[k];
		return r;
	}
}

public class PhotonPlayer {
	public readonly bool IsLocal;
	public int ID { get; internal set; } = -1;
	public string NickName { get; set; }
	public string UserId { get; }
	public Hashtable CustomProperties { get; } = new Hashtable();
	public Hashtable customProperties => CustomProperties;
	public bool IsMasterClient => PhotonNetwork.masterClient == this;

	internal PhotonPlayer(bool isLocal, string nickName) {
		IsLocal = isLocal; NickName = nickName;
		UserId = "user" + ++PhotonNetwork.users;
	}

	public void SetCustomProperties(Hashtable propertiesToSet) =>
		PhotonNetwork.Send("OnPhotonPlayerPropertiesChanged", new object[] { this, Hashtable.Merge(CustomProperties, propertiesToSet) });

	public override string ToString() => (string.IsNullOrEmpty(NickName) ? "#" + ID.ToString("00") : "'" + NickName + "'") + (IsMasterClient ? "(master)" : "");
}
