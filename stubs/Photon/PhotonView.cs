// Stand-in for PUN classic's PhotonView, PhotonStream and PhotonMessageInfo: view ids, ownership, RPCs resolved by name and argument types, serialization.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public class PhotonView : Photon.MonoBehaviour {
	[field: NonSerialized] public int viewID { get; set; }
	[field: NonSerialized] public int ownerId { get; set; } // 0 for a scene view
	[field: NonSerialized] public object[] instantiationData { get; set; }
	[NonSerialized] internal GameObject root; // the object PhotonNetwork.Instantiate made; null for a scene view
	[NonSerialized] internal object[] lastWritten;

	public PhotonPlayer owner => ownerId == PhotonNetwork.player.ID ? PhotonNetwork.player : PhotonNetwork.room?.Find(ownerId);
	// The owner's, or the master client's for a scene view or one whose owner has left.
	public bool isMine => ownerId == PhotonNetwork.player.ID || owner == null && PhotonNetwork.isMasterClient;

	// A scene view (not made by PhotonNetwork.Instantiate) gets the next scene view id.
	void Awake() { if (viewID == 0) viewID = ++PhotonNetwork.sceneViews; }

	// All targets run here at once; MasterClient runs here if this client is master; Others never do. What goes to other players is recorded.
	public void RPC(string methodName, PhotonTargets target, params object[] parameters) {
		if (!CanSend(methodName)) return;
		bool all = target != PhotonTargets.Others && target != PhotonTargets.OthersBuffered && target != PhotonTargets.MasterClient;
		bool here = all || target == PhotonTargets.MasterClient && PhotonNetwork.isMasterClient;
		if (!here || all) PhotonNetwork.sent.Add((target, viewID, methodName, parameters));
		if (here) Execute(methodName, parameters, PhotonNetwork.player);
	}
	public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters) {
		if (!CanSend(methodName)) return;
		if (targetPlayer != null && targetPlayer.ID == PhotonNetwork.player.ID) Execute(methodName, parameters, PhotonNetwork.player);
		else PhotonNetwork.sent.Add((targetPlayer, viewID, methodName, parameters));
	}
	bool CanSend(string methodName) {
		if (PhotonNetwork.room == null) Debug.LogWarning("RPCs can only be sent in rooms. Call of \"" + methodName + "\" gets executed locally only, if at all.");
		else if (viewID == 0) Debug.LogError("Illegal view ID:0 method: " + methodName + " GO:" + name);
		else return true;
		return false;
	}

	static readonly Dictionary<(Type, string), MethodInfo[]> found = new Dictionary<(Type, string), MethodInfo[]>();
	static MethodInfo[] Methods(Type t, string name) {
		if (!found.TryGetValue((t, name), out var ms))
			found[(t, name)] = ms = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where(m => m.Name == name).ToArray();
		return ms;
	}
	static void Call(object target, MethodInfo m, object[] args) {
		try { m.Invoke(target, args); }
		catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
	}

	// Every [PunRPC] method of that name on this object's components whose parameters take the arguments,
	// with an optional last PhotonMessageInfo; a null argument fits a reference or nullable parameter.
	internal void Execute(string method, object[] args, PhotonPlayer sender) {
		args = args ?? new object[0];
		int calls = 0;
		foreach (var c in GetComponents<UnityEngine.MonoBehaviour>())
			foreach (var m in Methods(c.GetType(), method)) {
				var ps = m.GetParameters();
				bool info = ps.Length == args.Length + 1 && ps[^1].ParameterType == typeof(PhotonMessageInfo);
				if (!m.IsDefined(typeof(PunRPC), true) || ps.Length != args.Length && !info) continue;
				var call = new object[ps.Length];
				bool fits = true;
				for (int i = 0; i < args.Length && fits; i++) {
					Type p = ps[i].ParameterType;
					object a = args[i];
					fits = a == null ? !p.IsValueType || Nullable.GetUnderlyingType(p) != null
						: p.IsInstanceOfType(a) || p.IsEnum && Enum.GetUnderlyingType(p) == a.GetType();
					call[i] = fits && a != null && !p.IsInstanceOfType(a) ? Enum.ToObject(p, a) : a;
				}
				if (!fits) continue;
				if (info) call[^1] = new PhotonMessageInfo(sender, PhotonNetwork.time, this);
				calls++;
				Call(c, m, call);
			}
		if (calls == 0)
			Debug.LogError("PhotonView with ID " + viewID + " has no method \"" + method + "\" marked with the [PunRPC] property that takes the arguments ("
				+ string.Join(", ", args.Select(a => a?.GetType().Name ?? "null")) + ").");
	}

	internal void Serialize(PhotonStream stream, PhotonMessageInfo info) {
		foreach (var c in GetComponents<UnityEngine.MonoBehaviour>())
			foreach (var m in Methods(c.GetType(), "OnPhotonSerializeView"))
				if (m.GetParameters().Select(p => p.ParameterType).SequenceEqual(new[] { typeof(PhotonStream), typeof(PhotonMessageInfo) }))
					Call(c, m, new object[] { stream, info });
	}
}

// What OnPhotonSerializeView writes (the owner) or reads (everyone else), in order.
public class PhotonStream {
	readonly List<object> data;
	int next;
	internal PhotonStream(bool write, object[] values) { isWriting = write; data = new List<object>(values ?? new object[0]); }
	public bool isWriting { get; }
	internal int Count => data.Count;
	internal object[] ToArray() => data.ToArray();
	public void SendNext(object obj) {
		if (isWriting) data.Add(obj);
		else Debug.LogError("Error: you cannot write/send to a stream that is in \"reading\" mode");
	}
	public object ReceiveNext() {
		if (!isWriting) return data[next++];
		Debug.LogError("Error: you cannot read this stream that you are writing!");
		return null;
	}
}

public struct PhotonMessageInfo {
	public readonly PhotonPlayer sender;
	public readonly double timestamp;
	public readonly PhotonView photonView;
	internal PhotonMessageInfo(PhotonPlayer sender, double timestamp, PhotonView photonView) {
		this.sender = sender; this.timestamp = timestamp; this.photonView = photonView;
	}
}

public static class Extensions {
	public static PhotonView GetPhotonView(this GameObject go) => go.GetComponent<PhotonView>();
	public static string ToStringFull(this System.Collections.IDictionary origin) => ExitGames.Client.Photon.Hashtable.Text(origin, false);
}

public static class GameObjectExtensions {
	public static bool GetActive(this GameObject target) => target.activeInHierarchy;
}
