// Stand-in for the notice and sign-in service: the game's configuration (server and CDN addresses, notices), the account, terms and support calls, the sign-in of its one account (signin.json) and the sign-in platform's REST API.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;

namespace Servers
{
	public class NoticeServer
	{
		public const string Host = "notice.game-server.example";
		public const string ApiHost = "game-kapi.obnenix.com";
		public const string GameHttp = "http://" + GameServer.Host + "/";
		public const string GameHttps = "https://" + GameServer.Host + "/";
		public const string AssetFolder = "0";
		const string NoticesFileName = "notices.json";

		// Result and reason codes of the client's Errors enum.
		const int Ok = 0, NotResponse = 30, GiftCodeInvalid = 31, UnlinkComplete = 32;
		const int NoWinner = 1001;

		// The notices shown at start: [{"id","view_type","today","title","message","link","image"}] in notices.json beside the
		// game server's user state, read at each request so that a run can add some; none when it is missing.
		public string NoticesFile { get { return Path.Combine(Hosts.Game.StateFolder, NoticesFileName); } }
		// The servers' time that the client takes (UTC).
		public Func<DateTime> Clock = Hosts.Now;
		// What the calls recorded: user id -> the privacy policy version agreed to; user ids unlinked.
		public readonly Dictionary<string, string> PolicyAgreed = new Dictionary<string, string>();
		public readonly HashSet<string> Unlinked = new HashSet<string>();
		// The one account that a login signs in, with its friends.
		readonly string m_AccountFile = Path.Combine(Resources.FindUp(Path.Combine("stubs", "Servers")), "signin.json");
		// The platforms signed in ("obnenix", "facebook", "google"), one a line, beside the game server's user, so a later start finds its session.
		public string SessionFile { get { return Path.Combine(Hosts.Game.StateFolder, "signin.txt"); } }

		public static NoticeServer Register()
		{
			NoticeServer server = new NoticeServer();
			WebHosts.Register(Host, server.Handle);
			WebHosts.Register(ApiHost, server.HandleApi);
			return server;
		}

		// GetNoticeUrl() + path: the configuration at "/", then accountv2/privacy_policy/agree (GlobalTitleManager),
		// account/unlink, support/qa and support/winner (OptionPopup).
		public WebResponse Handle(WebRequest request)
		{
			string body = request.BodyText;
			string user = UserOf(request);
			switch (request.Path)
			{
				case "/":
					return Hosts.Json(new JsonObject
					{
						["Http"] = GameHttp,
						["Https"] = GameHttps,
						["AssetURL"] = CdnServer.AssetURL,
						["CdnURL"] = CdnServer.CdnURL,
						["AssetVersion"] = new JsonObject { ["Android"] = new JsonObject { ["40100"] = AssetFolder } },
						["notice"] = File.Exists(NoticesFile) ? JsonNode.Parse(File.ReadAllText(NoticesFile)) : new JsonArray(),
						["RankingEvent"] = RankingSeason.Event(),
						["ServerTime"] = RankingSeason.Time(Clock()),
					});
				case "/accountv2/privacy_policy/agree":
					PolicyAgreed[Hosts.FormField(body, "user_id") ?? ""] = Hosts.FormField(body, "policyversion") ?? "";
					return Hosts.Json(new JsonObject { ["result"] = Ok });
				case "/account/unlink":
					if (user == null)
						return Hosts.Json(new JsonObject { ["result"] = false, ["reason"] = NotResponse });
					if (!Unlinked.Add(user))
						return Hosts.Json(new JsonObject { ["result"] = false, ["reason"] = UnlinkComplete });
					return Hosts.Json(new JsonObject { ["result"] = true });
				case "/support/qa":
					if (user == null)
						return Hosts.Json(new JsonObject { ["result"] = NotResponse });
					return Hosts.Json(new JsonObject { ["result"] = Ok, ["url"] = "https://" + Host + "/support/qa/" + Uri.EscapeDataString(user) });
				case "/support/winner":
					// No prize draw has winners here.
					return Hosts.Json(new JsonObject { ["result"] = GiftCodeInvalid, ["reason"] = NoWinner });
			}
			return Hosts.Status(404);
		}

		//-----------------------------------------------
		// The sign-in of the one account
		//-----------------------------------------------
		public JsonObject Account { get { return State()["account"].AsObject(); } }

		// The account's friends: registered (players of the game) or invitable.
		public IEnumerable<JsonNode> Friends(bool registered)
		{
			return State()["friends"].AsArray().Where(f => f["registered"].GetValue<bool>() == registered);
		}

		JsonObject State() { return JsonNode.Parse(File.ReadAllText(m_AccountFile)).AsObject(); }

		public bool SignedIn(string platform) { return Sessions().Contains(platform); }

		// The player's login: the account is signed in on the platform; its profile.
		public JsonObject SignIn(string platform)
		{
			List<string> sessions = Sessions();
			if (!sessions.Contains(platform))
				WriteSessions(sessions.Append(platform));
			return Account;
		}

		public void SignOut(string platform) { WriteSessions(Sessions().Where(p => p != platform)); }

		List<string> Sessions() { return File.Exists(SessionFile) ? File.ReadAllLines(SessionFile).ToList() : new List<string>(); }

		void WriteSessions(IEnumerable<string> sessions)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(SessionFile));
			File.WriteAllLines(SessionFile, sessions);
		}

		// The platform's REST API (ObnenixSDKManager): only the token of the signed-in account is taken; another
		// call is refused as the platform refuses a missing token ({"code":-401}).
		public WebResponse HandleApi(WebRequest request)
		{
			JsonObject account = Account;
			if (!SignedIn("obnenix") || Token(request) != account["token"].GetValue<string>())
				return Hosts.Json(new JsonObject { ["code"] = -401, ["msg"] = "this access token does not exist" }, 401);
			switch (request.Path)
			{
				case "/v1/api/talk/profile":
					return Hosts.Json(new JsonObject { ["nickName"] = account["nickname"].DeepClone(), ["thumbnailURL"] = account["thumbnail"].DeepClone(), ["profileImageURL"] = account["thumbnail"].DeepClone() });
				case "/v1/friends":
					// One page of the filter's friends; "null" is the last page, as the caller tests it.
					bool registered = Hosts.FormField(new Uri(request.Url).Query.TrimStart('?'), "friend_filter") == "registered";
					JsonArray elements = new JsonArray(Friends(registered).Select(f => (JsonNode)new JsonObject
					{
						[registered ? "id" : "uuid"] = f[registered ? "id" : "uuid"].DeepClone(),
						["profile_nickname"] = f["nickname"].DeepClone(),
						["profile_thumbnail_image"] = f["thumbnail"].DeepClone(),
						["allowed_msg"] = f["allowed_msg"].DeepClone(),
					}).ToArray());
					return Hosts.Json(new JsonObject { ["elements"] = elements, ["total_count"] = elements.Count, ["before_url"] = "null", ["after_url"] = "null" });
				case "/v2/api/talk/message/send":
					// An invite to an invitable friend's uuid; one who blocks messages is refused as the platform does.
					string uuid = Hosts.FormField(request.BodyText, "receiver_id");
					JsonNode friend = Friends(false).FirstOrDefault(f => f["uuid"].GetValue<string>() == uuid);
					if (friend == null)
						return Hosts.Json(new JsonObject { ["code"] = -502, ["msg"] = "invalid friend's uuids" }, 400);
					if (!friend["allowed_msg"].GetValue<bool>())
						return Hosts.Json(new JsonObject { ["code"] = -530, ["msg"] = "inviting user has blocked application" }, 400);
					return Hosts.Json(new JsonObject { ["successful_receiver_uuids"] = new JsonArray(uuid) });
			}
			return Hosts.Json(new JsonObject { ["code"] = -3, ["msg"] = "not found" }, 404);
		}

		// "Bearer {token}" -> token.
		static string Token(WebRequest request)
		{
			string value = null;
			foreach (KeyValuePair<string, string> h in request.Headers)
				if (h.Key.Equals("Authorization", StringComparison.OrdinalIgnoreCase))
					value = h.Value;
			if (value == null || !value.StartsWith("Bearer "))
				return null;
			return value.Substring(7).Trim().TrimStart('{').TrimEnd('}');
		}

		// The game's account token is the package name, '-' and the user id.
		static string UserOf(WebRequest request)
		{
			string token = Token(request);
			int dash = token == null ? -1 : token.LastIndexOf('-');
			if (dash < 0 || dash == token.Length - 1)
				return null;
			return token.Substring(dash + 1);
		}
	}
}
