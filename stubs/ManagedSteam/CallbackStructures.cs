// Stand-in for the Steam wrapper (ManagedSteam): the results that Steam raises as events
// (ManagedSteam.CallbackStructures).
using ManagedSteam.SteamTypes;

namespace ManagedSteam.CallbackStructures
{
	public struct LeaderboardFindResult
	{
		public LeaderboardHandle Leaderboard;
	}

	public struct LeaderboardScoresDownloaded
	{
		public LeaderboardEntriesHandle Entries;
		public int EntryCount;
	}

	public struct GameOverlayActivated
	{
		public bool Active;
	}
}
