// Stand-in for UnityEngine's WWW and WWWForm: a GET started at construction (on UnityWebRequest), and an urlencoded form.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using UnityEngine.Networking;

namespace UnityEngine {
	public class WWWForm {
		readonly List<string> fields = new List<string>();
		public void AddField(string fieldName, string value) => fields.Add(WebUtility.UrlEncode(fieldName) + "=" + WebUtility.UrlEncode(value ?? ""));
		public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture));
		internal byte[] data => Encoding.UTF8.GetBytes(string.Join("&", fields));
	}

	public class WWW : CustomYieldInstruction, IDisposable {
		readonly UnityWebRequest request;
		public WWW(string url) { request = UnityWebRequest.Get(url); request.SendWebRequest(); }
		public bool isDone => request.isDone;
		public override bool keepWaiting => !isDone;
		public string error => request.error;
		// No text property: the game reads www.text() through its own extension method, which a property would hide.
		public byte[] bytes => request.Finish() ? request.downloadHandler.data : new byte[0];
		public void Dispose() => request.Dispose();
	}
}
