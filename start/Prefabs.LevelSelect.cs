// Prefab "LevelSelect" (Resources.Load by LevelSelect.Singleton) and the level list's pooled rows. Local layout: the
// menu camera sees x -7.7..7.7 and y -4.8..6.8 of it (under /LevelSelectScreen); the list's own camera sits far off
// (x 200, behind the menu camera) and renders layer levelListLayer, into the screen rectangle of the list's bounds.
using UnityEngine;
using static Builder;

public static partial class Prefabs
{
	// A 3-D button: a box mesh with a collider, a label and its action.
	static GameObject LsButton(string action, GameObject parent, float x, float y, float w, float h, string label, string name = null)
	{
		// The collider is a unit box on an object scaled to w × h × 0.2, so it covers the whole
		// button. The name defaults to the action, so a host "click" finds the button either way.
		// A null label adds no TextMesh; the rating stars, the medal-panel background and the
		// bubble use this to become bare clickable boxes.
		GameObject go = Obj(name ?? action, parent, pos: new Vector3(x, y, 0f), scale: new Vector3(w, h, 0.2f), box: Vector3.one, mesh: true, text: label);
		// Builder.Add runs this init before Engine.FillArt, so the action is set before any
		// placeholder art is filled in. The action is also the name that Host's Aim and Look
		// match.
		go.Add<Button>(b => b.action = action);
		return go;
	}

	static TextMesh LsText(string name, GameObject parent, float x, float y, string text = "")
	{
		// The default text is "" rather than null, so Obj always adds a TextMesh and GetComponent
		// never comes back empty. Host's look skips these texts until something writes into them.
		return Obj(name, parent, pos: new Vector3(x, y, 0f), text: text).GetComponent<TextMesh>();
	}

	static LevelsTab LsTab(string action, GameObject parent, float x, string label)
	{
		// All three tabs sit on one row at y -1.1 under the top banner and are named action +
		// "Tab", for example "GameLevelsTab".
		GameObject go = LsButton(action, parent, x, -1.1f, 1.9f, 0.6f, label, action + "Tab");
		// paperRenderer and buttonRenderer both point at the one MeshRenderer that LsButton's mesh
		// option created.
		return go.Add<LevelsTab>(t => t.paperRenderer = t.buttonRenderer = go.renderer);
	}

	[Prefab("LevelSelect")]
	static GameObject LevelSelect()
	{
		// The four groups are placed in root space. The menu camera's visible area runs from -7.7
		// to 7.7 in x and -4.8 to 6.8 in y, so the banners at y 5.3 and -3.8 sit near its top and
		// bottom edges.
		GameObject root = Obj("LevelSelect");
		GameObject top = Obj("TopBanner", root, pos: new Vector3(0f, 5.3f, 0f));
		GameObject center = Obj("CenterArea", root, pos: new Vector3(3.5f, 2f, 0f));
		GameObject trophy = Obj("TrophyCase", root, pos: new Vector3(3.5f, -1f, 0f));
		GameObject bottom = Obj("BottomBanner", root, pos: new Vector3(0f, -3.8f, 0f));
		// The list background's collider is the size of LevelListBounds (6 × 6.6). It sits at z
		// 0.5, the same depth as the medal panel's background.
		GameObject listBg = Obj("LevelListBackground", root, pos: new Vector3(-4f, 0.3f, 0.5f), box: new Vector3(6f, 6.6f, 0.2f), mesh: true);
		// This is the only Button here with actionOnDown set; every other Button keeps the
		// default.
		listBg.Add<Button>(b => { b.action = "LevelListInput"; b.actionOnDown = true; });

		// Header: name, description, designer, back, tabs (the community tab has the "NEW!" badge).
		TextMesh levelName = LsText("LevelName", top, 2.5f, 0.6f);
		TextMesh levelDescription = LsText("LevelDescription", top, 2.5f, 0f);
		GameObject designer = Obj("Designer", top, pos: new Vector3(6f, 0.3f, 0f));
		TextMesh designerHeader = LsText("DesignerHeader", designer, 0f, 0.3f);
		TextMesh designerName = LsText("DesignerName", designer, 0f, -0.3f);
		// The profile icon sits 1.2 to the left of the designer header and name, which share x 0
		// inside Designer.
		Obj("UserProfileIcon", designer, pos: new Vector3(-1.2f, 0f, 0f), scale: new Vector3(0.5f, 0.5f, 0.1f), mesh: true).Add<RotateUserProfile>();
		LsButton("backtomenu", top, -6.5f, 0.5f, 1.4f, 0.6f, "Back");
		LevelsTab gameTab = LsTab("GameLevels", top, -6f, "Levels");
		LevelsTab myTab = LsTab("MyLevels", top, -4f, "My Levels");
		LevelsTab portalTab = LsTab("LevelPortal", top, -2f, "Community");
		// The badge is at z -0.1, in front of the buttons at z 0, and sits beside the Community
		// tab (x -2, y -1.1).
		Obj("NEW!", top, pos: new Vector3(-1.2f, -0.7f, -0.1f), text: "NEW!").Add<LevelSelectNewIcon>();
		LsButton("dlcMenu", top, 6.4f, -0.7f, 1.4f, 0.45f, "Store", "StoreButton");

		// Next-medal and best-run panels; a click on the panel background shows the next medal again.
		LsButton("selectNothing", center, 0f, 0f, 8f, 3.5f, null, "MedalInfoBackground").transform.localPosition = new Vector3(0f, 0f, 0.5f);
		// The same renderer feeds both the next-medal region and LevelSelect.nextMedalT (through
		// its transform).
		Renderer nextMedal = Obj("NextMedal", center, pos: new Vector3(-3.2f, 0.6f, -0.1f), scale: new Vector3(1f, 1f, 0.1f), mesh: true).renderer;
		// The texts are created inside the init, so they are already assigned when FillArt checks
		// the component for unset art fields.
		var nextMedalRegion = Obj("NextMedalRegion", center).Add<LevelSelect_NextMedalRegion>(r =>
		{
			r.titleText = LsText("NextMedalTitle", center, -1.5f, 1f);
			r.infoText = LsText("NextMedalInfo", center, -1.5f, 0.3f);
			r.medalRenderer = nextMedal;
		});
		// The rating stars hang under Rating, which is also handed to the best-run region as
		// ratingParent.
		GameObject rating = Obj("Rating", center, pos: new Vector3(2f, -1.1f, 0f));
		var stars = new Renderer[5];
		// The five stars step by 0.6 from x -1.2. For example, i = 0 gives "rate1" at -1.2 and i =
		// 4 gives "rate5" at 1.2.
		for (int i = 0; i < 5; i++) stars[i] = LsButton("rate" + (i + 1), rating, -1.2f + 0.6f * i, 0f, 0.5f, 0.5f, null).renderer;
		// The prompt sits 0.5 below the stars and is passed as a renderer, not as a TextMesh.
		Renderer firstTimeRating = Obj("firstTimeRatingText", rating, pos: new Vector3(0f, -0.5f, 0f), text: "Rate this level!").renderer;
		var bestRunRegion = Obj("BestRunRegion", center).Add<LevelSelect_BestRunRegion>(r =>
		{
			r.titleText = LsText("BestRunTitle", center, 2f, 1f);
			r.infoText = LsText("BestRunInfo", center, 2f, 0.3f);
			r.ratingParent = rating;
			r.ratingStarRenderers = stars;
			r.firstTimeRatingText = firstTimeRating;
		});

		// Trophy case: sockets named after LevelScore's keys ("medal:N" shows medal N), shadows, tutorial medal, selector.
		string[] socketNames = { "bronzeMedal", "silverMedal", "goldMedal", "visaCard", "smugglersRun", "tutorialMedal" };
		// Six slots follow socketNames in order; index 5 is the tutorial medal.
		var sockets = new Renderer[6];
		var shadows = new Renderer[6];
		// Medals are planes (x-z facing the camera) scaled 15 in a holder scaled 1/15, as LevelSelect's medal animation scales them.
		GameObject holder = Obj("medals", trophy, scale: Vector3.one / 15f);
		// Each socket also gets a shadow at the matching spot in trophy space.
		for (int i = 0; i < 6; i++)
		{
			// Holder space is scaled by 1/15, so x = -45 + 18i becomes -3 + 1.2i in the trophy
			// case. This matches the shadow positions; for example, i = 2 gives -9 / 15 = -0.6 for
			// both. The -90° x turn faces the x-z plane toward the camera. The effective size is 1
			// × 0.1 × 1.
			GameObject socket = Obj(socketNames[i], holder, pos: new Vector3(-45f + 18f * i, 0f, -1.5f), rot: new Vector3(-90f, 0f, 0f), scale: new Vector3(15f, 1.5f, 15f), box: Vector3.one, mesh: true);
			// Only the first five sockets are clickable. The lambda captures the loop variable i,
			// but Add runs the init right away, so each button gets its own index ("medal:0" to
			// "medal:4").
			if (i < 5) socket.Add<Button>(b => b.action = "medal:" + i);
			sockets[i] = socket.renderer;
			// Shadows are parented to the trophy case, not to the scaled holder, so their
			// positions are already in trophy units.
			shadows[i] = Obj(socketNames[i] + "Shadow", trophy, pos: new Vector3(-3f + 1.2f * i, 0f, 0f), mesh: true).renderer;
		}
		Obj("medalSelector", trophy, pos: new Vector3(0f, 0f, -0.2f), scale: new Vector3(1.3f, 1.3f, 0.1f), mesh: true);
		// earnedMedalRenderers receives all six sockets, including the tutorial one. The shadow
		// array is cut to the first five, and the sixth shadow goes in its own field.
		var trophyCase = trophy.Add<LevelSelect_TrophyCase>(t =>
		{
			t.earnedMedalRenderers = sockets;
			t.trophyShadowRenderers = new[] { shadows[0], shadows[1], shadows[2], shadows[3], shadows[4] };
			t.tutorialMedalRenderer = sockets[5];
			t.tutorialShadowRenderer = shadows[5];
		});

		// Bottom banner: play (art, collider, glow), leaderboard, achievements, new/delete level, bucket progress, badge.
		GameObject playArt = Obj("PlayButtonArt", bottom, pos: new Vector3(5.5f, 0f, 0.05f), scale: new Vector3(2.4f, 0.8f, 0.1f), mesh: true);
		// The visible art (z 0.05) and the clickable "play" Button (z 0) are separate objects at
		// the same spot. LevelSelect receives them as playLevelButton and
		// playlevelButtonColliderGO.
		GameObject playButton = LsButton("play", bottom, 5.5f, 0f, 2.4f, 0.8f, "Play", "PlayButton");
		// The glow is larger than the button (2.8 × 1.2 against 2.4 × 0.8) and sits furthest back
		// at z 0.1.
		GameObject glow = Obj("PlayGlow", bottom, pos: new Vector3(5.5f, 0f, 0.1f), scale: new Vector3(2.8f, 1.2f, 0.1f), mesh: true);
		// LevelSelect reads this Animation back as glow.animation.
		glow.Add<Animation>();
		GameObject leaderboard = LsButton("leaderboards", bottom, 2.8f, 0f, 2f, 0.6f, "Leaderboard");
		LsButton("achievements", bottom, 0.6f, 0f, 2f, 0.6f, "Achievements", "AchievementButton");
		// The New and Delete buttons each have a caption 0.6 above them; both buttons and both
		// captions are passed to LevelSelect.
		GameObject newLevel = LsButton("NewLevel", bottom, -6f, 0f, 1.4f, 0.6f, "New", "NewLevelButton");
		TextMesh newLevelText = LsText("NewLevelText", bottom, -6f, 0.6f, "Create a level");
		GameObject deleteLevel = LsButton("deleteLevel", bottom, -2f, 0f, 1.4f, 0.6f, "Delete", "DeleteLevelButton");
		TextMesh deleteLevelText = LsText("DeleteLevelText", bottom, -2f, 0.6f, "Delete this level");
		GameObject bar = Obj("BucketProgressBar", bottom, pos: new Vector3(-5f, 0f, 0f), scale: new Vector3(3f, 0.3f, 1f), mesh: true);
		// Replaces the mesh with the four corners of a unit square centred on the origin. The UVs
		// run 0 to 1 across it, so on the object's 3 × 0.3 scale, u follows x, the axis set below.
		bar.GetComponent<MeshFilter>().sharedMesh = new Mesh
		{
			vertices = new[] { new Vector3(-0.5f, -0.5f, 0f), new Vector3(0.5f, -0.5f, 0f), new Vector3(-0.5f, 0.5f, 0f), new Vector3(0.5f, 0.5f, 0f) },
			uv = new[] { new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f) },
		};
		GameObject ratio = Obj("BucketProgressText", bottom, pos: new Vector3(-5f, 0.5f, 0f), text: "");
		// The ratio text starts empty and carries its own Animation component.
		ratio.Add<Animation>();
		var progress = bar.Add<BucketProgressBar>(p =>
		{
			p.axis = BucketProgressBar.Axes.x;
			// The background (z 0.05) and the frame (z 0.1) sit behind the bar at z 0, all centred
			// at x -5.
			p.bgRenderer = Obj("BucketProgressBackground", bottom, pos: new Vector3(-5f, 0f, 0.05f), mesh: true).renderer;
			p.barRenderer = Obj("BucketProgressFrame", bottom, pos: new Vector3(-5f, 0f, 0.1f), mesh: true).renderer;
			p.ratioText = ratio.GetComponent<TextMesh>();
			// The unlock emitter is created with emit switched off.
			p.bucketUnlockEmitter = Obj("BucketUnlockParticles", bottom, pos: new Vector3(-5f, 0f, 0f)).Add<ParticleEmitter>(e => e.emit = false);
		});
		GameObject everyplay = LsButton("toggleEveryplay", bottom, -4f, 0.9f, 1.4f, 0.5f, "Replays");
		// The bubble floats 0.7 above the Replays button.
		GameObject bubble = LsButton("toggleEveryplayBubble", bottom, -4f, 1.6f, 2f, 0.6f, null, "EveryplayBubble");
		Renderer bubbleText = Obj("EveryplayBubbleText", bubble, pos: new Vector3(0f, 0f, -0.1f), text: "Record your runs!").renderer;
		// The assignment runs right to left, so all three end up false: renderer, collider and
		// text. While they stay off, Host's look and click treat the bubble as off screen.
		bubble.renderer.enabled = bubble.collider.enabled = bubbleText.enabled = false;
		bubble.Add<EveryplayBubble>(b => b.textRenderer = bubbleText);
		GameObject badge = Obj("SupporterBadge", bottom, pos: new Vector3(-0.8f, 0.9f, 0f), mesh: true);
		// The badge passes its own renderer to the component.
		badge.Add<SupporterBadge>(b => b.badgeRenderer = badge.renderer);

		// Community tab: portal sub-tabs with the sliding indicator, empty/no-result notes, search background.
		GameObject portal = Obj("PortalButtons", root, pos: new Vector3(-4f, 3.1f, 0f));
		// The four sub-tabs are 1.3 wide and spaced 1.4 apart (x -2.1, -0.7, 0.7, 2.1).
		// LevelSelect gets their transforms.
		Transform newest = LsButton("NewestLevels", portal, -2.1f, 0f, 1.3f, 0.4f, "Newest").transform;
		Transform topRated = LsButton("TopRatedLevels", portal, -0.7f, 0f, 1.3f, 0.4f, "Top Rated").transform;
		Transform saved = LsButton("SavedLevels", portal, 0.7f, 0f, 1.3f, 0.4f, "Saved").transform;
		Transform search = LsButton("SearchLevels", portal, 2.1f, 0f, 1.3f, 0.4f, "Search").transform;
		// The indicator starts under the "Saved" tab (x 0.7), 0.3 below the row, and is as wide as
		// one tab.
		var indicator = Obj("PortalTabIndicator", portal, pos: new Vector3(0.7f, -0.3f, 0f), scale: new Vector3(1.3f, 0.1f, 0.1f), mesh: true)
			.Add<PortalTabSelectionIndicator>(p => { p.acceleration = 60f; p.damping = 8f; p.maxDistanceMagnitude = 10f; p.stopVelocityThreshold = 1f; p.stopDistanceThreshold = 0.05f; });
		// Both empty-list notes share a spot over the list and start inactive. Obj deactivates
		// them after their components are added.
		GameObject emptyMy = Obj("EmptyMyLevels", root, pos: new Vector3(-4f, 0.5f, 0f), text: "You have no levels yet", active: false);
		GameObject emptySaved = Obj("EmptySavedLevels", root, pos: new Vector3(-4f, 0.5f, 0f), text: "No saved levels yet", active: false);
		GameObject searchBg = Obj("SearchTabBackground", root, pos: new Vector3(-4f, 3.1f, 0.1f), scale: new Vector3(6f, 0.6f, 0.1f), mesh: true);
		// Per Builder, Awake runs only after this builder returns, so LevelSelect can still
		// reference the background before DeactivateOnAwake hides it.
		searchBg.Add<DeactivateOnAwake>();
		Renderer noResults = Obj("NoResults", root, pos: new Vector3(-4f, 1f, 0f), text: "No levels found").renderer;

		// The list: its camera, the bounds of its screen rectangle (smaller when portal buttons show), its row prefabs.
		GameObject bounds = Obj("LevelListBounds", listBg, scale: new Vector3(6f, 6.6f, 1f), mesh: true);
		// The smaller size keeps the bottom edge and lowers the top. Normal is centre 0, height
		// 6.6, spanning -3.3..3.3. Smaller is centre -0.5, height 5.6, spanning -3.3..2.3, which
		// frees one unit under the portal buttons.
		var resizer = bounds.Add<BoundsResizer>(b =>
		{
			b.normalLocalScale = new Vector3(6f, 6.6f, 1f);
			b.smallerLocalPos = new Vector3(0f, -0.5f, 0f);
			b.smallerLocalScale = new Vector3(6f, 5.6f, 1f);
		});
		ControllerGrid grid = root.Add<ControllerGrid>(g =>
		{
			// The grid has one block: the play button at X 1, Y 0, with its selection offset 1.5
			// to the left.
			g.Blocks = new[] { new ControllerGridBlock { Obj = playButton, X = 1, Y = 0, SelectOffsetX = -1.5f } };
			g.CurrentUIBlock = playButton;
			g.SelectedIcon = Obj("LevelSelectSelectedIcon", root, mesh: true);
		});
		GameObject list = Obj("LevelList", root, pos: new Vector3(200f, 0f, -50f));
		// The list camera renders only levelListLayer and starts disabled. Host's Seeing skips
		// disabled cameras, so the rows can't be found through it until something enables it.
		Camera listCam = list.Add<Camera>(c => { c.orthographic = true; c.cullingMask = 1 << Layers.levelListLayer; c.enabled = false; });
		list.Add<LevelListNew>(l =>
		{
			l.cam = listCam;
			l.boundsRenderer = bounds.renderer;
			l.boundsResizer = resizer;
			l.controllerGrid = grid;
			l.scrollSpeedModifier = 1f;
			l.scrollWheelSpeedModifier = 0.1f;
			l.dragScrollSpeedModifier = 0.02f;
			// Seven medal-material slots, against six sockets and six earned-medal materials.
			l.medalMaterials = new Material[7];
			// Prefab returns the table templates built further down in this file.
			l.levelItemPrefab = Prefab("LevelListItem");
			l.bucketItemPrefab = Prefab("LevelListBucket");
			l.levelSeparatorPrefab = Prefab("LevelListSeparator");
			l.unlockFX = Prefab("LevelListUnlockFX");
			l.allSettings = new[]
			{
				new LevelListNew.LevelListNewSettings
				{
					// This single settings entry lists only these five platforms.
					platform = new[] { Platform.Steam, Platform.Steam16, Platform.AmazonSteam, Platform.GamersGate, Platform.DemoPack },
					orthographicSize = 4f, normalTextPos = 0f, selectedTextPos = 0.15f, levelItemGap = 1f, bucketItemGap = 1.2f,
				},
			};
		});

		// The immediate-mode list that iOS, BB10 and WP8 use instead (inert elsewhere: no settings match, input stays off).
		Obj("LevelListGUI", root).Add<LevelListGUI>(l => { l.medalTextures = new Texture2D[7]; l.unlockFX = Prefab("LevelListUnlockFX"); l.settings = new[] { new LevelListGUI.LevelListGUISettings { platform = Platform.iOS, levelStyle = new GUIStyle(), selectedLevelStyle = new GUIStyle(), bucketStyle = new GUIStyle(), windowRect = new Rect(40f, 120f, 420f, 560f), smallerWindowRect = new Rect(40f, 170f, 420f, 510f), levelSize = new Vector2(400f, 50f), bucketSize = new Vector2(400f, 60f), scrollDemonstrationVelocity = 300f } }; });

		root.Add<LevelSelect>(s =>
		{
			s.nextMedalRegion = nextMedalRegion;
			s.bestRunRegion = bestRunRegion;
			s.trophyCase = trophyCase;
			s.bucketProgressBar = progress;
			s.designerParent = designer;
			s.designerHeaderText = designerHeader;
			s.designerText = designerName;
			s.leaderboardButton = leaderboard.renderer;
			s.nextMedalT = nextMedal.transform;
			// Loaded from the resources folder; the as-cast leaves the field null instead of
			// throwing when no such TextAsset loads.
			s.dlcLevelPackTextAsset = Resources.Load("DLCLevelPacks", typeof(TextAsset)) as TextAsset;
			s.gameLevelsTab = gameTab;
			s.myLevelsTab = myTab;
			s.communityLevelsTab = portalTab;
			s.emptyMyLevelsParent = emptyMy;
			s.emptySavedLevelsParent = emptySaved;
			s.searchTabBackground = searchBg;
			s.noResultsFoundTextRenderer = noResults;
			// The earned and unearned material arrays have six slots each, one per socket.
			s.earnedMedalMaterials = new Material[6];
			s.unearnedMedalMaterials = new Material[6];
			// Six captions in the same slot order as socketNames.
			s.earnedMedalText = new[] { "Bronze Medal Earned!", "Silver Medal Earned!", "Gold Medal Earned!", "Ark Medal Earned!", "Speed Run Earned!", "Tutorial Medal Earned!" };
			s.levelNameText = levelName;
			s.levelDescriptionText = levelDescription;
			// The curve is linear from (0, 0) to (1, 1).
			s.scrollerMoveCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
			// Each group is paired with an offset: top 6 up, bottom 6 down, centre and trophy 12
			// right, list background 12 left.
			s.offScreenPositions = new[] { new VectorTransformPair(new Vector3(0f, 6f, 0f), top.transform), new VectorTransformPair(new Vector3(0f, -6f, 0f), bottom.transform),
				new VectorTransformPair(new Vector3(12f, 0f, 0f), center.transform), new VectorTransformPair(new Vector3(12f, 0f, 0f), trophy.transform), new VectorTransformPair(new Vector3(-12f, 0f, 0f), listBg.transform) };
			s.playButtonGlowRenderer = glow.renderer;
			s.playButtonGlowAnimation = glow.animation;
			s.playLevelButton = playArt;
			s.playlevelButtonColliderGO = playButton;
			s.deleteLevelButton = deleteLevel;
			s.deleteLevelText = deleteLevelText;
			s.createNewLevelButton = newLevel;
			s.createNewLevelText = newLevelText;
			s.portalButtonsParent = portal;
			s.portalTabSelectionIndicator = indicator;
			s.newestLevelsButtonT = newest;
			s.topRatedLevelsButtonT = topRated;
			s.savedLevelsButtonT = saved;
			s.searchLevelsButtonT = search;
			s.levelSelectTutorialPrefab = Prefab("LevelSelectTutorial");
			s.levelPortalTutorialPrefab = Prefab("LevelPortalTutorial");
			s.medalAudio = new AudioClip[6];
			s.steamLeaderboardDisplayPrefab = Prefab("LeaderboardDisplay");
			s.achievementBoardDisplayPrefab = Prefab("AchievementDisplay");
			s.everyplayButton = everyplay;
			// Two blank materials are given for the Replays button.
			s.everyplayButtonMaterials = new[] { new Material(), new Material() };
		});
		// The ad components all share one child object, and the content requester's placement is
		// "more_games".
		GameObject ads = Obj("AdManager", root);
		ads.Add<PlayHaven.PlayHavenManager>();
		ads.Add<PlayHaven.PlayHavenContentRequester>(r => r.placement = "more_games");
		ads.Add<AdNetwork>();
		ads.Add<AdManager>();
		ads.Add<UnityAdsManager>();
		// On the HUD layer: the HUD camera shows it at the end of a level, the level's camera (and the editor's) never.
		foreach (Transform part in root.GetComponentsInChildren<Transform>(true)) part.gameObject.layer = Layers.hudLayer;
		return root;
	}

	// One level row: label, medal, lock icon and the click collider (found by name "collider").
	[Prefab("LevelListItem")]
	static GameObject LevelListItem()
	{
		// Obj sets layer 0 unless it is told otherwise, and a child does not take its parent's
		// layer. So every part of a row passes layer l, to stay inside the list camera's culling
		// mask. These templates are outside LevelSelect, so its hudLayer pass does not reach them.
		int l = Layers.levelListLayer;
		GameObject root = Obj("LevelItem", layer: l);
		root.Add<LevelItem>(i =>
		{
			i.levelText = Obj("text", root, layer: l, text: "").GetComponent<TextMesh>();
			// The label's renderer is the MeshRenderer that Obj added with the TextMesh.
			i.levelTextRenderer = i.levelText.renderer;
			i.medalRenderer = Obj("medal", root, layer: l, pos: new Vector3(2.2f, 0f, 0f), scale: new Vector3(0.5f, 0.5f, 0.1f), mesh: true).renderer;
			i.lockRenderer = Obj("lock", root, layer: l, pos: new Vector3(-2.2f, 0f, 0f), scale: new Vector3(0.5f, 0.5f, 0.1f), mesh: true).renderer;
			// The collider child has a box but no mesh, so it is invisible; the rest of the code
			// finds it by the name "collider".
			i.colliderGO = Obj("collider", root, layer: l, box: new Vector3(5f, 0.9f, 0.2f));
		});
		return root;
	}

	// One bucket header row: name on a background, with a collider ("Load 10 more" rows are clicked).
	[Prefab("LevelListBucket")]
	static GameObject LevelListBucket()
	{
		int l = Layers.levelListLayer;
		GameObject root = Obj("BucketItem", layer: l);
		root.Add<BucketItem>(b =>
		{
			// The text sits at z -0.05, in front of the 5.5 × 1 background; the collider has the
			// same footprint.
			b.bucketText = Obj("text", root, layer: l, pos: new Vector3(0f, 0f, -0.05f), text: "").GetComponent<TextMesh>();
			b.bucketTextRenderer = b.bucketText.renderer;
			b.bucketBgRenderer = Obj("bg", root, layer: l, scale: new Vector3(5.5f, 1f, 0.1f), mesh: true).renderer;
			b.colliderGO = Obj("collider", root, layer: l, box: new Vector3(5.5f, 1f, 0.2f));
		});
		return root;
	}

	[Prefab("LevelListSeparator")]
	static GameObject LevelListSeparator() { return Obj("LevelSeparator", layer: Layers.levelListLayer, scale: new Vector3(5f, 1f, 0.02f), mesh: true); }

	[Prefab("LevelListUnlockFX")]
	static GameObject LevelListUnlockFX()
	{
		GameObject fx = Obj("UnlockFX", layer: Layers.levelListLayer);
		// LevelListNew and LevelListGUI both use this template as unlockFX.
		fx.Add<ParticleEmitter>();
		return fx;
	}
}
