/*
 * The data of one level: its texts, type, medal thresholds and the lists of pieces (ground and
 * ceiling tiles, decorations, obstacles, specials, baby positions) that Level builds in the scene.
 * It is read from and written back to the level XML that LevelSerializer writes (Data). Levels of
 * the level portal also carry their server id, author id and name, submission status and the
 * player's rating. Medals holds the five thresholds in the order bronze, silver, gold, visa,
 * smuggler's run; medal indices (LastAchievedMedalIdx, NextMedalIdx) follow that order, with 5 for
 * the tutorial medal.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

public class LevelObject
{
	public enum LevelTypes
	{
		desert,
		underground,
		forest,
		moon,
		jackLumber,
		jackLumberUnderground
	}
	
	public enum StatusType
	{
		Unsubmitted,
		Submitted,
		SubmittedWithLocalChanges
	}
	
	// A medal or bonus threshold: a run earns it in at most time seconds with at least cargo alive.
	public class Medal
	{
		public int time;
		public int cargo;
		
		public Medal(int time, int cargo)
		{
			this.time = time;
			this.cargo = cargo;
		}
	}
	
	public const int bronzeIdx = 0, silverIdx = 1, goldIdx = 2, visaIdx = 3, smugglerIdx = 4, tutorialIdx = 5;
	static readonly string[] medalNodes = { "bronze", "silver", "gold", "visa", "smuggler" };
	
	public string Name { get; set; }
	public string ShortDescription { get; set; }
	public string Author { get; set; }
	public string ContestWinner { get; set; }
	public string LeaderboardName { get; set; }
	public LevelTypes LevelType { get; set; }
	
	// Level portal data, not part of the XML.
	public string Id { get; set; }
	public string UserID { get; set; }
	public string Username { get; set; }
	public StatusType Status { get; set; }
	// -1 while the player has not rated the level.
	public int PlayerRating { get; set; }
	
	// The level XML; empty until the level's data is known (a portal level not yet downloaded).
	public string Data { get; set; }
	
	public List<Medal> Medals { get; set; }
	public List<Vector3> Babies { get; set; }
	public List<TileInfo> GroundTiles { get; set; }
	public List<TileInfo> CeilingTiles { get; set; }
	public List<ObstacleDecoInfo> Decorations { get; set; }
	public List<ObstacleDecoInfo> Obstacles { get; set; }
	public List<SpecialInfo> Specials { get; set; }
	
	// Best medal the player holds on this level (-1 = none), from the stored score.
	public int LastAchievedMedalIdx { get; private set; }
	// Medal the player should go for next (-1 = all earned), set by CalculateNextMedal.
	public int NextMedalIdx { get; private set; }
	
	public int BronzeTime { get { return Medals[bronzeIdx].time; } set { Medals[bronzeIdx].time = value; } }
	public int SilverTime { get { return Medals[silverIdx].time; } set { Medals[silverIdx].time = value; } }
	public int GoldTime { get { return Medals[goldIdx].time; } set { Medals[goldIdx].time = value; } }
	public int SmugglerTime { get { return Medals[smugglerIdx].time; } set { Medals[smugglerIdx].time = value; } }
	public int BronzeCargo { get { return Medals[bronzeIdx].cargo; } set { Medals[bronzeIdx].cargo = value; } }
	public int SilverCargo { get { return Medals[silverIdx].cargo; } set { Medals[silverIdx].cargo = value; } }
	public int GoldCargo { get { return Medals[goldIdx].cargo; } set { Medals[goldIdx].cargo = value; } }
	public int VisaCargo { get { return Medals[visaIdx].cargo; } set { Medals[visaIdx].cargo = value; } }
	public int SmugglerCargo { get { return Medals[smugglerIdx].cargo; } set { Medals[smugglerIdx].cargo = value; } }
	
	// Builds the level from its XML; an empty string gives an empty level without data.
	public LevelObject(string data)
	{
		Name = ShortDescription = Author = ContestWinner = LeaderboardName = string.Empty;
		Id = Username = string.Empty;
		UserID = "-1";
		Status = StatusType.Unsubmitted;
		PlayerRating = -1;
		Data = string.Empty;
		Medals = new List<Medal>(5);
		for (int i = 0; i < medalNodes.Length; i++)
		{
			Medals.Add(new Medal(0, 0));
		}
		Babies = new List<Vector3>();
		GroundTiles = new List<TileInfo>();
		CeilingTiles = new List<TileInfo>();
		Decorations = new List<ObstacleDecoInfo>();
		Obstacles = new List<ObstacleDecoInfo>();
		Specials = new List<SpecialInfo>();
		LastAchievedMedalIdx = NextMedalIdx = -1;
		
		if (!string.IsNullOrEmpty(data))
		{
			ReadData(data);
		}
	}
	
	// Replaces texts, type, thresholds and piece lists with those of the given level XML.
	public void ReadData(string data)
	{
		XmlDocument doc = new XmlDocument();
		doc.LoadXml(data);
		XmlElement root = doc.DocumentElement;
		
		Name = root.GetAttribute("name");
		ShortDescription = root.GetAttribute("description");
		ContestWinner = root.GetAttribute("contestwinner");
		Author = root.GetAttribute("author");
		LeaderboardName = root.GetAttribute("leaderboard");
		string type = root.GetAttribute("type");
		LevelType = Enum.IsDefined(typeof(LevelTypes), type) ? (LevelTypes)Enum.Parse(typeof(LevelTypes), type) : LevelTypes.desert;
		
		for (int i = 0; i < medalNodes.Length; i++)
		{
			XmlElement medal = root.SelectSingleNode("scoreparams/" + medalNodes[i]) as XmlElement;
			Medals[i] = medal == null ? new Medal(0, 0) : new Medal(ParseInt(medal.GetAttribute("time")), ParseInt(medal.GetAttribute("cargo")));
		}
		
		Babies = new List<Vector3>();
		foreach (XmlElement baby in root.SelectNodes("babies/baby"))
		{
			Babies.Add(ParseVector(baby.GetAttribute("pos")));
		}
		GroundTiles = ReadTiles(root, "tiles/tile");
		CeilingTiles = ReadTiles(root, "ceilingTiles/tile");
		Decorations = ReadObstacleDecos(root, "decorations/decoration");
		Obstacles = ReadObstacleDecos(root, "obstacles/obstacle");
		Specials = new List<SpecialInfo>();
		foreach (XmlElement special in root.SelectNodes("specials/special"))
		{
			Specials.Add(new SpecialInfo(special.GetAttribute("type"), ParseVector(special.GetAttribute("pos"))));
		}
		
		Data = data;
		RefreshLastMedalAchieved();
	}
	
	// Rewrites Data from the current fields, after the editor has changed the level.
	public void WriteData()
	{
		Data = LevelSerializer.LevelToString(this);
	}
	
	// Reads the stored best score ("_level" + Name) and keeps the best medal held: smuggler's run,
	// then visa, then the highest of gold, silver, bronze. The tutorial shows its own medal once
	// it has been completed.
	public void RefreshLastMedalAchieved()
	{
		if (Name == "Tutorial")
		{
			LastAchievedMedalIdx = PlayerPrefs.GetInt("tutorialCompleted", 0) == 1 ? tutorialIdx : -1;
			return;
		}
		
		LevelScore score = new LevelScore(PlayerPrefs.GetString("_level" + Name, string.Empty));
		if (score.smugglersRunAchieved > 0)
			LastAchievedMedalIdx = smugglerIdx;
		else if (score.visaCardAchieved > 0)
			LastAchievedMedalIdx = visaIdx;
		else
			LastAchievedMedalIdx = score.medalsCompleted - 1;
	}
	
	// The next medal to go for after the given score: bronze, silver, gold in turn, then the visa
	// card, then smuggler's run; -1 when everything is earned.
	public void CalculateNextMedal(LevelScore score)
	{
		if (score.medalsCompleted < 3)
			NextMedalIdx = score.medalsCompleted;
		else if (score.visaCardAchieved == 0)
			NextMedalIdx = visaIdx;
		else if (score.smugglersRunAchieved == 0)
			NextMedalIdx = smugglerIdx;
		else
			NextMedalIdx = -1;
	}
	
	static List<TileInfo> ReadTiles(XmlElement root, string path)
	{
		List<TileInfo> tiles = new List<TileInfo>();
		foreach (XmlElement tile in root.SelectNodes(path))
		{
			tiles.Add(new TileInfo(tile.GetAttribute("type"), ParseVector(tile.GetAttribute("pos")), ParseFloat(tile.GetAttribute("zscale"), 1f)));
		}
		return tiles;
	}
	
	static List<ObstacleDecoInfo> ReadObstacleDecos(XmlElement root, string path)
	{
		List<ObstacleDecoInfo> list = new List<ObstacleDecoInfo>();
		foreach (XmlElement e in root.SelectNodes(path))
		{
			Vector3 scale = e.HasAttribute("scale") ? ParseVector(e.GetAttribute("scale")) : Vector3.one;
			list.Add(new ObstacleDecoInfo(e.GetAttribute("type"), ParseVector(e.GetAttribute("pos")), ParseVector(e.GetAttribute("rot")), scale));
		}
		return list;
	}
	
	// "x,y,z" as SerializeVector writes it; a missing component is 0.
	static Vector3 ParseVector(string text)
	{
		string[] parts = text.Split(',');
		return new Vector3(ParseFloat(parts[0], 0f), parts.Length > 1 ? ParseFloat(parts[1], 0f) : 0f, parts.Length > 2 ? ParseFloat(parts[2], 0f) : 0f);
	}
	
	static float ParseFloat(string text, float defaultValue)
	{
		float result;
		return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
	}
	
	static int ParseInt(string text)
	{
		return Mathf.RoundToInt(ParseFloat(text, 0f));
	}
}
