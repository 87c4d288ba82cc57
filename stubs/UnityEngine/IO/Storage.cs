// Stand-in for Unity's PlayerPrefs (a JSON file in EngineHost.SaveFolder) and WWW/WWWForm (real HTTP, loopback only).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		class Store
		{
			public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
			public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
		}
		static Store store;

		static string FilePath { get { return Path.Combine(EngineHost.SaveFolder, "playerprefs.json"); } }
		static Store S
		{
			get
			{
				if (store == null)
					store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) : new Store();
				return store;
			}
		}

		public static int GetInt(string key, int d = 0) { return S.ints.TryGetValue(key, out int v) ? v : d; }
		public static float GetFloat(string key, float d = 0f) { return S.floats.TryGetValue(key, out float v) ? v : d; }
		public static string GetString(string key, string d = "") { return S.strings.TryGetValue(key, out string v) ? v : d; }
		public static bool HasKey(string key) { return S.ints.ContainsKey(key) || S.floats.ContainsKey(key) || S.strings.ContainsKey(key); }
		/// <summary>
		/// Each Set writes the whole store to the file at once, while Unity keeps changes in memory
		/// until Save or quit.
		/// </summary>
		public static void SetInt(string key, int v) { Remove(key); S.ints[key] = v; Save(); }
		public static void SetFloat(string key, float v) { Remove(key); S.floats[key] = v; Save(); }
		public static void SetString(string key, string v) { Remove(key); S.strings[key] = v ?? ""; Save(); }
		static void Remove(string key) { S.ints.Remove(key); S.floats.Remove(key); S.strings.Remove(key); }

		public static void Save()
		{
			Directory.CreateDirectory(EngineHost.SaveFolder);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(S, new JsonSerializerOptions { WriteIndented = true }));
		}

		// Forget the in-memory copy; the next access reads the file again.
		internal static void Reload() { store = null; }
	}

	public class WWWForm
	{
		readonly List<(string name, byte[] data, string file)> fields = new List<(string, byte[], string)>();
		readonly string boundary = "----UnityBoundary" + Guid.NewGuid().ToString("N");
		bool multipart;

		public void AddField(string fieldName, string value) { fields.Add((fieldName, Encoding.UTF8.GetBytes(value ?? ""), null)); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName = null)
		{
			fields.Add((fieldName, contents ?? new byte[0], fileName ?? fieldName + ".dat"));
			multipart = true;
		}

		public Dictionary<string, string> headers
		{
			get
			{
				return new Dictionary<string, string> { { "Content-Type", multipart ? "multipart/form-data; boundary=" + boundary : "application/x-www-form-urlencoded" } };
			}
		}

		public byte[] data
		{
			get
			{
				var ms = new MemoryStream();
				void W(string s) { byte[] b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); }
				for (int i = 0; i < fields.Count; i++)
				{
					var f = fields[i];
					if (!multipart)
					{
						W((i > 0 ? "&" : "") + Uri.EscapeDataString(f.name) + "=" + Uri.EscapeDataString(Encoding.UTF8.GetString(f.data)));
						continue;
					}
					W("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + f.name + "\"");
					W(f.file != null ? "; filename=\"" + f.file + "\"\r\nContent-Type: application/octet-stream\r\n\r\n" : "\r\nContent-Type: text/plain; charset=utf-8\r\n\r\n");
					ms.Write(f.data, 0, f.data.Length);
					W("\r\n");
				}
				if (multipart) W("--" + boundary + "--\r\n");
				return ms.ToArray();
			}
		}
	}

	// The request runs to completion in the constructor, so the result is the same however the frames fall.
	public class WWW : IDisposable, IWaitable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		Texture2D tex;

		public string url { get; private set; }
		public byte[] bytes { get; private set; } = new byte[0];
		public string error { get; private set; }
		public Dictionary<string, string> responseHeaders { get; private set; } = new Dictionary<string, string>();
		bool IWaitable.IsDone { get { return true; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }

		public WWW(string url) : this(url, (WWWForm)null) { }
		public WWW(string url, WWWForm form)
		{
			this.url = url;
			// Any host other than loopback fails here with no request sent, while Unity's WWW
			// contacts the host.
			if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri) || !IsLoopback(uri.Host))
			{
				error = "Cannot resolve destination host";
				return;
			}
			var req = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, uri);
			if (form != null)
			{
				req.Content = new ByteArrayContent(form.data);
				req.Content.Headers.TryAddWithoutValidation("Content-Type", form.headers["Content-Type"]);
			}
			try
			{
				using (HttpResponseMessage res = client.Send(req))
				{
					var ms = new MemoryStream();
					res.Content.ReadAsStream().CopyTo(ms);
					bytes = ms.ToArray();
					foreach (var h in res.Headers) responseHeaders[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					foreach (var h in res.Content.Headers) responseHeaders[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					if (!res.IsSuccessStatusCode) error = (int)res.StatusCode + " " + res.ReasonPhrase;
				}
			}
			catch (Exception)
			{
				error = "Cannot connect to destination host";
			}
		}

		static bool IsLoopback(string host) { return host == "127.0.0.1" || host == "localhost" || host == "[::1]" || host == "::1"; }

		// Width and height come from a PNG header; other data gives Unity's 8x8 stand-in image.
		public Texture2D texture
		{
			get
			{
				if (tex != null) return tex;
				byte[] b = bytes;
				bool png = b.Length >= 24 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G';
				// Only the size is read; the pixels stay blank, while Unity decodes the downloaded
				// image into the texture.
				tex = png ? new Texture2D(BE(b, 16), BE(b, 20)) : new Texture2D(8, 8);
				return tex;
			}
		}
		static int BE(byte[] b, int i) { return b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3]; }

		public void Dispose() { }
	}
}
