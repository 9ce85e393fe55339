// Stand-in for UnityEngine.Networking's UnityWebRequest: real HTTP through one shared HttpClient, answered within a frame.
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking {
	public class DownloadHandler {
		public byte[] data { get; internal set; } = new byte[0];
		public string text => System.Text.Encoding.UTF8.GetString(data);
	}

	public class UnityWebRequestAsyncOperation : AsyncOperation {
		public UnityWebRequest webRequest { get; internal set; }
		public override bool isDone => webRequest.isDone;
	}

	// The request starts when sent. From the next frame on, isDone waits for the answer (at most timeout seconds, 10 if
	// unset), so a coroutine that yields on it goes on in the next frame with the result; reading error waits at once.
	public class UnityWebRequest : IDisposable {
		static readonly HttpClient http = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
		public string url, method;
		public int timeout;
		public bool chunkedTransfer, useHttpContinue = true; // obsolete in Unity; no effect here either
		public DownloadHandler downloadHandler = new DownloadHandler();
		byte[] body;
		Task<(byte[], string)> task;
		int frame;
		bool done;
		string err;

		public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
		public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET");
		public static UnityWebRequest Post(string uri, WWWForm formData) => new UnityWebRequest(uri, "POST") { body = formData.data };

		public UnityWebRequestAsyncOperation SendWebRequest() {
			if (task == null) {
				frame = Time.frameCount;
				task = Task.Run(async () => {
					var m = new HttpRequestMessage(new HttpMethod(method), url);
					if (body != null) m.Content = new ByteArrayContent(body) { Headers = { { "Content-Type", "application/x-www-form-urlencoded" } } };
					using var r = await http.SendAsync(m);
					var data = await r.Content.ReadAsByteArrayAsync();
					return (data, r.IsSuccessStatusCode ? null : "HTTP/" + r.Version + " " + (int)r.StatusCode + " " + r.ReasonPhrase);
				});
			}
			return new UnityWebRequestAsyncOperation { webRequest = this };
		}

		public bool isDone => task != null && Time.frameCount != frame && Finish();
		// Null on success; the HTTP status line or the failure's message otherwise.
		public string error => task != null && Finish() ? err : null;

		internal bool Finish() {
			if (done) return true;
			done = true;
			try {
				if (!task.Wait(TimeSpan.FromSeconds(timeout > 0 ? timeout : 10))) { err = "Request timeout"; return true; }
				var (data, e) = task.Result;
				downloadHandler.data = data;
				err = e;
			} catch (AggregateException e) { err = e.InnerException.Message; }
			return true;
		}

		public void Dispose() { }
	}
}
