// Stand-in for the notice and sign-in service: the game's configuration (server and CDN addresses, notices), the account, terms and support calls, and the sign-in platform's REST API, for a guest that is not signed in.
using System;
using System.Collections.Generic;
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
		const string AccountPrefix = "com.evdalin.cookingadventureforkakao-";

		// Result and reason codes of the client's Errors enum.
		const int Ok = 0, NotResponse = 30, GiftCodeInvalid = 31, UnlinkComplete = 32;
		const int NoWinner = 1001;

		// The notices shown at start ({"id","view_type","today","title","message","link","image"}); none by default.
		public readonly JsonArray Notices = new JsonArray();
		// The servers' time that the client takes (UTC).
		public Func<DateTime> Clock = Hosts.Now;
		// What the calls recorded: user id -> the privacy policy version agreed to; user ids unlinked.
		public readonly Dictionary<string, string> PolicyAgreed = new Dictionary<string, string>();
		public readonly HashSet<string> Unlinked = new HashSet<string>();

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
						["notice"] = Notices.DeepClone(),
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

		// The platform's REST API (ObnenixSDKManager): only a signed-in player holds a token; a guest's
		// call is refused as the platform refuses a missing token ({"code":-401}).
		public WebResponse HandleApi(WebRequest request)
		{
			if (string.IsNullOrEmpty(Token(request)))
				return Hosts.Json(new JsonObject { ["code"] = -401, ["msg"] = "this access token does not exist" }, 401);
			switch (request.Path)
			{
				case "/v1/api/talk/profile":
					return Hosts.Json(new JsonObject { ["nickName"] = "", ["thumbnailURL"] = "", ["profileImageURL"] = "" });
				case "/v1/friends":
					// No friends play here; "null" is the last page, as the caller tests it.
					return Hosts.Json(new JsonObject { ["elements"] = new JsonArray(), ["total_count"] = 0, ["before_url"] = "null", ["after_url"] = "null" });
				case "/v2/api/talk/message/send":
					return Hosts.Json(new JsonObject { ["code"] = -502, ["msg"] = "invalid friend's uuids" }, 400);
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

		// The game's account token is the package name and the user id.
		static string UserOf(WebRequest request)
		{
			string token = Token(request);
			if (token == null || !token.StartsWith(AccountPrefix) || token.Length == AccountPrefix.Length)
				return null;
			return token.Substring(AccountPrefix.Length);
		}
	}
}
