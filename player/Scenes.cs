// The scene table: for each scene the root objects that the host makes, with the scripts that run there.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Scenes
{
	// Each root: its name and the component types it carries; a scene is registered when all its scripts are in the build.
	public static readonly Dictionary<string, (string name, string[] components)[]> Table = new Dictionary<string, (string, string[])[]>
	{
	};

	public static void Register()
	{
		foreach (var scene in Table)
		{
			var roots = scene.Value;
			Type[][] types = Array.ConvertAll(roots, r => Array.ConvertAll(r.components, Find));
			if (Array.Exists(types, t => Array.Exists(t, x => x == null))) continue;
			Engine.RegisterScene(scene.Key, () =>
			{
				for (int i = 0; i < roots.Length; i++)
				{
					var go = new GameObject(roots[i].name);
					if (roots[i].name == "Main Camera") go.tag = "MainCamera";
					foreach (Type t in types[i]) go.AddComponent(t);
				}
			});
		}
	}

	static Type Find(string name)
	{
		try { return Resources.FindType(name); }
		catch (InvalidOperationException) { return null; }
	}
}
