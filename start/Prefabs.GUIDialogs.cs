// Prefab "GUIDialogs" (Resources.Load by GUIDialogs.Singleton): the persistent IMGUI dialogs; its textures, click sound
// and box style are blank placeholders (texture buttons are named after their field: desertPreview, ...).
using UnityEngine;
using static Builder;

public static partial class Prefabs
{
	[Prefab("GUIDialogs")]
	static GameObject GUIDialogs()
	{
		GameObject go = Obj("GUIDialogs");
		go.Add<GUIDialogs>();
		return go;
	}
}
