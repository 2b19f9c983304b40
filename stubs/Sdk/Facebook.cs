// Stand-in for the Facebook SDK (Facebook.Unity): init works, nobody is signed in unless a test sets FB.TestUserId, dialogs answer cancelled; no network.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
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
		public static AccessToken CurrentAccessToken { get; internal set; }
		public string UserId { get; private set; }
		public string TokenString { get; private set; }

		internal AccessToken(string userId) { UserId = userId; TokenString = "token-" + userId; }
	}

	public static class FB
	{
		// A test signs in by setting this: the login dialog then succeeds as that user (null: the user cancels it).
		public static string TestUserId;
		public static string TestUserName = "Facebook User";
		public static readonly List<string> Calls = new List<string>();

		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null)
		{
			Calls.Add("Init");
			IsInitialized = true;
			if (onInitComplete != null) onInitComplete();
		}

		public static void ActivateApp() { Calls.Add("ActivateApp"); }

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			Calls.Add("LogInWithReadPermissions " + (permissions == null ? "" : string.Join(",", permissions)));
			if (TestUserId != null) AccessToken.CurrentAccessToken = new AccessToken(TestUserId);
			if (callback != null) callback(IsLoggedIn ? Result.Ok("{\"user_id\":\"" + TestUserId + "\"}") : Result.Cancel());
		}

		public static void LogOut()
		{
			Calls.Add("LogOut");
			AccessToken.CurrentAccessToken = null;
		}

		// Graph calls: answered for the signed-in user only (their profile, no friends, no requests); anything else fails.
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
				return Result.Ok("{\"id\":\"" + AccessToken.CurrentAccessToken.UserId + "\",\"name\":\"" + TestUserName + "\",\"picture\":{\"data\":{\"url\":\"\"}}}");
			if (path == "me/friends" || path == "me/apprequests") return Result.Ok("{\"data\":[]}");
			return Result.Fail("Unsupported get request.");
		}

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
