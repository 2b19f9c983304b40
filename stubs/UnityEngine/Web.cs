// Stand-in for Unity's WWW, WWWForm, UnityWebRequest and asset bundles: each request goes to the in-process stand-in that serves its host.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using UnityEngine.Networking;

namespace UnityEngine
{
	public class WebRequest
	{
		public string Url;
		public string Method;
		public byte[] Body;
		public Dictionary<string, string> Headers = new Dictionary<string, string>();
		public string Path { get { return new Uri(Url).AbsolutePath; } }
		public string BodyText { get { return Body == null ? "" : Encoding.UTF8.GetString(Body); } }
	}

	public class WebResponse
	{
		public int Status = 200;
		public byte[] Body = new byte[0];
		public Dictionary<string, string> Headers = new Dictionary<string, string>();
		public AssetBundle Bundle;

		public static WebResponse Text(string text, int status = 200)
		{
			return new WebResponse { Status = status, Body = Encoding.UTF8.GetBytes(text) };
		}
	}

	// The hosts that answer in process; an unknown host fails as an offline network does.
	public static class WebHosts
	{
		static readonly Dictionary<string, Func<WebRequest, WebResponse>> s_Hosts = new Dictionary<string, Func<WebRequest, WebResponse>>();
		public static event Action<WebRequest, WebResponse> Served;

		public static void Register(string host, Func<WebRequest, WebResponse> handler) { s_Hosts[host.ToLowerInvariant()] = handler; }
		public static void Clear()
		{
			s_Hosts.Clear();
			Served = null;
		}

		internal static WebResponse Send(WebRequest request)
		{
			Uri uri;
			if (!Uri.TryCreate(request.Url, UriKind.Absolute, out uri) || !s_Hosts.TryGetValue(uri.Host.ToLowerInvariant(), out var handler))
				return null;
			WebResponse response;
			try { response = handler(request); }
			catch (Exception ex) { Debug.LogException(ex); response = WebResponse.Text("", 500); }
			if (response != null) Served?.Invoke(request, response);
			return response;
		}

		internal static string Error(WebResponse r)
		{
			if (r == null) return "Cannot resolve destination host";
			return r.Status >= 400 ? r.Status + " " + (r.Status >= 500 ? "Internal Server Error" : "Bad Request") : null;
		}
	}

	public class WWWForm
	{
		readonly List<string> m_Fields = new List<string>();
		public void AddField(string fieldName, string value) { m_Fields.Add(Uri.EscapeDataString(fieldName) + "=" + Uri.EscapeDataString(value)); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
		public byte[] data { get { return Encoding.UTF8.GetBytes(string.Join("&", m_Fields)); } }
		public Dictionary<string, string> headers { get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; } }
	}

	public class WWW : CustomYieldInstruction, IDisposable
	{
		readonly WebResponse m_Response;
		public string url { get; private set; }

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			var request = new WebRequest { Url = url, Method = postData == null ? "GET" : "POST", Body = postData };
			if (headers != null) foreach (var h in headers) request.Headers[h.Key] = h.Value;
			m_Response = WebHosts.Send(request);
		}

		public override bool keepWaiting { get { return false; } }
		public bool isDone { get { return true; } }
		public float progress { get { return 1f; } }
		public string error { get { return WebHosts.Error(m_Response); } }
		public byte[] bytes { get { return m_Response?.Body ?? new byte[0]; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }
		public Dictionary<string, string> responseHeaders { get { return m_Response?.Headers ?? new Dictionary<string, string>(); } }
		public AssetBundle assetBundle { get { return m_Response?.Bundle; } }
		public Texture2D texture { get { return new Texture2D(0, 0); } }
		public void Dispose() { }
	}

	public struct Hash128
	{
		readonly string m_Text;
		public Hash128(string text) { m_Text = text; }
		public static Hash128 Parse(string text) { return new Hash128(text); }
		public override string ToString() { return m_Text ?? "00000000000000000000000000000000"; }
	}

	public static class Caching
	{
		static readonly HashSet<string> s_Cached = new HashSet<string>();
		internal static void Add(string url, Hash128 hash) { s_Cached.Add(url + "#" + hash); }
		public static bool IsVersionCached(string url, Hash128 hash) { return s_Cached.Contains(url + "#" + hash); }
		public static bool ClearCache() { s_Cached.Clear(); return true; }
	}

	// A bundle is a folder in the form of src/Resources.
	public class AssetBundle : Object
	{
		readonly string m_Folder;
		public AssetBundle(string folder, string bundleName) { m_Folder = folder; name = bundleName; }

		public Object LoadAsset(string name) { return LoadAsset(name, null); }
		public T LoadAsset<T>(string name) where T : Object { return (T)LoadAsset(name, typeof(T)); }

		public Object LoadAsset(string name, Type type)
		{
			if (type == typeof(AssetBundleManifest))
				return new AssetBundleManifest(JsonDocument.Parse(File.ReadAllText(Path.Combine(m_Folder, name + ".json"))).RootElement);
			if (!Directory.EnumerateFiles(m_Folder, name + ".*").Any()) return null;
			return Resources.LoadFrom(m_Folder, name, type);
		}

		public void Unload(bool unloadAllLoadedObjects) { }
	}

	// The manifest: {"bundle": {"hash": "...", "dependencies": ["..."]}}.
	public class AssetBundleManifest : Object
	{
		readonly JsonElement m_Bundles;
		public AssetBundleManifest(JsonElement bundles) { m_Bundles = bundles; }

		public string[] GetAllDependencies(string assetBundleName)
		{
			if (!m_Bundles.TryGetProperty(assetBundleName, out JsonElement b) || !b.TryGetProperty("dependencies", out JsonElement d)) return new string[0];
			return d.EnumerateArray().Select(x => x.GetString()).ToArray();
		}

		public Hash128 GetAssetBundleHash(string assetBundleName)
		{
			if (!m_Bundles.TryGetProperty(assetBundleName, out JsonElement b) || !b.TryGetProperty("hash", out JsonElement h)) return new Hash128();
			return new Hash128(h.GetString());
		}
	}
}

namespace UnityEngine.Networking
{
	public class DownloadHandler
	{
		internal WebResponse m_Response;
		public byte[] data { get { return m_Response?.Body ?? new byte[0]; } }
		public string text { get { return Encoding.UTF8.GetString(data); } }
	}

	public class DownloadHandlerBuffer : DownloadHandler { }

	public class DownloadHandlerAssetBundle : DownloadHandler
	{
		public AssetBundle assetBundle { get { return m_Response?.Bundle; } }
	}

	public class UnityWebRequest : IDisposable
	{
		readonly WebRequest m_Request;
		WebResponse m_Response;
		Hash128? m_Hash;
		public DownloadHandler downloadHandler;

		UnityWebRequest(string url, DownloadHandler handler)
		{
			m_Request = new WebRequest { Url = url, Method = "GET" };
			downloadHandler = handler;
		}

		public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, new DownloadHandlerBuffer()); }
		public static UnityWebRequest GetAssetBundle(string uri) { return new UnityWebRequest(uri, new DownloadHandlerAssetBundle()); }
		public static UnityWebRequest GetAssetBundle(string uri, Hash128 hash, uint crc) { return new UnityWebRequest(uri, new DownloadHandlerAssetBundle()) { m_Hash = hash }; }

		public string url { get { return m_Request.Url; } }

		public AsyncOperation Send() { return SendWebRequest(); }

		public AsyncOperation SendWebRequest()
		{
			m_Response = WebHosts.Send(m_Request);
			downloadHandler.m_Response = m_Response;
			if (m_Hash.HasValue && m_Response != null && m_Response.Status < 400) Caching.Add(url, m_Hash.Value);
			return new AsyncOperation();
		}

		public bool isDone { get { return m_Response != null || error != null; } }
		public string error { get { return WebHosts.Error(m_Response); } }
		public ulong downloadedBytes { get { return (ulong)(m_Response?.Body.Length ?? 0); } }
		public void Dispose() { }
	}
}
