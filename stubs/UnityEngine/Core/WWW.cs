// Stand-in for the Unity engine's WWW (the engine is not available here): a real HTTP GET, or a
// POST of the given bytes, done in the background; a coroutine yielding it waits until isDone.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine {
	public class WWW : IDisposable {
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		readonly Task task;
		public string error, text = "";
		public byte[] bytes = new byte[0];
		public readonly string url;

		public WWW(string url) : this(url, null) { }
		public WWW(string url, byte[] postData) {
			this.url = url;
			task = Run(postData);
		}
		async Task Run(byte[] postData) {
			try {
				HttpResponseMessage resp = postData == null ? await client.GetAsync(url)
					: await client.PostAsync(url, new ByteArrayContent(postData));
				bytes = await resp.Content.ReadAsByteArrayAsync();
				text = System.Text.Encoding.UTF8.GetString(bytes);
				if (!resp.IsSuccessStatusCode) error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
			} catch (Exception e) {
				error = e.Message;
			}
		}
		public bool isDone { get { return task.IsCompleted; } }
		public void Dispose() { }
	}
}
