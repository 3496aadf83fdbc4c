// User levels: My Levels, the level portal (newest, top rated, search, saved, rating, submitting) and the news, each
// against the stand-in server started in-process on a free port (GAME_SERVER points the game at it).
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class PortalTests : GameTest
{
	readonly string serverFolder = Path.Combine(Path.GetTempPath(), "portal-test-" + Guid.NewGuid().ToString("N"));
	readonly string oldSetting = Environment.GetEnvironmentVariable("GAME_SERVER");
	readonly PortalServer server;

	public PortalTests()
	{
		server = new PortalServer(serverFolder);
		Environment.SetEnvironmentVariable("GAME_SERVER", server.Address);
	}

	public override void Dispose()
	{
		server.Dispose();
		Environment.SetEnvironmentVariable("GAME_SERVER", oldSetting);
		try { Directory.Delete(serverFolder, true); } catch (Exception) { }
		base.Dispose();
	}

	static PrimaryController Portal { get { return PrimaryController.Singleton; } }

	static string LevelXml(string name)
	{
		return File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "DesertSource.xml")).Replace("\"DesertSource\"", "\"" + name + "\"");
	}

	// Levels "Community 1".."Community n" by another player ("Builder"); the last is the newest.
	void Seed(int n)
	{
		server.ClaimName("other", "Builder");
		for (int i = 1; i <= n; i++) server.Submit("other", "Builder", "", LevelXml("Community " + i));
	}

	string[] Names(System.Collections.Generic.List<LevelObject> list) { return list.Select(l => l.Name).ToArray(); }

	[Fact]
	public void MyLevelsAreCreatedFromATemplateAndSurviveARestartUntilDeleted()
	{
		Boot();
		Portal.CreateNewLevel("UndergroundSource");
		Portal.CreateNewLevel("ForestSource");
		Boot();
		Assert.Equal(new[] { "Level(1)", "Level(2)" }, Names(Portal.completeUserLevelList));
		Assert.Equal(LevelObject.LevelTypes.underground, Portal.completeUserLevelList[0].LevelType);
		Assert.NotEmpty(Portal.completeUserLevelList[0].GroundTiles);
		Portal.DeleteLocalLevel(Portal.completeUserLevelList[0]);
		Boot();
		Assert.Equal(new[] { "Level(2)" }, Names(Portal.completeUserLevelList));
	}

	[Fact]
	public void NewestAndTopRatedListTheServersLevelsTenAtATime()
	{
		Seed(12);
		server.Rate(3, "fan", 5);
		Boot();
		Portal.LoadNewestList();
		host.RunFrames(3);
		Assert.Equal(10, Portal.currLevelList.Count);
		Assert.Equal("Community 12", Portal.currLevelList[0].Name);
		Assert.Equal("Builder", Portal.currLevelList[0].Username);
		Portal.LoadNewestList(10);
		host.RunFrames(3);
		Assert.Equal(new[] { "Community 2", "Community 1" }, Names(Portal.currLevelList).Skip(10));
		Portal.LoadTopRatedList();
		host.RunFrames(3);
		Assert.Equal("Community 3", Portal.currLevelList[0].Name);
	}

	[Fact]
	public void SearchListsMatchesOfNameOrAuthorAndNothingWhenNoneMatch()
	{
		Seed(3);
		Boot();
		Portal.SearchForList("unity 2");
		host.RunFrames(3);
		Assert.Equal(new[] { "Community 2" }, Names(Portal.currLevelList));
		Portal.SearchForList("builder");
		host.RunFrames(3);
		Assert.Equal(3, Portal.currLevelList.Count);
		Portal.SearchForList("zebra");
		host.RunFrames(3);
		Assert.Empty(Portal.currLevelList);
	}

	[Fact]
	public void PlayingACommunityLevelDownloadsItAndKeepsItInSavedLevels()
	{
		Seed(2);
		Boot();
		Portal.LoadNewestList();
		host.RunFrames(3);
		LevelObject level = Portal.currLevelList[1];
		Assert.Empty(level.GroundTiles);
		Portal.LoadLevelData(level);
		host.RunFrames(3);
		Assert.NotEmpty(level.GroundTiles);
		Boot();
		Assert.Equal(new[] { "Community 1" }, Names(Portal.prevPlayedLevelList));
		Assert.Equal("Builder", Portal.prevPlayedLevelList[0].Username);
	}

	[Fact]
	public void RatingStoresThePlayersRatingOnTheServer()
	{
		Seed(1);
		server.Rate(1, "fan", 2);
		Boot();
		Portal.LoadNewestList();
		host.RunFrames(3);
		Portal.RateLevel(Portal.currLevelList[0], 5);
		host.RunFrames(3);
		Assert.Equal("3.5", server.List("newest", 0, 1).Select(l => l.Average().ToString(System.Globalization.CultureInfo.InvariantCulture)).Single());
		Portal.LoadNewestList();
		host.RunFrames(3);
		Assert.Equal(5, Portal.currLevelList[0].PlayerRating);
	}

	[Fact]
	public void SubmittingFirstAsksForAUserNameAndRefusesATakenOne()
	{
		Seed(0);
		Boot();
		Portal.CreateNewLevel("DesertSource");
		LevelObject mine = Portal.completeUserLevelList[0];
		Portal.selectedLevel = mine;
		Portal.EditName = "Dune Run";
		Portal.EditData = LevelSerializer.LevelToString(mine);
		Portal.SubmitLevel();
		Assert.True(GUIDialogs.Singleton.ShowUsernameSelectionDialog);
		Portal.TryChooseUsername("builder");
		host.RunFrames(3);
		Assert.True(GUIDialogs.Singleton.ShowUsernameSelectionDialog);
		Assert.True(GUIDialogs.Singleton.ShowModalDialog);
		GUIDialogs.Singleton.ShowModalDialog = false;
		Portal.TryChooseUsername("Dunester");
		host.RunFrames(6);
		Assert.False(GUIDialogs.Singleton.ShowUsernameSelectionDialog);
		Assert.Equal(LevelObject.StatusType.Submitted, mine.Status);
		Assert.Equal(new[] { "Dune Run" }, server.Search("dune").Select(l => l.Name));
		Boot();
		Assert.Equal(LevelObject.StatusType.Submitted, Portal.completeUserLevelList[0].Status);
	}

	// The rules of the server.

	[Fact]
	public void ServerPagesNewestFirstAndSortsTopRatedByAverage()
	{
		Seed(25);
		server.Rate(7, "a", 4);
		server.Rate(7, "b", 5);
		server.Rate(9, "a", 5);
		Assert.Equal(new[] { 15, 14, 13, 12, 11, 10, 9, 8, 7, 6 }, server.List("newest", 10, 10).Select(l => l.Id));
		Assert.Equal(5, server.List("newest", 20, 10).Count);
		Assert.Equal(new[] { 9, 7, 25 }, server.List("toprated", 0, 3).Select(l => l.Id));
	}

	[Fact]
	public void ServerAveragesOneRatingPerPlayer()
	{
		Seed(1);
		Assert.Equal("OK 4", server.Rate(1, "a", 4));
		Assert.Equal("OK 3", server.Rate(1, "b", 2));
		Assert.Equal("OK 3.5", server.Rate(1, "b", 3));
		Assert.StartsWith("ERROR", server.Rate(1, "a", 6));
		Assert.StartsWith("ERROR", server.Rate(2, "a", 3));
	}

	[Fact]
	public void ServerGivesEachUserNameToOnePlayerOnly()
	{
		Assert.Equal("OK", server.ClaimName("1", "Trucker"));
		Assert.Equal("OK", server.ClaimName("1", "Trucker"));
		Assert.Equal("TAKEN", server.ClaimName("2", "TRUCKER"));
		Assert.StartsWith("ERROR", server.ClaimName("2", "ab"));
		Assert.StartsWith("ERROR", server.Submit("2", "Trucker", "", LevelXml("Mine")));
		Assert.StartsWith("ERROR", server.Submit("1", "Trucker", "", "<notalevel/>"));
		Assert.Equal("OK 1", server.Submit("1", "Trucker", "", LevelXml("Mine")));
	}
}
