// Stand-in for the Steam wrapper (ManagedSteam): the value types of ManagedSteam.SteamTypes (ids,
// handles, leaderboard entries) and the options of the leaderboard calls.
namespace ManagedSteam.SteamTypes
{
	public struct AppID
	{
		public readonly ulong AsUInt64;

		public AppID(ulong id)
		{
			AsUInt64 = id;
		}
	}

	public struct SteamID
	{
		public readonly ulong AsUInt64;

		public SteamID(ulong id)
		{
			AsUInt64 = id;
		}
	}

	public struct LeaderboardHandle
	{
		public readonly ulong AsUInt64;

		public LeaderboardHandle(ulong handle)
		{
			AsUInt64 = handle;
		}
	}

	public struct LeaderboardEntriesHandle
	{
		public readonly ulong AsUInt64;

		public LeaderboardEntriesHandle(ulong handle)
		{
			AsUInt64 = handle;
		}
	}

	public struct LeaderboardEntry
	{
		public SteamID User;
		public int Score;
	}

	public enum OverlayToStoreFlag
	{
		None,
		AddToCart,
		AddToCartAndShow
	}

	// Ascending: the lowest score ranks first.
	public enum LeaderboardSortMethod
	{
		Ascending,
		Descending
	}

	// KeepBest keeps the better of the old and the new score; ForceUpdate always replaces it.
	public enum LeaderboardUploadScoreMethod
	{
		KeepBest,
		ForceUpdate
	}
}
