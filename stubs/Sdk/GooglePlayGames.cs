// Stand-in for Google Play Games (PlayGamesPlatform behind UnityEngine.Social): the sign-in is the sign-in stand-in's (Authenticate signs its one account in, SignOut ends it).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Servers;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform
	{
		const string Platform = "google";
		public static bool DebugLogEnabled { get; set; }
		public static readonly List<string> Calls = new List<string>();
		public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();

		class LocalUser : ILocalUser
		{
			public bool authenticated { get { return Hosts.Notice.SignedIn(Platform); } }
			public void Authenticate(Action<bool> callback)
			{
				Calls.Add("Authenticate");
				Hosts.Notice.SignIn(Platform);
				if (callback != null) callback(authenticated);
			}
		}

		readonly LocalUser m_LocalUser = new LocalUser();
		public ILocalUser localUser { get { return m_LocalUser; } }

		public static PlayGamesPlatform Activate()
		{
			Calls.Add("Activate");
			Social.Active = Instance;
			return Instance;
		}

		public void SignOut() { Calls.Add("SignOut"); Hosts.Notice.SignOut(Platform); }

		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			Calls.Add("ReportProgress " + achievementID + " " + progress);
			// Nothing is sent here: the callback only reports whether the account is signed in,
			// whereas the Play Games plugin reports how the request to the service went.
			if (callback != null) callback(m_LocalUser.authenticated);
		}

		public void ReportScore(long score, string board, Action<bool> callback)
		{
			Calls.Add("ReportScore " + board + " " + score);
			if (callback != null) callback(m_LocalUser.authenticated);
		}

		public void ShowAchievementsUI() { Calls.Add("ShowAchievementsUI"); }
		public void ShowLeaderboardUI() { Calls.Add("ShowLeaderboardUI"); }
	}
}
