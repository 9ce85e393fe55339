// Stand-in for the game's PHP web backend: an HTTP server on 127.0.0.1 that keeps what it is sent and answers from it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Backend
{
	/// <summary>
	/// Answers {Host}/games/{title}/{phpFolder}/{file}.php by the file name alone, in the formats
	/// that phpLogin, MainMenu, Game, SuperChat and HackOff parse. All state is guarded by one lock.
	/// </summary>
	public sealed class BackendServer : IDisposable
	{
		readonly HttpListener listener = new HttpListener();
		readonly object gate = new object();
		readonly List<Account> accounts = new List<Account>();
		readonly List<ChatMessage> chat = new List<ChatMessage>();
		readonly List<KeyValuePair<string, string>> lobby = new List<KeyValuePair<string, string>>();
		readonly List<Request> requests = new List<Request>();
		int lastChatId, lastGuest;

		/// <summary>"http://127.0.0.1:PORT": the value for GameData's settings.host.</summary>
		public string Host { get; private set; }
		/// <summary>Latest client version; a client whose settings.pcVersion is lower is told to update.</summary>
		public int LatestVersion { get; set; }
		public string AppID { get; set; } = "backend-stand-in-app-id";
		/// <summary>Photon region code as phpLogin reads it: eu, us, asia, jp, au, usw, sa, cae, kr.</summary>
		public string Region { get; set; } = "eu";
		/// <summary>Download page for outdated clients; null leaves it out of the reply (3 fields).</summary>
		public string FullGameURL { get; set; }
		public string News { get; set; } = "Welcome! No news today.";
		/// <summary>Logins that chat.php checkIfAdmin answers "true" for; none by default.</summary>
		public HashSet<string> Moderators { get; } = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

		public Account[] Accounts { get { lock (gate) return accounts.ToArray(); } }
		public ChatMessage[] ChatMessages { get { lock (gate) return chat.ToArray(); } }
		/// <summary>Lobby players in arrival order: login to nickname.</summary>
		public KeyValuePair<string, string>[] LobbyPlayers { get { lock (gate) return lobby.ToArray(); } }
		/// <summary>Every request received, in order (reports, analyses, moderator commands, logs...).</summary>
		public Request[] Requests { get { lock (gate) return requests.ToArray(); } }

		BackendServer() { }

		/// <summary>Starts listening on a free port of 127.0.0.1.</summary>
		public static BackendServer Start()
		{
			for (int attempt = 0; ; attempt++)
			{
				var probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				int port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
				var server = new BackendServer { Host = "http://127.0.0.1:" + port };
				server.listener.Prefixes.Add(server.Host + "/");
				try { server.listener.Start(); }
				catch (HttpListenerException) when (attempt < 10) { server.listener.Close(); continue; } // port taken meanwhile
				Task.Run(server.acceptLoop);
				return server;
			}
		}

		/// <summary>Adds an account as if it had been created and logged in once.</summary>
		public Account AddAccount(string login, string password, string nickname, int xp = 0)
		{
			var a = new Account { Login = login, Password = password, Nickname = nickname, XP = xp, LastLogin = DateTime.UtcNow };
			lock (gate) accounts.Add(a);
			return a;
		}

		public void Dispose()
		{
			try { listener.Stop(); listener.Close(); } catch (ObjectDisposedException) { }
		}

		async Task acceptLoop()
		{
			while (listener.IsListening)
			{
				HttpListenerContext ctx;
				try { ctx = await listener.GetContextAsync(); }
				catch (Exception) { return; } // stopped
				_ = Task.Run(() => serve(ctx));
			}
		}

		void serve(HttpListenerContext ctx)
		{
			int status = 200;
			string reply;
			try
			{
				var fields = new Dictionary<string, string>();
				parseForm(ctx.Request.Url.Query.TrimStart('?'), fields);
				if (ctx.Request.HasEntityBody)
					using (var r = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
						parseForm(r.ReadToEnd(), fields);
				string file = ctx.Request.Url.AbsolutePath;
				file = file.Substring(file.LastIndexOf('/') + 1);
				if (!file.EndsWith(".php")) reply = null;
				else
				{
					file = file.Substring(0, file.Length - 4);
					lock (gate)
					{
						var q = new Request { File = file, Fields = fields };
						reply = answer(file, q);
						if (reply != null) requests.Add(q);
					}
				}
				if (reply == null) { status = 404; reply = "Not Found"; }
			}
			catch (Exception e) { status = 500; reply = e.Message; }
			try
			{
				var bytes = Encoding.UTF8.GetBytes(reply);
				ctx.Response.StatusCode = status;
				ctx.Response.ContentType = "text/plain; charset=utf-8";
				ctx.Response.ContentLength64 = bytes.Length;
				ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
				ctx.Response.Close();
			}
			catch (Exception) { } // client gone or server stopped
		}

		static void parseForm(string text, Dictionary<string, string> into)
		{
			foreach (var pair in text.Split('&'))
			{
				if (pair.Length == 0) continue;
				int eq = pair.IndexOf('=');
				string k = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
				into[k] = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
			}
		}

		/// <summary>The reply for one endpoint, or null (404) for a file name it does not know. Runs under the lock.</summary>
		string answer(string file, Request q)
		{
			switch (file)
			{
				case "getPhotonAppIDregion":
					return AppID + "~" + Region + "~" + LatestVersion + (FullGameURL != null ? "~" + FullGameURL : "");
				case "playerLogin": return playerLogin(q);
				case "playerUpdate":
				{
					var a = find(q.Get("login"));
					if (a == null) return "noAccount";
					if (!int.TryParse(q.Get("xp"), out int xp)) return "badData";
					a.XP = xp;
					a.Nickname = q.Get("nickname") ?? a.Nickname;
					return "success";
				}
				case "getRank":
				{
					var a = find(q.Get("loginName"));
					return a == null ? "0" : (byXP().IndexOf(a) + 1).ToString();
				}
				case "getLeaders":
					// "nickname,xp,flag" rows joined by '~', most XP first; ',' and '~' would split a row.
					return string.Join("~", byXP().Select(a =>
						a.Nickname.Replace(",", " ").Replace("~", " ") + "," + a.XP + "," + a.CountryCode));
				case "playerSetCountryCode":
				{
					var a = find(q.Get("login"));
					if (a == null) return "noAccount";
					a.CountryCode = q.Get("countryCode") ?? "";
					return "success";
				}
				case "callback":
					return q.Get("callback") == "getNews" ? News : "unknownCallback";
				case "log":
					return "success"; // kept in the requests log
				case "reportPlayer":
				case "analyzePlayer":
					// Kept in the requests log too, and printed as a server's log shows it: the type, the reporter, the
					// reported login, then the other fields posted.
					Console.WriteLine("backend: " + (q.Get("type") ?? "analysis") + " report from " + q.Get("login") + " on " +
						(q.Get("reportLogin") ?? q.Get("analyzeLogin")) + ": " + string.Join(", ", q.Fields
						.Where(f => f.Key != "type" && f.Key != "login" && f.Key != "reportLogin" && f.Key != "analyzeLogin")
						.Select(f => f.Key + " " + f.Value.Replace("\n", " / "))));
					return "success";
				case "chat": return chatCommand(q);
				default: return null;
			}
		}

		string playerLogin(Request q)
		{
			string login = q.Get("formLogin") ?? "", pass = q.Get("formPassword") ?? "";
			string nick = (q.Get("formNickname") ?? "").Trim();
			DateTime now = DateTime.UtcNow;
			if (login == "Guest" && pass == "Guest" && q.Get("requestNickname") != null)
			{
				// A new IP account: its login is also its password, as phpLogin then uses it.
				string g;
				do g = "guest" + ++lastGuest; while (find(g) != null || nicknameTaken("Guest" + lastGuest));
				var guest = new Account { Login = g, Password = g, Nickname = "Guest" + lastGuest, IsGuest = true, LastLogin = now };
				accounts.Add(guest);
				return loginJson(guest, g, 0);
			}
			if (login.Length == 0 || pass.Length == 0) return "missingLoginOrPass";
			var a = find(login);
			if (q.Get("guiMode") == "newAccount")
			{
				if (a != null) return "accountAlreadyExists";
				if (nick.Length == 0) nick = login;
				if (nicknameTaken(nick)) return "nicknameTaken";
				accounts.Add(new Account { Login = login, Password = pass, Nickname = nick, LastLogin = now });
				return "createdAccount";
			}
			if (a == null) return "noAccount";
			if (a.Password != pass) return "wrongPassword";
			if (a.Banned) return "banned";
			int since = a.LastLogin.HasValue ? (int)(now - a.LastLogin.Value).TotalSeconds : 0;
			a.LastLogin = now;
			return loginJson(a, "", since);
		}

		static string loginJson(Account a, string ip, int timeSinceLastLogin) =>
			"{\"ip\":" + json(ip) + ",\"xp\":" + a.XP + ",\"nickname\":" + json(a.Nickname) +
			",\"timeSinceLastLogin\":" + timeSinceLastLogin + ",\"chatBanned\":" + (a.ChatBanned ? "true" : "false") +
			",\"blockedLogins\":" + json(string.Join("~", a.BlockedLogins)) + ",\"blockedIPs\":\"\",\"useOldGameLogin\":false}";

		string chatCommand(Request q)
		{
			string login = q.Get("formLogin") ?? "";
			var me = find(login);
			bool isMod = Moderators.Contains(login);
			string command = q.Get("command");
			switch (command)
			{
				case "checkIfAdmin":
					return isMod ? "true" : me != null && me.ChatBanned ? "chatBanned" : "false";
				case "sendLobbyChat":
				{
					string msg = q.Get("myMessagesTxt") ?? "";
					if (msg.Length == 0) return "empty";
					chat.Add(new ChatMessage { Id = ++lastChatId, Login = login, Nickname = q.Get("formNickname") ?? "", Msg = msg, Ban = me != null && me.ChatBanned });
					return "success";
				}
				case "getLobbyChat":
				{
					int.TryParse(q.Get("lastMsgID"), out int after);
					var news = chat.Where(m => m.Id > after && (!m.Ban || m.Login == login)).ToList();
					if (news.Count == 0) return "Nothing New";
					// The {"Items":[...]} wrapper that JsonHelper.FromJson<ChatData> unwraps; ids ascend.
					return "{\"Items\":[" + string.Join(",", news.Select(m =>
						"{\"id\":" + m.Id + ",\"login\":" + json(m.Login) + ",\"nickname\":" + json(m.Nickname) +
						",\"msg\":" + json(m.Msg) + ",\"ban\":" + (m.Ban ? "true" : "false") + "}")) + "]}";
				}
				case "addLobbyPlayer":
					lobby.RemoveAll(p => p.Key == login);
					lobby.Add(new KeyValuePair<string, string>(login, q.Get("formNickname") ?? ""));
					return "success";
				case "removeLobbyPlayer":
					lobby.RemoveAll(p => p.Key == login);
					return "success";
				case "getLobbyNicknames":
					return string.Join("~", lobby.Select(p => p.Value.Replace("~", "-")));
			}
			// Moderator commands on one message: msgID, msgLogin (plus msgNickname, msgText, fromOwner).
			string target = q.Get("msgLogin") ?? "";
			switch (command)
			{
				case "delete":
				{
					int.TryParse(q.Get("msgID"), out int id);
					var m = chat.Find(x => x.Id == id);
					if (m == null) return "noMessage";
					if (!isMod && m.Login != login) return "notAllowed";
					chat.Remove(m);
					return "success";
				}
				case "kick":
					if (!isMod) return "notAllowed";
					lobby.RemoveAll(p => p.Key == target);
					return "success";
				case "ban":
				{
					if (!isMod) return "notAllowed";
					var a = find(target);
					if (a == null) return "noAccount";
					a.ChatBanned = true;
					return "success";
				}
				case "block":
					if (me == null) return "noAccount";
					if (target.Length > 0 && !me.BlockedLogins.Contains(target)) me.BlockedLogins.Add(target);
					return "success";
				default:
					return "unknownCommand";
			}
		}

		Account find(string login) =>
			string.IsNullOrEmpty(login) ? null : accounts.Find(a => string.Equals(a.Login, login, StringComparison.OrdinalIgnoreCase));

		bool nicknameTaken(string nick) => accounts.Exists(a => string.Equals(a.Nickname, nick, StringComparison.OrdinalIgnoreCase));

		/// <summary>Accounts by XP, highest first; equal XP keeps the order of creation.</summary>
		List<Account> byXP() => accounts.OrderByDescending(a => a.XP).ToList();

		static string json(string s)
		{
			var b = new StringBuilder("\"");
			foreach (char c in s ?? "")
			{
				if (c == '"' || c == '\\') b.Append('\\').Append(c);
				else if (c == '\n') b.Append("\\n");
				else if (c == '\r') b.Append("\\r");
				else if (c == '\t') b.Append("\\t");
				else if (c < ' ') b.Append("\\u").Append(((int)c).ToString("x4"));
				else b.Append(c);
			}
			return b.Append('"').ToString();
		}
	}
}
