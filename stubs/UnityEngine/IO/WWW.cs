// Stand-in for Unity's WWW and WWWForm (UnityEngine): real HTTP, started in the constructor, but every http/https
// address goes to the GAME_SERVER setting ("host:port", default 127.0.0.1:8085) with its path and query kept, so no
// request leaves the machine. Reading isDone (or a result) waits for the answer (at most 10 s), so a yielded WWW is done
// in the next frame of the simulated clock. A failure or a non-2xx status sets error.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		readonly Task task;
		byte[] body = new byte[0];
		string failure;
		Texture2D image;

		public string url { get; private set; }

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.ContentType) { }

		WWW(string url, byte[] postData, string contentType)
		{
			this.url = url;
			task = Fetch(url, postData, contentType);
		}

		internal static string Redirect(string url)
		{
			var uri = new Uri(url);
			if (uri.Scheme != "http" && uri.Scheme != "https") throw new ArgumentException("unsupported address " + url);
			string server = Environment.GetEnvironmentVariable("GAME_SERVER");
			return "http://" + (string.IsNullOrEmpty(server) ? "127.0.0.1:8085" : server) + uri.PathAndQuery;
		}

		async Task Fetch(string address, byte[] postData, string contentType)
		{
			try
			{
				var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, Redirect(address));
				if (postData != null)
				{
					request.Content = new ByteArrayContent(postData);
					request.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
				}
				using (HttpResponseMessage response = await client.SendAsync(request).ConfigureAwait(false))
				{
					body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e) { failure = e.Message.Length > 0 ? e.Message : e.GetType().Name; }
		}

		public bool isDone { get { try { task.Wait(TimeSpan.FromSeconds(11)); } catch { } return task.IsCompleted; } }
		public string error { get { return isDone ? failure : null; } }
		public byte[] bytes { get { return isDone ? body : new byte[0]; } }
		public string text { get { return isDone ? new System.Text.UTF8Encoding(false).GetString(body).TrimStart('\uFEFF') : ""; } }

		// A blank placeholder: nothing is drawn.
		public Texture2D texture { get { return image ?? (image = new Texture2D(2, 2) { name = url }); } }

		public static string EscapeURL(string s) { return System.Net.WebUtility.UrlEncode(s); }
	}

	// Fields go as application/x-www-form-urlencoded, or as multipart/form-data once binary data is added.
	public class WWWForm
	{
		readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		readonly List<(string name, byte[] data, string file, string mime)> files = new List<(string, byte[], string, string)>();
		readonly string boundary = "----stand-in-" + Guid.NewGuid().ToString("N");

		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null) { files.Add((fieldName, contents, fileName, mimeType)); }

		internal string ContentType { get { return files.Count == 0 ? "application/x-www-form-urlencoded" : "multipart/form-data; boundary=\"" + boundary + "\""; } }

		public byte[] data
		{
			get
			{
				HttpContent content;
				if (files.Count == 0) content = new FormUrlEncodedContent(fields);
				else
				{
					var multi = new MultipartFormDataContent(boundary);
					foreach (var f in fields) multi.Add(new StringContent(f.Value), f.Key);
					foreach (var f in files)
					{
						var part = new ByteArrayContent(f.data);
						part.Headers.TryAddWithoutValidation("Content-Type", f.mime ?? "application/octet-stream");
						multi.Add(part, f.name, f.file ?? "file.dat");
					}
					content = multi;
				}
				using (content) return content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
			}
		}
	}
}
