// User levels: My Levels, the level portal (newest, top rated, search, saved, rating, submitting) and the news, each
// against the stand-in server started in-process on a free port (GAME_SERVER points the game at it).
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class PortalTests : GameTest
{
	/// <summary>
	/// Each test instance gets its own temporary folder, named from a new Guid, so the server's
	/// files never carry over between tests.
	/// </summary>
	readonly string serverFolder = Path.Combine(Path.GetTempPath(), "portal-test-" + Guid.NewGuid().ToString("N"));
	/// <summary>
	/// Field initializers run before the constructor body, so this holds the setting from before
	/// the test; Dispose puts it back.
	/// </summary>
	readonly string oldSetting = Environment.GetEnvironmentVariable("GAME_SERVER");
	readonly PortalServer server;

	public PortalTests()
	{
		// The engine is reset before the server starts, so nothing from an earlier test reaches
		// this one.
		Engine.Reset();
		server = new PortalServer(serverFolder);
		// The game reads this variable to find the server, so it has to be set before any test
		// boots the game.
		Environment.SetEnvironmentVariable("GAME_SERVER", server.Address);
	}

	public override void Dispose()
	{
		server.Dispose();
		Environment.SetEnvironmentVariable("GAME_SERVER", oldSetting);
		// Failing to delete the folder is ignored, so cleanup cannot fail a test that passed.
		try { Directory.Delete(serverFolder, true); } catch (Exception) { }
		base.Dispose();
	}

	static PrimaryController Portal { get { return PrimaryController.Singleton; } }

	static string LevelXml(string name)
	{
		// The resource's quoted name attribute is swapped for the given name. For example,
		// "Community 2" turns "DesertSource" into "Community 2". The name is not escaped, so it
		// must not contain XML special characters.
		return File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "DesertSource.xml")).Replace("\"DesertSource\"", "\"" + name + "\"");
	}

	// Levels "Community 1".."Community n" by another player ("Builder"); the last is the newest.
	void Seed(int n)
	{
		// The name is claimed even when n is 0, so the username "Builder" is always taken. The
		// submit test relies on this.
		server.ClaimName("other", "Builder");
		for (int i = 1; i <= n; i++) server.Submit("other", "Builder", "", LevelXml("Community " + i));
	}

	string[] Names(System.Collections.Generic.List<LevelObject> list) { return list.Select(l => l.Name).ToArray(); }

	// The level select of the main menu (the portal tutorial already seen).
	string Menu()
	{
		// Marking the portal tutorial as seen keeps it from covering the level select on every
		// boot.
		PlayerPrefs.SetInt("levelPortalTutorialShown", 1);
		Boot();
		return Do("wait 3", "click startgame", "wait 1");
	}

	/// <summary>
	/// The title shown for the selected level. The tests use it to see which level the list has
	/// selected.
	/// </summary>
	static string Header { get { return LevelSelect.Singleton.levelNameText.text; } }

	[Fact]
	public void MyLevelsAreMadeFromAStyleSurviveARestartAndGoAfterTheConfirm()
	{
		Menu();
		// The first new level, made from the underground style, becomes Level(1). The forest level
		// made next becomes Level(2) and is selected.
		Do("click MyLevels", "wait 1", "click NewLevel", "gui undergroundPreview", "wait 1");
		Assert.Contains("text: Level(2)", Do("click NewLevel", "gui forestPreview", "wait 1", "look"));
		Assert.Equal("Level(2)", Header);
		Menu();
		string mine = Do("click MyLevels", "wait 1", "look");
		Assert.Contains("text: Level(1)", mine);
		Assert.Contains("text: Level(2)", mine);
		// After the relaunch the underground level is still first, so the style is saved along
		// with the name.
		Assert.Equal(LevelObject.LevelTypes.underground, Portal.completeUserLevelList[0].LevelType);
		Assert.Contains("label: Are you sure you want to delete this level?", Do("click deleteLevel", "look"));
		// Cancel leaves the level in place. The second delete, confirmed with OK, removes
		// Level(1).
		Do("gui Cancel", "click deleteLevel", "gui OK", "wait 1");
		Menu();
		Do("click MyLevels", "wait 1");
		Assert.Equal(new[] { "Level(2)" }, Names(Portal.completeUserLevelList));
		Assert.Equal("Level(2)", Header);
	}

	[Fact]
	public void NewestAndTopRatedListTheServersLevelsTenAtATime()
	{
		Seed(12);
		// The level with id 3, the third one seeded ("Community 3"), gets the only rating, so it
		// heads Top Rated.
		server.Rate(3, "fan", 5);
		Menu();
		string newest = Do("click LevelPortal", "wait 1", "click NewestLevels", "wait 1", "look");
		Assert.Contains("text: Community 12", newest);
		Assert.Equal("Load 10 more", LevelSelect.searchBuckets[1].name);
		// With 12 levels, the first page holds the ten newest, Community 12 down to Community 3.
		// The rest sit behind "Load 10 more".
		Assert.Equal(10, LevelSelect.searchBuckets[0].levelObjects.Count);
		LevelSelect.Singleton.BucketClicked("Load 10 more");	// what a click on that row does
		Do("wait 1");
		Assert.Equal(new[] { "Newest Levels", "10 - 12", "Load 10 more" }, LevelSelect.searchBuckets.Select(b => b.name));
		// The second page holds the last two, oldest last. The row to load more stays at the end.
		Assert.Equal(new[] { "Community 2", "Community 1" }, Names(LevelSelect.searchBuckets[1].levelObjects));
		Do("click TopRatedLevels", "wait 1");
		Assert.Equal("Community 3", Header);
	}

	[Fact]
	public void SearchListsMatchesOrNoResultsAndCancelGoesBackToTheLastTab()
	{
		Seed(3);
		Menu();
		Do("click LevelPortal", "wait 1", "click NewestLevels", "wait 1");
		Assert.Contains("dialog: search", Do("click SearchLevels", "wait 1", "look"));
		// "unity 2" matches only "Community 2", which becomes the selected level.
		Do("type unity 2", "gui Search", "wait 1");
		Assert.Equal("Community 2", Header);
		Assert.Contains("text: No levels found", Do("click SearchLevels", "wait 1", "type zebra", "gui Search", "wait 1", "look"));
		Do("click SearchLevels", "wait 1", "gui Cancel", "wait 1");
		// Cancel goes back to the Newest tab, where Community 3 is the newest of the three.
		Assert.Equal("Community 3", Header);
	}

	[Fact]
	public void PortalSaysSoWhenTheServerIsDown()
	{
		Menu();
		// The address is changed after boot, so the menu loads normally and only the portal's
		// request fails to connect.
		Environment.SetEnvironmentVariable("GAME_SERVER", "127.0.0.1:1");
		string shown = Do("click LevelPortal", "wait 1", "click NewestLevels", "wait 1", "look");
		Assert.Contains("dialog: modal", shown);
		Assert.Contains("label: Unable to connect to the Level Portal. This feature requires a network connection.", shown);
		Assert.DoesNotContain("dialog: progress", shown);
	}

	[Fact]
	public void PlayingACommunityLevelDownloadsItPlaysItAndSavesIt()
	{
		Seed(2);
		Menu();
		// Newest selects Community 2 first. The down arrow moves the selection to Community 1.
		Do("click LevelPortal", "wait 1", "click NewestLevels", "wait 1", "key DownArrow");
		Assert.Equal("Community 1", Header);
		Do("click play", "wait 4");
		Assert.Equal("GameLevel", Application.loadedLevelName);
		Assert.Equal("Community 1", GameController.levelObj.Name);
		Assert.NotEmpty(GameController.levelObj.GroundTiles);
		// Playing a community level stores it among the saved buckets. After a relaunch the portal
		// opens on them, showing the designer's name.
		Assert.True(LevelSelect.Singleton.IsSavedBuckets);
		Menu();
		Assert.Contains("text: Community 1", Do("click LevelPortal", "wait 1", "look"));
		Assert.Equal("Community 1", Header);
		Assert.Equal("Builder", LevelSelect.Singleton.designerText.text);
	}

	[Fact]
	public void RatingALevelStoresThePlayersStarsOnTheServer()
	{
		Seed(1);
		server.Rate(1, "fan", 2);
		Menu();
		Do("click LevelPortal", "wait 1", "click NewestLevels", "wait 1", "click rate5", "wait 1");
		// The server's average combines the earlier 2 stars and the player's 5: (2 + 5) / 2 = 3.5.
		Assert.Equal(3.5, server.List("newest", 0, 1)[0].Average());
		LevelSelect_BestRunRegion region = LevelSelect.Singleton.bestRunRegion;
		// The fifth star, index 4, is lit for a rating of 5.
		Assert.Equal(region.starOnMaterial, region.ratingStarRenderers[4].sharedMaterial);
		Assert.Equal(1, PlayerPrefs.GetInt("hasSeenRatingArea"));
		Menu();
		Do("click LevelPortal", "wait 1", "click NewestLevels", "wait 1");
		// After a relaunch the player's own rating comes back from the server.
		Assert.Equal(5, LevelSelect.Singleton.SelectedLevelObject.PlayerRating);
	}

	[Fact]
	public void SubmittingAsksOnceForAFreeUserNameThenPutsTheLevelOnTheServer()
	{
		Seed(0);
		Menu();
		Do("click MyLevels", "wait 1", "click NewLevel", "gui desertPreview", "wait 1", "click edit", "wait 3");
		Assert.Contains("dialog: submit", Do("click levelSettings", "wait 1", "look"));
		// Eight backspaces clear the default name "Level(1)" before the new name is typed.
		Do("gui nameField", "type " + new string('\b', 8) + "Dune Run", "gui Submit Level");
		Assert.Contains("dialog: username", Do("look"));
		// "builder" is refused even though the seed claimed "Builder", so the name check ignores
		// case.
		string taken = Do("type builder", "gui Save", "wait 0.5", "look");
		Assert.Contains("label: The username builder is already taken. Please choose another one.", taken);
		Assert.Contains("dialog: username", taken);
		// OK closes the error. Seven backspaces clear "builder" before a free name is typed.
		string done = Do("gui OK", "type " + new string('\b', 7) + "Dunester", "gui Save", "wait 0.5", "look");
		Assert.DoesNotContain("dialog: username", done);
		Assert.DoesNotContain("dialog: submit", done);
		Assert.Contains("dialog: modal", done);
		Assert.Equal("Dunester", server.Search("dune").Single().Username);
		Menu();
		string mine = Do("click MyLevels", "wait 1", "look");
		Assert.Contains("text: Dune Run", mine);
		// A submitted level lists no delete button.
		Assert.DoesNotContain("deleteLevel", mine);
	}

	[Fact]
	public void NewsTabShowsTheServersNewsItsPictureAndItsLink()
	{
		Boot();
		Do("wait 3");
		News news = (News)UnityEngine.Object.FindObjectOfType(typeof(News));
		Assert.Equal("Level Portal is open!", news.headerText.text);
		Assert.True(news.newsTab.enabled && news.newItemNotification.enabled);
		// Booting with news present stores 1 under lastNewsSeen, and the new-item marker is shown
		// until the tab is opened.
		Assert.Equal(1, PlayerPrefs.GetInt("lastNewsSeen"));
		Do("click newsTab", "wait 1.5");
		Assert.True(news.bannerPlane.renderer.enabled);
		Assert.False(news.newItemNotification.enabled);
		Assert.Contains("OpenURL: http://news.example/portal", Do("click newsBanner"));
		Do("gui OK", "click newsTab", "wait 1");
		// A second click on the tab hides the banner again.
		Assert.False(news.bannerPlane.renderer.enabled);
		Boot();
		Do("wait 3");
		// After a relaunch the marker stays off, because this news has been seen.
		Assert.False(((News)UnityEngine.Object.FindObjectOfType(typeof(News))).newItemNotification.enabled);

		// A word longer than a line is broken at the line's length.
		File.WriteAllText(Path.Combine(serverFolder, "files", "banner", "bannerinfo.txt"), new string('W', 50) + "\nNews.\nhttp://news.example/portal\n2");
		Boot();
		Do("wait 3");
		// The header of 50 W's breaks after 47 characters, and the last 3 go on the next line.
		Assert.Equal(new string('W', 47) + "\nWWW", ((News)UnityEngine.Object.FindObjectOfType(typeof(News))).headerText.text);
	}

	[Fact]
	public void NewsBannerSaysNetworkErrorWhenTheServerIsDown()
	{
		Boot();
		Do("wait 3");
		// The address changes after boot, so only the news request made when the tab opens fails.
		Environment.SetEnvironmentVariable("GAME_SERVER", "127.0.0.1:1");
		Do("click newsTab", "wait 1");
		Assert.Equal("Network Error", ((News)UnityEngine.Object.FindObjectOfType(typeof(News))).headerText.text);
	}
}
