// Stand-in for Firebase (app dependency check and Cloud Messaging): records calls; dependencies answer unavailable, so no token or message ever arrives.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Firebase
{
	public enum DependencyStatus { Available, UnavailableDisabled, UnavailableInvalid, UnavilableMissing, UnavailablePermission, UnavailableUpdaterequired, UnavailableUpdating, UnavailableOther }

	public sealed class FirebaseApp
	{
		public static readonly List<string> Calls = new List<string>();

		public static Task<DependencyStatus> CheckAndFixDependenciesAsync()
		{
			Calls.Add("CheckAndFixDependenciesAsync");
			// Always answers UnavailableOther without checking anything, whereas the Firebase SDK
			// checks the device's Google Play services and can report Available.
			return Task.FromResult(DependencyStatus.UnavailableOther);
		}
	}
}

namespace Firebase.Messaging
{
	public sealed class FirebaseNotification
	{
		public string Title { get; set; }
		public string Body { get; set; }
	}

	public sealed class FirebaseMessage
	{
		public string From { get; set; } = "";
		public Uri Link { get; set; }
		public IDictionary<string, string> Data { get; set; } = new Dictionary<string, string>();
		public FirebaseNotification Notification { get; set; }
	}

	public sealed class MessageReceivedEventArgs : EventArgs
	{
		public MessageReceivedEventArgs(FirebaseMessage message) { Message = message; }
		public FirebaseMessage Message { get; private set; }
	}

	public sealed class TokenReceivedEventArgs : EventArgs
	{
		public TokenReceivedEventArgs(string token) { Token = token; }
		public string Token { get; private set; }
	}

	public sealed class FirebaseMessaging
	{
		public static readonly List<string> Calls = new List<string>();

		// Never raised: messaging is not available here.
#pragma warning disable CS0067
		public static event EventHandler<MessageReceivedEventArgs> MessageReceived;
		public static event EventHandler<TokenReceivedEventArgs> TokenReceived;
#pragma warning restore CS0067

		public static void Subscribe(string topic) { Calls.Add("Subscribe " + topic); }
	}
}
