// Stand-in for the Facebook SDK (Facebook.Unity): init works, the session is the sign-in stand-in's (the login signs its one account in, a later start finds it), the graph answers that account's profile and friends, dialogs answer cancelled; no network.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Servers;

namespace Facebook.Unity
{
	/// <summary>
	/// Each public FB call appends a line naming it to Calls and, when given a callback, invokes it
	/// before returning, with a Result that serves as every result interface. Login state is not
	/// kept here: IsLoggedIn and CurrentAccessToken both read Hosts.Notice under the facebook
	/// platform.
	/// </summary>
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod { GET, POST, DELETE }

	public interface IResult
	{
		string Error { get; }
		bool Cancelled { get; }
		string RawResult { get; }
	}
	public interface ILoginResult : IResult { }
	public interface IGraphResult : IResult { }
	public interface IShareResult : IResult { }
	public interface IAppRequestResult : IResult { }
	public interface IPayResult : IResult { }

	class Result : ILoginResult, IGraphResult, IShareResult, IAppRequestResult, IPayResult
	{
		public string Error { get; set; }
		public bool Cancelled { get; set; }
		public string RawResult { get; set; }

		public static Result Ok(string raw) { return new Result { RawResult = raw }; }
		public static Result Cancel() { return new Result { Cancelled = true, RawResult = "{\"cancelled\":true}" }; }
		public static Result Fail(string error)
		{
			return new Result { Error = error, RawResult = "{\"error\":{\"message\":\"" + error + "\"}}" };
		}
	}

	public class AccessToken
	{
		// The sign-in stand-in's account while its session is on.
		public static AccessToken CurrentAccessToken { get { return FB.IsLoggedIn ? new AccessToken(Hosts.Notice.Account["id"].GetValue<string>()) : null; } }
		public string UserId { get; private set; }
		public string TokenString { get; private set; }

		internal AccessToken(string userId) { UserId = userId; TokenString = "token-" + userId; }
	}

	public static class FB
	{
		const string Platform = "facebook";
		public static readonly List<string> Calls = new List<string>();

		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn { get { return Hosts.Notice.SignedIn(Platform); } }

		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null)
		{
			Calls.Add("Init");
			IsInitialized = true;
			// The callback runs before Init returns, unlike the Facebook SDK, where initialization
			// completes asynchronously.
			if (onInitComplete != null) onInitComplete();
		}

		public static void ActivateApp() { Calls.Add("ActivateApp"); }

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			Calls.Add("LogInWithReadPermissions " + (permissions == null ? "" : string.Join(",", permissions)));
			// This signs in at once with no dialog, and the callback always reports success; the
			// Facebook SDK shows a login dialog that the user can cancel.
			Hosts.Notice.SignIn(Platform);
			if (callback != null) callback(Result.Ok(new JsonObject { ["user_id"] = AccessToken.CurrentAccessToken.UserId }.ToJsonString()));
		}

		public static void LogOut()
		{
			Calls.Add("LogOut");
			Hosts.Notice.SignOut(Platform);
		}

		// Graph calls: answered for the signed-in user only (their profile, their friends who play, no requests); anything else fails.
		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
		{
			Calls.Add("API " + method + " " + query);
			if (callback != null) callback(Graph(query, method));
		}

		static Result Graph(string query, HttpMethod method)
		{
			if (!IsLoggedIn) return Result.Fail("An active access token must be used to query information about the current user.");
			string path = query.TrimStart('/');
			int q = path.IndexOf('?');
			if (q >= 0) path = path.Substring(0, q);
			if (method == HttpMethod.DELETE) return Result.Ok("{\"success\":true}");
			if (path == "me")
				return Result.Ok(Person(Hosts.Notice.Account).ToJsonString());
			if (path == "me/friends")
				return Result.Ok(new JsonObject { ["data"] = new JsonArray(Hosts.Notice.Friends(true).Select(f => (JsonNode)Person(f)).ToArray()) }.ToJsonString());
			if (path == "me/apprequests") return Result.Ok("{\"data\":[]}");
			return Result.Fail("Unsupported get request.");
		}

		// {id, name, picture: {data: {url}}} of an account of the sign-in stand-in.
		static JsonObject Person(JsonNode account)
		{
			return new JsonObject { ["id"] = Str(account["id"]), ["name"] = Str(account["nickname"]), ["picture"] = new JsonObject { ["data"] = new JsonObject { ["url"] = Str(account["thumbnail"]) } } };
		}

		static string Str(JsonNode node) { return node.GetValue<string>(); }

		public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
		{
			Calls.Add("ShareLink " + contentURL);
			if (callback != null) callback(Result.Cancel());
		}

		public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
		{
			Calls.Add("AppRequest " + message);
			if (callback != null) callback(Result.Cancel());
		}

		public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
		{
			Calls.Add("LogAppEvent " + logEvent);
		}

		public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null)
		{
			Calls.Add("LogPurchase " + logPurchase + " " + currency);
		}

		public static class Canvas
		{
			// The pay dialog is not available here: the purchase answers cancelled (unpaid).
			public static void Pay(string product, string action = "purchaseitem", int quantity = 1, int? quantityMin = null, int? quantityMax = null, string requestId = null, string pricepointId = null, string testCurrency = null, FacebookDelegate<IPayResult> callback = null)
			{
				Calls.Add("Canvas.Pay " + product);
				if (callback != null) callback(Result.Cancel());
			}
		}
	}
}
