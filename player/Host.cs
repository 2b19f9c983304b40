// The host's part of the player: starts the first scene, runs frames, and turns typed commands into taps, drags and screen dumps.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

public class Host
{
	public const int SettleFrames = 60;
	public const int WaitFrames = 300;
	readonly TextWriter m_Out;

	public Host(TextWriter output)
	{
		m_Out = output;
		Engine.Reset();
		WebHosts.Clear();
		Engine.SceneLoaded += name => m_Out.WriteLine("scene " + name);
		WebHosts.Served += (req, res) => m_Out.WriteLine("server " + req.Method + " " + req.Url + " -> " + res.Status + (res.Headers.TryGetValue("Result", out string result) ? " result " + result : ""));
		Scenes.Register();
		AndroidActivity.Install();
		Servers.Hosts.Register();
	}

	public void Start()
	{
		Engine.OpenScene("Logo");
		Frames(SettleFrames);
	}

	public void Frames(int n)
	{
		for (int i = 0; i < n && !Application.QuitRequested; i++) Frame();
	}

	static readonly FieldInfo s_Popups = typeof(PopupUIManager).GetField("m_PopupList", BindingFlags.Instance | BindingFlags.NonPublic);
	readonly HashSet<GameObject> m_Shown = new HashSet<GameObject>();

	// One frame, then each popup that the popup stack took since the last one.
	void Frame()
	{
		Engine.Frame();
		var manager = (PopupUIManager)UnityEngine.Object.FindObjectOfType(typeof(PopupUIManager));
		if (manager == null) return;
		foreach (GameObject popup in (List<GameObject>)s_Popups.GetValue(manager))
			if (popup != null && m_Shown.Add(popup)) m_Out.WriteLine("popup " + popup.name);
	}

	// Runs one typed command; false when the player is to stop.
	public bool Command(string line)
	{
		string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) return true;
		switch (words[0])
		{
			case "tap" when words.Length >= 2: Tap(line.Trim().Substring(4).Trim()); break;
			case "drag" when words.Length == 3: Drag(words[1], words[2]); break;
			case "frames" when words.Length == 2 && int.TryParse(words[1], out int n): Frames(n); break;
			case "back": Input.PressKey(KeyCode.Escape); Frames(SettleFrames); break;
			case "screen": Screen(); break;
			case "quit": return false;
			default: m_Out.WriteLine("commands: tap NAME, drag NAME NAME, frames N, back, screen, quit"); break;
		}
		return !Application.QuitRequested;
	}

	// The named active object, the newest of its name (a popup over another is on top); one not
	// there yet is waited for, up to ten seconds of game time.
	GameObject Find(string name)
	{
		GameObject go = Newest(name);
		for (int i = 0; go == null && i < WaitFrames && !Application.QuitRequested; i++)
		{
			Frame();
			go = Newest(name);
		}
		if (go == null) m_Out.WriteLine("no active object " + name);
		return go;
	}

	static GameObject Newest(string name)
	{
		if (name.Contains('/')) return Engine.Find(name);
		return Engine.ActiveObjects().Where(g => g.name == name).OrderBy(g => g.GetInstanceID()).LastOrDefault();
	}

	// A UIButton's onClick, else the OnClick message of a script on the object, else a press and release at its position.
	public void Tap(string name)
	{
		GameObject go = Find(name);
		if (go == null) return;
		UIButton button = go.GetComponent<UIButton>();
		if (button != null && button.onClick.Count > 0) button.SendMessage("OnClick");
		else if (go.GetComponents<MonoBehaviour>().Any(c => c.GetType().GetMethod("OnClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic) != null))
			go.SendMessage("OnClick");
		else
		{
			Input.Press(go.transform.position);
			Frame();
			Input.Release(go.transform.position);
		}
		Frames(SettleFrames);
	}

	public void Drag(string from, string to)
	{
		GameObject a = Find(from), b = Find(to);
		if (a == null || b == null) return;
		Vector3 p = a.transform.position, q = b.transform.position;
		Input.Press(p);
		Frame();
		for (int i = 1; i <= 10; i++)
		{
			Input.Move(Vector3.Lerp(p, q, i / 10f));
			Frame();
		}
		Input.Release(q);
		Frames(SettleFrames);
	}

	// The current scene, then the active buttons, labels and colliders with their texts.
	public void Screen()
	{
		m_Out.WriteLine("scene: " + Engine.CurrentScene);
		foreach (GameObject go in Engine.ActiveObjects())
		{
			UIButton button = go.GetComponent<UIButton>();
			UILabel label = go.GetComponent<UILabel>();
			if (button != null) m_Out.WriteLine("button " + go.name + (button.isEnabled ? "" : " (disabled)") + Text(go));
			else if (label != null) m_Out.WriteLine("label " + go.name + ": " + label.text);
			else if (go.GetComponent<Collider2D>() != null || go.GetComponent<BoxCollider>() != null) m_Out.WriteLine("collider " + go.name + Text(go));
		}
	}

	static string Text(GameObject go)
	{
		UILabel label = go.GetComponentInChildren<UILabel>();
		return label == null || string.IsNullOrEmpty(label.text) ? "" : ": " + label.text;
	}
}
