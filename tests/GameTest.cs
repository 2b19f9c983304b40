// Each test starts from a fresh engine, a fresh data folder and the game's static fields as a new start has them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

public abstract class GameTest : IDisposable
{
	protected readonly string m_DataPath = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));

	// The game's writable static fields with the values a new start gives them.
	static readonly List<(FieldInfo field, object value)> s_Statics = typeof(Extern).Assembly.GetTypes()
		.Where(t => !t.IsGenericTypeDefinition)
		.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
		.Where(f => !f.IsLiteral && !f.IsInitOnly && !typeof(Delegate).IsAssignableFrom(f.FieldType))
		.Select(f => (f, f.GetValue(null))).ToList();

	// What the player's host printed, and the host, which a test makes (again, for a restart) as it needs.
	protected readonly StringWriter m_Out = new StringWriter();
	protected Host m_Host;

	// A new player's start, from the title's terms to the world.
	protected static readonly string[] ToTheWorld = { "tap TermsCheck", "tap PrivacyCheck", "tap guestLogin", "tap YesBtn", "tap TouchLabel", "tap SkipBtn" };
	// A plate of steak served to the first seat, and its money taken.
	protected static readonly string[] ServeOne = { "tap UI_B_3001", "drag UI_S_3001 B_3001", "drag B_3001 Customer_0", "tap Cash_0" };

	// A new player's first stage starts with its tutorial: the taps it asks for, the dish dropped on drop.
	protected static string[] Tutorial(string drop)
	{
		return new[] { "tap Ment", "tap Ment", "tap UI_B_3001", "tap Ment", "drag UI_S_3001 B_3001", "tap Ment", "drag B_3001 " + drop, "tap Ment" };
	}

	protected GameTest()
	{
		foreach (var (field, value) in s_Statics)
			field.SetValue(null, value is IList || value is IDictionary ? Activator.CreateInstance(value.GetType()) : value);
		Engine.Reset();
		Application.persistentDataPath = m_DataPath;
	}

	protected static void Frames(int n)
	{
		for (int i = 0; i < n; i++) Engine.Frame();
	}

	// Runs the commands, then "screen"; gives all that the player printed meanwhile.
	protected string Play(params string[] commands)
	{
		m_Out.GetStringBuilder().Clear();
		foreach (string c in commands.Append("screen")) m_Host.Command(c);
		return m_Out.ToString();
	}

	public void Dispose()
	{
		Engine.Reset();
		if (Directory.Exists(m_DataPath)) Directory.Delete(m_DataPath, true);
	}
}
