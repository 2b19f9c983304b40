// Stand-in for Google Play Games (PlayGamesPlatform behind UnityEngine.Social): not signed in unless a test sets TestSignIn.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform
	{
		// A test signs in by setting this: Authenticate then succeeds (false: the player is not signed in).
		public static bool TestSignIn;
		public static bool DebugLogEnabled { get; set; }
		public static readonly List<string> Calls = new List<string>();
		public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();

		class LocalUser : ILocalUser
		{
			public bool authenticated { get; set; }
			public void Authenticate(Action<bool> callback)
			{
				Calls.Add("Authenticate");
				authenticated = TestSignIn;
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

		public void SignOut() { Calls.Add("SignOut"); m_LocalUser.authenticated = false; }

		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			Calls.Add("ReportProgress " + achievementID + " " + progress);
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
