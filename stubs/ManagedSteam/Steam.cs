// Stand-in for the Steam wrapper (ManagedSteam): the Steam interface with its Apps, Friends, Stats and
// User parts. Calls that Steam answers later queue their results, and Update (called once a frame)
// raises them, so a result always arrives on a later update than its call. Shift+Tab opens the overlay,
// as the Steam client's hotkey does.
using System;
using System.Collections.Generic;

namespace ManagedSteam
{
	public delegate void ResultEvent<T>(T value, bool ioFailure);
	public delegate void CallbackEvent<T>(T value);

	public sealed class Steam
	{
		List<Action> pending = new List<Action>();

		public Apps Apps { get; private set; }
		public Friends Friends { get; private set; }
		public Stats Stats { get; private set; }
		public User User { get; private set; }

		Steam()
		{
			Apps = new Apps();
			User = new User();
			Friends = new Friends(this);
			Stats = new Stats(this);
		}

		// The stand-in Steam client is always running.
		public static Steam Initialize()
		{
			return new Steam();
		}

		// Raises the results queued before this update; results queued while raising wait for the next one.
		public void Update()
		{
			List<Action> due = pending;
			pending = new List<Action>();
			foreach (Action raise in due)
			{
				raise();
			}
			if ((UnityEngine.Input.GetKey(UnityEngine.KeyCode.LeftShift) || UnityEngine.Input.GetKey(UnityEngine.KeyCode.RightShift)) && UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.Tab))
			{
				Friends.OpenOverlay("home");
			}
		}

		public void Shutdown()
		{
			pending.Clear();
		}

		internal void Post(Action raise)
		{
			pending.Add(raise);
		}
	}

	// Nothing is owned: the stand-in has no DLC.
	public sealed class Apps
	{
		public bool IsSubscribedApp(SteamTypes.AppID appID)
		{
			return false;
		}
	}

	// The local player.
	public sealed class User
	{
		internal static readonly SteamTypes.SteamID LocalUser = new SteamTypes.SteamID(76561197960287930UL);
		internal const string LocalPersonaName = "Player";

		public SteamTypes.SteamID GetSteamID()
		{
			return LocalUser;
		}
	}
}
