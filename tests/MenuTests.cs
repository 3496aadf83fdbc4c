// The main menu screens, music, reset, the level select (buckets, selection, medals, play, edit), the
// tutorials, the gamepad and the dialogs, driven through the MainMenu scene and the LevelSelect/GUIDialogs prefabs.
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// The MainMenu scene is booted fresh through Menu in every test, so the singletons read by the
/// properties below belong to that boot. The data folder is kept for the whole test, so a second
/// Menu call starts from whatever the first one stored.
/// </summary>
public class MenuTests : GameTest
{
	// A fresh store from this test's folder, so that prefs set before the first boot start from nothing.
	public MenuTests() { Engine.Reset(); }

	// The splash, then the main menu's start screen (optionally on to the level select).
	string Menu(bool levelSelect = false)
	{
		Boot();
		// The three-second wait covers the splash of the default Loader scene, so the start screen
		// is up before anything is clicked or looked at.
		Do("wait 3");
		// The level select is reached through the start button, with one second for the camera
		// move. Either way the returned text is the host's "look" description, which the tests
		// search for "screen:", "buttons:", "text:" and "dialog:" entries.
		return levelSelect ? Do("click startgame", "wait 1", "look") : Do("look");
	}

	/// <summary>
	/// These read singletons of the booted scene, so they are only valid after Menu has run.
	/// </summary>
	static Camera MenuCamera { get { return GUIController.sharedInstance.cam; } }
	static string Header { get { return LevelSelect.Singleton.levelNameText.text; } }
	static string MedalTitle { get { return LevelSelect.Singleton.nextMedalRegion.titleText.text; } }
	static GUIDialogs Dialogs { get { return GUIDialogs.Singleton; } }

	[Fact]
	public void StartScreenButtonsMoveTheCameraBetweenTheScreens()
	{
		// The whole button list is matched as one substring, so the start screen must list its
		// buttons in exactly this order.
		Assert.Contains("buttons: startgame, credits, legalimmigration, musicToggle, resetgame, quit, story", Menu());
		Assert.Contains("screen: credits", Do("click credits", "look"));
		// The camera is read right after the click with no wait. The credits screen sits at x =
		// -40, and the level select at x = 40 further down.
		Assert.Equal(-40f, MenuCamera.transform.position.x);
		Transform credits = MainMenu.singleton.scrollingCredits;
		// The credits start below y = -16 and are above -4 after twelve seconds of frames, so they
		// scroll upward.
		Assert.True(credits.position.y < -16f);
		Do("wait 12");
		Assert.True(credits.position.y > -4f);
		Assert.Contains("Thanks for playing!", Do("look"));
		Assert.Contains("screen: start", Do("click gotostart", "look"));
		// Half a second lets the countdown text fill in before it is read.
		string legal = Do("click legalimmigration", "wait 0.5", "look");
		Assert.Contains("screen: legalimmigration", legal);
		Assert.Contains(" Years, ", legal);
		// This takes the first "text:" line containing " Years" and pulls its integers in order:
		// years, months, days, hours, minutes and seconds. If that line held six numbers, for
		// example, left[0] would be the years and left[5] the seconds.
		int[] left = Regex.Matches(Regex.Match(legal, "text: .* Years.*").Value, @"\d+").Select(m => int.Parse(m.Value)).ToArray();
		// The time left is subtracted from the target moment one unit at a time. The result is the
		// moment the countdown was computed from, which must be within a minute of the real clock.
		System.DateTime now = new System.DateTime(2030, 6, 16).AddYears(-left[0]).AddMonths(-left[1]).AddDays(-left[2]).AddHours(-left[3]).AddMinutes(-left[4]).AddSeconds(-left[5]);
		Assert.InRange((System.DateTime.Now - now).TotalMinutes, -1, 1);	// the countdown adds up to the time left
		// Credits left with the back button stop scrolling, so they do not send the level select back to the start.
		Assert.Contains("screen: levelselect", Do("click gotostart", "click credits", "key JoystickMenuBack", "click startgame", "wait 25", "look"));
		// The level select's camera position mirrors the credits' -40.
		Assert.Equal(40f, MenuCamera.transform.position.x);
		Assert.Contains("screen: start", Do("click backtomenu", "look"));
		// Escape on the start screen is read as quit, and Engine.QuitRequested records it.
		Do("key Escape");
		Assert.True(Engine.QuitRequested);
	}

	[Fact]
	public void SiteButtonsOpenTheirAddressesWithTheUrlDialog()
	{
		Menu();
		// The story button both opens an address and shows the url dialog. "gui OK" dismisses the
		// dialog.
		string shown = Do("click story", "look");
		Assert.Contains("OpenURL: http://", shown);
		Assert.Contains("dialog: url", shown);
		Assert.DoesNotContain("dialog: url", Do("gui OK", "look"));
		Do("click credits");
		// Each link is clicked, looked at and dismissed with OK in one Do call, so the next click
		// does not land on an open dialog.
		foreach (string site in new[] { "lorvevellabs", "lorvevellabsSupport", "lorvevellabs.com", "snuggletruck.com" })
		{
			string link = Do("click " + site, "look", "gui OK");
			Assert.Contains("OpenURL: http://", link);
			Assert.Contains("dialog: url", link);
		}
	}

	[Fact]
	public void MusicToggleFadesTheMusicAndPersistsAcrossARestart()
	{
		Menu();
		AudioSource music = MainMenu.singleton.audio;
		// 0.8 is the starting music volume when the music is on.
		Assert.Equal(0.8f, music.volume);
		// Two seconds give the fade time to reach 0. After that, the preference, the Options flag
		// and the toggle's material must all read "off".
		Do("click musicToggle", "wait 2");
		Assert.False(Options.MusicEnabled);
		Assert.Equal(0, PlayerPrefs.GetInt("music"));
		Assert.Equal(0f, music.volume);
		Assert.Equal("optionOff", MainMenu.singleton.musicToggleRenderer.sharedMaterial.name);

		// The reboot reads the stored "music" = 0, so the music starts muted and the toggle is
		// already off.
		Menu();
		Assert.Equal(0f, MainMenu.singleton.audio.volume);
		Assert.Equal("optionOff", MainMenu.singleton.musicToggleRenderer.sharedMaterial.name);
		Do("click musicToggle", "wait 2");
		Assert.Equal(1, PlayerPrefs.GetInt("music"));
		// Unlike the fade down to 0, this check allows two decimal places.
		Assert.Equal(0.8f, MainMenu.singleton.audio.volume, 2);
	}

	[Fact]
	public void ResetDialogCancelKeepsEverythingAndResetClearsIt()
	{
		// Seven points unlock bucket 1 (asserted next). The stored score and the two flags give
		// the reset something to clear.
		PlayerPrefs.SetInt("playerPoints", 7);
		PlayerPrefs.SetString("_levelTake It Easy", "1%0%0%5000%2%");
		PlayerPrefs.SetInt("levelSelectTutorialShown", 1);
		PlayerPrefs.SetInt("flipAchievement", 1);
		Menu(true);
		Assert.False(LevelSelect.gameBuckets[1].locked);
		Do("click backtomenu");
		Assert.Contains("dialog: reset", Do("click resetgame", "look"));
		Assert.Contains("screen: start", Do("click startgame", "look"));	// the dialog is modal
		// Cancel must leave both the points and the stored score as they were.
		Do("gui Cancel");
		Assert.Equal(7, PlayerPrefs.GetInt("playerPoints"));
		Assert.Equal("1%0%0%5000%2%", PlayerPrefs.GetString("_levelTake It Easy"));

		// Reset clears points, level scores and the tutorial and achievement flags. It also locks
		// bucket 1 again and moves the selection back to the first level.
		Do("click resetgame", "gui Reset");
		Assert.Contains("screen: start", Do("look"));
		Assert.Equal(0, PlayerPrefs.GetInt("playerPoints"));
		Assert.Equal("", PlayerPrefs.GetString("_levelTake It Easy"));
		Assert.Equal(0, PlayerPrefs.GetInt("levelSelectTutorialShown"));
		Assert.Equal(0, PlayerPrefs.GetInt("flipAchievement"));
		Assert.True(LevelSelect.gameBuckets[1].locked);
		Assert.Equal("Tutorial", LevelSelect.Singleton.SelectedLevelName);
	}

	[Fact]
	public void LevelSelectShowsTheBucketsLocksAndProgress()
	{
		string first = Menu(true);
		Assert.Contains("text: Learner's Permit", first);
		Assert.Contains("text: Back Roads", first);
		Assert.Contains("text: Locked", first);
		Assert.DoesNotContain("text: Pinecone Pass", first);
		Assert.Contains("text: 0/5 medals", first);
		// Rows are named by bucket index and level index, so "1:0" is the first level of the
		// second bucket. At 0 points that row shows its lock and "0:0" does not.
		Assert.True(GameObject.Find("1:0").GetComponent<LevelItem>().lockRenderer.enabled);
		Assert.False(GameObject.Find("0:0").GetComponent<LevelItem>().lockRenderer.enabled);

		// Seven points list the second bucket's levels but leave the third bucket locked.
		PlayerPrefs.SetInt("playerPoints", 7);
		string later = Menu(true);
		Assert.Contains("text: Pinecone Pass", later);
		Assert.Contains("text: Mole Tunnel", later);
		Assert.Contains("text: 2/7 medals", later);
		Assert.True(LevelSelect.gameBuckets[2].locked);
	}

	[Fact]
	public void SelectingLevelsUpdatesTheHeaderAndPanelsButNotLockedOnes()
	{
		Menu(true);
		Assert.Equal("Tutorial", Header);
		Assert.Equal("Tutorial Medal", MedalTitle);
		Do("click 0:1");
		Assert.Equal("Take It Easy", Header);
		Assert.Equal(new[] { 0f, 0.15f }, new[] { "0:0", "0:1" }.Select(r => GameObject.Find(r).GetComponent<LevelItem>().levelText.transform.localPosition.x));	// only the selected row stands out
		// A level that has not been played shows bronze as its next medal and has no best run.
		Assert.Equal("Next: Bronze Medal", MedalTitle);
		Assert.Equal("Not played yet", LevelSelect.Singleton.bestRunRegion.infoText.text);
		Assert.True(LevelSelect_TrophyCase.singleton.earnedMedalRenderers[0].enabled);

		// "medal:2" is the gold entry. Clicking it shows that medal's own requirements, and
		// selectNothing puts the panel back on the next medal.
		Do("click medal:2");
		Assert.Equal("Gold Medal", MedalTitle);
		Assert.StartsWith("Time: ", LevelSelect.Singleton.nextMedalRegion.infoText.text);
		Do("click selectNothing");
		Assert.Equal("Next: Bronze Medal", MedalTitle);

		// The arrow keys step through the list. Saguaro Sprint is the level after Take It Easy,
		// and at 0 points the step onward stays there.
		Do("key DownArrow");
		Assert.Equal("Saguaro Sprint", Header);
		Do("key DownArrow", "click 1:0");	// the next bucket is locked
		Assert.Equal("Saguaro Sprint", Header);
		Do("key UpArrow");
		Assert.Equal("Take It Easy", Header);
	}

	[Fact]
	public void TheWheelScrollsTheDesktopList()
	{
		// Twelve points open more buckets, which gives the list rows to scroll to.
		PlayerPrefs.SetInt("playerPoints", 12);
		Menu(true);
		Transform listCam = LevelSelect.Singleton.transform.Find("LevelList");
		float top = listCam.localPosition.y;
		// A positive wheel value of 6 must move the list camera's local y down within 0.1 s.
		Input.SetScroll(new Vector2(0f, 6f));
		Do("wait 0.1");
		Assert.True(listCam.localPosition.y < top);
	}

	[Fact]
	public void PlayThrowsTheMenuTruckAndLoadsTheSelectedLevel()
	{
		Menu(true);
		// Return plays the selected level. Input is switched off at once and the menu truck is
		// sent upward before the scene changes.
		Do("click 0:1", "key Return");
		Assert.False(GUIController.sharedInstance.GenericInputEnabled);
		Assert.True(GameObject.Find("MenuTruck").rigidbody.velocity.y > 0f);
		Do("wait 3");
		// After three seconds the game scene is loaded, and the level's name is stored as the last
		// played one.
		Assert.Equal("GameLevel", Application.loadedLevelName);
		Assert.Equal("Take It Easy", GameController.levelObj.Name);
		Assert.Equal("Take It Easy", PlayerPrefs.GetString("LastPlayedGameLevel"));
	}

	[Fact]
	public void EditOpensTheOwnLevelInTheEditor()
	{
		Menu(true);
		// MyLevels, then NewLevel, opens the style dialog. Choosing the desert preview makes an
		// own level, listed with the author "You!" and an edit button.
		Assert.Contains("dialog: level style", Do("click MyLevels", "wait 1", "click NewLevel", "look"));
		string mine = Do("gui desertPreview", "wait 1", "look");
		Assert.Contains("text: You!", mine);
		Assert.Contains("edit", mine);
		Do("click edit", "wait 3");
		Assert.Equal("LevelEditorScene", Application.loadedLevelName);
	}

	// Clicks until the tutorial is gone; returns every text it showed on the way.
	string ClickThrough(System.Type tutorial)
	{
		string seen = "";
		// The loop runs at most 12 rounds, so a tutorial that never closes cannot hang the test.
		// Each round waits a second for the step's text, records it, then clicks empty space to
		// move on.
		for (int i = 0; i < 12 && Object.FindObjectOfType(tutorial) != null; i++)
			seen += Do("wait 1", "look", "click selectNothing");
		// The last three seconds let the tutorial finish closing before callers check input and
		// flags.
		return seen + Do("wait 3");
	}

	[Fact]
	public void PortalTutorialRunsOnceOnTheFirstVisit()
	{
		Menu(true);
		// The first visit to the portal spawns its tutorial, and the new-level icon stays away
		// while it runs.
		Do("click LevelPortal", "wait 2");
		Assert.NotNull(Object.FindObjectOfType(typeof(LevelPortal_Tutorial)));
		Assert.Null(Object.FindObjectOfType(typeof(LevelSelectNewIcon)));
		Assert.Contains("search by level or author name", ClickThrough(typeof(LevelPortal_Tutorial)));
		Assert.Null(Object.FindObjectOfType(typeof(LevelPortal_Tutorial)));
		Assert.Equal(1, PlayerPrefs.GetInt("levelPortalTutorialShown"));
		Assert.True(GUIController.sharedInstance.LevelSelectInputEnabled);

		// With levelPortalTutorialShown stored, going back and opening the portal again spawns no
		// tutorial.
		Do("click GameLevels", "wait 1", "click LevelPortal", "wait 2");
		Assert.Null(Object.FindObjectOfType(typeof(LevelPortal_Tutorial)));
	}

	[Fact]
	public void LevelSelectTutorialRunsOnceAfterTheTutorialLevel()
	{
		Menu(true);
		GameController.levelObj = LevelSelect.Singleton.SelectedLevelObject;	// as after playing "Tutorial"
		LevelSelect.Singleton.levelSelectTutorialPrefab.GetComponent<LevelSelect_Tutorial>().tutorialSteps[0].owlbertPopIn = null;	// Owlbert pops in from the second step
		// Starting the score animation directly is what brings up the tutorial here, with no level
		// actually played.
		LevelSelect.Singleton.StartCoroutine(LevelSelect.Singleton.AnimateNewBestScores());
		Do("wait 1");
		Assert.False(GUIController.sharedInstance.LevelSelectInputEnabled);
		string seen = ClickThrough(typeof(LevelSelect_Tutorial));
		Assert.Contains("Every level you finish earns medals", seen);
		Assert.Contains("Scroll the list", seen);
		Assert.Contains("Medals unlock new groups", seen);
		Assert.Equal(1, PlayerPrefs.GetInt("levelSelectTutorialShown"));
		Assert.True(GUIController.sharedInstance.LevelSelectInputEnabled);

		// A second run, with the flag now set, must not show the tutorial again.
		LevelSelect.Singleton.StartCoroutine(LevelSelect.Singleton.AnimateNewBestScores());
		Do("wait 1");
		Assert.Null(Object.FindObjectOfType(typeof(LevelSelect_Tutorial)));
	}

	[Fact]
	public void GamepadMovesTheSelectionAndPresses()
	{
		Menu();
		// Each axis entry holds the stick for 0.1 s. Two steps right and Select reach the credits
		// screen.
		Assert.Contains("screen: credits", Do("axis JoystickMenuAxisX 1 0.1", "axis JoystickMenuAxisX 1 0.1", "key JoystickMenuSelect", "look"));
		Assert.Contains("screen: start", Do("key JoystickMenuBack", "look"));
		// After Back, one step left and Select open the level select.
		Assert.Contains("screen: levelselect", Do("axis JoystickMenuAxisX -1 0.1", "key JoystickMenuSelect", "wait 1", "look"));
		Do("axis JoystickMenuAxisX -1 0.1", "axis JoystickMenuAxisY 1 0.1");
		Assert.Equal("Take It Easy", Header);
		// Two Select presses and three seconds load GameLevel with the selected level.
		Do("key JoystickMenuSelect", "key JoystickMenuSelect", "wait 3");
		Assert.Equal("GameLevel", Application.loadedLevelName);
		Assert.Equal("Take It Easy", GameController.levelObj.Name);
	}

	[Fact]
	public void DialogsAreModalAndEscapeClosesTheTopOne()
	{
		// The portal tutorial is marked as shown so it cannot cover the search dialog opened
		// further down.
		PlayerPrefs.SetInt("levelPortalTutorialShown", 1);
		Menu(true);
		Dialogs.EnableModalDialog("Hello", "A message");
		Assert.Contains("label: A message", Do("wait 0.1", "look"));
		// While the modal dialog is up, general input is off.
		Assert.False(GUIController.sharedInstance.InputEnabled);
		Dialogs.EnableProgressDialog("Loading...");
		// With a progress dialog shown above the modal one, Escape closes neither of them.
		Do("key Escape");
		Assert.True(Dialogs.ShowProgressDialog && Dialogs.ShowModalDialog);
		Dialogs.ShowProgressDialog = false;
		// Once the progress dialog is hidden, Escape closes the modal one and input comes back.
		Do("key Escape");
		Assert.False(Dialogs.AnyDialogVisible);
		Assert.True(GUIController.sharedInstance.InputEnabled);

		// Escape must close each of these dialogs without going on to quit, which is checked at
		// the end.
		Assert.Contains("dialog: search", Do("click LevelPortal", "wait 1", "click SearchLevels", "wait 1", "look"));
		Assert.DoesNotContain("dialog:", Do("key Escape", "look"));
		Assert.Contains("dialog: level style", Do("click MyLevels", "wait 1", "click NewLevel", "look"));
		Assert.DoesNotContain("dialog:", Do("key Escape", "look"));
		Assert.Contains("dialog: reset", Do("click backtomenu", "click resetgame", "look"));
		Assert.DoesNotContain("dialog:", Do("key Escape", "look"));
		Assert.False(Engine.QuitRequested);
	}

	// Rules underneath.

	[Fact]
	public void BucketsUnlockWhenThePlayersPointsReachTheirThreshold()
	{
		Menu();
		LevelSelect select = LevelSelect.Singleton;
		// At 0 points only the first bucket is open.
		Assert.Equal(new[] { false, true, true }, LevelSelect.gameBuckets.Take(3).Select(b => b.locked));
		Assert.Equal("Back Roads", select.GetNextLockedBucket().name);
		// UnlockBuckets returns true only when a bucket changes state. At 0 points nothing opens,
		// 5 points open Back Roads once, and a repeat call returns false.
		Assert.False(select.UnlockBuckets());
		PlayerPrefs.SetInt("playerPoints", 5);
		Assert.True(select.UnlockBuckets());
		Assert.False(select.UnlockBuckets());
		Assert.Equal("Back Roads", select.GetLastUnlockedBucket().name);
		Assert.Equal("Far Out", select.GetNextLockedBucket().name);
		// At 100 points every bucket is open, so there is no next locked bucket.
		PlayerPrefs.SetInt("playerPoints", 100);
		select.UnlockBuckets();
		Assert.Null(select.GetNextLockedBucket());
	}

	[Fact]
	public void AMedalEarnedInTheSecondBucketShowsOnItsOwnRow()
	{
		// Five points open the second bucket, so its row 1:0 can be selected.
		PlayerPrefs.SetInt("playerPoints", 5);
		Menu(true);
		Do("click 1:0");
		Assert.Equal("Pinecone Pass", Header);
		// The score string reads one medal, no smuggler's run, no visa, a time of 5000 and 2
		// cargo.
		PlayerPrefs.SetString("_levelPinecone Pass", "1%0%0%5000%2%");
		// Both the level object and the level select have to be refreshed before the row shows its
		// medal.
		LevelSelect.Singleton.SelectedLevelObject.RefreshLastMedalAchieved();
		LevelSelect.Singleton.RefreshLastMedalAchieved();
		// Only visible rows whose medal renderer is on are counted, and exactly one must remain.
		var rows = ((LevelItem[])Object.FindObjectsOfType(typeof(LevelItem))).Where(i => i.Visible && i.medalRenderer.enabled);
		Assert.Equal(new[] { "Pinecone Pass" }, rows.Select(i => i.levelObject.Name));
		Assert.Equal("medalMaterials", rows.First().medalRenderer.sharedMaterial.name);
		Do("click 0:0", "click 1:0/medal");	// the row's icons are on the list camera's screen
		Assert.Equal("Pinecone Pass", Header);
	}

	[Fact]
	public void ListSelectionSkipsHiddenBucketsAndStopsAtLockedOnes()
	{
		PlayerPrefs.SetInt("playerPoints", 12);
		Menu(true);
		LevelSelect select = LevelSelect.Singleton;
		// With bucket 1 hidden from the list, the step after Saguaro Sprint skips to Crater
		// Hopper, and the step back returns.
		LevelSelect.gameBuckets[1].drawInLevelList = false;
		select.RefreshSetBuckets();
		select.FindAndChangeToLevel("Saguaro Sprint");
		select.SelectNextLevel();
		Assert.Equal("Crater Hopper", select.SelectedLevelName);
		select.SelectPreviousLevel();
		Assert.Equal("Saguaro Sprint", select.SelectedLevelName);

		// Shown again but locked, bucket 1 stops the step, so the selection stays on Saguaro
		// Sprint.
		LevelSelect.gameBuckets[1].drawInLevelList = true;
		LevelSelect.gameBuckets[1].locked = true;
		select.RefreshSetBuckets();
		select.FindAndChangeToLevel("Saguaro Sprint");
		select.SelectNextLevel();
		Assert.Equal("Saguaro Sprint", select.SelectedLevelName);
	}
}
