// The level editor (LevelEditorScene) opened on an own level from My Levels, driven with the mouse and keys:
// select, move, rotate, scale, delete, duplicate, palette drops, pan and zoom, play-testing, level settings, reset.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Each test checks two copies of the level: the objects in the scene, and the level read back from
/// My Levels on disk through Stored. An edit that reaches only one of them fails.
/// </summary>
public class EditorTests : GameTest
{
	// Main menu -> level select -> My Levels -> NewLevel -> desert style -> edit; pieces can go in the new level first.
	LevelObject Open(Action<LevelObject> prepare = null)
	{
		Boot();
		Do("wait 3", "click startgame", "wait 1", "click MyLevels", "wait 1", "click NewLevel", "gui desertPreview", "wait 1");
		LevelObject level = PrimaryController.Singleton.selectedLevel;
		// The level is written out before edit is clicked, so the editor opens it with the
		// prepared pieces already in place.
		if (prepare != null) { prepare(level); level.WriteData(); }
		Do("click edit", "wait 4");
		return level;
	}

	static void TntAndCactus(LevelObject level)
	{
		// The cactus sits at x -1, which is why its drag test measures pixels per unit at x -1.
		level.Obstacles.Add(new ObstacleDecoInfo("TNT", new Vector3(0f, 0f, 30f), Vector3.zero, Vector3.one));
		level.Decorations.Add(new ObstacleDecoInfo("cactus", new Vector3(-1f, 0f, 50f), Vector3.zero, Vector3.one));
	}

	// The level as stored in My Levels on disk.
	LevelObject Stored { get { return LocalStorage.Singleton.LoadLevels(LocalStorage.myLevelsFile)[0]; } }

	/// <summary>
	/// Placed pieces are clones under /Level. Find gives null once a piece is destroyed, and the
	/// delete tests rely on that.
	/// </summary>
	static GameObject Piece(string name) { return GameObject.Find("/Level/" + name + "(Clone)"); }
	// The TNT crate itself sits on a child of the placed piece.
	static GameObject Crate { get { return GameObject.Find("/Level/TNT(Clone)/tnt"); } }
	static GameObject Tile(int i) { return GameController.level.groundTiles[i]; }
	static float[] TileZs { get { return GameController.level.groundTiles.Select(t => t.transform.localPosition.z).ToArray(); } }

	// The piece's selection box in GUI coordinates, as the editor draws it.
	static Rect Box(GameObject piece)
	{
		// Tests find the handles by offsets from this rect: 13 px out from the top-left corner to
		// rotate, 13 px right of the right edge to stretch, and 16 px out from the bottom-left
		// corner to scale evenly.
		return Utilities.BoundsYZToScreenRect(Utilities.GetBoundsContainingRenderers(piece.GetComponentsInChildren<MeshRenderer>()), Camera.main);
	}

	// A GUI point as a host screen point "X,Y" (y up).
	static string At(float x, float y) { return string.Format(CultureInfo.InvariantCulture, "{0},{1}", x, Screen.height - y); }

	/// <summary>
	/// WorldToScreenPoint already gives y up, so no flip against Screen.height is needed as in At.
	/// </summary>
	static string Point(Vector3 screen) { return string.Format(CultureInfo.InvariantCulture, "{0},{1}", screen.x, screen.y); }

	// Pixels on screen for one world unit along z in the plane of the level at x.
	static float PixelsPerUnit(float x) { return Camera.main.WorldToScreenPoint(new Vector3(x, 0f, 1f)).x - Camera.main.WorldToScreenPoint(new Vector3(x, 0f, 0f)).x; }

	[Fact]
	public void OpeningALevelBuildsItAndFliesTheCameraToTheStartViewInEditMode()
	{
		Boot();
		Do("wait 3", "click startgame", "wait 1", "click MyLevels", "wait 1", "click NewLevel", "gui desertPreview", "wait 1", "click edit");
		// Edit is clicked here without a wait, so frames run one at a time until the editor scene
		// has loaded, giving up after 600.
		for (int i = 0; i < 600 && Application.loadedLevelName != "LevelEditorScene"; i++) host.RunFrames(1);
		host.RunFrames(10);
		Assert.Equal(new[] { "startWithCollider", "ground_flat", "ground_flat", "ground_flat", "EndFlag" },
			GameController.level.groundTiles.Select(t => LevelSerializer.CleanName(t.name)));
		Assert.Equal("desert ground", LevelThemeManager.singleton.groundMaterial.mainTexture.name);
		// Just after loading, the camera is not yet at the start view; it gets there within one
		// more second.
		Assert.NotEqual(new Vector3(265.5339f, 10.5f, 45.55174f), Camera.main.transform.position);
		Do("wait 1");
		Assert.Equal(new Vector3(265.5339f, 10.5f, 45.55174f), Camera.main.transform.position);
		Assert.True(LevelEditor.singleton.enabled);
		Assert.False(GameController.singleton.enabled);
		Assert.True(GameObject.Find("/Car").rigidbody.isKinematic);
		string seen = Do("look");
		Assert.Contains("text: Ground", seen);
		Assert.Contains("text: ground_flat", seen);
		Assert.DoesNotContain("text: Ceiling", seen);
		Assert.DoesNotContain("text: My Levels", seen);
	}

	[Fact]
	public void AClickSelectsAPieceAndAClickOnNothingDeselects()
	{
		Open(l => { TntAndCactus(l); l.Specials.Add(new SpecialInfo("powerupRocket", new Vector3(0f, 3f, 70f))); });
		Assert.DoesNotContain("button: delete", Do("look"));
		string selected = Do("click TNT(Clone)", "look");
		Assert.Contains("button: delete", selected);
		Assert.Contains("box: ", selected);
		Assert.DoesNotContain("button: delete", Do("click " + At(500f, 100f), "look"));
		Assert.Contains("button: delete", Do("click powerupRocket(Clone)", "look"));	// a pickup is only a trigger in play
	}

	[Fact]
	public void DraggingTheSelectedPieceMovesItAndTheLevelIsSavedAndReopensSo()
	{
		LevelObject level = Open(TntAndCactus);
		// The expected z is 50 plus the 100 px drag divided by the pixels per unit at x -1. At 20
		// px per unit that is 5, giving z 55.
		float z = 50f + 100f / PixelsPerUnit(-1f);
		Do("click cactus(Clone)");
		Rect box = Box(Piece("cactus"));
		Do("drag " + At(box.center.x, box.center.y) + " 100 0");
		Assert.Equal(z, level.Decorations[0].pos.z, 2);
		Assert.Equal(z, Stored.Decorations[0].pos.z, 2);

		// Reopening through My Levels rebuilds the level from what was saved, so the cactus must
		// still be at the new z.
		Assert.Contains("screen: levelselect", Do("click backtolevelselect", "wait 3", "click MyLevels", "wait 1", "look"));
		Do("click edit", "wait 4");
		Assert.Equal(z, Piece("cactus").transform.localPosition.z, 2);
	}

	[Fact]
	public void TheRotateHandleTurnsADecoration()
	{
		LevelObject level = Open(TntAndCactus);
		Do("click cactus(Clone)");
		Rect box = Box(Piece("cactus"));
		// A 30 px drag to the right on the rotate handle is expected to turn the cactus 30 degrees
		// about x.
		Do("drag " + At(box.xMin - 13f, box.yMin - 13f) + " 30 0");
		Assert.Equal(30f, level.Decorations[0].rot.x, 1);
		Assert.Equal(30f, Stored.Decorations[0].rot.x, 1);
	}

	[Fact]
	public void TheScaleArrowStretchesAGroundTileAndTheTilesAfterItShift()
	{
		CultureInfo culture = CultureInfo.CurrentCulture;
		// The culture is restored in finally, so later tests keep their own culture whether or not
		// these asserts pass.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");	// a comma-decimal player
		try
		{
			LevelObject level = Open();
			float[] before = TileZs;
			// The point below the surface at z 30 falls on Tile(1), so this click selects that
			// tile.
			Do("click " + Point(Camera.main.WorldToScreenPoint(new Vector3(4f, -5f, 30f))));
			Rect box = Box(Tile(1));
			Do("drag " + At(box.xMax + 13f, box.yMin + 50f) + " 40 0");
			float grown = Tile(1).GetComponent<GroundTile>().ScaledLength - 20f;
			Assert.InRange(grown, 5f, 20f);
			// Tiles 0 and 1 keep their z and every later tile moves by grown. zScale is the length
			// over 20, so a tile grown by 10 stores 1.5.
			Assert.Equal(new[] { before[0], before[1], before[2] + grown, before[3] + grown, before[4] + grown }.Select(z => Math.Round(z, 2)), TileZs.Select(z => Math.Round(z, 2)));
			Assert.Equal(1f + grown / 20f, Stored.GroundTiles[1].zScale, 2);
			Assert.Equal(before[4] + grown, Stored.GroundTiles[4].pos.z, 2);
		}
		finally { CultureInfo.CurrentCulture = culture; }
	}

	[Fact]
	public void TheDeleteIconAndTheDeleteKeyRemovePieces()
	{
		LevelObject level = Open(TntAndCactus);
		Do("click TNT(Clone)", "gui delete");
		Assert.Null(Piece("TNT"));
		Assert.Empty(level.Obstacles);
		Do("click cactus(Clone)", "key Delete");
		Assert.Null(Piece("cactus"));
		Assert.Empty(Stored.Decorations);
		Assert.Empty(Stored.Obstacles);
	}

	[Fact]
	public void ShiftDAndTheDuplicateButtonCopyTheSelectedPieceAlongTheLevel()
	{
		LevelObject level = Open(TntAndCactus);
		// Copies land 2.5 further along z. The button then gives 35, not 32.5 again, so the copy
		// is what stays selected after Shift+D.
		Do("click TNT(Clone)", "key LeftShift+D");
		Assert.Equal(new[] { 30f, 32.5f }, level.Obstacles.Select(o => o.pos.z));
		Do("click duplicate");
		Assert.Equal(new[] { 30f, 32.5f, 35f }, Stored.Obstacles.Select(o => o.pos.z));
		Assert.Contains("button: delete", Do("look"));
	}

	// Drags a palette slot of the open tab to a point of the level (x=0).
	void DragIn(string slot, Vector3 to)
	{
		// Both ends are y-up screen points: the slot as the HUD camera sees it and the target as
		// the main camera sees it. The offset therefore needs no At conversion.
		Vector3 from = GameObject.Find("/HUD/HUDCamera").camera.WorldToScreenPoint(GameObject.Find(slot).collider.bounds.center);
		Vector3 by = Camera.main.WorldToScreenPoint(to) - from;
		Do(string.Format(CultureInfo.InvariantCulture, "drag {0} {1} {2}", slot, by.x, by.y));
	}

	[Fact]
	public void APieceDraggedInFromThePaletteIsDroppedThereButNotOnTheHud()
	{
		LevelObject level = Open();
		Assert.Contains("text: TNT", Do("click tab3", "look"));
		DragIn("slot0", new Vector3(0f, 2f, 50f));
		Assert.Equal("TNT", Stored.Obstacles.Single().type);
		Assert.InRange(level.Obstacles[0].pos.z, 49.5f, 50.5f);
		Assert.True(Crate.rigidbody.isKinematic);
		// Letting go 10 px lower is still over the palette, so nothing is added.
		Do("drag slot1 0 -10");
		Assert.Single(Stored.Obstacles);
		Assert.Null(Piece("JumpPlatform"));
	}

	[Fact]
	public void GroundFromThePaletteDropsOnlyOnATileEndAndTheTilesAfterShift()
	{
		Open();
		float[] before = TileZs;
		Do("drag slot1 0 -10", "drag " + At(500f, 300f) + " -126 0");	// a tile let go over the palette, then the view moves on
		// z 30 lies in the middle of a tile, not at a tile end, so this drop is refused.
		DragIn("slot1", new Vector3(0f, 0f, 30f));
		Assert.Equal(5, Stored.GroundTiles.Count);
		// z 40 is near the joint at about 39.98. Slot1's ground_up goes in at before[2], and each
		// later tile moves 19.99 further along and, after the ramp, 4 higher.
		DragIn("slot1", new Vector3(0f, 0f, 40f));
		var tiles = Stored.GroundTiles.OrderBy(t => t.pos.z).ToList();
		Assert.Equal(new[] { "startWithCollider", "ground_flat", "ground_up", "ground_flat", "ground_flat", "EndFlag" }, tiles.Select(t => t.type));
		Assert.Equal(new[] { before[0], before[1], before[2], before[2] + 19.99f, before[3] + 19.99f, before[4] + 19.99f }, tiles.Select(t => (float)Math.Round(t.pos.z, 2)));
		Assert.Equal(new[] { 0f, 0f, 0f, 4f, 4f, 4f }, tiles.Select(t => t.pos.y));
	}

	[Fact]
	public void DraggingEmptySpacePansAndTheWheelZoomsWithinLimits()
	{
		Open();
		Transform cam = Camera.main.transform;
		Do("drag " + At(500f, 300f) + " -200 0");
		// A pan moves by pixels × 0.15 × camera x × 0.002. For 200 px at x 265.53 that is about
		// 15.93, taking z from 45.55 to about 61.48.
		Assert.Equal(45.55f + 200f * 0.15f * 265.5339f * 0.002f, cam.position.z, 1);
		Do("drag " + At(500f, 300f) + " 1000 0");
		Assert.Equal(0f, cam.position.z);
		Do("scroll 3");
		// Each wheel step moves the camera 5 units out in x. The 60 further steps stop at the 350
		// limit.
		Assert.Equal(265.5339f + 15f, cam.position.x, 2);
		Do("scroll 30", "scroll 30");
		Assert.Equal(350f, cam.position.x);
	}

	[Fact]
	public void ReturnPlaysTheLevelAndEscapePauseDeathAndTheFlagReturnToEditModeWithEverythingReset()
	{
		Open(TntAndCactus);
		Transform car = GameObject.Find("/Car").transform;
		Vector3 start = car.position;
		Do("key Return");
		Assert.False(LevelEditor.singleton.enabled);
		Assert.True(GameController.singleton.enabled);
		Assert.False(car.rigidbody.isKinematic);
		Assert.NotNull(GameObject.Find("/GroundBoxColliders"));
		// Drives forward in 0.1 s presses of W, at most 60 times, until a Baby appears.
		for (int i = 0; i < 60 && Object.FindObjectOfType(typeof(Baby)) == null; i++) Do("key W 0.1");
		Assert.True(car.position.z > 40f);
		Assert.NotNull(Object.FindObjectOfType(typeof(Baby)));
		Assert.False(Crate.renderer.enabled);
		Assert.NotEqual("00:00:00", GameController.singleton.levelTimer.clockText.text);
		// Escape must restore the start state: the car back in place and kinematic, the play
		// colliders and the Baby gone, the timer at zero, and the crate shown again at z 30.
		Do("key Escape");
		Assert.True(LevelEditor.singleton.enabled);
		Assert.Equal(start, car.position);
		Assert.True(car.rigidbody.isKinematic);
		Assert.Null(GameObject.Find("/GroundBoxColliders"));
		Assert.Equal("00:00:00", GameController.singleton.levelTimer.clockText.text);
		Assert.Null(Object.FindObjectOfType(typeof(Baby)));
		Assert.True(Crate.renderer.enabled);
		Assert.Equal(new Vector3(0f, 0f, 30f), Piece("TNT").transform.localPosition);

		Do("key Return", "click pause");
		Assert.True(LevelEditor.singleton.enabled);
		Do("key Return");
		GameController.singleton.ShowDeathMenu();
		Assert.True(LevelEditor.singleton.enabled);
		Do("key Return");
		float reached = 0f;
		// Drives until the editor is back; reached holds the car's last z before that and must lie
		// between 85 and 110.
		for (int i = 0; i < 100 && !LevelEditor.singleton.enabled; i++) { reached = car.position.z; Do("key W 0.1"); }
		Assert.InRange(reached, 85f, 110f);
		Assert.True(LevelEditor.singleton.enabled);
		Assert.Equal(start, car.position);
		Assert.Contains("dialog: submit", Do("click levelSettings", "look"));
	}

	[Fact]
	public void TheSettingsDialogSavesNameDescriptionAndTimesAndRefusesEmptyOrTakenNames()
	{
		LevelObject level = Open();
		PrimaryController.Singleton.CreateNewLevel("ForestSource");
		Assert.Contains("dialog: submit", Do("click levelSettings", "look"));
		// Eight backspaces are enough to empty the name field at this point.
		string clear = "type " + new string('\b', 8);
		Assert.Contains("label: Level name can not be empty.", Do("gui nameField", clear, "gui Save", "look"));
		Assert.Contains("label: A game level by the name Take It Easy already exists.", Do("gui OK", "gui nameField", "type Take It Easy", "gui Save", "look"));
		// After "Take It Easy", which is 12 characters, the field needs the 8 backspaces of clear
		// plus 4 more.
		Assert.Contains("label: You already have a level by the name Level(2)", Do("gui OK", "gui nameField", clear + "\b\b\b\bLevel(2)", "gui Save", "look"));
		// The ü checks that non-ASCII text is saved and read back unchanged.
		Do("gui OK", "gui nameField", clear + "Dune Run", "gui descriptionField", "type " + new string('\b', 21) + "Dünen hills", "gui bronzeField", "type \b\b120", "gui Save");
		Assert.DoesNotContain("dialog: ", Do("look"));
		Assert.Equal(new object[] { "Dune Run", "Dünen hills", 120 }, new object[] { Stored.Name, Stored.ShortDescription, Stored.BronzeTime });
		Assert.Equal("Dune Run", level.Name);
	}

	[Fact]
	public void ClearLevelAfterTheConfirmResetsToTheTemplate()
	{
		LevelObject level = Open(TntAndCactus);
		Do("click TNT(Clone)", "key LeftShift+D");
		// Clear Level only asks at first; Cancel must leave the pieces and both saved obstacles in
		// place.
		Assert.Contains("Clear Level", Do("click clearLevel", "look"));
		Do("gui Cancel");
		Assert.NotNull(Piece("TNT"));
		Assert.Equal(2, Stored.Obstacles.Count);
		Do("click clearLevel", "gui OK", "wait 0.1");
		Assert.Null(Piece("TNT"));
		Assert.Empty(level.Decorations);
		Assert.Equal(5, GameController.level.groundTiles.Count);

		Boot();
		// A fresh boot reopens the existing level without NewLevel, so the clearing must have been
		// saved.
		Do("wait 3", "click startgame", "wait 1", "click MyLevels", "wait 1", "click edit", "wait 4");
		Assert.Null(Piece("TNT"));
		Assert.Empty(Stored.Obstacles);
	}

	// Rules underneath: tiles after a deleted or resized tile follow it; a tile is at least 2 long.
	[Fact]
	public void TheTilesAfterADeletedOrShrunkTileCloseUpAndATileStaysAtLeastTwoLong()
	{
		// The ramp at z 19.99 lifts the tiles after it by 4.
		Open(level => level.GroundTiles = new[] { ("startWithCollider", 0f, 0f), ("ground_up", 0f, 19.99f), ("ground_flat", 4f, 39.98f), ("EndFlag", 4f, 59.97f) }
			.Select(t => new TileInfo(t.Item1, new Vector3(0f, t.Item2, t.Item3), 1f)).ToList());
		// Deleting the ramp pulls each later tile back to z 19.99 and 39.98 and down to y 0.
		Do("click " + Point(Camera.main.WorldToScreenPoint(new Vector3(4f, -5f, 30f))), "key Delete");
		Assert.Equal(new[] { "startWithCollider 0 0", "ground_flat 0 19.99", "EndFlag 0 39.98" },
			Stored.GroundTiles.Select(t => string.Format(CultureInfo.InvariantCulture, "{0} {1} {2}", t.type, Math.Round(t.pos.y, 2), Math.Round(t.pos.z, 2))));
		Do("click " + Point(Camera.main.WorldToScreenPoint(new Vector3(4f, -5f, 30f))));
		Rect box = Box(Tile(1));
		// A 300 px drag left would shrink the tile past nothing; it stops at length 2 and the flag
		// follows it.
		Do("drag " + At(box.xMax + 13f, box.yMin + 50f) + " -300 0");
		Assert.Equal(2f, Tile(1).GetComponent<GroundTile>().ScaledLength, 3);
		Assert.Equal(21.98f, Stored.GroundTiles[2].pos.z, 2);
	}

	// Rules underneath: what a click selects and what the selection allows go by the piece's tag.
	[Fact]
	public void GroundOnlyStretchesUniformScalePiecesOnlyScaleEvenlyAndTheTruckIsNoPiece()
	{
		Open(level => level.Obstacles.Add(new ObstacleDecoInfo("boulder", new Vector3(0f, 0f, 50f), Vector3.zero, Vector3.one)));
		Transform cam = Camera.main.transform;
		Assert.DoesNotContain("button: delete", Do("click Car", "look"));

		// A ground tile can be selected, but Shift+D adds no tile and no selection box is drawn
		// for it.
		string ground = Do("click " + Point(Camera.main.WorldToScreenPoint(new Vector3(4f, -5f, 30f))), "key LeftShift+D", "look");
		Assert.Contains("button: delete", ground);
		Assert.DoesNotContain("box: ", ground);
		Assert.Equal(5, Stored.GroundTiles.Count);
		// Dragging the selected tile does not move it; the view pans instead.
		Do("drag " + Point(Camera.main.WorldToScreenPoint(new Vector3(4f, -5f, 30f))) + " 50 0");
		Assert.Equal(19.99f, Tile(1).transform.localPosition.z, 2);
		Assert.NotEqual(45.55174f, cam.position.z);

		Do("click boulder(Clone)");
		Rect box = Box(Piece("boulder"));
		// The stretch arrow position does nothing on a boulder, which keeps scale one.
		Do("drag " + At(box.xMax + 13f, box.center.y) + " 20 0");
		Assert.Equal(Vector3.one, Piece("boulder").transform.localScale);
		box = Box(Piece("boulder"));
		// The corner handle scales evenly: a 20 px drag left grows the boulder past 1.5 with y
		// equal to z.
		Do("drag " + At(box.xMin - 16f, box.yMax + 16f) + " -20 0");
		Vector3 scale = Stored.Obstacles[0].scale;
		Assert.True(scale.z > 1.5f);
		Assert.Equal(scale.z, scale.y, 3);
	}
}
