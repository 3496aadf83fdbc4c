// Stand-in for the Steam wrapper (ManagedSteam): leaderboards and achievements. They are kept in
// steam.json in the data folder (GAME_DATA_DIR): each leaderboard with its sort method and one entry
// per player, ranked by score; the achievements stored for the local player. The file is read at
// each call, so entries written by others (tests) count too. A file that cannot be read or written
// makes the result report an I/O failure.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using ManagedSteam.CallbackStructures;
using ManagedSteam.SteamTypes;

namespace ManagedSteam
{
	public sealed class Stats
	{
		internal sealed class Entry
		{
			public ulong User { get; set; }
			public string Name { get; set; }
			public int Score { get; set; }
		}

		internal sealed class Board
		{
			[JsonConverter(typeof(JsonStringEnumConverter))]
			public LeaderboardSortMethod Sort { get; set; }
			public List<Entry> Entries { get; set; } = new List<Entry>();
		}

		internal sealed class Store
		{
			public Dictionary<string, Board> Leaderboards { get; set; } = new Dictionary<string, Board>();
			public List<string> Achievements { get; set; } = new List<string>();
		}

		readonly Steam steam;
		// Handle n names boardNames[n - 1]; entries handle n holds downloads[n - 1].
		readonly List<string> boardNames = new List<string>();
		readonly List<LeaderboardEntry[]> downloads = new List<LeaderboardEntry[]>();
		readonly List<string> unstoredAchievements = new List<string>();

		public event ResultEvent<LeaderboardFindResult> LeaderboardFindResult;
		public event ResultEvent<LeaderboardScoresDownloaded> LeaderboardScoresDownloaded;

		internal Stats(Steam steam)
		{
			this.steam = steam;
		}

		internal static string StorePath
		{
			get { return Path.Combine(UnityEngine.Engine.DataFolder, "steam.json"); }
		}

		public void FindOrCreateLeaderboard(string name, LeaderboardSortMethod sortMethod)
		{
			LeaderboardFindResult result = new LeaderboardFindResult();
			bool ioFailure = !Change(delegate(Store store)
			{
				if (!store.Leaderboards.ContainsKey(name))
				{
					store.Leaderboards[name] = new Board { Sort = sortMethod };
				}
			});
			if (!ioFailure)
			{
				if (!boardNames.Contains(name))
				{
					boardNames.Add(name);
				}
				result.Leaderboard = new LeaderboardHandle((ulong)(boardNames.IndexOf(name) + 1));
			}
			steam.Post(delegate
			{
				if (LeaderboardFindResult != null)
				{
					LeaderboardFindResult(result, ioFailure);
				}
			});
		}

		// An empty name for a handle that names no leaderboard.
		public string GetLeaderboardName(LeaderboardHandle leaderboard)
		{
			int i = (int)leaderboard.AsUInt64 - 1;
			return i >= 0 && i < boardNames.Count ? boardNames[i] : string.Empty;
		}

		public void UploadLeaderboardScore(LeaderboardHandle leaderboard, LeaderboardUploadScoreMethod method, int score)
		{
			string name = GetLeaderboardName(leaderboard);
			Change(delegate(Store store)
			{
				Board board;
				if (!store.Leaderboards.TryGetValue(name, out board))
				{
					return;
				}
				Entry mine = board.Entries.Find(e => e.User == User.LocalUser.AsUInt64);
				if (mine == null)
				{
					board.Entries.Add(new Entry { User = User.LocalUser.AsUInt64, Name = User.LocalPersonaName, Score = score });
				}
				else if (method == LeaderboardUploadScoreMethod.ForceUpdate || Compare(board, score, mine.Score) < 0)
				{
					mine.Score = score;
				}
			});
		}

		// Global ranks rangeStart to rangeEnd, counted from 1 and both included.
		public void DownloadLeaderboardEntries(LeaderboardHandle leaderboard, int rangeStart, int rangeEnd)
		{
			Store store = Load();
			Board board = null;
			bool ioFailure = store == null || !store.Leaderboards.TryGetValue(GetLeaderboardName(leaderboard), out board);
			List<LeaderboardEntry> rows = new List<LeaderboardEntry>();
			if (!ioFailure)
			{
				// A stable sort, so equal scores keep the order in which they were first posted.
				List<Entry> ranked = board.Entries.OrderBy(e => e.Score, Comparer<int>.Create((a, b) => Compare(board, a, b))).ToList();
				for (int rank = Math.Max(rangeStart, 1); rank <= rangeEnd && rank <= ranked.Count; rank++)
				{
					Entry entry = ranked[rank - 1];
					steam.Friends.knownNames[entry.User] = entry.Name;
					rows.Add(new LeaderboardEntry { User = new SteamID(entry.User), Score = entry.Score });
				}
			}
			downloads.Add(rows.ToArray());
			LeaderboardScoresDownloaded result = new LeaderboardScoresDownloaded { Entries = new LeaderboardEntriesHandle((ulong)downloads.Count), EntryCount = rows.Count };
			steam.Post(delegate
			{
				if (LeaderboardScoresDownloaded != null)
				{
					LeaderboardScoresDownloaded(result, ioFailure);
				}
			});
		}

		public bool GetDownloadedLeaderboardEntry(LeaderboardEntriesHandle entries, int index, out LeaderboardEntry entry, int[] details)
		{
			entry = new LeaderboardEntry();
			int i = (int)entries.AsUInt64 - 1;
			if (i < 0 || i >= downloads.Count || index < 0 || index >= downloads[i].Length)
			{
				return false;
			}
			entry = downloads[i][index];
			return true;
		}

		public bool SetAchievement(string name)
		{
			if (!unstoredAchievements.Contains(name))
			{
				unstoredAchievements.Add(name);
			}
			return true;
		}

		// Sends the achievements set since the last call to the store.
		public bool StoreStats()
		{
			bool stored = Change(delegate(Store store)
			{
				foreach (string name in unstoredAchievements)
				{
					if (!store.Achievements.Contains(name))
					{
						store.Achievements.Add(name);
					}
				}
			});
			if (stored)
			{
				unstoredAchievements.Clear();
			}
			return stored;
		}

		// Negative when score a ranks before score b.
		static int Compare(Board board, int a, int b)
		{
			return board.Sort == LeaderboardSortMethod.Ascending ? a.CompareTo(b) : b.CompareTo(a);
		}

		// The stored data (empty when there is no file yet), or null when the file cannot be read.
		static Store Load()
		{
			try
			{
				return File.Exists(StorePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(StorePath)) : new Store();
			}
			catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is JsonException)
			{
				return null;
			}
		}

		static bool Change(Action<Store> change)
		{
			Store store = Load();
			if (store == null)
			{
				return false;
			}
			change(store);
			try
			{
				Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(StorePath)));
				File.WriteAllText(StorePath, JsonSerializer.Serialize(store, new JsonSerializerOptions { WriteIndented = true }));
				return true;
			}
			catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
			{
				return false;
			}
		}
	}
}
