// Scene tables: each scene is built by a static method of this class marked [Scene("Name")], in a partial file of its
// own (Scenes.<Name>.cs, with `using static Builder;`). Order is the build order (Application.LoadLevel(int)).
using System;
using System.Collections.Generic;
using System.Reflection;

public static partial class Scenes
{
	public static readonly string[] Order = { "Loader", "MainMenu", "GameLevel", "LevelEditorScene", "BasicExampleScene", "BasicNextScene", "AdvancedExampleScene", "AdvancedNextScene", "BoxVsMeshCollider", "CreateMesh", "MedalScale", "ServerLevelCrashTester", "MakeBucketFromServerLevels" };
	static Dictionary<string, Action> table;

	public static bool Build(string name)
	{
		if (table == null)
		{
			table = new Dictionary<string, Action>();
			foreach (MethodInfo m in typeof(Scenes).GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				foreach (SceneAttribute a in m.GetCustomAttributes<SceneAttribute>())
					table[a.Name] = m.CreateDelegate<Action>();
		}
		if (!table.TryGetValue(name, out Action build)) return false;
		build();
		return true;
	}
}

[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
public sealed class SceneAttribute : Attribute
{
	public readonly string Name;
	public SceneAttribute(string name) { Name = name; }
}
