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
		var log = new StringWriter();
		TextWriter old = Console.Error;
		Console.SetError(log);
		try { run(); }
		finally { Console.SetError(old); }
		return log.ToString();
	}

	[Theory]
	[InlineData("BasicExampleScene", "BasicNextScene")]
	[InlineData("AdvancedExampleScene", "AdvancedNextScene")]
	public void AdSampleScenesShowTheirInterstitialThenLoadTheirNextScene(string scene, string next)
	{
		string log = Logged(() => { Boot(scene); Assert.Contains("scene: " + scene, Do("look")); Do("wait 3"); });
		Assert.Contains("interstitial shown", log);
		Assert.Contains("scene: " + next, Do("look"));
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void AnalyticsSessionStartsAtLaunchAndEachEventReachesFlurryWithItsData()
	{
		Boot();
		Assert.Contains("startSession YOUR_FLURRY_API_KEY", FlurryBinding.calls);
		ResearchManager rm = ResearchManager.Instance;
		rm.PlayLevel("Take It Easy");
		rm.OpenStore();
		rm.StoreItemBuy(new DLCItem { dlcName = "Fire Truck", dlcPrice = "FREE!", productIdentifier = "dlcFireTruck" });
		rm.OpenLevelEditorTab();
		rm.OpenCommunityLevelsTab();
		rm.LevelCreated();
		rm.EveryplayEnabled();
		rm.ReplayReviewed();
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
		Assert.All(bodies, b => Assert.True(b.isKinematic));
		Assert.Contains("label: BoxColliders", Do("look"));

		Do("key Return", "wait 1");
		Assert.All(bodies, b => Assert.False(b.isKinematic));
		Assert.All(bodies.Select((b, i) => b.transform.position.y < start[i].y - 3f), Assert.True);

		Assert.Contains("label: MeshCollider", Do("key RightShift", "look"));
		Assert.False(GameObject.Find("MeshCollider") == null);
		Assert.True(GameObject.Find("BoxColliders") == null);

		Do("key R");
		Assert.All(bodies, b => Assert.True(b.isKinematic));
		Assert.Equal(start, bodies.Select(b => b.transform.position));
	}

	[Fact]
	public void CreateMeshExtendsTheTerrainAheadOfTheCamera()
	{
		Boot("CreateMesh");
		Camera cam = Camera.main;
		Func<float> terrainEnd = () => ((MeshCollider[])UnityEngine.Object.FindObjectsOfType(typeof(MeshCollider))).Max(c => c.bounds.max.z);
		Func<float> rightEdge = () => cam.ViewportToWorldPoint(new Vector3(1f, 0f, cam.transform.position.x)).z;
		Assert.True(terrainEnd() >= rightEdge());
		int tiles = UnityEngine.Object.FindObjectsOfType(typeof(MeshCollider)).Length;

		cam.transform.position += new Vector3(0f, 0f, 500f);
		Do("wait 0.5");
		Assert.True(terrainEnd() >= rightEdge());
		Assert.True(UnityEngine.Object.FindObjectsOfType(typeof(MeshCollider)).Length > tiles + 50);
		Assert.NotNull(GameObject.Find("TerrainRock(Clone)"));
	}

	[Fact]
	public void AGameLevelIsRecordedFromItsStartPausedWithTheGameStoppedAtTheEndAndReviewed()
	{
		PlayerPrefs.SetInt("everyplayActive", 1);
		string log = Logged(() => Boot("GameLevel"));
		Assert.Contains("Everyplay: recording started", log);
		Do("wait 4", "click pause");
		Assert.True(Everyplay.SharedInstance.IsPaused());
		Do("click resume");
		Assert.False(Everyplay.SharedInstance.IsPaused());

		log = Logged(() => { GameController.singleton.EndGame(); Do("wait 10"); });
		Assert.Contains("Everyplay: recording stopped", log);
		log = Logged(() => Do("click reviewRecording"));
		Assert.Matches(@"playing last recording \{level_name=Take It Easy, time=\d+(\.\d+)?, passengers_saved, =\d\}", log);
		Assert.Contains("logEvent Everyplay: replay reviewed", FlurryBinding.calls);
	}

	[Fact]
	public void LeavingALevelStopsTheRecordingAndNothingIsRecordedWhenRecordingIsOff()
	{
		PlayerPrefs.SetInt("everyplayActive", 1);
		Boot("GameLevel");
		string log = Logged(() => Do("wait 4", "click pause", "click backtolevelselect", "wait 2"));
		Assert.Contains("Everyplay: recording stopped", log);
		Assert.Contains("scene: MainMenu", Do("look"));

		PlayerPrefs.SetInt("everyplayActive", 0);
		log = Logged(() => Boot("GameLevel"));
		Assert.DoesNotContain("Everyplay: recording started", log);
	}
}
