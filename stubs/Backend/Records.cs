// Stand-in for the game's PHP web backend: the rows it keeps (accounts, lobby chat, received requests).
using System;
using System.Collections.Generic;

namespace Backend
{
	/// <summary>One account, as playerLogin.php creates it and playerUpdate.php saves it.</summary>
	public sealed class Account
	{
		public string Login, Password, Nickname, CountryCode = "";
		public int XP;
		public bool Banned, ChatBanned, IsGuest;
		/// <summary>Time of the latest login (or of creation); null before the first.</summary>
		public DateTime? LastLogin;
		/// <summary>Logins this account blocked in the lobby chat (chat.php "block").</summary>
		public List<string> BlockedLogins = new List<string>();
	}

	/// <summary>One lobby chat message; ids increase from 1.</summary>
	public sealed class ChatMessage
	{
		public int Id;
		public string Login, Nickname, Msg;
		/// <summary>The sender was chat-banned: only the sender gets the message back.</summary>
		public bool Ban;
	}

	/// <summary>One received request: the endpoint's file name without ".php", and its query and form fields.</summary>
	public sealed class Request
	{
		public string File;
		public Dictionary<string, string> Fields;

		/// <summary>The field's value, or null when the request did not carry it.</summary>
		public string Get(string name) => Fields.TryGetValue(name, out var v) ? v : null;

		public override string ToString() => File + " " + string.Join("&", Fields);
	}
}
