// Stand-in for Unity's Time, Input, Debug, Application, SceneManager and coroutine yields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float fixedDeltaTime = 0.02f;
		public static float timeScale = 1f;

		internal static void Reset() { time = 0f; deltaTime = 0f; timeScale = 1f; }

		internal static void BeginFrame(float step)
		{
			deltaTime = step * timeScale;
			time += deltaTime;
		}
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	public enum KeyCode { Escape = 27 }

	// The player sets the mouse state; a press is seen for one frame as down, a release for one frame as up. A key
	// (the device's back key is Escape) is seen for one frame as down.
	public static class Input
	{
		static bool s_Held, s_Down, s_Up;
		static KeyCode? s_Key;
		public static Vector3 mousePosition { get; private set; }
		/// <summary>
		/// This is always empty, so no touch is ever seen; Unity reports the screen's touches.
		/// </summary>
		public static Touch[] touches { get { return new Touch[0]; } }

		internal static void Reset() { s_Held = s_Down = s_Up = false; s_Key = null; mousePosition = Vector3.zero; }

		public static void Press(Vector3 position) { mousePosition = position; s_Held = true; s_Down = true; }
		public static void Move(Vector3 position) { mousePosition = position; }
		public static void Release(Vector3 position) { mousePosition = position; s_Held = false; s_Up = true; }
		public static void PressKey(KeyCode key) { s_Key = key; }

		internal static void EndFrame() { s_Down = false; s_Up = false; s_Key = null; }

		public static bool GetKeyDown(KeyCode key) { return s_Key == key; }

		/// <summary>
		/// Only button 0 exists here; other buttons always read false, unlike in Unity.
		/// </summary>
		public static bool GetMouseButtonDown(int button) { return button == 0 && s_Down; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && s_Up; }
		public static bool GetMouseButton(int button) { return button == 0 && s_Held; }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
		public static void LogException(Exception ex) { Console.WriteLine("Exception: " + ex); }
	}

	public enum RuntimePlatform { WindowsEditor, IPhonePlayer, Android, WebGLPlayer }

	public enum SystemLanguage { Chinese = 6, English = 10, French = 14, German = 15, Japanese = 22, Korean = 23, Spanish = 34, Unknown = 42 }

	public static class Application
	{
		static string s_DataPath;
		public static RuntimePlatform platform = RuntimePlatform.Android;
		public static SystemLanguage systemLanguage = SystemLanguage.English;
		public static bool isEditor { get { return false; } }
		public static bool QuitRequested { get; private set; }
		public static event Action<string> UrlOpened;

		// The folder that keeps the saves: the PLAYERDATA setting, else ./playerdata.
		public static string persistentDataPath
		{
			get
			{
				if (s_DataPath == null)
					s_DataPath = Path.GetFullPath(Environment.GetEnvironmentVariable("PLAYERDATA") ?? "playerdata");
				Directory.CreateDirectory(s_DataPath);
				return s_DataPath;
			}
			// This path can be set here; in Unity persistentDataPath is read-only.
			set { s_DataPath = value; }
		}

		public static string dataPath { get { return Resources.Root; } }

		public static void OpenURL(string url)
		{
			Console.WriteLine("OpenURL " + url);
			UrlOpened?.Invoke(url);
		}

		public static void Quit()
		{
			Console.WriteLine("Application.Quit");
			// This only sets a flag and the program keeps running; a Unity player shuts down.
			QuitRequested = true;
		}

		internal static void Reset() { QuitRequested = false; }
	}

	public class YieldInstruction { }

	public class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		internal float m_Until;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; } = true;
		/// <summary>
		/// Progress here is only 0 or 1; Unity reports fractions while loading.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		// Loads at the end of the frame, as Unity does.
		public static void LoadScene(string sceneName) { Engine.LoadScene(sceneName); }
	}
}

namespace UnityEngine.Profiling
{
	// The game only imports this namespace.
	public static class Profiler { }
}
