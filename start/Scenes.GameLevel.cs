// Scene "GameLevel": a level is played here (GameController.levelObj, set by the level select, else "Take It Easy").
// The level runs along +z; the main camera looks along -x at the truck from offset (35,3,5). The HUD camera looks along
// +x from (95,1,0): the HUD lies at x=100 (y -1.9..3.9 and z -3.8..3.8 in view), in front of the level select (x=105,
// turned to face the camera as the menu camera sees it), which slides in at the end, and of its store (x=101.5); the
// pause menu is at y=-40, the death menu at y=-80, and the achievement banner (Scenes.Store.cs) drops from y=12 to y=8
// at x=110. The level "Tutorial" also gets its hint signs.
using UnityEngine;
using static Builder;
using Object = UnityEngine.Object;

public static partial class Scenes
{
	/// <summary>
	/// Every HUD object goes on this layer. The HUD camera's culling mask includes it and the main
	/// camera's mask excludes it, so HUD pieces show only through the HUD camera.
	/// </summary>
	const int HudLayer = Layers.hudLayer;

	/// <summary>
	/// A fresh object of type T that carries only the given name. Each call makes a separate
	/// instance, even when the name repeats.
	/// </summary>
	static T A<T>(string name) where T : Object, new() { return Prefabs.Art<T>(name); }

	static GameObject HudText(string name, GameObject parent, Vector3 pos, string text)
	{
		return Obj(name, parent, layer: HudLayer, pos: pos, text: text);
	}

	/// <summary>
	/// The action string is both the object's name and the Button's action. The box is 0.2 thick
	/// along x, the HUD camera's viewing axis, so it forms a flat target 0.8 tall and 3 wide facing
	/// that camera.
	/// </summary>
	static Button HudButton(string action, GameObject parent, Vector3 pos, string label)
	{
		GameObject go = Obj(action, parent, layer: HudLayer, pos: pos, text: label, box: new Vector3(0.2f, 0.8f, 3f));
		return go.Add<Button>(b => b.action = action);
	}

	// A menu screen of the HUD: its camera anchor, title, buttons and the gamepad grid over them.
	static ControllerGrid HudMenu(string name, GameObject hud, float y, string title, string[] actions, string[] labels, out GameObject anchor)
	{
		// The anchor sits at the HUD camera's own x of 95, level with the menu.
		// GameGUIController's screens list points at it, so switching screens moves the camera
		// here.
		anchor = Obj(name + "Screen", hud, pos: new Vector3(95f, y, 0f));
		HudText(name + "Title", hud, new Vector3(100f, y + 2.3f, 0f), title);
		var blocks = new ControllerGridBlock[actions.Length];
		// Buttons stack one unit apart downward, starting 1.3 above y, and each block's Y is minus
		// its row. For the pause menu at y=-40 the rows land at -38.7, -39.7, -40.7 and -41.7.
		// labels needs at least as many entries as actions.
		for (int i = 0; i < actions.Length; i++)
			blocks[i] = new ControllerGridBlock { Obj = HudButton(actions[i], hud, new Vector3(100f, y + 1.3f - i, 0f), labels[i]).gameObject, Y = -i };
		// The selection icon starts beside the first button, matching CurrentUIBlock = blocks[0].
		// An empty actions array would make that index fail.
		GameObject icon = Obj(name + "SelectIcon", hud, layer: HudLayer, pos: new Vector3(100f, y + 1.3f, 1.8f), mesh: true, scale: new Vector3(0.05f, 0.4f, 0.4f));
		return anchor.Add<ControllerGrid>(g => { g.Blocks = blocks; g.CurrentUIBlock = blocks[0].Obj; g.SelectedIcon = icon; });
	}

	// Objects that live in the Loader and stay through every scene; a level booted on its own gets its own.
	static void Persistent()
	{
		// Each object is created only when none of its type exists yet. Booting through the Loader
		// reuses its copy, and repeated runs make no duplicates.
		if (Object.FindObjectOfType(typeof(Steamworks)) == null) Obj("Steamworks").Add<Steamworks>();
		if (Object.FindObjectOfType(typeof(ApplicationEx)) == null) Obj("ApplicationEx").Add<ApplicationEx>();
		if (Object.FindObjectOfType(typeof(FadePlane)) == null) Obj("FadePlane", pos: new Vector3(0.5f, 0.5f, 0f)).Add<FadePlane>();
	}

	[Scene("GameLevel")]
	static void GameLevel()
	{
		Persistent();

		// The truck: body collider on the root (tag carCollider), wheels at the rims' centres, front at +z.
		GameObject car = Obj("Car", tag: "carCollider", layer: Layers.carLayer, pos: new Vector3(0f, 1f, 5f));
		// The box is centred 0.9 up with height 1.8, so it spans local y 0 to 1.8. Its 4.6 length
		// along z matches the carPlane's scale.
		car.Add<BoxCollider>(c => { c.center = new Vector3(0f, 0.9f, 0f); c.size = new Vector3(2f, 1.8f, 4.6f); });
		// The centre of mass is 1.2 below the root, below the box's bottom face. That gives the
		// body more resistance to tipping than the box's own centre would.
		Rigidbody carRb = car.Add<Rigidbody>(r => { r.mass = 100f; r.centerOfMass = new Vector3(0f, -1.2f, 0.3f); });
		// The engine loop starts silent. GameController receives this source as carAudio.
		AudioSource engine = car.Add<AudioSource>(a => { a.clip = A<AudioClip>("engineLoop"); a.loop = true; a.volume = 0f; });
		Obj("carPlane", car, layer: Layers.carLayer, pos: new Vector3(0f, 1.2f, 0f), scale: new Vector3(2f, 2.4f, 4.6f), mesh: true);
		// The cargo area spans local z -2.2 to 0.4 and y 0.6 to 3.0: the back of the truck, behind
		// the roof trigger.
		GameObject cargo = Obj("cargoTrigger", car, layer: Layers.carLayer, pos: new Vector3(0f, 1.8f, -0.9f), box: new Vector3(2f, 2.4f, 2.6f), trigger: true);
		cargo.Add<CargoTrigger>();
		// The flip sensor spans y 1.9 to 2.3, just above the body box's top at 1.8, over the front
		// half.
		Obj("carFlip", car, layer: Layers.carLayer, pos: new Vector3(0f, 2.1f, 1.4f), box: new Vector3(1.8f, 0.4f, 1.6f), trigger: true).Add<CarFlip>(f => f.flipTimeOut = 3f);
		GameObject net = Obj("cargoNet", car, layer: Layers.carLayer, pos: new Vector3(0f, 2.6f, -0.9f), scale: new Vector3(2f, 1.6f, 2.6f), mesh: true);
		net.renderer.enabled = false;
		Obj("cargoNetBack", net, layer: Layers.carLayer, mesh: true).renderer.enabled = false;
		// The net's top collider is at y 3.2 over the cargo area. Its back wall sits at z -2.2,
		// the cargo trigger's rear edge. Both use the no-collision layer.
		Obj("cargoNetCollider1", car, layer: Layers.noCollisionLayer, pos: new Vector3(0f, 3.2f, -0.9f), box: new Vector3(2f, 0.2f, 2.6f));
		Obj("cargoNetCollider2", car, layer: Layers.noCollisionLayer, pos: new Vector3(0f, 2.4f, -2.2f), box: new Vector3(2f, 1.6f, 0.2f));
		Obj("powerupButton", car, layer: Layers.carLayer, pos: new Vector3(1.2f, 3.5f, 1.4f), mesh: true).renderer.enabled = false;
		// Wheels sit 0.5 below the root and have radius 0.5, so each rim's bottom is at local y
		// -1. With the truck placed at y=1, the rims touch the ground surface at y=0.
		GameObject wheelFR = Obj("wheelFR", car, pos: new Vector3(1f, -0.5f, 1.6f), mesh: true);
		GameObject wheelBR = Obj("wheelBR", car, pos: new Vector3(1f, -0.5f, -1.6f), mesh: true);
		GameObject shineFront = Obj("wheelShineFront", car, mesh: true), shineBack = Obj("wheelShineBack", car, mesh: true);
		GameObject exhaust = Obj("exhaust", car, pos: new Vector3(0f, 0.2f, -2.4f));
		ParticleEmitter exhaustEmitter = exhaust.Add<ParticleEmitter>();
		ParticleRenderer exhaustRenderer = exhaust.Add<ParticleRenderer>();
		// The flame starts with emission off. Rocket gets it as its single emitter.
		ParticleEmitter flame = Obj("rocketFlame", car, pos: new Vector3(0f, 1f, -2.4f)).Add<ParticleEmitter>(e => e.emit = false);
		TrailRenderer rainbow = Obj("rainbowTrail", car, pos: new Vector3(0f, 1f, -2.4f)).Add<TrailRenderer>();
		GameObject launchPoint = Obj("babyLaunchPoint", car, pos: new Vector3(0f, 6f, -0.5f));

		// The main camera follows the truck; the sky and clouds of the level theme hang on it.
		GameObject mainCam = Obj("Main Camera", tag: "MainCamera", pos: new Vector3(35f, 4f, 10f), rot: new Vector3(0f, -90f, 0f));
		// The main camera's mask is everything except three bits: the HUD, fade-plane and
		// level-list layers.
		mainCam.Add<Camera>(c => c.cullingMask = ~((1 << HudLayer) | (1 << Layers.fadePlaneLayer) | (1 << Layers.levelListLayer)));
		// The car at (0,1,5) plus this offset gives (35,4,10), the camera's starting position, so
		// the follow begins with no jump.
		TruckCamera truckCam = mainCam.Add<TruckCamera>(t => { t.target = car.transform; t.offset = new Vector3(35f, 3f, 5f); });
		// The camera is turned -90 about y, so its local +z points along world -x. The sky
		// therefore hangs 300 beyond the level as seen from the camera.
		GameObject sky = Obj("sky", mainCam, pos: new Vector3(0f, 0f, 300f), scale: new Vector3(600f, 300f, 1f), mesh: true);
		GameObject clouds = Obj("clouds", mainCam, pos: new Vector3(0f, 10f, 250f));

		JControlledCar jcar = car.Add<JControlledCar>(j =>
		{
			j.wheelFR = wheelFR.transform; j.wheelBR = wheelBR.transform; j.wheelRadius = 0.5f;
			j.truckCam = truckCam; j.wheelShineFront = shineFront.transform; j.wheelShineBack = shineBack.transform;
			j.accelerationMinMax = new Vector2(-1f, 1f); j.tiltSensitivity = 20f;
			j.carExhaust = exhaustEmitter; j.carExhaustRenderer = exhaustRenderer;
			j.impacts = new[] { A<AudioClip>("impact0"), A<AudioClip>("impact1") };
			j.impactsGround = new[] { A<AudioClip>("impactGround") };
		});
		Obj("rocket", car).Add<Rocket>(r => { r.boostAmount = 2f; r.jcontrolledcar = jcar; r.emitters = new[] { flame }; });
		// The skins are named carMat0 through carMat14, one per array slot.
		var skins = new Material[15];
		for (int i = 0; i < skins.Length; i++) skins[i] = A<Material>("carMat" + i);
		car.Add<CarUtil>(u => { u.carMats = skins; u.rainbowTrail = rainbow; u.carHornSound = A<AudioClip>("horn"); });
		Obj("GameInput").Add<GameInput>();

		// The passengers start in the truck's cargo area.
		GameObject all = Obj("allImmigrants");
		// The passengers form a 3x3 grid. x is 0.6*(i%3-1), giving -0.6, 0 and 0.6. z is
		// 3.3+0.6*(i/3), giving rows at 3.3, 3.9 and 4.5. For the truck at z=5, the cargo trigger
		// covers z 2.8 to 5.4.
		for (int i = 0; i < 9; i++)
		{
			GameObject imm = Obj("immigrant" + i, all, layer: Layers.immigrantLayer, pos: new Vector3(0.6f * (i % 3 - 1), 3.1f, 3.3f + 0.6f * (i / 3)), box: new Vector3(0.6f, 0.6f, 0.6f));
			Obj("simplePlane", imm, layer: Layers.immigrantLayer, mesh: true);
			imm.Add<Rigidbody>();
			imm.Add<Immigrant>();
		}
		// AnimalSounds and BronySounds share this one scream array.
		var screams = new AudioClip[9];
		for (int i = 0; i < screams.Length; i++) screams[i] = A<AudioClip>("scream" + i);
		all.Add<ImmigrantSounds>();
		all.Add<AnimalSounds>(s => { s.screamClipsSnuggle = screams; s.babyScreamClipsSnuggle = new[] { A<AudioClip>("babyScream") }; });
		all.Add<BronySounds>(s => { s.screamClips = screams; s.babyScreamClips = new[] { A<AudioClip>("babyScreamBrony") }; });
		// GetComponent finds both sound components only because they were added to this same
		// object on the lines above. Adding the manager first would leave these fields null.
		all.Add<ImmigrantManager>(m => { m.immigrantSounds = all.GetComponent<ImmigrantSounds>(); m.animalSounds = all.GetComponent<AnimalSounds>(); });
		Obj("SlowAllAudio").Add<SlowAllAudio>(s => s.jcar = jcar);

		// The HUD: clock, progress bar, pause button, countdown, the baby-caught planes and the two menus.
		GameObject hud = Obj("HUD");
		// The HUD camera draws only the HUD and default layers, from x=95 looking along +x.
		Camera hudCam = Obj("HUDCamera", hud, pos: new Vector3(95f, 1f, 0f), rot: new Vector3(0f, 90f, 0f))
			.Add<Camera>(c => c.cullingMask = (1 << HudLayer) | (1 << Layers.defaultLayer));
		GameObject gameScreen = Obj("gameScreen", hud, pos: new Vector3(95f, 1f, 0f));
		GameObject top = Obj("topHUD", hud);
		Animation topAnim = top.Add<Animation>(a => a.clip = A<AnimationClip>("topHUDOut"));
		GameObject bottom = Obj("bottomHUD", hud);
		Animation bottomAnim = bottom.Add<Animation>(a => a.clip = A<AnimationClip>("bottomHUDOut"));
		// clockText is assigned after Add, from the TextMesh that the text: argument puts on the
		// clock object.
		LevelTimer timer = HudText("clock", top, new Vector3(100f, 3.4f, 0f), "00:00:00").Add<LevelTimer>();
		timer.clockText = timer.GetComponent<TextMesh>();
		Button pause = HudButton("pause", top, new Vector3(100f, 3.4f, -3.3f), "II");
		// The pause collider shrinks from HudButton's 0.8 by 3 down to 0.6 by 0.6, covering only
		// the small corner label.
		pause.GetComponent<BoxCollider>().size = new Vector3(0.2f, 0.6f, 0.6f);
		Obj("babyIcon", top, layer: HudLayer, pos: new Vector3(100f, 3.4f, 3.3f), scale: new Vector3(0.05f, 0.4f, 0.4f), mesh: true).Add<BabyHUDTextureChooser>();
		// The bar is 6 long along z, spanning -3 to 3. The marker sits at x=99.95, 0.05 nearer the
		// HUD camera than the bar, so it draws over it.
		GameObject bar = Obj("progressBar", bottom, layer: HudLayer, pos: new Vector3(100f, -1.5f, 0f), scale: new Vector3(0.05f, 0.15f, 6f), mesh: true);
		GameObject truckMarker = Obj("truckMarker", bottom, layer: HudLayer, pos: new Vector3(99.95f, -1.5f, 2.5f), mesh: true, scale: new Vector3(0.05f, 0.3f, 0.45f));
		bar.Add<LevelProgress>(p => { p.truckPlane = truckMarker.transform; p.car = car.transform; p.progressRenderer = bar.renderer; p.babyHUDPrefab = Prefab("babyHUD"); p.babyMarkerOffset = new Vector3(-0.05f, 0.3f, 0f); });
		var numbers = new GameObject[3];
		for (int i = 0; i < 3; i++)
		{
			// The names count down: numbers[0] is countdown3 and numbers[2] is countdown1, so the
			// array is in display order.
			numbers[i] = Obj("countdown" + (3 - i), hud, layer: HudLayer, pos: new Vector3(100f, 1f, 0f), mesh: true);
			numbers[i].Add<Animation>(a => a.clip = A<AnimationClip>("countdownPop"));
		}
		GameObject go = Obj("countdownGo", hud, layer: HudLayer, pos: new Vector3(100f, 1f, 0f), mesh: true);
		go.Add<Animation>(a => a.clip = A<AnimationClip>("countdownPop"));
		// Where the level select slides in at the end, with its store and the achievement banner (Scenes.Store.cs).
		Store(Obj("LevelSelectAnchor", pos: new Vector3(105f, 0f, 0f), rot: new Vector3(0f, 90f, 0f)));
		Obj("Score").Add<Score>(s => { s.bonusPlanePrefab = Prefab("bonusPlane"); s.initialObjectCount = 2; });
		GameObject pauseAnchor, deathAnchor;
		// The pause menu sits at y=-40 with four buttons, and the death menu at y=-80 with three.
		// Their "pause" and "gameover" names are the screen names given to GameGUIController.
		ControllerGrid pauseGrid = HudMenu("pause", hud, -40f, "Paused", new[] { "resume", "restart", "backtomenu", "backtolevelselect" },
			new[] { "Resume", "Restart", "Main Menu", "Level Select" }, out pauseAnchor);
		ControllerGrid deathGrid = HudMenu("gameover", hud, -80f, "Game Over", new[] { "restart", "backtomenu", "backtolevelselect" },
			new[] { "Restart", "Main Menu", "Level Select" }, out deathAnchor);
		// The replay button takes the row after the death menu's last button, at -80.7, but it is
		// not one of that grid's blocks.
		HudButton("reviewRecording", hud, new Vector3(100f, -81.7f, 0f), "View Replay").gameObject.Add<EveryplayMainMenuButton>(b => b.shouldDestroyIfEveryplayIsDisabled = true);
		GameGUIController gui = hud.Add<GameGUIController>(g =>
		{
			// cameraMoveAxes allows only y movement. All three screen anchors share x=95 and z=0
			// and differ only in height: 1, -40 and -80.
			g.cam = hudCam; g.cameraMoveAxes = new Int3(0, 1, 0); g.pauseButton = pause.gameObject;
			g.screens = new[] { new StringTransformPair { name = "game", t = gameScreen.transform }, new StringTransformPair { name = "pause", t = pauseAnchor.transform },
				new StringTransformPair { name = "gameover", t = deathAnchor.transform } };
		});

		// The level around the truck: theme, decoration under the ground, the generated ground colliders.
		GameObject themes = Obj("LevelThemeManager");
		Material skyMat = A<Material>("sky");
		LevelThemeManager themeManager = themes.Add<LevelThemeManager>(m =>
		{
			// These are the same shared materials that every ground tile renders with, so
			// retexturing them here changes every tile at once.
			m.groundMaterial = Prefabs.GroundMat; m.crustMaterial = Prefabs.CrustMat; m.skyMaterial = skyMat; m.sky = sky; m.cloudsParentT = clouds.transform;
			// There is one theme per level type, each with its own sky colour.
			m.levelThemes = new[] { Theme(LevelObject.LevelTypes.desert, new Color(0.9f, 0.7f, 0.4f)), Theme(LevelObject.LevelTypes.forest, new Color(0.5f, 0.8f, 1f)),
				Theme(LevelObject.LevelTypes.underground, new Color(0.1f, 0.05f, 0f)), Theme(LevelObject.LevelTypes.moon, new Color(0f, 0f, 0.1f)),
				Theme(LevelObject.LevelTypes.jackLumber, new Color(0.6f, 0.8f, 0.9f)), Theme(LevelObject.LevelTypes.jackLumberUnderground, new Color(0.1f, 0.1f, 0f)) };
		});
		DirtDecoSpawner deco = Obj("DirtDecoSpawner").Add<DirtDecoSpawner>(d => { d.dirtItem = Prefab("dirtItem"); d.dirtTexs = new[] { A<Texture2D>("dirt0"), A<Texture2D>("dirt1"), A<Texture2D>("dirt2"), A<Texture2D>("dirt3") }; });
		Obj("BoxColliderCreator").Add<BoxColliderCreator>();
		Obj("barr", pos: new Vector3(0f, 5f, -3f), scale: new Vector3(8f, 10f, 1f), mesh: true);

		GameObject controller = Obj("GameController");
		AudioSource music = controller.Add<AudioSource>(a => a.loop = true);
		GameController game = controller.Add<GameController>(g =>
		{
			g.guiCtrl = gui; g.carRb = carRb; g.carAudio = engine; g.musicAudio = music; g.levelTimer = timer; g.gameCamScript = truckCam;
			g.topHUDAnimation = topAnim; g.bottomHUDAnimation = bottomAnim; g.uDecoSpawner = deco; g.levelThemeManager = themeManager;
			g.PauseGrid = pauseGrid; g.FlipGameOverGrid = deathGrid;
		});
		// These back-references are set only after GameController exists. It did not exist yet
		// when the GUI controller and the grids were built.
		gui.menu = game;
		pauseGrid.Game = deathGrid.Game = game;
		Obj("Countdown").Add<Countdown>(c => { c.countdownNumberPrefabs = numbers; c.goPrefab = go; c.levelTimer = timer; });
		Obj("BabyLauncher").Add<BabyLauncher>(b =>
		{
			b.babyPrefab = Prefab("Baby"); b.cargoTrigger = cargo.GetComponent<CargoTrigger>(); b.carRigidbody = carRb; b.babyLaunchPoint = launchPoint.transform;
			b.babyLaunchVelocityRangeY = new Vector2(1f, 3f); b.babyLaunchVelocityRangeZ = new Vector2(0.5f, 1.5f); b.babyLaunchRotationRangeX = new Vector2(-5f, 5f);
		});
		Obj("DropShip", pos: new Vector3(-3f, 15f, 18f), mesh: true).Add<DropShip>(d =>
		{
			// The second cargo is the tnt child found inside the TNT prefab template, not the
			// piece root, so the drop ship releases only the crate.
			d.cargos = new[] { Prefab("droppedImmigrant"), Prefab("TNT").transform.Find("tnt").gameObject }; d.parachutePrefab = Prefab("parachute"); d.velocityZRandomness = new Vector2(-1f, 1f);
		});

		// levelObj is null when the scene boots on its own, and then no tutorial signs are built.
		if (GameController.levelObj != null && GameController.levelObj.Name == "Tutorial") TutorialSigns();
	}

	static LevelTheme Theme(LevelObject.LevelTypes type, Color sky)
	{
		// Texture names are the enum name plus a suffix; desert, for example, loads "desert sky",
		// "desert ground" and "desert crust".
		string n = type.ToString();
		return new LevelTheme
		{
			levelType = type, backgroundPrefab = Prefab("background"), skyColor = sky, skyTexture = A<Texture2D>(n + " sky"), groundTexture = A<Texture2D>(n + " ground"), crustTexture = A<Texture2D>(n + " crust"),
			skyTextureScale = Vector2.one, groundTextureScale = Vector2.one, crustTextureScale = Vector2.one
		};
	}

	// The tutorial's hints: a sign per step, whose trigger pauses the game and pops its bubble until Space is pressed.
	static void TutorialSigns()
	{
		GameObject tutorial = Obj("Tutorial");
		// The prompt starts empty and far below the level at y=-100.
		GameObject pressSpace = Obj("pressSpace", tutorial, pos: new Vector3(0f, -100f, 0f), text: "");
		pressSpace.Add<PressSpace>(p => p.tm = pressSpace.GetComponent<TextMesh>());
		tutorial.Add<TutorialEndGameHandler>();
		tutorial.Add<TutorialImmigrants>(t => { t.bubble = Prefab("tutorialBubble"); t.pressSpace = pressSpace; });
		string[] hints =
		{
			"Hold Up (or W) to drive.\nDown (or S) brakes and reverses.",
			"Left and Right (or A and D)\ntilt the truck.",
			"Keep your passengers in the back\nand catch the baby!",
			"The border is straight\nahead... Gun it!",
		};
		// at[i] pairs with hints[i], so both arrays need the same length. Each 8 by 20 trigger
		// centred at y=4 spans heights -6 to 14.
		float[] at = { 12f, 35f, 62f, 115f };
		for (int i = 0; i < hints.Length; i++)
		{
			GameObject sign = Obj("tutorialSign" + (i + 1), tutorial, pos: new Vector3(0f, 4f, at[i]), box: new Vector3(8f, 20f, 1f), trigger: true);
			GameObject bubble = Obj("bubble", sign, pos: new Vector3(0.2f, 0f, 0.2f), text: hints[i]);
			// The hint is copied to a per-iteration local. The lambda then never reads hints[i]
			// through the single shared loop variable i, whose value moves on if the lambda runs
			// after the loop advances.
			string hint = hints[i];
			TutorialBubble tb = bubble.Add<TutorialBubble>(b => { b.bubbleText = bubble.GetComponent<TextMesh>(); b.tutString = b.tutStringiOS = b.tutStringBM = hint; });
			// The single bubble floats 2 above the sign. TutorialSingleBubble pairs it with that
			// sign's TutorialBubble.
			GameObject single = Obj("singleBubble", sign, pos: new Vector3(0f, 2f, 0.2f), mesh: true);
			sign.Add<TutorialSingleBubble>(s => { s.myBubble = single; s.parentBubble = tb; });
			sign.Add<TutorialTrigger>(t => { t.bubble = bubble; t.tutBubble = tb; t.pressSpace = pressSpace; });
		}
	}
}
