// Stand-in for the game server: the login, the wire (session key + Rijndael-256 text of a SHA1-signed request) and one user's state in a JSON file; the commands themselves are in GameServer.Commands.cs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;
using UnityEngine;

namespace Servers
{
	public partial class GameServer
	{
		public const string Host = "game.game-server.example";
		public const string Iv = "00000000000000000000000000000000";
		public const int SessionKeyLength = 32;
		const string LoginPath = "login";
		const string StateFileName = "user.json";

		// The result codes, as the client's Errors enum names them.
		public const int OK = 0, NotEnoughCoin = 1, NotEnoughGem = 2, NotEnoughEnergy = 3, AlreadyBuy = 6, NotExistItem = 7, NotExistArea = 8,
			NotFoundProduct = 9, NotTryPreStage = 13, MismatchTryStage = 14, MisMatchHash = 15, GiftCodeInvalid = 31;

		readonly Dictionary<string, string> m_Sessions = new Dictionary<string, string>();	// session key -> encrypt key
		readonly Dictionary<string, Func<Dictionary<string, string>, JsonObject>> m_Commands;
		readonly Dictionary<string, JsonNode> m_Tables = new Dictionary<string, JsonNode>();
		readonly string m_StateFolder;
		string m_LoadedFile;
		DateTime m_LoadedStamp;
		JsonObject m_State;		// the user as last saved
		JsonObject m_Work;		// the copy a command changes; kept only when the command succeeds
		DateTime m_Now;

		// The clock of energy charges, days and dates (UTC, as the client's).
		public Func<DateTime> Clock = Hosts.Now;
		public string StartingUser { get; private set; }
		public string DataFolder { get; private set; }

		// The live state's folder: the argument, else the SERVERDATA setting, else "server" beside the player's
		// data (read at each request, so a test with a fresh data folder starts from the starting user).
		public string StateFolder { get { return m_StateFolder ?? Environment.GetEnvironmentVariable("SERVERDATA") ?? Path.Combine(Application.persistentDataPath, "server"); } }
		public string StateFile { get { return Path.Combine(StateFolder, StateFileName); } }

		// The user's state as saved (a copy).
		public JsonObject State { get { Load(); return (JsonObject)m_State.DeepClone(); } }

		// The starting user: the argument, else SERVERUSER, else stubs/Servers/user.json. The tables: as the CDN's.
		public GameServer(string stateFolder = null, string startingUser = null, string dataFolder = null)
		{
			m_StateFolder = stateFolder;
			StartingUser = startingUser ?? Environment.GetEnvironmentVariable("SERVERUSER") ?? Path.Combine(Resources.FindUp(Path.Combine("stubs", "Servers")), StateFileName);
			DataFolder = dataFolder ?? Environment.GetEnvironmentVariable("STATICDATA") ?? Resources.FindUp("data");
			m_Commands = Commands();
		}

		public static GameServer Register(string stateFolder = null, string startingUser = null, string dataFolder = null)
		{
			GameServer server = new GameServer(stateFolder, startingUser, dataFolder);
			WebHosts.Register(Host, server.Handle);
			return server;
		}

		public WebResponse Handle(WebRequest request)
		{
			string path = request.Path.TrimStart('/');
			string data = Hosts.FormField(request.BodyText, "szData");
			if (path == LoginPath)
				return Login(data);

			Func<Dictionary<string, string>, JsonObject> command;
			if (!m_Commands.TryGetValue(path, out command))
				return Hosts.Status(Array.IndexOf(Later, path) >= 0 ? 501 : 404);
			if (data == null || data.Length <= SessionKeyLength)
				return Hosts.Status(400);
			string key;
			if (!m_Sessions.TryGetValue(data.Substring(0, SessionKeyLength), out key))
				return Hosts.Status(401);

			Dictionary<string, string> fields;
			bool signed;
			try { fields = Fields(Decrypt(data.Substring(SessionKeyLength), key), out signed); }
			catch (Exception) { return Hosts.Status(400); }

			JsonObject reply = signed ? Run(command, fields) : Reply(MisMatchHash, new JsonObject());
			WebResponse response = WebResponse.Text(Encrypt(reply.ToJsonString(), key));
			// The answer's result code in the clear too, for the host's log.
			response.Headers["Result"] = reply["result"].ToString();
			return response;
		}

		// szData: Base64 of {"user_id","platform_id"}; the reply, Base64 of {"result","session_key","encrypt_key"}.
		WebResponse Login(string data)
		{
			JsonNode login;
			try { login = JsonNode.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(data ?? ""))); }
			catch (Exception) { return Hosts.Status(400); }

			string session = NewKey(SessionKeyLength, "0123456789abcdef");
			string key = NewKey(32, "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz");
			m_Sessions[session] = key;

			// One user: the first login's id becomes its id.
			Load();
			string id = Str(login?["user_id"]);
			JsonObject user = m_State["user"].AsObject();
			if (Str(user["user_id"]).Length == 0 && id.Length > 0)
			{
				user["user_id"] = id;
				Save();
			}

			JsonObject reply = new JsonObject { ["result"] = OK, ["session_key"] = session, ["encrypt_key"] = key };
			return WebResponse.Text(Convert.ToBase64String(Encoding.UTF8.GetBytes(reply.ToJsonString())));
		}

		// The request's values in order; signed when "hash" is the SHA1 of the other values joined by "|".
		static Dictionary<string, string> Fields(string json, out bool signed)
		{
			Dictionary<string, string> fields = new Dictionary<string, string>();
			List<string> values = new List<string>();
			string hash = null;
			using (JsonDocument doc = JsonDocument.Parse(json))
			{
				foreach (JsonProperty p in doc.RootElement.EnumerateObject())
				{
					string value = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.GetRawText();
					if (p.Name == "hash")
					{
						hash = value;
						continue;
					}
					fields[p.Name] = value;
					values.Add(value);
				}
			}
			signed = hash != null && hash == Sha1(string.Join("|", values));
			return fields;
		}

		// One command on a copy of the state: a refusal answers its code and changes nothing.
		JsonObject Run(Func<Dictionary<string, string>, JsonObject> command, Dictionary<string, string> fields)
		{
			Load();
			m_Now = Clock();
			m_Work = (JsonObject)m_State.DeepClone();
			try
			{
				ChargeEnergy();
				JsonObject output = command(fields);
				Promote(output);
				OpenStories(output);
				m_State = m_Work;
				Save();
				return Reply(OK, output);
			}
			catch (Refusal refusal)
			{
				return Reply(refusal.Code, new JsonObject());
			}
			finally
			{
				m_Work = null;
			}
		}

		static JsonObject Reply(int result, JsonObject output)
		{
			return new JsonObject { ["result"] = result, ["msg"] = "", ["output"] = output };
		}

		sealed class Refusal : Exception
		{
			public readonly int Code;
			public Refusal(int code) { Code = code; }
		}

		static Exception Refuse(int code) { return new Refusal(code); }

		//-----------------------------------------------
		// The state file
		//-----------------------------------------------
		// Read again when the folder or the file changed under us (a test's fresh folder, a file written or deleted).
		void Load()
		{
			string file = StateFile;
			DateTime stamp = File.Exists(file) ? File.GetLastWriteTimeUtc(file) : default(DateTime);
			if (m_State != null && file == m_LoadedFile && stamp == m_LoadedStamp)
				return;
			m_State = JsonNode.Parse(File.ReadAllText(File.Exists(file) ? file : StartingUser)).AsObject();
			m_LoadedFile = file;
			m_LoadedStamp = stamp;
		}

		void Save()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(m_LoadedFile));
			string temp = m_LoadedFile + ".tmp";
			File.WriteAllText(temp, m_State.ToJsonString(new JsonSerializerOptions { WriteIndented = true, IndentCharacter = '\t', IndentSize = 1 }));
			File.Move(temp, m_LoadedFile, true);
			m_LoadedStamp = File.GetLastWriteTimeUtc(m_LoadedFile);
		}

		// A static table (data/MySource_<name>.json), or null.
		JsonNode Table(string name)
		{
			JsonNode table;
			if (!m_Tables.TryGetValue(name, out table))
			{
				string path = Path.Combine(DataFolder, "MySource_" + name + ".json");
				m_Tables[name] = table = File.Exists(path) ? JsonNode.Parse(File.ReadAllText(path)) : null;
			}
			return table;
		}

		//-----------------------------------------------
		// The cipher and the signature
		//-----------------------------------------------
		// Base64 of Rijndael (256-bit block, CBC, PKCS7) with the key's UTF-8 bytes and 32 '0' as IV.
		public static string Encrypt(string text, string key)
		{
			return Convert.ToBase64String(Rijndael(true, Encoding.UTF8.GetBytes(text), key));
		}

		public static string Decrypt(string text, string key)
		{
			return Encoding.UTF8.GetString(Rijndael(false, Convert.FromBase64String(text.Trim()), key));
		}

		static byte[] Rijndael(bool encrypt, byte[] input, string key)
		{
			IBufferedCipher cipher = new PaddedBufferedBlockCipher(new CbcBlockCipher(new RijndaelEngine(256)), new Pkcs7Padding());
			cipher.Init(encrypt, new ParametersWithIV(new KeyParameter(Encoding.UTF8.GetBytes(key)), Encoding.UTF8.GetBytes(Iv)));
			return cipher.DoFinal(input);
		}

		public static string Sha1(string text)
		{
			return Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
		}

		static string NewKey(int length, string alphabet)
		{
			return new string(Enumerable.Range(0, length).Select(i => alphabet[RandomNumberGenerator.GetInt32(alphabet.Length)]).ToArray());
		}

		//-----------------------------------------------
		// Reading JSON values (numbers may come as text)
		//-----------------------------------------------
		static string Str(JsonNode node)
		{
			if (node is JsonValue v)
			{
				if (v.TryGetValue(out string s)) return s;
				return v.ToJsonString();
			}
			return node == null ? "" : node.ToJsonString();
		}

		static int Int(JsonNode node)
		{
			if (node is JsonValue v)
			{
				if (v.TryGetValue(out int i)) return i;
				if (v.TryGetValue(out double d)) return (int)d;
				if (v.TryGetValue(out bool b)) return b ? 1 : 0;
			}
			int n;
			return int.TryParse(Str(node), out n) ? n : 0;
		}

		static int Int(Dictionary<string, string> q, string key)
		{
			string s;
			int n;
			return q.TryGetValue(key, out s) && int.TryParse(s, out n) ? n : 0;
		}

		static string Str(Dictionary<string, string> q, string key)
		{
			string s;
			return q.TryGetValue(key, out s) ? s : "";
		}

		// The object under key, made when absent.
		static JsonObject Obj(JsonObject parent, string key)
		{
			if (!(parent[key] is JsonObject o))
				parent[key] = o = new JsonObject();
			return o;
		}

		static JsonArray Arr(JsonObject parent, string key)
		{
			if (!(parent[key] is JsonArray a))
				parent[key] = a = new JsonArray();
			return a;
		}

		const string TimeFormat = "yyyy-MM-dd HH:mm:ss";

		static string Time(DateTime time) { return time.ToString(TimeFormat, System.Globalization.CultureInfo.InvariantCulture); }

		static DateTime ParseTime(JsonNode node)
		{
			DateTime time;
			return DateTime.TryParseExact(Str(node), TimeFormat, System.Globalization.CultureInfo.InvariantCulture,
				System.Globalization.DateTimeStyles.AssumeUniversal | System.Globalization.DateTimeStyles.AdjustToUniversal, out time) ? time : default(DateTime);
		}
	}
}
