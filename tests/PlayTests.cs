// Playing a level (scene GameLevel): level start, driving, passengers, power-ups, obstacles, finish, pause and death
// menus, the tutorial; then the rules underneath (gravity and theme per level type, death height, power-up charges,
// achievement save styles). Random is seeded where a baby's or a drop's flight matters.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Every test starts through FromMenu, Play or Boot("GameLevel") and then advances frames through
/// the host. The static helpers below read the live scene, so they are only valid after one of
/// those has run.
/// </summary>
public class PlayTests : GameTest
{
	// A flat forest level with one of each obstacle.
	const string Props = "<level name='Props' type='forest' fileversion='0.1' leaderboard=''><scoreparams><bronze time='80' cargo='1'/><silver time='60' cargo='2'/>"
		+ "<gold time='40' cargo='3'/><visa cargo='6'/><smuggler time='30' cargo='3'/></scoreparams><babies/><tiles><tile type='startWithCollider' pos='0,0,0' zscale='1'/>"
		+ "<tile type='ground_flat' pos='0,0,19.99' zscale='1'/><tile type='ground_flat' pos='0,0,39.98' zscale='1'/><tile type='ground_flat' pos='0,0,59.97' zscale='1'/>"
		+ "<tile type='ground_flat' pos='0,{0},79.96' zscale='1'/><tile type='ground_flat' pos='0,0,99.95' zscale='1'/><tile type='ground_flat' pos='0,0,119.94' zscale='1'/>"
		+ "<tile type='EndFlag' pos='0,0,139.93' zscale='1'/></tiles><decorations/><obstacles>{1}</obstacles><specials>{2}</specials></level>";
	/// <summary>
	/// These sit at z 25, 40, 55, 75, 100 and 120 along the flat track, so the truck meets them in
	/// that order.
	/// </summary>
	const string Obstacles = "<obstacle type='TNT' pos='0,0,25' rot='0,0,0' scale='1,1,1'/><obstacle type='FenceBreak' pos='0,0,40' rot='0,0,0' scale='1,1,1'/>"
		+ "<obstacle type='Quicksand' pos='0,0,55' rot='0,0,0' scale='1,1,1'/><obstacle type='JumpPlatform' pos='0,0,75' rot='0,0,0' scale='1,1,1'/>"
		+ "<obstacle type='Elevator' pos='0,0,100' rot='0,0,0' scale='1,1,1'/><obstacle type='TeeterTotter' pos='0,0,120' rot='0,0,0' scale='1,1,1'/>";

	/// <summary>
	/// This fills Props: dip becomes the height of the fifth tile, written with the invariant
	/// culture so the "x,y,z" text keeps its dots. For example, dip -10 gives pos='0,-10,79.96',
	/// which makes that tile the lowest ground.
	/// </summary>
	static LevelObject Level(string obstacles = "", string specials = "", float dip = 0f)
	{
		return new LevelObject(string.Format(Props, dip.ToString(System.Globalization.CultureInfo.InvariantCulture), obstacles, specials));
	}

	/// <summary>
	/// The leading slash finds only a root object named Car.
	/// </summary>
	static GameObject Car { get { return GameObject.Find("/Car"); } }
	static string Clock { get { return LevelTimer.singleton.clockText.text; } }
	static string Screen { get { return GUIController.sharedInstance.currentScreenName; } }
	/// <summary>
	/// This is true only while a matching clip is still playing, so callers check it right after
	/// the event.
	/// </summary>
	static bool Heard(string clip) { return ((AudioSource[])Object.FindObjectsOfType(typeof(AudioSource))).Any(a => a.clip != null && a.clip.name == clip && a.isPlaying); }

	// The player's way in: the main menu's play button, the level select (DownArrow picks the next level), play.
	// setup runs on the fresh world before anything else (prefs set before Boot would go to the last test's world).
	void FromMenu(int down, Action setup = null)
	{
		Boot();
		setup?.Invoke();
		// The three-second wait covers the splash, and the two seconds let the level select come
		// in before the Down presses.
		Do("wait 3", "click startgame", "wait 2");
		for (int i = 0; i < down; i++) Do("key DownArrow");
		Do("click play");
		// This waits up to twenty half-second steps, ten seconds in all, for GameLevel to load.
		for (int i = 0; i < 20 && Application.loadedLevelName != "GameLevel"; i++) Do("wait 0.5");
	}

	// What the level select does for a level of its lists: set GameController.levelObj, load GameLevel.
	void Play(LevelObject level, Action setup = null)
	{
		Boot();
		setup?.Invoke();
		GameController.levelObj = level;
		// The level object must be set before the load, because GameLevel builds from it.
		Application.LoadLevel("GameLevel");
		host.RunFrames(Host.SettleFrames);
	}

	// Holds W (or another key, or none) until done holds, frame by frame, or the time is up.
	void DriveUntil(Func<bool> done, float seconds = 20f, KeyCode key = KeyCode.W)
	{
		if (key != KeyCode.None) Input.SetKey(key, true);
		// This counts 60 frames per second, so the default 20 s gives at most 1200 frames.
		for (int f = 0; f < seconds * 60f && !done(); f++) host.RunFrames(1);
		// The key is released, and one more frame lets the game see the release.
		if (key != KeyCode.None) Input.SetKey(key, false);
		host.RunFrames(1);
	}

	// Drives off until the drop ship lets its cargo go, then coasts while the parachute drifts back into the truck.
	void CatchTheDrop()
	{
		// The first call drives for up to 20 s until the ship drops its cargo. The second coasts
		// up to 3 s with no key while the passenger drifts in.
		DriveUntil(() => ((DropShip)Object.FindObjectOfType(typeof(DropShip))).dropped);
		DriveUntil(() => ImmigrantManager.Singleton.CaughtImmigrants.Any(i => i.name.StartsWith("dropped")), 3f, KeyCode.None);
	}

	// Throws a passenger high out of the truck, so that it hits the ground hard.
	static void Throw(Immigrant imm)
	{
		// The passenger is placed 20 units above and 6 behind the truck and sent down at 25 units
		// a second.
		imm.transform.position = Car.transform.position + new Vector3(0f, 20f, -6f);
		imm.rigidbody.velocity = new Vector3(0f, -25f, 0f);
	}

	[Fact]
	public void LevelStartsWithThemeCountdownAndMarkers()
	{
		// The seed is set after Boot, so the baby and the drop fly the same way on every run.
		FromMenu(1, () => UnityEngine.Random.seed = 1);
		Assert.Equal("Take It Easy", GameController.levelObj.Name);
		// W held during the countdown does nothing: input is off, the truck stays at z 5 and the
		// clock at zero.
		Do("key W 1");
		Assert.False(GameInput.singleton.inputEnabled);
		Assert.Equal(5f, Car.transform.position.z, 1);
		Assert.Contains("text: 00:00:00", Do("look"));

		// Once the countdown ends, input is on and the clock runs.
		Do("wait 2.5");
		Assert.True(GameInput.singleton.inputEnabled);
		Assert.NotEqual("00:00:00", Clock);
		Assert.Equal(-12f, Physics.gravity.y);
		Assert.Equal("desertMusicClips", GameController.singleton.musicAudio.clip.name);
		Assert.True(GameController.singleton.musicAudio.isPlaying);
		Assert.Equal("desert ground", Prefabs.GroundMat.mainTexture.name);
		Assert.Equal(new Color(0.9f, 0.7f, 0.4f), Camera.main.backgroundColor);
		Assert.Equal("desertMud", GameObject.Find("Level/ground_flat(Clone)/mud").renderer.sharedMaterial.mainTexture.name);
		Assert.Equal(-30f, GameController.singleton.deathHeight);
		Assert.Contains(GameController.level.transform.Cast<Transform>(), t => t.name.StartsWith("dirtItem"));
		// Take It Easy's two babies show as two markers on the progress bar.
		Assert.Equal(2, GameObject.Find("/HUD/bottomHUD/progressBar").transform.Cast<Transform>().Count(t => t.name.Contains("baby")));

		float marker = GameObject.Find("/HUD/bottomHUD/truckMarker").transform.position.z;
		// Driving until a baby appears takes the truck past z 45, and by then the drop ship has
		// dropped its cargo.
		DriveUntil(() => Object.FindObjectOfType(typeof(Baby)) != null);
		Assert.True(Car.transform.position.z > 45f);
		Assert.True(((DropShip)Object.FindObjectOfType(typeof(DropShip))).dropped);
		Assert.Equal(60000f, GameObject.Find("tnt(Clone)").GetComponent<TNT>().explosionForce);
		// The truck marker's z must have fallen by more than 1 since the start of the drive.
		Assert.True(GameObject.Find("/HUD/bottomHUD/truckMarker").transform.position.z < marker - 1f);
	}

	[Fact]
	public void TruckDrivesShiftsTiltsHonksAndSwapsSkin()
	{
		Boot("GameLevel");
		PlayerPrefs.SetInt("dlcZooTruckPurchased", 1);
		// After the countdown, A for 0.3 s tips the truck's pitch to between 270 and 355 degrees.
		// Two seconds later it has settled back to 0.
		Do("wait 3.3", "key A 0.3");
		Assert.InRange(Car.transform.eulerAngles.x, 270f, 355f);
		Do("wait 2");
		Assert.Equal(0f, Car.transform.eulerAngles.x, 0);

		// 1.5 s of W moves the truck past z 15 into gear 2 or higher, and the clock reads between
		// one and nine seconds.
		Do("key W 1.5");
		Assert.True(Car.transform.position.z > 15f);
		Assert.True(Car.GetComponent<JControlledCar>().CurrentGear >= 2);
		Assert.Matches(new Regex(@"^00:0[1-9]:\d\d$"), Clock);
		// S for two seconds sends the truck backward in gear 0.
		Do("key S 2");
		Assert.True(Car.rigidbody.velocity.z < 0f);
		Assert.Equal(0, Car.GetComponent<JControlledCar>().CurrentGear);

		Do("key H");
		Assert.True(Heard("horn"));
		// C switches to skin 1 and stores that choice.
		Do("key C");
		Assert.Equal(1, PlayerPrefs.GetInt("carMaterialNumber"));
		Assert.Equal("carMat1", GameObject.Find("/Car/carPlane").renderer.sharedMaterial.name);
	}

	[Fact]
	public void PassengersRideCaughtAndDieOnHardHits()
	{
		Boot("GameLevel");
		// The seed is set after Boot so the drop's flight repeats.
		UnityEngine.Random.seed = 1;
		Do("wait 3.3");
		ImmigrantManager manager = ImmigrantManager.Singleton;
		// Nine passengers ride from the start.
		Assert.Equal(9, manager.CaughtImmigrantCount);

		Immigrant first = GameObject.Find("/allImmigrants/immigrant0").GetComponent<Immigrant>();
		Throw(first);
		// The loop waits at most 40 steps of 0.05 s, two seconds in all, for the thrown passenger
		// to die.
		for (int i = 0; i < 40 && first.alive; i++) Do("wait 0.05");
		Assert.False(first.alive);
		Assert.True(Heard("scream0"));
		Assert.Equal(8, manager.CaughtImmigrantCount);

		CatchTheDrop();
		Assert.Contains(manager.CaughtImmigrants, i => i.name.StartsWith("dropped"));
		// The dead passenger's object is destroyed once the drop has been caught, and Unity's ==
		// null reports a destroyed object as null.
		Assert.True(first == null);
	}

	// Mole Tunnel's pistons: driven under as they come down (once the drop ship's passenger has fallen beside the standing
	// truck), they crush every passenger at once.
	[Fact]
	public void PistonsCrushAllPassengersAtOnce()
	{
		// Seven points open the second bucket, and four Down presses reach Mole Tunnel.
		FromMenu(4, () => PlayerPrefs.SetInt("playerPoints", 7));
		Assert.Equal("Mole Tunnel", GameController.levelObj.Name);
		Transform piston = ((Piston)Object.FindObjectOfType(typeof(Piston))).transform;
		// The seven seconds let the drop ship's passenger fall. The loop then waits up to five
		// seconds until the piston is above 8.9, and the drive stops as soon as slow motion marks
		// the crush.
		Do("wait 7");
		for (int i = 0; i < 100 && piston.position.y < 8.9f; i++) Do("wait 0.05");
		DriveUntil(() => Time.timeScale < 1f, 5f);
		Assert.DoesNotContain(ImmigrantManager.Singleton.AllImmigrants, i => i.alive);
		Assert.Equal(1, PlayerPrefs.GetInt("massacreAchievement"));
		// After the massacre the camera follows a passenger instead of the truck.
		Assert.StartsWith("immigrant", Camera.main.GetComponent<TruckCamera>().target.name);
		Do("wait 3");
		Assert.Equal("gameover", Screen);
		Assert.Contains("text: Game Over", Do("look"));
	}

	[Fact]
	public void BabyIsCaughtInSlowMotion()
	{
		Boot("GameLevel");
		UnityEngine.Random.seed = 1;
		Do("wait 3.3");
		// The lowest timeScale is kept frame by frame while the truck coasts, because the slow
		// motion lasts only around the catch.
		DriveUntil(() => Object.FindObjectOfType(typeof(Baby)) != null);
		float slowest = 1f;
		DriveUntil(() =>
		{
			slowest = Mathf.Min(slowest, Time.timeScale);
			return ImmigrantManager.Singleton.CaughtImmigrants.Any(i => i is Baby);
		}, 3f, KeyCode.None);
		Assert.True(slowest < 0.9f);
		// Nine passengers plus the caught baby make ten.
		Assert.Equal(10, ImmigrantManager.Singleton.CaughtImmigrantCount);
		Assert.Equal(1, PlayerPrefs.GetInt("fuzzyCatchAchievement"));
		Assert.True(Heard("babyCatchSound"));
		Assert.Contains(Object.FindObjectsOfType(typeof(Animation)).Cast<Animation>(), a => a.name.StartsWith("bonusPlane") && a.isPlaying);
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void PowerupsArePickedUpAndFired()
	{
		// The cargo net lies at z 15 and the rocket at z 45. One super charge is stored so the
		// test can see it being used.
		Play(Level(specials: "<special type='powerupCargoNet' pos='0,1.5,15'/><special type='powerupRocket' pos='0,1.5,45'/>"), () => PlayerPrefs.SetInt("dlcNumUpPowerupsLeft", 1));
		Transform pickup = GameObject.Find("Level/powerupRocket(Clone)").transform;
		float turned = pickup.eulerAngles.y;
		Do("wait 1");
		Assert.InRange(Mathf.DeltaAngle(turned, pickup.eulerAngles.y), 88f, 92f);	// 90 degrees a second
		// The button stays hidden until the truck picks up a power-up.
		Do("wait 2.3");
		GameObject button = GameObject.Find("/Car/powerupButton"), net = GameObject.Find("/Car/cargoNet");
		Assert.False(button.renderer.enabled);
		DriveUntil(() => button.renderer.enabled);
		Assert.Equal("powerupButtonCargoNetMat", button.renderer.sharedMaterial.name);
		Assert.False(GameObject.Find("Level/powerupCargoNet(Clone)").renderer.enabled);

		// Firing hides the button, shows the net, puts its colliders on the default layer and uses
		// the one charge.
		Do("key Space");
		Assert.False(button.renderer.enabled);
		Assert.True(net.renderer.enabled);
		Assert.Equal(Layers.defaultLayer, GameObject.Find("/Car/cargoNetCollider1").layer);
		Assert.Equal(0, PlayerPrefs.GetInt("dlcNumUpPowerupsLeft"));

		// The rocket puts the truck in gear 5 while its flame emits.
		DriveUntil(() => button.renderer.enabled);
		Assert.Equal("powerupButtonRocketMat", button.renderer.sharedMaterial.name);
		Do("key Space", "key W 0.5");
		Assert.True(GameObject.Find("/Car/rocketFlame").GetComponent<ParticleEmitter>().emit);
		Assert.Equal(5, Car.GetComponent<JControlledCar>().CurrentGear);
		// Eight seconds on, the rocket's flame and the net have both ended, and the charge count
		// stays at 0.
		Do("wait 8");
		Assert.False(GameObject.Find("/Car/rocketFlame").GetComponent<ParticleEmitter>().emit);
		Assert.False(net.renderer.enabled);
		Assert.Equal(0, PlayerPrefs.GetInt("dlcNumUpPowerupsLeft"));
	}

	[Fact]
	public void ObstaclesAndPropsReactToTheTruck()
	{
		Play(Level(Obstacles));
		Do("wait 3.3");
		// The forest type gives the mud its forest texture.
		Assert.Equal("forestMud", GameObject.Find("Level/ground_flat(Clone)/mud").renderer.sharedMaterial.mainTexture.name);
		Assert.NotNull(GameObject.Find("Level/TeeterTotter(Clone)/cubeTOP").GetComponent<HingeJoint>());
		Transform sand = GameObject.Find("Level/Quicksand(Clone)/quicksandCollider").transform;
		Transform platform = GameObject.Find("Level/JumpPlatform(Clone)/platform").transform;
		Transform elevator = GameObject.Find("Level/Elevator(Clone)/elevator").transform;
		GameObject tnt = GameObject.Find("Level/TNT(Clone)/tnt");

		// Past z 20 the start tile's collider is gone.
		DriveUntil(() => Car.transform.position.z > 20f);
		Assert.Null(GameObject.Find("Level/startWithCollider(Clone)/startCollider"));

		float speed = Car.rigidbody.velocity.z;
		// The TNT's collider becomes a trigger when it explodes. The blast must cut the truck's
		// speed below half, hide the crate and spawn an explosion.
		DriveUntil(() => tnt.collider.isTrigger, 2f);
		Assert.True(Car.rigidbody.velocity.z < speed / 2f);
		Assert.False(tnt.renderer.enabled);
		Assert.NotNull(GameObject.Find("explosion(Clone)"));

		// These are OR-ed in on every frame, because the fence's animation and sound and the
		// sinking sand are brief. The drag peaks above 0.35 in the quicksand and is back to 0.25
		// by z 70.
		bool fence = false, sank = false;
		float drag = 0f;
		DriveUntil(() =>
		{
			fence |= GameObject.Find("Level/FenceBreak(Clone)/fence").animation.isPlaying && Heard("smashFenceClip");
			sank |= sand.localPosition.y < 4.6f;
			drag = Mathf.Max(drag, Car.rigidbody.drag);
			return Car.transform.position.z > 70f;
		});
		Assert.True(fence);
		Assert.True(sank);
		Assert.True(drag > 0.35f);
		Assert.Equal(0.25f, Car.rigidbody.drag);

		// Once the elevator rises above 0, the jump platform has already gone past 2.5. Four more
		// seconds lift the elevator above 5.5.
		DriveUntil(() => elevator.position.y > 0f);
		Assert.True(platform.position.y > 2.5f);
		Do("wait 4");
		Assert.True(elevator.position.y > 5.5f);
	}

	[Fact]
	public void TheSeeSawTipsOnceTheTruckIsPastItsHinge()
	{
		Play(Level("<obstacle type='TeeterTotter' pos='0,0,40' rot='0,0,0' scale='1,1,1'/>"));
		Transform board = GameObject.Find("Level/TeeterTotter(Clone)/cubeTOP").transform;
		// The truck gets three seconds of countdown, one second of W to pass the hinge at z 40,
		// then five seconds to coast.
		Do("wait 3.3", "key W 1", "wait 5");
		Assert.InRange(board.localEulerAngles.x, 0f, 10f);	// from its near end down (353) onto its far one
	}

	[Theory]
	[InlineData("")]                // a first run is saved as it is
	[InlineData("3%1%1%500%13%")]   // a better run on record stays
	public void FinishingSavesTheBestRunAndSlidesInTheLevelSelect(string before)
	{
		// 48 points leave the total just below 50, so the merits of this run decide the 50-medal
		// achievement checked below.
		FromMenu(1, () =>
		{
			if (before != "") PlayerPrefs.SetString("_levelTake It Easy", before);
			PlayerPrefs.SetInt("playerPoints", 48);
		});
		// The seed is set after the load, so the drop lands the same way on every run.
		UnityEngine.Random.seed = 10;
		Do("wait 3.3");
		// The trailing newline makes pause the only button shown during the run.
		Assert.Contains("buttons: pause\n", Do("look"));
		CatchTheDrop();
		// Game events switch off at the finish. The wait is capped at 25 s.
		DriveUntil(() => !GameController.singleton.gameEventsEnabled, 25f);
		int time = LevelTimer.singleton.CurrentTimeInMilliseconds, cargo = ImmigrantManager.Singleton.CaughtImmigrantCount;
		// This recomputes what the game stores: the rating of this run, merged with the stored
		// best.
		LevelScore old = new LevelScore(before), best = new LevelScore(new LevelScore(GameController.levelObj, time, cargo));
		best.AmendWithBetterScores(old);
		int merits = LevelScore.CalculateNewMerits(old, best);
		// A first run is stored as its own rating, while a better stored run stays unchanged.
		Assert.Equal(before == "" ? new LevelScore(GameController.levelObj, time, cargo).ToPrefString() : before, PlayerPrefs.GetString("_levelTake It Easy"));
		Assert.Equal(48 + merits, PlayerPrefs.GetInt("playerPoints"));

		Do("wait 1");
		Assert.NotNull(GameObject.Find("firework(Clone)"));
		Assert.True(GameObject.Find("Level/EndFlag(Clone)/flag").transform.position.y > 0.6f);
		Do("wait 8");
		Assert.Equal("levelselect", Screen);
		Assert.Null(GameObject.Find("/Car"));
		// The JSON file in the data folder carries the score: the run's time for a first run, or
		// the kept 500.
		string steam = File.ReadAllText(Path.Combine(dataFolder, "steam.json"));
		Assert.Contains("\"Score\": " + (before == "" ? time : 500), steam);
		Assert.Equal(48 + merits >= 50, steam.Contains("medals50Achievement"));
		Assert.Equal(12, PlayerPrefs.GetInt("fuzzyRun"));
		// The delayed-achievement queue is empty after the return to the level select.
		Assert.Equal("", PlayerPrefs.GetString("gcAchievementDelayID"));
		string seen = Do("look");
		Assert.Contains("text: Take It Easy", seen);
		// The level select is shown with the finished level and its buttons.
		Assert.Contains("dlcMenu, selectNothing", seen);
	}

	[Fact]
	public void PauseResumeRestartAndLeave()
	{
		Boot("GameLevel");
		// Escape pauses the game, which sets timeScale to 0 and shows the pause buttons.
		Do("wait 3.3", "key W 1", "key Escape");
		Assert.Equal("pause", Screen);
		Assert.Equal(0f, Time.timeScale);
		Assert.Contains("buttons: resume, restart, backtomenu, backtolevelselect", Do("look"));
		Do("click resume");
		Assert.Equal("game", Screen);
		Assert.Equal(1f, Time.timeScale);

		// R restarts: the truck is back at z 5 and the clock at zero.
		Do("key R", "wait 0.5");
		Assert.Equal(5f, Car.transform.position.z, 1);
		Assert.Equal("00:00:00", Clock);

		// backtomenu lands on the start screen, and backtolevelselect on the level select.
		Do("wait 3", "click pause", "click backtomenu", "wait 1");
		Assert.Equal("MainMenu", Application.loadedLevelName);
		Assert.Equal("start", Screen);
		Do("click startgame", "wait 2", "click play");
		for (int i = 0; i < 20 && Application.loadedLevelName != "GameLevel"; i++) Do("wait 0.5");
		Do("wait 3", "click pause", "click backtolevelselect", "wait 1");
		Assert.Equal("MainMenu", Application.loadedLevelName);
		Assert.Equal("levelselect", Screen);
	}

	[Fact]
	public void FlippedTruckEndsInTheDeathMenu()
	{
		Boot("GameLevel");
		// A held for one second flips the truck. Two seconds later the game is still running with
		// the truck upside down, and about 2.5 s more end it in slow motion at 0.1.
		Do("wait 3.3", "key A 1", "wait 2");
		Assert.Equal("game", Screen);
		Assert.True(Vector3.Dot(Car.transform.up, Vector3.up) < 0f);
		Do("wait 2.5");
		Assert.Equal("gameover", Screen);
		Assert.Equal(0.1f, Time.timeScale, 3);
		Assert.Contains("buttons: restart, backtomenu, backtolevelselect", Do("look"));
		Do("click restart", "wait 1");
		Assert.Equal("game", Screen);
	}

	[Fact]
	public void ATruckLeftOnItsTailTopplesAndTheRunEnds()
	{
		Boot("GameLevel");
		Do("wait 3.3");
		Car.transform.rotation = Quaternion.Euler(-105f, 0f, 0f);	// a crash left it on its tail, leaning back
		// The truck is left with no input; eight seconds are enough for it to fall and end the
		// run.
		Do("wait 8");
		Assert.Equal("gameover", Screen);
	}

	[Fact]
	public void TutorialHintsPauseTheGameAndFinishingGivesItsPoint()
	{
		// With no Down presses the first level, Tutorial, is played.
		FromMenu(0);
		Assert.Equal("Tutorial", GameController.levelObj.Name);
		Do("wait 0.5");
		Assert.True(GameInput.singleton.inputEnabled);
		// The first hint pauses the game, setting timeScale to 0, and hides the pause button.
		DriveUntil(() => Time.timeScale == 0f);
		Assert.Contains("Hold Up (or W) to drive.", Do("look"));
		Assert.False(GameGUIController.singleton.pauseButton.activeSelf);
		// Space pressed at once leaves the hint open; after one second it closes it.
		Do("key Space");
		Assert.Equal(0f, Time.timeScale);
		Do("wait 1", "key Space");
		Assert.Equal(1f, Time.timeScale);

		// Losing a passenger brings up its own hint within 2.5 s.
		Throw(GameObject.Find("/allImmigrants/immigrant0").GetComponent<Immigrant>());
		Do("wait 2.5");
		Assert.Equal(0f, Time.timeScale);
		Assert.Contains("Keep your passengers in the truck!", Do("look"));
		Do("wait 1", "key Space");

		// This runs up to ten rounds of driving for up to 30 s each. Each stop is either a hint,
		// closed after a second, or the tutorial's completion.
		for (int i = 0; i < 10 && PlayerPrefs.GetInt("tutorialCompleted") == 0; i++)
		{
			DriveUntil(() => Time.timeScale == 0f || PlayerPrefs.GetInt("tutorialCompleted") == 1, 30f);
			if (Time.timeScale == 0f) Do("wait 1", "key Space");
		}
		Assert.Equal(1, PlayerPrefs.GetInt("tutorialCompleted"));
		LevelScore best = new LevelScore(PlayerPrefs.GetString("_levelTutorial"));
		// The points equal the merits of the tutorial's best run against an empty record, plus
		// one.
		Assert.Equal(LevelScore.CalculateNewMerits(new LevelScore(string.Empty), best) + 1, PlayerPrefs.GetInt("playerPoints"));
	}

	// Rules underneath.

	[Theory]
	[InlineData("Take It Easy", -12f, "desert")]
	[InlineData("Pinecone Pass", -12f, "forest")]
	[InlineData("Mole Tunnel", -12f, "underground")]
	[InlineData("Crater Hopper", -2f, "moon")]
	public void GravityMusicAndThemeFollowTheLevelType(string name, float gravity, string type)
	{
		Play(LevelLoader.LoadLevelFromResources(name));
		// Moon levels get gravity -2 and drag 0.1; the others get -12 and 0.25. Only underground
		// levels build the ceiling colliders.
		Assert.Equal(gravity, Physics.gravity.y);
		Assert.Equal(type + "MusicClips", GameController.singleton.musicAudio.clip.name);
		Assert.Equal(type + " ground", Prefabs.GroundMat.mainTexture.name);
		Assert.Equal(type == "underground", GameObject.Find("CeilingBoxColliders") != null);
		Assert.Equal(gravity == -2f ? 0.1f : 0.25f, Car.rigidbody.drag);
	}

	[Theory]
	[InlineData(0f, -30f)]
	[InlineData(-10f, -40f)]
	public void DeathHeightIsTenBelowTheLowestGround(float dip, float height)
	{
		// With dip 0 the lowest ground is 0, giving a death height of -30. With dip -10 it is -10,
		// giving -40.
		Play(Level(dip: dip));
		Do("wait 3.5");
		Assert.Equal(height, GameController.singleton.deathHeight);
		// One unit above the death height keeps the game running, and one unit below ends it.
		Car.transform.position = new Vector3(0f, height + 1f, 20f);
		Do("wait 0.1");
		Assert.Equal("game", Screen);
		Car.transform.position = new Vector3(0f, height - 1f, 20f);
		Do("wait 0.1");
		Assert.Equal("gameover", Screen);
	}

	// A freeze-time power-up stops the clock for 3 s, 4.5 s while a "super power-up" charge is left; a firing uses one.
	[Theory]
	[InlineData(0, 0, 3f)]
	[InlineData(1, 0, 4.5f)]
	[InlineData(3, 2, 4.5f)]
	public void EachFiringUsesOneSuperPowerupCharge(int charges, int left, float frozen)
	{
		// The clock runs for 5 s minus the frozen time. With no charge that is 5 - 3 = 2 s, and
		// with a charge 5 - 4.5 = 0.5 s, within 0.2 s either way. Three charges leave two.
		Play(Level(specials: "<special type='powerupFreezeTime' pos='0,1.5,15'/>"), () => PlayerPrefs.SetInt("dlcNumUpPowerupsLeft", charges));
		Do("wait 3.3");
		DriveUntil(() => GameObject.Find("/Car/powerupButton").renderer.enabled);
		Do("key Space");
		// The clock is read right after firing, so the frozen time falls inside the five-second
		// window.
		float clock = LevelTimer.singleton.CurrentTime;
		Do("wait 5");
		// StopTimer(false) holds the clock still so the reading below is steady.
		LevelTimer.singleton.StopTimer(false);
		Assert.InRange(LevelTimer.singleton.CurrentTime - clock - (5f - frozen), 0f, 0.2f);
		Assert.Equal(left, PlayerPrefs.GetInt("dlcNumUpPowerupsLeft"));
	}

	// A restart during a freeze ends it: the next level's freeze stops the clock again.
	[Fact]
	public void AFreezeCutShortByARestartLeavesTheNextOneWhole()
	{
		Play(Level(specials: "<special type='powerupFreezeTime' pos='0,1.5,15'/>"));
		// Both runs fire the freeze and then check that the clock has barely moved after two
		// seconds. R restarts inside the three-second freeze, and the second run must freeze just
		// as the first did.
		for (int run = 0; run < 2; run++)
		{
			Do("wait 3.3");
			DriveUntil(() => GameObject.Find("/Car/powerupButton").renderer.enabled);
			Do("key Space");
			float clock = LevelTimer.singleton.CurrentTime;
			Do("wait 2");
			Assert.InRange(LevelTimer.singleton.CurrentTime - clock, 0f, 0.2f);
			Do("key R", "wait 2.5");
		}
	}

	[Fact]
	public void AchievementsAreStoredByTheirSaveStyle()
	{
		Boot("GameLevel");
		Achievement a = Achievement.singleton;
		// Ten additive earnings of 1 sum to 10 and set the fuzzyCatchAchievement10 flag.
		for (int i = 0; i < 10; i++) a.EarnAchievement(AchievementTypes.fuzzyCatchAchievement, 1, AchievementSaveStyles.Additive);
		// Without a style the higher value is kept, so 150 stays after 120. The subtractive style
		// stores -3.
		a.EarnAchievement(AchievementTypes.longWheelieAchievement, 150);
		a.EarnAchievement(AchievementTypes.longWheelieAchievement, 120);
		a.EarnAchievement(AchievementTypes.massacreAchievement, 3, AchievementSaveStyles.Subtractive);

		Assert.Equal(10, PlayerPrefs.GetInt("fuzzyCatchAchievement"));
		Assert.Equal(1, PlayerPrefs.GetInt("fuzzyCatchAchievement10"));
		Assert.Equal(150, PlayerPrefs.GetInt("longWheelieAchievement"));
		Assert.Equal(-3, PlayerPrefs.GetInt("massacreAchievement"));
		// The queue holds ids and values as "%"-prefixed lists in the same order, one entry for
		// each unlocked achievement.
		Assert.Equal("%fuzzyCatchAchievement10%longWheelieAchievement", PlayerPrefs.GetString("gcAchievementDelayID"));
		Assert.Equal("%1%150", PlayerPrefs.GetString("gcAchievementDelayVal"));
		// The popups appear one after another: the catch one within a second, the wheelie one
		// about four seconds later.
		Do("wait 1");
		Assert.Contains("text: 10 Fuzzy Catches - Achievement unlocked!", Do("look"));
		Do("wait 4");
		Assert.Contains("text: Wheelie achievement unlocked!", Do("look"));
	}
}
