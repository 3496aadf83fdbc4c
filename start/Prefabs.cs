// Prefab tables: each prefab that the code loads (Resources.Load) or that a scene's inspector fields name is built by a
// static method of this class marked [Prefab("Name")] (several names may share one method that takes the name as its
// string parameter), in a partial file of its own. Get builds a template once per world (outside the world: no messages,
// not found by Find; Instantiate copies it).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static partial class Prefabs
{
	static Dictionary<string, MethodInfo> table;
	static readonly Dictionary<string, GameObject> built = new Dictionary<string, GameObject>();

	public static void Clear() { built.Clear(); }

	public static GameObject Get(string name)
	{
		if (built.TryGetValue(name, out GameObject go) && go != null) return go;
		if (table == null)
		{
			table = new Dictionary<string, MethodInfo>();
			foreach (MethodInfo m in typeof(Prefabs).GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				foreach (PrefabAttribute a in m.GetCustomAttributes<PrefabAttribute>())
					table[a.Name] = m;
		}
		if (!table.TryGetValue(name, out MethodInfo build))
		{
			Debug.LogError("No prefab named '" + name + "' in the host's tables.");
			return null;
		}
		go = Engine.BuildPrefab(() => build.GetParameters().Length == 1
			? build.CreateDelegate<Func<string, GameObject>>()(name)
			: build.CreateDelegate<Func<GameObject>>()());
		built[name] = go;
		return go;
	}
}

[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
public sealed class PrefabAttribute : Attribute
{
	public readonly string Name;
	public PrefabAttribute(string name) { Name = name; }
}
