// Stand-in for the game's servers as a whole: one call registers the CDN, the notice/sign-in service and the game server on their hosts.
using System;
using System.Text.Json.Nodes;
using UnityEngine;

namespace Servers
{
	public static class Hosts
	{
		public static CdnServer Cdn { get; private set; }
		public static NoticeServer Notice { get; private set; }
		public static GameServer Game { get; private set; }

		// The servers' clock (UTC): now, moved by the CLOCKDAYS setting (days, may be negative or fractional), so that a
		// run can reach a date that a job waits on (a season's end, a comeback after days away).
		public static DateTime Now()
		{
			string days = Environment.GetEnvironmentVariable("CLOCKDAYS");
			return DateTime.UtcNow.AddDays(string.IsNullOrEmpty(days) ? 0 : double.Parse(days, System.Globalization.CultureInfo.InvariantCulture));
		}

		// Once before the game's first request (again after WebHosts.Clear, or to start from new settings).
		public static void Register()
		{
			Cdn = CdnServer.Register();
			Notice = NoticeServer.Register();
			Game = GameServer.Register();
		}

		// A field of an application/x-www-form-urlencoded body, or null. Base64 has no spaces, so a '+'
		// sent unescaped (read as a space) is given back.
		internal static string FormField(string body, string name)
		{
			foreach (string pair in (body ?? "").Split('&'))
			{
				int eq = pair.IndexOf('=');
				if (eq > 0 && Unescape(pair.Substring(0, eq)) == name)
					return Unescape(pair.Substring(eq + 1));
			}
			return null;
		}

		static string Unescape(string s) { return Uri.UnescapeDataString(s.Replace('+', ' ')); }

		internal static WebResponse Json(JsonNode body, int status = 200)
		{
			WebResponse response = WebResponse.Text(body.ToJsonString(), status);
			response.Headers["Content-Type"] = "application/json";
			return response;
		}

		// A failed reply as the client reads it: the status code again in the "STATUS" header.
		internal static WebResponse Status(int code)
		{
			string reason = code == 400 ? "Bad Request" : code == 401 ? "Unauthorized" : code == 404 ? "Not Found" : code == 501 ? "Not Implemented" : "Error";
			WebResponse response = WebResponse.Text(reason, code);
			response.Headers["STATUS"] = code + " " + reason;
			return response;
		}
	}
}
