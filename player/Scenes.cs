// The scene table: for each scene the root objects that the host makes, with the scripts that run there.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Scenes
{
	// Each root (or a child, as "Root/Child"): its name and the component types it carries.
	public static readonly Dictionary<string, (string name, Type[] components)[]> Table = new Dictionary<string, (string, Type[])[]>
	{
		{ "Logo", Roots(("LogoManager", new[] { typeof(LogoManager) })) },
		{ "ObnenixTitle", Roots(("ObnenixTitleManager", new[] { typeof(ObnenixTitleManager) })) },
		{ "FirstIntro", Roots(("FirstIntro", new[] { typeof(FirstIntro) }), ("UI Root/Ment", new[] { typeof(UILabel) }), ("UI Root/SkipBtn", new[] { typeof(UIButton) })) },
		{ "SecondIntro", Roots(("SecondIntro", new[] { typeof(SecondIntro) }), ("UI Root/Ment", new[] { typeof(UILabel) }), ("UI Root/SkipBtn", new[] { typeof(UIButton) })) },
		{ "FirstWorld", World() },
		{ "SecondWorld", World() },
		{ "CircleStage", Roots(("CycleStageManager", new[] { typeof(CycleStageManager) }), ("NormalStage", new Type[0]), ("MasterStage", new Type[0])) },
		{ "Game", Roots(("ThemeManager", new[] { typeof(ThemeManager) })) },
		{ "RankingLobby", Roots(("RankingLobbyManager", new[] { typeof(RankingLobbyManager) })) },
		{ "Resume", Roots(("ResumeManager", new[] { typeof(ResumeManager) })) },
	};

	// Every scene has the NGUI root and the main camera beside its own roots.
	static (string, Type[])[] Roots(params (string, Type[])[] own)
	{
		var roots = new List<(string, Type[])> { ("UI Root", new[] { typeof(UIPanel) }), ("Main Camera", new[] { typeof(Camera) }) };
		roots.AddRange(own);
		return roots.ToArray();
	}

	// The world's camera scrolls the map.
	static (string, Type[])[] World()
	{
		return new (string, Type[])[] { ("UI Root", new[] { typeof(UIPanel) }), ("Main Camera", new[] { typeof(Camera), typeof(ScrollCameraManager) }), ("WorldManager", new[] { typeof(WorldManager) }) };
	}

	public static void Register()
	{
		foreach (var scene in Table)
		{
			var roots = scene.Value;
			Engine.RegisterScene(scene.Key, () =>
			{
				foreach (var root in roots)
				{
					int slash = root.name.LastIndexOf('/');
					var go = new GameObject(root.name.Substring(slash + 1));
					if (slash > 0) go.transform.SetParent(Engine.Find(root.name.Substring(0, slash)).transform);
					if (root.name == "Main Camera") go.tag = "MainCamera";
					foreach (Type t in root.components) go.AddComponent(t);
				}
			});
		}
	}
}
