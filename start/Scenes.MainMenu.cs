// Scene "MainMenu": for now only its camera (the menu's table replaces this file).
using UnityEngine;
using static Builder;

public static partial class Scenes
{
	[Scene("MainMenu")]
	static void MainMenu()
	{
		Obj("Main Camera", tag: "MainCamera", pos: new Vector3(0f, 1f, -10f)).Add<Camera>();
	}
}
