namespace Zalritor {
	// A lobby chat message as chat.php sends it.
	[System.Serializable]
	public class ChatData {
		public int id;
		public string login, nickname, msg;
		public bool ban;
	}
}
