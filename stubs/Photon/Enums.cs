// Stand-in for PUN classic's enums and small settings types: PhotonTargets, ConnectionState, ClientState, DisconnectCause, CloudRegionCode, ServerSettings, TypedLobby, PunRPC.
using System;

public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered, AllViaServer, AllBufferedViaServer }
public enum ConnectionState { Disconnected, Connecting, Connected, Disconnecting, InitializingApplication }
// The detailed client state; its name contains "Lobby" while in the lobby.
public enum ClientState { PeerCreated, ConnectingToMasterserver, JoinedLobby, Joining, Joined, Leaving, Disconnecting, Disconnected }
public enum DisconnectCause { ExceptionOnConnect, DisconnectByServer, DisconnectByClientTimeout, InvalidAuthentication }
public enum CloudRegionCode { eu = 0, us = 1, asia = 2, jp = 3, au = 5, usw = 6, sa = 7, cae = 8, kr = 9 }

public class ServerSettings {
	public string AppID = "";
	public CloudRegionCode PreferredRegion;
}

public class TypedLobby {
	public static readonly TypedLobby Default = new TypedLobby();
}

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute { }
