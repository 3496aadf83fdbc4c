// Level data: shipped levels loaded and built in the world, level XML written and read back, runs rated and merged.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelDataTests : GameTest
{
	// Thresholds: bronze 80 s/2, silver 60 s/3, gold 45 s/4, visa 6 cargo, smuggler's run 38 s/3.
	const string Thresholds = "<level name='T' type='moon'><scoreparams><bronze time='80' cargo='2'/><silver time='60' cargo='3'/>"
		+ "<gold time='45' cargo='4'/><visa cargo='6'/><smuggler time='38' cargo='3'/></scoreparams></level>";

	static string V(Vector3 v) { return string.Format(CultureInfo.InvariantCulture, "({0},{1},{2})", v.x, v.y, v.z); }

	// Everything the XML carries, as one comparable text.
	static string Describe(LevelObject l)
	{
		return string.Join("|", new[] { l.Name, l.LevelType.ToString(), l.LeaderboardName, string.Join(",", l.Medals.Select(m => m.time + "/" + m.cargo)) }
			.Concat(l.Babies.Select(V))
			.Concat(l.GroundTiles.Concat(l.CeilingTiles).Select(t => t.type + V(t.pos) + t.zScale))
			.Concat(l.Decorations.Concat(l.Obstacles).Select(o => o.type + V(o.pos) + V(o.rot) + V(o.scale)))
			.Concat(l.Specials.Select(s => s.type + V(s.pos))));
	}

	[Fact]
	public void GameLevelBuildsItsLevelFromResources()
	{
		Boot("GameLevel");
		LevelObject lo = GameController.levelObj;
		Level level = GameController.level;
		Assert.Equal("Take It Easy", lo.Name);

		Assert.Same(level.gameObject, GameObject.Find("Level"));
		// One piece per entry under the root (the game adds its buried "dirtItem" decoration beside them).
		Assert.Equal(lo.GroundTiles.Count + lo.Decorations.Count + lo.Obstacles.Count + lo.Specials.Count + lo.Babies.Count,
			level.transform.Cast<Transform>().Count(c => !c.name.StartsWith("dirtItem")));
		Assert.Equal(lo.GroundTiles.Select(t => t.type + V(t.pos)), level.groundTiles.Select(g => LevelSerializer.CleanName(g.name) + V(g.transform.localPosition)));
		Assert.All(level.groundTiles, g => Assert.Equal("ground", g.tag));
		Assert.Equal(lo.Decorations.Select(d => d.type + V(d.pos)), level.decorations.Select(g => LevelSerializer.CleanName(g.name) + V(g.transform.localPosition)));
		Assert.Equal(lo.Babies.OrderBy(b => b.z).Select(V), level.babies.Select(b => V(b.localPosition)));
		Assert.True(level.LevelLength >= lo.GroundTiles.Max(t => t.pos.z));
		// A surface with an odd vertex count: the boxes are built without reading past its last vertex.
		GameObject odd = new GameObject("odd");
		odd.transform.parent = level.groundTiles.Last().transform;
		odd.AddComponent<MeshCollider>().sharedMesh = new Mesh { vertices = new[] { new Vector3(0f, 0f, 1000f) } };
		BoxColliderCreator.singleton.GenerateColliders();

		// The editor moves a piece and removes another: the level's lists follow the scene.
		level.decorations[0].transform.localPosition = new Vector3(-1f, 0f, 30.5f);
		level.RefreshLevelObjectDecorations(lo);
		level.RemoveObstacle(level.obstacles[0], lo);
		Assert.Equal(new Vector3(-1f, 0f, 30.5f), lo.Decorations[0].pos);
		Assert.Empty(lo.Obstacles);
	}

	[Theory]
	[InlineData("DesertSource", LevelObject.LevelTypes.desert)]
	[InlineData("UndergroundSource", LevelObject.LevelTypes.underground)]
	[InlineData("ForestSource", LevelObject.LevelTypes.forest)]
	[InlineData("MoonSource", LevelObject.LevelTypes.moon)]
	[InlineData("DLC/DunePack/Sandbar Shuffle", LevelObject.LevelTypes.desert)]
	public void ShippedLevelsLoadByTheirNames(string name, LevelObject.LevelTypes type)
	{
		Boot();
		LevelObject lo = LevelLoader.LoadLevelFromResources(name);
		Assert.Equal(Path.GetFileName(name), lo.Name);
		Assert.Equal(type, lo.LevelType);
		Assert.NotEmpty(lo.GroundTiles);
	}

	[Fact]
	public void LevelXmlReadsBackTheSame()
	{
		Boot();
		LevelObject lo = LevelLoader.LoadLevelFromResources("Mole Tunnel");
		string file = Path.Combine(dataFolder, "My Tunnel.xml");
		LevelSerializer.SaveLevelToFile(lo, file);
		LevelSerializer.SaveLevelToPlayerPref(lo);

		Assert.NotEmpty(lo.CeilingTiles);
		Assert.Equal(Describe(lo), Describe(new LevelObject(LevelSerializer.LevelToString(lo))));
		Assert.DoesNotContain("<?xml", File.ReadAllText(file));
		Assert.Equal(Describe(lo), Describe(new LevelObject(File.ReadAllText(file))));
		Assert.Equal(Describe(lo), Describe(new LevelObject(PlayerPrefs.GetString("_custom" + lo.Name))));
	}

	[Fact]
	public void FinishedRunIsRatedAndKeptIfBetter()
	{
		Boot();
		LevelObject lo = LevelLoader.LoadLevelFromResources("Take It Easy");
		PlayerPrefs.SetString("_level" + lo.Name, "1%0%0%7000%2%");

		// What the game does when a run ends: rate it, merge with the stored best, count merits, list the awards.
		LevelScore run = new LevelScore(lo, 4400, 4);
		LevelScore best = new LevelScore(run);
		LevelScore old = new LevelScore(PlayerPrefs.GetString("_level" + lo.Name, string.Empty));
		best.AmendWithBetterScores(old);
		PlayerPrefs.SetString("_level" + lo.Name, best.ToPrefString());
		lo.RefreshLastMedalAchieved();

		Assert.Equal("3%0%0%4400%4%", PlayerPrefs.GetString("_level" + lo.Name));
		Assert.Equal(2, LevelScore.CalculateNewMerits(old, best));
		var awards = LevelScore.GetNewScoreDictionary(old, best);
		Assert.Equal("bestAliveCargo,bestTime,goldMedal,silverMedal", string.Join(",", awards.Keys.OrderBy(k => k)));
		Assert.Equal(44f, awards["bestTime"]);
		Assert.Equal(LevelObject.goldIdx, lo.LastAchievedMedalIdx);
	}

	[Theory]
	[InlineData(4500, 4, 3, 0, 0)]   // gold time and cargo exactly
	[InlineData(4501, 4, 2, 0, 0)]   // a hundredth over gold
	[InlineData(4500, 3, 2, 0, 0)]   // gold time but silver cargo
	[InlineData(8000, 2, 1, 0, 0)]   // bronze exactly
	[InlineData(8001, 6, 0, 0, 1)]   // too slow for any medal; the visa card needs cargo only
	[InlineData(3800, 3, 2, 1, 0)]   // smuggler's run exactly
	[InlineData(3801, 3, 2, 0, 0)]
	[InlineData(3000, 1, 0, 0, 0)]   // fast but too little cargo
	public void RunIsRatedAgainstThresholds(int time, int cargo, int medals, int smuggler, int visa)
	{
		LevelScore s = new LevelScore(new LevelObject(Thresholds), time, cargo);
		Assert.Equal((medals, smuggler, visa, time, cargo), (s.medalsCompleted, s.smugglersRunAchieved, s.visaCardAchieved, s.bestTime, s.bestAliveCargo));
	}

	[Theory]
	[InlineData("", "2%0%1%5000%6%", "2%0%1%5000%6%", 3, "bestAliveCargo,bestTime,bronzeMedal,silverMedal,visaCard")]
	[InlineData("3%1%0%4000%5%", "1%0%1%6000%6%", "3%1%1%4000%6%", 1, "bestAliveCargo,visaCard")]
	[InlineData("1%0%0%7000%2%", "0%0%0%6500%1%", "1%0%0%6500%2%", 0, "bestTime")]
	[InlineData("3%1%1%4000%6%", "3%1%1%4000%6%", "3%1%1%4000%6%", 0, "")]
	public void StoredBestIsMergedFieldByField(string stored, string run, string merged, int merits, string awards)
	{
		LevelScore old = new LevelScore(stored);
		LevelScore best = new LevelScore(run);
		best.AmendWithBetterScores(old);
		Assert.Equal(merged, best.ToPrefString());
		Assert.Equal(merits, LevelScore.CalculateNewMerits(old, best));
		Assert.Equal(awards, string.Join(",", LevelScore.GetNewScoreDictionary(old, best).Keys.OrderBy(k => k)));
	}

	[Theory]
	[InlineData("3%1%0%2950%5", null)]                          // no trailing '%': still read
	[InlineData("3%1", typeof(IndexOutOfRangeException))]       // too few fields
	[InlineData("3%1%", typeof(FormatException))]               // an empty field
	[InlineData("gold%1%0%2950%5%", typeof(FormatException))]   // not a number
	public void MalformedStoredScore(string stored, Type thrown)
	{
		Exception e = Record.Exception(() => new LevelScore(stored));
		Assert.Equal(thrown, e?.GetType());
		if (thrown == null) Assert.Equal("3%1%0%2950%5%", new LevelScore(stored).ToPrefString());
	}
}
