using UnityEngine;
using System.Collections.Generic;
using ManagedSteam;
using ManagedSteam.CallbackStructures;
using ManagedSteam.SteamTypes;

// The game's calls into Steam: achievements, and one leaderboard per level holding the best times
// (hundredths of a second, the lowest ranks first). A leaderboard is looked up by name once; a score
// or a download asked for before its handle is known waits for the lookup. Nothing happens while
// Steam is not running.
public static class SteamworksManager
{
	// The Steam interface that the handles and waiting requests below belong to.
	static Steam steam;
	static Dictionary<string, LeaderboardHandle> leaderboards = new Dictionary<string, LeaderboardHandle>();
	static List<string> leaderboardsBeingFound = new List<string>();
	static Dictionary<string, int> scoresWaiting = new Dictionary<string, int>();
	static Dictionary<string, int[]> downloadsWaiting = new Dictionary<string, int[]>();
	
	public static void StoreAchievement(string achievementName)
	{
		if (!SteamRunning())
		{
			return;
		}
		steam.Stats.SetAchievement(achievementName);
		steam.Stats.StoreStats();
	}
	
	// Steam keeps the better of this score and the one already on the leaderboard.
	public static void SetLeaderboardScore(string leaderboardName, int score)
	{
		if (!SteamRunning())
		{
			return;
		}
		LeaderboardHandle leaderboard;
		if (leaderboards.TryGetValue(leaderboardName, out leaderboard))
		{
			steam.Stats.UploadLeaderboardScore(leaderboard, LeaderboardUploadScoreMethod.KeepBest, score);
		}
		else
		{
			int waiting;
			scoresWaiting[leaderboardName] = scoresWaiting.TryGetValue(leaderboardName, out waiting) ? Mathf.Min(waiting, score) : score;
			FindLeaderboard(leaderboardName);
		}
	}
	
	// The entries from rangeStart (counted from 0) up to rangeEnd (not included), raised through
	// Stats.LeaderboardScoresDownloaded.
	public static void DownloadLeaderboardEntries(string leaderboardName, int rangeStart, int rangeEnd)
	{
		if (!SteamRunning())
		{
			return;
		}
		LeaderboardHandle leaderboard;
		if (leaderboards.TryGetValue(leaderboardName, out leaderboard))
		{
			steam.Stats.DownloadLeaderboardEntries(leaderboard, rangeStart + 1, rangeEnd);
		}
		else
		{
			downloadsWaiting[leaderboardName] = new int[] { rangeStart, rangeEnd };
			FindLeaderboard(leaderboardName);
		}
	}
	
	static void FindLeaderboard(string leaderboardName)
	{
		if (!leaderboardsBeingFound.Contains(leaderboardName))
		{
			leaderboardsBeingFound.Add(leaderboardName);
			steam.Stats.FindOrCreateLeaderboard(leaderboardName, LeaderboardSortMethod.Ascending);
		}
	}
	
	static bool SteamRunning()
	{
		if (Steamworks.SteamInterface == null)
		{
			return false;
		}
		if (steam != Steamworks.SteamInterface)
		{
			steam = Steamworks.SteamInterface;
			leaderboards.Clear();
			leaderboardsBeingFound.Clear();
			scoresWaiting.Clear();
			downloadsWaiting.Clear();
			steam.Stats.LeaderboardFindResult += LeaderboardFound;
		}
		return true;
	}
	
	static void LeaderboardFound(LeaderboardFindResult value, bool ioFailure)
	{
		if (ioFailure)
		{
			// The failed lookup cannot be told apart, so every waiting request is dropped.
			leaderboardsBeingFound.Clear();
			scoresWaiting.Clear();
			downloadsWaiting.Clear();
			return;
		}
		
		string leaderboardName = steam.Stats.GetLeaderboardName(value.Leaderboard);
		leaderboards[leaderboardName] = value.Leaderboard;
		leaderboardsBeingFound.Remove(leaderboardName);
		
		int score;
		if (scoresWaiting.TryGetValue(leaderboardName, out score))
		{
			scoresWaiting.Remove(leaderboardName);
			SetLeaderboardScore(leaderboardName, score);
		}
		int[] range;
		if (downloadsWaiting.TryGetValue(leaderboardName, out range))
		{
			downloadsWaiting.Remove(leaderboardName);
			DownloadLeaderboardEntries(leaderboardName, range[0], range[1]);
		}
	}
}
