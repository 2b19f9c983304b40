// Stand-in for the device and platform parts of Unity: the Android bridge, Handheld, SystemInfo, the clipboard and Social (never signed in).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }
	public enum FullScreenMovieScalingMode { None, AspectFit, AspectFill, Fill }

	public static class Handheld
	{
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
		{
			// Plays nothing and always returns true, whereas Unity plays the movie on a handheld
			// device.
			return true;
		}
	}

	public static class SystemInfo
	{
		/// <summary>
		/// Returns this fixed text, whereas Unity reports the model of the device it runs on.
		/// </summary>
		public static string deviceModel { get { return "Stand-in device"; } }
		public static string operatingSystem { get { return "Android OS 9 / API-28"; } }
	}

	public static class GUIUtility
	{
		public static string systemCopyBuffer { get; set; } = "";
	}

	public static class AndroidJNI
	{
		/// <summary>
		/// Attaches nothing and always returns 0.
		/// </summary>
		public static int AttachCurrentThread() { return 0; }
	}

	// A Java class on the device: the device stand-in answers the static calls that the game waits on; every other call does nothing.
	public class AndroidJavaObject : IDisposable
	{
		public static Func<string, string, object[], object> Device;
		readonly string m_ClassName;

		public AndroidJavaObject(string className, params object[] args) { m_ClassName = className; }

		public void CallStatic(string methodName, params object[] args) { Device?.Invoke(m_ClassName, methodName, args); }

		public T CallStatic<T>(string methodName, params object[] args)
		{
			object r = Device?.Invoke(m_ClassName, methodName, args);
			return r is T t ? t : default(T);
		}

		public void Call(string methodName, params object[] args) { CallStatic(methodName, args); }
		public T Call<T>(string methodName, params object[] args) { return CallStatic<T>(methodName, args); }
		public T GetStatic<T>(string fieldName) { return CallStatic<T>(fieldName); }
		/// <summary>
		/// Does nothing here, whereas Unity releases the Java object's reference.
		/// </summary>
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ReportProgress(string achievementID, double progress, Action<bool> callback);
		void ReportScore(long score, string board, Action<bool> callback);
		void ShowAchievementsUI();
		void ShowLeaderboardUI();
	}
}

namespace UnityEngine
{
	using UnityEngine.SocialPlatforms;

	// Hands each call to the active platform; with none, nobody is signed in.
	public static class Social
	{
		class LocalUser : ILocalUser
		{
			public bool authenticated { get { return false; } }
			public void Authenticate(Action<bool> callback) { callback(false); }
		}

		static readonly ILocalUser s_NoUser = new LocalUser();
		public static ISocialPlatform Active { get; set; }
		public static ILocalUser localUser { get { return Active?.localUser ?? s_NoUser; } }

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			if (Active != null) Active.ReportProgress(achievementID, progress, callback); else callback(false);
		}

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			if (Active != null) Active.ReportScore(score, board, callback); else callback(false);
		}

		public static void ShowAchievementsUI() { Active?.ShowAchievementsUI(); }
		public static void ShowLeaderboardUI() { Active?.ShowLeaderboardUI(); }
	}
}
