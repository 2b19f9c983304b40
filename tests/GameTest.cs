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

	public void Dispose()
	{
		Engine.Reset();
		if (Directory.Exists(m_DataPath)) Directory.Delete(m_DataPath, true);
	}
}
