// Services: video recording (Everyplay), ads (Unity Ads), analytics (Flurry), and the developer benches.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ServicesTests : GameTest
{
	// What the game writes to its log (Debug.Log) while it runs.
	static string Logged(Action run)
	{
		// Debug.Log output goes to the standard error stream, so that stream is captured while the
		// action runs.
		var log = new StringWriter();
		TextWriter old = Console.Error;
		Console.SetError(log);
		// The stream is restored in finally, so a failing assertion inside the action does not
		// leave later output captured.
		try { run(); }
		finally { Console.SetError(old); }
		return log.ToString();
	}

	[Theory]
	[InlineData("BasicExampleScene", "BasicNextScene")]
	[InlineData("AdvancedExampleScene", "AdvancedNextScene")]
	public void AdSampleScenesShowTheirInterstitialThenLoadTheirNextScene(string scene, string next)
	{
		// The scene is checked before the wait, so the later check proves the scene changed.
		string log = Logged(() => { Boot(scene); Assert.Contains("scene: " + scene, Do("look")); Do("wait 3"); });
		Assert.Contains("interstitial shown", log);
		Assert.Contains("scene: " + next, Do("look"));
		// Time runs at normal speed again after the interstitial and the scene change.
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void AnalyticsSessionStartsAtLaunchAndEachEventReachesFlurryWithItsData()
	{
		Boot();
		// The session starts during Boot, before any event is logged.
		Assert.Contains("startSession YOUR_FLURRY_API_KEY", FlurryBinding.calls);
		ResearchManager rm = ResearchManager.Instance;
		rm.PlayLevel("Take It Easy");
		rm.OpenStore();
		// One purchase logs three events: the plain buy, the buy with name and price, and one
		// named for the truck.
		rm.StoreItemBuy(new DLCItem { dlcName = "Fire Truck", dlcPrice = "FREE!", productIdentifier = "dlcFireTruck" });
		rm.OpenLevelEditorTab();
		rm.OpenCommunityLevelsTab();
		rm.LevelCreated();
		rm.EveryplayEnabled();
		rm.ReplayReviewed();
		// Only logEvent calls are compared, in order. This leaves out the startSession call and
		// any other binding calls.
		Assert.Equal(new[] { "logEvent Level: Play  {Level name: =Take It Easy}", "logEvent Store: Open", "logEvent Store: Item Buy",
			"logEvent Store: Item Buy Detailed {Item name=Fire Truck, Item price=FREE!}", "logEvent Store: Purchase Truck",
			"logEvent LevelEditor: Tab Open", "logEvent CommunityLevels: Tab Open", "logEvent Level Editor: Level Created",
			"logEvent Everyplay: recording enabled! {OS version=" + SystemInfo.operatingSystem + ", Device=" + SystemInfo.deviceModel + "}",
			"logEvent Everyplay: replay reviewed" }, FlurryBinding.calls.Where(c => c.StartsWith("logEvent")));
	}

	[Fact]
	public void BoxVsMeshColliderKeysLaunchSwitchAndResetTheBodies()
	{
		Boot("BoxVsMeshCollider");
		Rigidbody[] bodies = (Rigidbody[])UnityEngine.Object.FindObjectsOfType(typeof(Rigidbody));
		Vector3[] start = bodies.Select(b => b.transform.position).ToArray();
		// The bodies stay kinematic, so nothing falls until Return is pressed.
		Assert.All(bodies, b => Assert.True(b.isKinematic));
		Assert.Contains("label: BoxColliders", Do("look"));

		Do("key Return", "wait 1");
		Assert.All(bodies, b => Assert.False(b.isKinematic));
		// Each body must have fallen more than 3 units below its own starting height within one
		// second.
		Assert.All(bodies.Select((b, i) => b.transform.position.y < start[i].y - 3f), Assert.True);

		Assert.Contains("label: MeshCollider", Do("key RightShift", "look"));
		Assert.False(GameObject.Find("MeshCollider") == null);
		// RightShift swaps which object exists, so one collider setup is present at a time.
		Assert.True(GameObject.Find("BoxColliders") == null);

		Do("key R");
		Assert.All(bodies, b => Assert.True(b.isKinematic));
		// R makes every body kinematic again and puts it back exactly where it started.
		Assert.Equal(start, bodies.Select(b => b.transform.position));
	}

	[Fact]
	public void CreateMeshExtendsTheTerrainAheadOfTheCamera()
	{
		Boot("CreateMesh");
		Camera cam = Camera.main;
		// The furthest z reached by any mesh collider. Compared with the world z at the viewport's
		// right edge, it shows the terrain still reaches past what the camera sees.
		Func<float> terrainEnd = () => ((MeshCollider[])UnityEngine.Object.FindObjectsOfType(typeof(MeshCollider))).Max(c => c.bounds.max.z);
		Func<float> rightEdge = () => cam.ViewportToWorldPoint(new Vector3(1f, 0f, cam.transform.position.x)).z;
		Assert.True(terrainEnd() >= rightEdge());
		int tiles = UnityEngine.Object.FindObjectsOfType(typeof(MeshCollider)).Length;

		Do("wait 10");
		Assert.True(cam.transform.position.z > 250f);
		Assert.True(terrainEnd() >= rightEdge());
		// Ten seconds of travel must add more than 40 collider tiles and place at least one rock.
		Assert.True(UnityEngine.Object.FindObjectsOfType(typeof(MeshCollider)).Length > tiles + 40);
		Assert.NotNull(GameObject.Find("TerrainRock(Clone)"));
	}

	[Fact]
	public void AGameLevelIsRecordedFromItsStartPausedWithTheGameAndStoppedAndReplayedAtTheEnd()
	{
		PlayerPrefs.SetInt("everyplayActive", 1);
		string log = Logged(() => Boot("GameLevel"));
		Assert.Contains("Everyplay: recording started", log);
		// The pause button pauses the recording along with the game, and resume continues it.
		Do("wait 4", "click pause");
		Assert.True(Everyplay.SharedInstance.IsPaused());
		Do("click resume");
		Assert.False(Everyplay.SharedInstance.IsPaused());

		log = Logged(() => { GameController.singleton.EndGame(); Do("wait 10"); });
		Assert.Contains("Everyplay: recording stopped", log);
		// The time may be a whole or a decimal number. The passenger count is a single digit.
		Assert.Matches(@"playing last recording \{level_name=" + LevelSelect.Singleton.SelectedLevelName + @", time=\d+(\.\d+)?, passengers_saved=\d\}", log);
		Assert.Contains("logEvent Everyplay: replay reviewed", FlurryBinding.calls);
	}

	[Fact]
	public void ReviewRecordingOnTheDeathMenuPlaysTheLastRunBack()
	{
		PlayerPrefs.SetInt("everyplayActive", 1);
		PlayerPrefs.SetInt("hasSeenEveryplay", 1);
		Boot("GameLevel");
		Do("wait 4");
		GameController.singleton.ShowDeathMenu();
		string log = Logged(() => Do("wait 1", "click reviewRecording"));
		Assert.Contains("Everyplay: playing last recording {level_name=", log);
	}

	[Fact]
	public void ToggleEveryplaySwitchesRecordingOffAndOnAndTheDashboardOpens()
	{
		PlayerPrefs.SetInt("everyplayActive", 1);
		PlayerPrefs.SetInt("hasSeenEveryplay", 1);
		Boot("MainMenu");
		Assert.Contains("Everyplay: showing the Everyplay community", Logged(() => Do("click openEveryplayDash")));
		Do("click startgame", "wait 2", "click toggleEveryplay");
		Assert.Equal(0, PlayerPrefs.GetInt("everyplayActive"));
		Do("click toggleEveryplay");
		Assert.Equal(1, PlayerPrefs.GetInt("everyplayActive"));
		Assert.Equal(1, PlayerPrefs.GetInt("hasSeenEveryplay"));
		// Switching recording off and back on logs one Everyplay recording event each time, two in
		// all.
		Assert.Equal(2, FlurryBinding.calls.Count(c => c.StartsWith("logEvent Everyplay: recording ")));
	}

	[Fact]
	public void TheHintBubbleAndTheReplayButtonsFollowTheirPrefs()
	{
		// Nothing seen yet: the replay buttons remove themselves; after the tutorial, a run on a phone shows the hint bubble.
		PlayerPrefs.SetInt("tutorialCompleted", 1);
		Boot("GameLevel");
		Assert.Null(GameObject.Find("reviewRecording"));
		// The platform is set to Android after boot, so the finished run counts as played on a
		// phone.
		Platforms.platform = Platform.Android;
		Do("wait 4");
		GameController.singleton.EndGame();
		Do("wait 10");
		Assert.True(GameObject.Find("EveryplayBubble").renderer.enabled);
		Do("click toggleEveryplayBubble");
		// Clicking the bubble removes it for good.
		Assert.Null(GameObject.Find("EveryplayBubble"));

		// Seen, recording off: the dashboard button stays, the death menu's replay button goes.
		PlayerPrefs.SetInt("hasSeenEveryplay", 1);
		PlayerPrefs.SetInt("everyplayActive", 0);
		Boot("MainMenu");
		Assert.NotNull(GameObject.Find("openEveryplayDash"));
		Boot("GameLevel");
		Assert.Null(GameObject.Find("reviewRecording"));
	}

	[Fact]
	public void AFinishedRunOnAPhoneShowsAnInterstitialWhenOneIsDue()
	{
		// One is due adShowInterval (70 s) after the launch or the last one.
		Boot("GameLevel");
		Platforms.platform = Platform.Android;
		bool showingAtHide = false;
		Action<string> hide = Unity.Ads.Interstitial.onHideInterstitialSuccess;
		// The hide callback is wrapped to record whether the ad still counted as showing at that
		// moment, and then it calls the original handler.
		Unity.Ads.Interstitial.onHideInterstitialSuccess = id => { showingAtHide = LevelList.instance.UnityAdsShowing; hide(id); };
		Do("wait 4");
		// Four seconds after launch the 70 second interval has not passed.
		Assert.False(Utilities.CanShowAd);
		Do("wait 70");
		string log = Logged(() => { GameController.singleton.EndGame(); Do("wait 10"); });
		Assert.Contains("Unity Ads: interstitial shown", log);
		Assert.True(showingAtHide);
		Assert.False(LevelList.instance.UnityAdsShowing);
		// After the ad, showing ends and the interval starts again, so no ad is due.
		Assert.False(Utilities.CanShowAd);
	}

	[Fact]
	public void MoreGamesRequestsThePromotionContent()
	{
		Boot("MainMenu");
		string log = Logged(() => Assert.Contains("PlayHaven: content request more_games", Do("click more_games")));
		// The request must not log an exception, and the menu scene stays loaded.
		Assert.DoesNotContain("Exception", log);
		Assert.Contains("scene: MainMenu", Do("look"));
	}

	[Fact]
	public void LeavingALevelStopsTheRecordingAndNothingIsRecordedWhenRecordingIsOff()
	{
		PlayerPrefs.SetInt("everyplayActive", 1);
		Boot("GameLevel");
		// Going back from the pause menu stops the recording before the main menu loads.
		string log = Logged(() => Do("wait 4", "click pause", "click backtolevelselect", "wait 2"));
		Assert.Contains("Everyplay: recording stopped", log);
		Assert.Contains("scene: MainMenu", Do("look"));

		PlayerPrefs.SetInt("everyplayActive", 0);
		log = Logged(() => Boot("GameLevel"));
		Assert.DoesNotContain("Everyplay: recording started", log);
	}

	// The stand-in server, started for a test and seeded with levels by another player, the game pointed at it.
	PortalServer server;
	string serverFolder;

	/// <summary>
	/// Only tests that call this start a server, and Dispose cleans up only then.
	/// </summary>
	PortalServer Server(params string[] levelNames)
	{
		serverFolder = Path.Combine(Path.GetTempPath(), "services-test-" + Guid.NewGuid().ToString("N"));
		server = new PortalServer(serverFolder);
		Environment.SetEnvironmentVariable("GAME_SERVER", server.Address);
		string xml = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "DesertSource.xml"));
		server.ClaimName("other", "Builder");
		foreach (string name in levelNames)
			server.Submit("other", "Builder", "", xml.Replace("\"DesertSource\"", "\"" + System.Security.SecurityElement.Escape(name) + "\""));
		return server;
	}

	public override void Dispose()
	{
		if (server != null)
		{
			server.Dispose();
			// The variable is removed, not restored, once this test's server is gone.
			Environment.SetEnvironmentVariable("GAME_SERVER", null);
			try { Directory.Delete(serverFolder, true); } catch (Exception) { }
		}
		base.Dispose();
	}

	[Fact]
	public void TheCrashTesterCyclesThroughServerLevelsAndWinsEach()
	{
		Server("Server One", "Server Two", "Server Three");
		Boot("ServerLevelCrashTester");
		string log = Logged(() => Do("wait 4", "key T", "wait 60"));
		Assert.Contains("NUM TIMES RUN: 2", log);
		Assert.Contains("scene: GameLevel", Do("look"));
		// Levels fetched from the server are stored under "_level" plus the level's name.
		Assert.Contains(new[] { "Server One", "Server Two", "Server Three" }, n => PlayerPrefs.GetString("_level" + n, "") != "");
	}

	[Fact]
	public void TheBucketMakerWritesTheServerLevelsAndTheirBucket()
	{
		// The scene's private list of names is read by reflection, so the server holds exactly the
		// levels the scene asks for.
		var names = (string[])typeof(MakeBucketFromServerLevels).GetField("levelNames", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
			.GetValue(new MakeBucketFromServerLevels());
		Server(names);
		Boot("MakeBucketFromServerLevels");
		// The wait grows with the list: 10 seconds plus 4 per level.
		Do("wait " + (10 + 4 * names.Length));
		foreach (string name in new[] { names[0], names[37], names[names.Length - 1] })
			Assert.Equal(name, new LevelObject(File.ReadAllText(Path.Combine(dataFolder, "Resources", "Level XMLs", name + ".xml"))).Name);
		string bucket = File.ReadAllText(Path.Combine(dataFolder, "Resources", "BucketsServer.xml"));
		Assert.Contains("<bucket name=\"Server Levels\" unlock=\"0\">", bucket);
		Assert.Contains("<level name=\"&quot;Level(1)&quot;\" />", bucket);
		// Splitting on "<level " gives one more piece than there are level elements, so this
		// checks one entry per name.
		Assert.Equal(names.Length, bucket.Split("<level ").Length - 1);
	}

	[Fact]
	public void TheMenuBackdropFollowsTheCharacterPackAndQuitIsForDesktopsOnly()
	{
		Boot("MainMenu");
		Renderer backdrop = GameObject.Find("Backdrop").renderer;
		Assert.StartsWith("standaloneSnuggle", backdrop.sharedMaterial.name);
		PlayerPrefs.SetInt("enabledDlcCharactersBrony", 1);
		// Refresh applies the pref change right away, without booting again.
		backdrop.GetComponent<BackdropChooser>().Refresh();
		Assert.StartsWith("standaloneBrony", backdrop.sharedMaterial.name);
		Assert.Contains("text: Quit", Do("look"));

		// On a phone the quit button removes itself.
		Platforms.platform = Platform.iOS;
		// The platform is switched to iOS and the quit button's changes are applied again, so it
		// removes itself.
		GameObject.Find("quit").GetComponent<SnuggleChanges>().ApplySnuggleChanges(true);
		Assert.DoesNotContain("text: Quit", Do("wait 1", "look"));
	}
}
