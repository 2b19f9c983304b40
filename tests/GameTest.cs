// Each test starts from a fresh engine and a fresh data folder, as a new start of the player.
using System;
using System.IO;
using UnityEngine;

public abstract class GameTest : IDisposable
{
	protected readonly string m_DataPath = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));

	protected GameTest()
	{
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
