// Scene "LevelEditorScene": the game level (GameLevel's table: truck, passengers, HUD, GameController...) plus the editor:
// LevelEditor and LevelEditorCam (made first, so that their Start runs before GameController's, which initialises them
// and enters edit mode), and on the HUD the palette (TabManager: 6 tabs along the top, 4 piece slots down the right
// edge, outside the editor's GUI clip region), the clear-level box and the duplicate, level-settings and back buttons.
using UnityEngine;
using static Builder;

public static partial class Scenes
{
	[Scene("LevelEditorScene")]
	static void LevelEditorScene()
	{
		GameObject editorGO = Obj("LevelEditor");
		LevelEditor editor = editorGO.Add<LevelEditor>(e =>
		{
			e.dashCornerSize = 6; e.dashLineHeight = 4; e.dashLineSpaceHeight = 3; e.groundEdgePadding = 10f;
			e.nothingTexture = A<Texture2D>("delete");
		});
		editorGO.Add<LevelEditorCam>(c => { c.camZoomDistExtents = new Vector2(35f, 350f); c.camZoomSpeed = 5f; c.camZoomSpeediOS = 0.5f; });

		GameLevel();

		GameObject hud = GameObject.Find("/HUD");
		Camera hudCam = GameObject.Find("/HUD/HUDCamera").camera;
		GameObject palette = Obj("palette", hud);
		// A box on the HUD layer with a label, at a viewport point of the HUD camera, 10 in front of it.
		System.Func<string, float, float, string, GameObject> item = (name, vx, vy, label) =>
			Obj(name, palette, layer: HudLayer, pos: hudCam.ViewportToWorldPoint(new Vector3(vx, vy, 10f)), box: new Vector3(0.2f, 0.8f, 1.5f), text: label);
		var tabs = new Collider[6];
		for (int i = 0; i < tabs.Length; i++) tabs[i] = item("tab" + i, 0.12f + 0.12f * i, 0.87f, "").collider;
		var slots = new Collider[4];
		for (int i = 0; i < slots.Length; i++) slots[i] = item("slot" + i, 0.94f, 0.75f - 0.09f * i, "").collider;
		GameObject clear = item("clearLevel", 0.94f, 0.36f, "Clear");
		palette.Add<TabManager>(t =>
		{
			t.tabColliders = tabs; t.slotColliders = slots; t.clearLevelCollider = clear.collider; t.hudCamera = hudCam;
			t.activeTabMaterial = A<Material>("activeTab"); t.inactiveTabMaterial = A<Material>("inactiveTab");
		});
		GameObject duplicate = item("duplicate", 0.94f, 0.27f, "Duplicate");
		duplicate.Add<Button>(b => b.action = "duplicate");
		editor.duplicateButtonCollider = duplicate.collider;
		item("levelSettings", 0.94f, 0.18f, "Settings").Add<Button>(b => b.action = "levelSettings");
		item("backToLevelSelect", 0.94f, 0.09f, "Back").Add<Button>(b => b.action = "backtolevelselect");
	}
}
