// Stand-in for the game's CDN: the static data tables (data/*.json, sent as Base64 of BSON and listed with their SHA1 in game.txt) and the asset bundles (folders under src/AssetBundles).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using MongoDB.Bson;
using UnityEngine;

namespace Servers
{
	public class CdnServer
	{
		public const string Host = "cdn.game-server.example";
		// The two address formats that the notice hands to Network.SetIP: {0} is the CDN path; for assets
		// {0} is the asset version, {1} the platform, {2} the asset folder.
		public const string CdnURL = "http://cdn.game-server.example/static/{0}/";
		public const string AssetURL = "http://cdn.game-server.example/asset/{0}/{1}/{2}/";

		const string StaticPath = "/static/";
		const string AssetPath = "/asset/";
		const string FileList = "game.txt";
		const string SizeInfo = "AssetBundleFileSizeInfo.info";
		const string BundleExtension = ".unity3d";

		readonly Dictionary<string, string> m_Files = new Dictionary<string, string>();	// "MySource_x.txt" -> its body
		readonly string m_FileList;
		readonly string m_BundleFolder;

		public string DataFolder { get; private set; }
		public string BundleFolder { get { return m_BundleFolder; } }

		// The folders: the arguments, else the STATICDATA and ASSETBUNDLES settings, else data/ and
		// src/AssetBundles found upward from here.
		public CdnServer(string dataFolder = null, string bundleFolder = null)
		{
			DataFolder = dataFolder ?? Environment.GetEnvironmentVariable("STATICDATA") ?? Resources.FindUp("data");
			m_BundleFolder = bundleFolder ?? Environment.GetEnvironmentVariable("ASSETBUNDLES") ?? Resources.FindUp(Path.Combine("src", "AssetBundles"));

			// game.txt: {key: {id, hash, source}}, key being the table name without "MySource_"
			// (an area's stage table is listed as its area name, which StaticData looks for).
			BsonDocument list = new BsonDocument();
			foreach (string path in Directory.GetFiles(DataFolder, "MySource_*.json").OrderBy(p => p, StringComparer.Ordinal))
			{
				string table = Path.GetFileNameWithoutExtension(path);
				string id = table + ".txt";
				byte[] bson = ToBson(File.ReadAllText(path));
				m_Files[id] = Convert.ToBase64String(bson);
				list.Add(table.Substring("MySource_".Length), new BsonDocument
				{
					{ "id", id },
					{ "hash", Convert.ToHexString(SHA1.HashData(bson)).ToLowerInvariant() },
					{ "source", "/" + id },
				});
			}
			m_FileList = Convert.ToBase64String(list.ToBson());
		}

		// Starts the CDN on its host; one call before the game's first request.
		public static CdnServer Register(string dataFolder = null, string bundleFolder = null)
		{
			CdnServer server = new CdnServer(dataFolder, bundleFolder);
			WebHosts.Register(Host, server.Handle);
			return server;
		}

		public WebResponse Handle(WebRequest request)
		{
			string path = request.Path;
			string[] parts = path.Split('/', StringSplitOptions.RemoveEmptyEntries);

			// /static/<cdn path>/<file>
			if (path.StartsWith(StaticPath) && parts.Length == 3)
			{
				string file = parts[2];
				if (file == FileList)
					return WebResponse.Text(m_FileList);
				string body;
				if (m_Files.TryGetValue(file, out body))
					return WebResponse.Text(body);
			}

			// /asset/<version>/<platform>/<folder>/<file>
			if (path.StartsWith(AssetPath) && parts.Length == 5)
			{
				string platform = parts[2];
				string file = parts[4];
				if (file == SizeInfo)
					return WebResponse.Text(SizeInfoJson());
				// The manifest bundle is named after the platform; the others are "<name>.unity3d".
				string bundle = file == platform ? platform : file.EndsWith(BundleExtension) ? file.Substring(0, file.Length - BundleExtension.Length) : null;
				if (bundle != null && bundle.Length > 0 && bundle.IndexOfAny(new[] { '.', '\\' }) < 0 && Directory.Exists(Path.Combine(m_BundleFolder, bundle)))
					return new WebResponse { Bundle = new AssetBundle(Path.Combine(m_BundleFolder, bundle), file) };
			}

			return WebResponse.Text("Not Found", 404);
		}

		// {"<bundle>": "<bytes>"} for every bundle folder (names without ".unity3d"); never 0, as the
		// download progress divides by it.
		string SizeInfoJson()
		{
			Dictionary<string, string> sizes = new Dictionary<string, string>();
			foreach (string folder in Directory.GetDirectories(m_BundleFolder).OrderBy(p => p, StringComparer.Ordinal))
			{
				long size = Directory.GetFiles(folder, "*", SearchOption.AllDirectories).Sum(f => new FileInfo(f).Length);
				sizes[Path.GetFileName(folder)] = Math.Max(size, 1).ToString();
			}
			return JsonSerializer.Serialize(sizes);
		}

		// A table's JSON as BSON: whole numbers that fit as int32, other numbers as double.
		static byte[] ToBson(string json)
		{
			using (JsonDocument doc = JsonDocument.Parse(json))
				return ((BsonDocument)ToBsonValue(doc.RootElement)).ToBson();
		}

		static BsonValue ToBsonValue(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					BsonDocument doc = new BsonDocument();
					foreach (JsonProperty p in e.EnumerateObject())
						doc.Add(p.Name, ToBsonValue(p.Value));
					return doc;
				case JsonValueKind.Array:
					return new BsonArray(e.EnumerateArray().Select(ToBsonValue));
				case JsonValueKind.String:
					return new BsonString(e.GetString());
				case JsonValueKind.Number:
					int i;
					if (e.TryGetInt32(out i))
						return new BsonInt32(i);
					return new BsonDouble(e.GetDouble());
				case JsonValueKind.True:
					return BsonBoolean.True;
				case JsonValueKind.False:
					return BsonBoolean.False;
			}
			return BsonNull.Value;
		}
	}
}
