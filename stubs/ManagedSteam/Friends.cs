// Stand-in for the Steam wrapper (ManagedSteam): persona names and the Steam overlay. The overlay
// prints the page or store page it would open and raises GameOverlayActivated on the next update.
using System;
using System.Collections.Generic;
using ManagedSteam.CallbackStructures;
using ManagedSteam.SteamTypes;

namespace ManagedSteam
{
	public sealed class Friends
	{
		readonly Steam steam;
		// Names of the players whose leaderboard entries have been downloaded.
		internal readonly Dictionary<ulong, string> knownNames = new Dictionary<ulong, string>();

		public event CallbackEvent<GameOverlayActivated> GameOverlayActivated;

		internal Friends(Steam steam)
		{
			this.steam = steam;
		}

		public string GetFriendPersonaName(SteamID id)
		{
			if (id.AsUInt64 == User.LocalUser.AsUInt64)
			{
				return User.LocalPersonaName;
			}
			string name;
			return knownNames.TryGetValue(id.AsUInt64, out name) ? name : "[unknown]";
		}

		public void ActivateGameOverlayToWebPage(string url)
		{
			OpenOverlay("web page " + url);
		}

		public void ActivateGameOverlayToStore(AppID appID, OverlayToStoreFlag flag)
		{
			OpenOverlay("store page of app " + appID.AsUInt64 + " (" + flag + ")");
		}

		internal void OpenOverlay(string page)
		{
			Console.WriteLine("[Steam overlay] " + page);
			steam.Post(delegate
			{
				if (GameOverlayActivated != null)
				{
					GameOverlayActivated(new GameOverlayActivated { Active = true });
				}
			});
		}
	}
}
