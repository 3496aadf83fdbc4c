// Scene "MainMenu": the menu camera moves along x between four screen anchors (start 0, level select 40, credits -40,
// legal immigration 80); 3-D Buttons at z 0 route their actions to MainMenu through the MenuGUIController. The level
// select (prefab "LevelSelect") parents itself under /LevelSelectScreen; its list camera renders layer levelListLayer,
// which the menu camera leaves out. The store (DLCMenu) holds only what the menu needs to run.
using UnityEngine;
using static Builder;

public static partial class Scenes
{
	// A 3-D menu button: a box mesh with a collider, a label and its action.
	static GameObject MenuButton(string action, GameObject parent, float x, float y, string label)
	{
		GameObject go = Obj(action, parent, pos: new Vector3(x, y, 0f), scale: new Vector3(2.4f, 0.8f, 0.2f), box: Vector3.one, mesh: true, text: label);
		go.Add<Button>(b => b.action = action);
		return go;
	}

	[Scene("MainMenu")]
	static void MainMenu()
	{
		// The mask keeps every layer but one: were levelListLayer 9, 1 << 9 would be 512, and the
		// mask would be every bit except 512.
		Camera cam = Obj("Main Camera", tag: "MainCamera", pos: new Vector3(0f, 1f, -10f)).Add<Camera>(c => c.cullingMask = ~(1 << Layers.levelListLayer));
		GameObject start = Obj("StartScreen");
		GameObject credits = Obj("CreditsScreen", pos: new Vector3(-40f, 0f, 0f));
		GameObject legal = Obj("LegalScreen", pos: new Vector3(80f, 0f, 0f));
		// The level select sits at x 40, the same x as the MenuCarLauncher built below, so the
		// thrown truck starts under the level-select anchor.
		GameObject levelSelect = Obj("LevelSelectScreen", pos: new Vector3(40f, 0f, 0f));
		GameObject guiGO = Obj("GUIController");
		GameObject menuGO = Obj("MainMenu");

		// The start-screen buttons lie on a grid 3 apart in x (-3, 0, 3) and 2 apart in y (3, 1,
		// -1). The Game Center toggle and the volume slider sit further out, at x ±5.5, y -3.
		GameObject play = MenuButton("startgame", start, -3f, 3f, "Play");
		GameObject creditsButton = MenuButton("credits", start, 0f, 3f, "Credits");
		GameObject legalButton = MenuButton("legalimmigration", start, 3f, 3f, "Legal Immigration");
		GameObject music = MenuButton("musicToggle", start, -3f, 1f, "Music");
		GameObject reset = MenuButton("resetgame", start, 0f, 1f, "Reset Game");
		GameObject quit = MenuButton("quit", start, 3f, 1f, "Quit");
		quit.Add<SnuggleChanges>(c => c.restrictPlatform = new[] { Platform.Steam, Platform.Steam16, Platform.AmazonSteam, Platform.GamersGate, Platform.DemoPack, Platform.MAC });
		GameObject story = MenuButton("story", start, 0f, -1f, "Story");
		MenuButton("openEveryplayDash", start, 3f, -1f, "Replays").Add<EveryplayMainMenuButton>();
		MenuButton("more_games", start, -3f, -1f, "More Games");
		Obj("STGameCenterManager").Add<STGameCenterManager>();
		// The toggle has no label of its own. Its caption is a separate text object 0.6 above it,
		// and MainMenu gets both at 194-195.
		GameObject gameCenter = MenuButton("gameCenterToggle", start, -5.5f, -3f, null), gameCenterWord = Obj("gameCenterWord", start, pos: new Vector3(-5.5f, -2.4f, 0f), text: "Game Center");
		GameObject volume = Obj("VolumeSliderWP8", start, pos: new Vector3(5.5f, -3f, 0f), scale: new Vector3(2f, 0.4f, 0.2f), box: Vector3.one, mesh: true);
		// The knob is a child of the bar, 0.1 toward the camera, so it draws in front.
		// VolumeSlider at 196 receives the bar, this knob and Size 1.
		Transform volumeKnob = Obj("Slider", volume, pos: new Vector3(0f, 0f, -0.1f), scale: new Vector3(0.125f, 1.5f, 1f), mesh: true).transform;
		// At z 5 the backdrop lies behind the buttons at z 0, seen from the camera at z -10.
		BackdropChooser backdrop = Obj("Backdrop", start, pos: new Vector3(0f, 1f, 5f), scale: new Vector3(20f, 14f, 1f), mesh: true).Add<BackdropChooser>();

		// The credits text starts 17 below the credits anchor. MainMenu receives this transform
		// together with topHeightScrollingCredits 12.
		Transform scrolling = Obj("ScrollingCredits", credits, pos: new Vector3(0f, -17f, 0f), text: "Credits\nGame design, code, art and music\nThanks for playing!").transform;
		MenuButton("gotostart", credits, -5.5f, 5.5f, "Back");
		MenuButton("lorvevellabs", credits, -4.5f, -4f, "Studio");
		MenuButton("lorvevellabsSupport", credits, -1.5f, -4f, "Support");
		MenuButton("lorvevellabs.com", credits, 1.5f, -4f, "Studio site");
		MenuButton("snuggletruck.com", credits, 4.5f, -4f, "Game site");
		Obj("LegalTimer", legal, pos: new Vector3(0f, 2f, 0f), text: "").Add<LegalTimer>();
		MenuButton("gotostart", legal, -5.5f, 5.5f, "Back");

		// News: a tab under the start screen raises the banner (picture, header, body); a click on the banner opens its link.
		GameObject newsGO = Obj("News", start, pos: new Vector3(0f, -5f, -0.5f));
		GameObject banner = Obj("NewsBanner", newsGO, scale: new Vector3(8f, 4f, 0.1f), box: Vector3.one, mesh: true);
		banner.Add<Button>(b => b.action = "newsBanner");
		// Only the renderer is switched off, so the banner's box collider is still in the world
		// while it is hidden.
		banner.renderer.enabled = false;
		GameObject newsTab = Obj("NewsTab", newsGO, pos: new Vector3(0f, 2.4f, 0f), scale: new Vector3(2f, 0.6f, 0.1f), box: Vector3.one, mesh: true);
		newsTab.Add<Button>(b => b.action = "newsTab");
		newsGO.Add<News>(n =>
		{
			n.bannerPlane = banner;
			n.headerText = Obj("NewsHeader", newsGO, pos: new Vector3(0f, 1.2f, -0.1f), text: "").GetComponent<TextMesh>();
			n.bodyText = Obj("NewsBody", newsGO, pos: new Vector3(0f, 0.5f, -0.1f), text: "").GetComponent<TextMesh>();
			n.newsTab = newsTab.renderer;
			n.newsTabGlow = Obj("NewsTabGlow", newsGO, pos: new Vector3(0f, 2.4f, 0.05f), scale: new Vector3(2.2f, 0.8f, 0.1f), mesh: true).renderer;
			n.newsText = Obj("NewsTabText", newsGO, pos: new Vector3(0f, 2.4f, -0.1f), text: "News").renderer;
			n.newItemNotification = Obj("NewsNew", newsGO, pos: new Vector3(1.2f, 2.6f, -0.1f), text: "New!").renderer;
			// The "New!" mark starts hidden.
			n.newItemNotification.enabled = false;
			// The chained assignment gives all three platform variants the same value, -1.
			n.upPosition = n.upPositioniPadStandalone = n.upPositioniPhone5 = -1f;
		});

		// The menu truck that MainMenu.PlayLevel throws before the level loads.
		GameObject launcher = Obj("MenuCarLauncher", pos: new Vector3(40f, -3f, 0f));
		launcher.Add<AudioClips>();
		Rigidbody truck = Obj("MenuTruck", launcher, mesh: true).Add<Rigidbody>();
		Rigidbody passenger = Obj("MenuPassenger", launcher, pos: new Vector3(0f, 1f, 0f), mesh: true).Add<Rigidbody>();
		GameObject flag = Obj("MenuFlag", launcher, pos: new Vector3(3f, -3f, 0f), mesh: true);
		// A disabled camera with cullingMask 0 draws no layer until MenuCarLauncher changes these
		// settings.
		Camera carCam = Obj("CarCamera", launcher, pos: new Vector3(0f, 3f, -15f)).Add<Camera>(c => { c.enabled = false; c.cullingMask = 0; });
		ParticleEmitter exhaust = Obj("Exhaust", launcher).Add<ParticleEmitter>(e => e.enabled = false);
		MenuCarLauncher carLauncher = launcher.Add<MenuCarLauncher>(l =>
		{
			l.car = truck; l.carForce = 30f; l.immigrants = new[] { passenger }; l.immigrantForce = 10f; l.flag = flag; l.cam = carCam;
			// The chained assignment makes the immigrant and animal clips the same AudioClips
			// component on the launcher.
			l.exhaustEmitter = exhaust; l.immigrantAudioClips = l.animalAudioClips = launcher.GetComponent<AudioClips>();
		});

		// Gamepad grid of the start screen: one row of buttons over another.
		GameObject icon = Obj("MenuSelectedIcon", start, mesh: true);
		// Two rows of four, with a null in the last cell of the second row so that the row ends
		// after Quit.
		GameObject[,] rows = { { play, creditsButton, legalButton, story }, { music, reset, quit, null } };
		var blocks = new System.Collections.Generic.List<ControllerGridBlock>();
		// Null cells are skipped, giving 7 blocks. Y is negated so the second row lies below the
		// first: Quit at rows[1,2] becomes X 2, Y -1.
		for (int y = 0; y < 2; y++)
			for (int x = 0; x < 4; x++)
				if (rows[y, x] != null) blocks.Add(new ControllerGridBlock { Obj = rows[y, x], X = x, Y = -y, SelectOffsetX = -1.5f });
		// Selection starts on Play, at grid cell (0, 0).
		ControllerGrid grid = Obj("MainMenuControllerGrid").Add<ControllerGrid>(g => { g.Blocks = blocks.ToArray(); g.CurrentUIBlock = play; g.SelectedIcon = icon; });

		// The store (Scenes.Store.cs).
		Store(levelSelect);

		MenuGUIController gui = guiGO.Add<MenuGUIController>(g =>
		{
			g.cam = cam;
			// Only the x axis is used, which matches the four anchors, since they differ only in
			// x.
			g.cameraMoveAxes = new Int3(1, 0, 0);
			// The screen names are the lookup keys. The credits and legal buttons use the same
			// strings, "credits" and "legalimmigration", as their actions.
			g.screens = new[]
			{
				new StringTransformPair { name = "start", t = start.transform },
				new StringTransformPair { name = "levelselect", t = levelSelect.transform },
				new StringTransformPair { name = "credits", t = credits.transform },
				new StringTransformPair { name = "legalimmigration", t = legal.transform },
			};
		});
		menuGO.Add<AudioSource>(a => { a.volume = 0.8f; a.loop = true; });
		// The two links are wired both ways: gui.menu is set here, and m.guiCtrl inside the
		// initializer. gui must already exist when this lambda runs, so MenuGUIController has to
		// be added first.
		gui.menu = menuGO.Add<MainMenu>(m =>
		{
			m.guiCtrl = gui;
			m.musicToggleRenderer = music.renderer;
			m.backdropChooser = backdrop;
			m.menuCarLauncher = carLauncher;
			m.scrollingCredits = scrolling;
			m.topHeightScrollingCredits = 12f;
			m.MainMenuControllerGrid = grid;
			m.gameCenterToggleRenderer = gameCenter.renderer;
			m.gameCenterWord = gameCenterWord;
			// VolumeSlider is added to the volume bar from inside MainMenu's initializer. It gets
			// the main camera, and MainMenu keeps a reference to it.
			m.VolumeSliderWP8 = volume.Add<VolumeSlider>(v => { v.MainCamera = cam; v.Slider = volumeKnob; v.Size = 1f; });
		});
	}
}
