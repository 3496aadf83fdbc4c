// Steam: best times on the level leaderboards, the leaderboard panel of the level select, achievements, the overlay.
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

public class SteamTests : GameTest
{
	/// <summary>
	/// Steam ID under which the local player's entries and achievements are recorded in the Steam
	/// JSON file.
	/// </summary>
	const string Me = "76561197960287930";

	// A clean PlayerPrefs store for the prefs a test sets before it boots (the store still holds the previous test's).
	public SteamTests() { Engine.Reset(); }

	/// <summary>
	/// JSON file in the test's data folder that holds the leaderboards and pushed achievements the
	/// game reads and writes.
	/// </summary>
	string SteamFile { get { return Path.Combine(dataFolder, "steam.json"); } }

	// Other players' times (hundredths) on a level's leaderboard, as Steam would hold them.
	void Seed(string level, params int[] scores)
	{
		var entries = new JsonArray();
		// Users are numbered from 1000 and named Racer00, Racer01 and so on; Seed rewrites the
		// whole file, so only this level's board exists and no achievements are recorded.
		for (int i = 0; i < scores.Length; i++) entries.Add(new JsonObject { ["User"] = 1000 + i, ["Name"] = "Racer" + i.ToString("00"), ["Score"] = scores[i] });
		var board = new JsonObject { ["Sort"] = "Ascending", ["Entries"] = entries };
		File.WriteAllText(SteamFile, new JsonObject { ["Leaderboards"] = new JsonObject { [level] = board }, ["Achievements"] = new JsonArray() }.ToJsonString());
	}

	int? MyScore(string level)
	{
		// Null when the level has no board (the ?. on the lookup) or when no entry on it belongs
		// to Me (FirstOrDefault).
		JsonNode mine = JsonNode.Parse(File.ReadAllText(SteamFile))["Leaderboards"][level]?["Entries"].AsArray().FirstOrDefault(e => e["User"].ToString() == Me);
		return mine == null ? null : (int)mine["Score"];
	}

	/// <summary>
	/// Earned achievement names in the order the game pushed them.
	/// </summary>
	string[] Achievements() { return JsonNode.Parse(File.ReadAllText(SteamFile))["Achievements"].AsArray().Select(a => (string)a).ToArray(); }

	// The rows a board shows, "name time" (a name followed by its time on the same line of the screen), and the buttons.
	static string[] Rows(string seen) { return Regex.Matches(seen, @"text: ([^\n]+)\ntext: (\d\d:\d\d:\d\d)\n").Select(m => m.Groups[1].Value + " " + m.Groups[2].Value).ToArray(); }
	/// <summary>
	/// Splits the single "buttons:" line of the look output on ", "; with no such line this yields
	/// one empty string.
	/// </summary>
	static string[] Buttons(string seen) { return Regex.Match(seen, "buttons: (.*)").Groups[1].Value.Split(", "); }

	// A time in hundredths as the boards show it, mm:ss:hh.
	static string Clock(int t) { return (t / 6000).ToString("00") + ":" + (t / 100 % 60).ToString("00") + ":" + (t % 100).ToString("00"); }

	// The level select of the main menu with the first level ("Tutorial") selected.
	void LevelSelect()
	{
		Boot();
		// Waits out the splash, then opens the level select from the main menu.
		Do("wait 3", "click startgame", "wait 1");
	}

	// Drives "Take It Easy" to the flag, starting after the countdown and a pause of `dawdle` seconds; the run's time.
	int Run(float dawdle)
	{
		Boot("GameLevel");
		// The 3.5 s covers the load and countdown before the dawdle; W is then held so the truck
		// reaches the flag within the final 4 s, and the timer's value is compared directly with
		// the board score.
		Do("wait " + (3.5f + dawdle), "key W 8", "wait 4");
		return LevelTimer.singleton.CurrentTimeInMilliseconds;
	}

	[Fact]
	public void FinishingALevelPostsTheBestTimeAndASlowerRunDoesNotReplaceIt()
	{
		int first = Run(0f);
		Assert.Equal(first, MyScore("Take It Easy"));
		// The best time is also kept in the level's prefs string, wrapped in percent signs.
		Assert.Contains("%" + first + "%", PlayerPrefs.GetString("_levelTake It Easy"));

		int second = Run(2f);
		// The 2 s dawdle makes the second run slower, so the board keeps the first time.
		Assert.True(second > first);
		Assert.Equal(first, MyScore("Take It Easy"));
	}

	[Fact]
	public void TheLeaderboardPanelShowsTenTimesAPageAndPagesOnlyWhereThereIsAPage()
	{
		// 23 times of 3000 + 137·i hundredths, already in ascending order; for i = 9 that is 4233,
		// shown as 00:42:33.
		Seed("Tutorial", Enumerable.Range(0, 23).Select(i => 3000 + 137 * i).ToArray());
		LevelSelect();
		string[] Racers(int from, int to) { return Enumerable.Range(from, to - from).Select(i => "Racer" + i.ToString("00") + " " + Clock(3000 + 137 * i)).ToArray(); }
		string page = Do("click leaderboards", "wait 1", "look");
		Assert.Equal(Racers(0, 10), Rows(page));
		Assert.Equal("Racer09 00:42:33", Rows(page)[9]);
		// The header gives the page's range with its end exclusive, so the first page is 0-10.
		Assert.Contains("text: Name (0-10)", page);
		Assert.Contains("next10", Buttons(page));
		Assert.DoesNotContain("previous10", Buttons(page));

		page = Do("click next10", "look");
		Assert.Equal(Racers(10, 20), Rows(page));
		Assert.Contains("text: Name (10-20)", page);
		Assert.Contains("next10", Buttons(page));
		Assert.Contains("previous10", Buttons(page));
		page = Do("click next10", "look");
		// The last page holds only the remaining 3 times and offers no next button.
		Assert.Equal(Racers(20, 23), Rows(page));
		Assert.Contains("previous10", Buttons(page));
		Assert.DoesNotContain("next10", Buttons(page));
		Assert.Equal(Racers(10, 20), Rows(Do("click previous10", "look")));

		// Closing the panel removes its rows and its close button and brings back the leaderboards
		// button.
		page = Do("click closeLeaderboardDisplay", "wait 1", "look");
		Assert.Empty(Rows(page));
		Assert.DoesNotContain("closeLeaderboardDisplay", Buttons(page));
		Assert.Contains("leaderboards", Buttons(page));
		// Buying in the store after the panel is closed proves that closing it gave input back.
		Assert.Contains("text: Owned", Do("click dlcMenu", "wait 3", "click dlcBuy", "wait 1.5", "look"));	// the store's buy button works again
	}

	[Fact]
	public void ALeaderboardThatFailsOrTakesOverFourSecondsShowsTheErrorDialog()
	{
		// A file that does not parse makes the leaderboard request fail at once.
		File.WriteAllText(SteamFile, "unreadable");
		LevelSelect();
		string seen = Do("click leaderboards", "look");
		Assert.Contains("dialog: modal", seen);
		Assert.Contains("Could not bring up leaderboard.", seen);
		Do("gui OK");

		// Steam stops answering.
		File.Delete(SteamFile);
		((Steamworks)Object.FindObjectOfType(typeof(Steamworks))).enabled = false;
		// With the file gone and the Steamworks component disabled no answer arrives; at 3.5 s a
		// progress dialog reading Loading... is up, and once past 4 s it gives way to the error.
		seen = Do("click leaderboards", "wait 3.5", "look");
		Assert.Contains("label: Loading...", seen);
		Assert.Contains("dialog: progress", seen);
		seen = Do("wait 1", "look");
		Assert.DoesNotContain("dialog: progress", seen);
		Assert.Contains("Could not bring up leaderboard.", seen);
	}

	[Fact]
	public void AchievementsOpenTheOverlayAndEarnedOnesArePushedAtTheMainMenuAndAfterARun()
	{
		// Set before boot; both are pushed when the main menu comes up, highFlier with a count of
		// 3.
		PlayerPrefs.SetInt("flipAchievement", 1);
		PlayerPrefs.SetInt("highFlier", 3);
		LevelSelect();
		Assert.Equal(new[] { "flipAchievement", "highFlier" }, Achievements());
		// The achievements button opens the overlay on the player's profile stats page.
		Assert.Contains("[Steam overlay] web page http://steamcommunity.com/profiles/" + Me + "/stats/", Do("click achievements"));

		// The delayed lists are percent-separated and paired by position: massacreAchievement with
		// 1, fuzzyRun with 1; ending the game pushes each and clears both prefs.
		PlayerPrefs.SetString("gcAchievementDelayID", "%massacreAchievement%%fuzzyRun");
		PlayerPrefs.SetString("gcAchievementDelayVal", "%1%%1");
		Boot("GameLevel");
		Do("wait 4");
		GameController.singleton.EndGame();
		Do("wait 4");
		Assert.Equal(new[] { "flipAchievement", "highFlier", "massacreAchievement", "fuzzyRun" }, Achievements());
		Assert.Equal("", PlayerPrefs.GetString("gcAchievementDelayID"));
		Assert.Equal("", PlayerPrefs.GetString("gcAchievementDelayVal"));
	}

	[Fact]
	public void TheAchievementPagesPageThroughTheEarnedAchievements()
	{
		// Marks the first 12 achievement types as earned, enough for two pages.
		foreach (string a in System.Enum.GetNames(typeof(AchievementTypes)).Take(12)) PlayerPrefs.SetInt(a, 1);
		LevelSelect();
		// Triggered without a click, this action brings up the achievement display on its first
		// page.
		GUIController.sharedInstance.SimulateButtonAction("prevAchievements");
		string page = Do("wait 1", "look");
		Assert.Contains("text: Fuzzy Catcher\ntext: Catch a fuzzy.", page);
		Assert.Contains("text: 50 Medals", page);
		Assert.DoesNotContain("100 Medals", page);
		Assert.Contains("nextAchievements", Buttons(page));
		Assert.DoesNotContain("prevAchievements", Buttons(page));

		// The second page shows the rest, with only a previous button.
		page = Do("click nextAchievements", "look");
		Assert.Contains("text: 100 Medals", page);
		Assert.Contains("text: All Medals", page);
		Assert.DoesNotContain("Fuzzy Catcher", page);
		Assert.Contains("prevAchievements", Buttons(page));
		Assert.DoesNotContain("nextAchievements", Buttons(page));
		Assert.Contains("Fuzzy Catcher", Do("click prevAchievements", "look"));
		Assert.DoesNotContain("Fuzzy Catcher", Do("click closeAchievementDisplay", "wait 1", "look"));
	}

	[Fact]
	public void TheOverlayOpeningDuringALevelPausesTheGame()
	{
		Boot("GameLevel");
		Do("wait 4", "key W 1");
		Assert.Contains("screen: game", Do("look"));
		Assert.Contains("[Steam overlay]", Do("key LeftShift+Tab"));
		// Within 0.5 s of the overlay opening the game shows its pause screen with time stopped.
		Assert.Contains("screen: pause", Do("wait 0.5", "look"));
		Assert.Equal(0f, Time.timeScale);
	}

	// Rules underneath.

	[Fact]
	public void TimesRankFastestFirstAndEachPlayerKeepsTheirBest()
	{
		Seed("Tutorial", 1500, 800);
		LevelSelect();
		// 1000 is posted first; the slower 1200 posted next must not replace it.
		SteamworksManager.SetLeaderboardScore("Tutorial", 1000);
		Do("wait 0.1");
		SteamworksManager.SetLeaderboardScore("Tutorial", 1200);
		Do("wait 0.1");
		Assert.Equal(1000, MyScore("Tutorial"));
		// Ascending sort puts 800 first, and the local player's row is named Player.
		Assert.Equal(new[] { "Racer01 00:08:00", "Player 00:10:00", "Racer00 00:15:00" }, Rows(Do("click leaderboards", "wait 1", "look")));
		// A faster 700 replaces the kept 1000.
		SteamworksManager.SetLeaderboardScore("Tutorial", 700);
		Do("wait 0.1");
		Assert.Equal(700, MyScore("Tutorial"));
	}

	[Theory]
	[InlineData(10, false)]
	[InlineData(11, true)]
	public void TheNextPageButtonShowsOnlyWhenAnEleventhTimeExists(int times, bool next)
	{
		// Times 3000 + i: exactly 10 fill one page with no next button, while an 11th adds the
		// button and the page still shows 10 rows.
		Seed("Tutorial", Enumerable.Range(0, times).Select(i => 3000 + i).ToArray());
		LevelSelect();
		string page = Do("click leaderboards", "wait 1", "look");
		Assert.Equal(next, Buttons(page).Contains("next10"));
		Assert.Equal(10, Rows(page).Length);
		GUIController.sharedInstance.SimulateButtonAction("previous10");	// no page before the first: the panel stays
		Assert.Equal(Rows(page), Rows(Do("wait 1", "look")));
	}

	[Fact]
	public void TheDelayedListSkipsEmptyPiecesAndListsAnAchievementEarnedTwiceOnce()
	{
		// The stored list starts with empty pieces around highFlier.
		PlayerPrefs.SetString("gcAchievementDelayID", "%%highFlier%");
		Boot("GameLevel");
		Do("wait 4");
		Achievement.singleton.EarnAchievement(AchievementTypes.flipAchievement, 1);
		Achievement.singleton.EarnAchievement(AchievementTypes.flipAchievement, 2);
		// Earning flipAchievement twice appends its name only once, after a "%%" separator, and
		// leaves the existing pieces untouched.
		Assert.Equal("%%highFlier%%flipAchievement", PlayerPrefs.GetString("gcAchievementDelayID"));
		GameController.singleton.EndGame();
		Do("wait 4");
		// Empty pieces are skipped when pushing, and flipAchievement is pushed once.
		Assert.Equal(new[] { "highFlier", "flipAchievement" }, Achievements());
		Assert.Equal("", PlayerPrefs.GetString("gcAchievementDelayID"));
	}
}
