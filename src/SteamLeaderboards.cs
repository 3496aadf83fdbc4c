/*
 * Keeps one persistent component that shows paged Steam leaderboards and posts scores through
 * SteamworksManager. ShowLeaderboard records the board name, opens a progress dialog, requests a
 * page of entries and starts a four-second CancelTimer. The two Steam callbacks subscribed in
 * Awake finish that flow. LeaderboardFound clears the timer flag, and either shows an error or
 * shows the matching board. LeaderboardEntriesDownloaded turns the entries into name/score strings
 * for SteamLeaderboardDisplay. The paging methods move startRange and endRange in steps of 10 and
 * re-request the same board.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ManagedSteam.CallbackStructures;
using ManagedSteam.SteamTypes;

public class SteamGamer
{
	public ulong SteamID;
}

public class SteamLeaderboards : MonoBehaviour
{
	private class ScoreReport
	{
		public int score;
		public string leaderboardName;
		
		public ScoreReport(int score, string leaderboardName)
		{
			this.score = score;
			this.leaderboardName = leaderboardName;
		}
	}
	
	private const string communityGameName = "SnuggleTruck";
	private const string achievementURLBase = "http://steamcommunity.com/profiles/{0}/stats/{1}/";
	
	private bool waitingToShowLeaderboard = false;
	private bool cancelTimerActive = false;
	private string leaderboardToShow = string.Empty;
	private int endRange = 10;
	private List<ScoreReport> scoresToReport;
	private int startRange = 0;
	
	// Singleton setup
	private static SteamLeaderboards singleton;
	/// <summary>
	/// Uses the cached instance, else one found in the scene, else creates a new GameObject with
	/// this component. AddComponent runs Awake at once, which also claims the singleton and marks
	/// the object to persist across scene loads.
	/// </summary>
	public static SteamLeaderboards Singleton
	{
		get
		{
			if(singleton == null)
			{
				singleton = FindObjectOfType(typeof(SteamLeaderboards)) as SteamLeaderboards;
				if(singleton == null)
				{
					GameObject instance = new GameObject("SteamLeaderboards");
					singleton = instance.AddComponent<SteamLeaderboards>();					
					return singleton;
				}
				else
				{
					return singleton;
				}
			}
			else
			{
				return singleton;
			}
		}
	}
	
	/// <summary>
	/// A second instance destroys itself and returns before subscribing, so only the kept instance
	/// receives the Steam callbacks.
	/// </summary>
	void Awake()
	{
		if(singleton == null)
		{
			singleton = this;
			DontDestroyOnLoad(gameObject);
		}
		else if(singleton != this)
		{
			Destroy(gameObject);
			return;
		}
		
		// Instantiate our scores to report list
		scoresToReport = new List<ScoreReport>();
		
		//Steam callbacks
		if(Steamworks.SteamInterface != null)
		{
			Steamworks.SteamInterface.Stats.LeaderboardFindResult += LeaderboardFound;
			Steamworks.SteamInterface.Stats.LeaderboardScoresDownloaded += LeaderboardEntriesDownloaded;
		}
	}
	
	/// <summary>
	/// Removing handlers that a discarded duplicate never added is a no-op for C# events.
	/// </summary>
	void OnDestroy()
	{
		if(singleton == this)
		{
			singleton = null;
		}
		
		//Steam callbacks
		if(Steamworks.SteamInterface != null)
		{
			Steamworks.SteamInterface.Stats.LeaderboardFindResult -= LeaderboardFound;
			Steamworks.SteamInterface.Stats.LeaderboardScoresDownloaded -= LeaderboardEntriesDownloaded;
		}
	}
	
	private void LeaderboardFound(LeaderboardFindResult value, bool ioFailure)
	{
		// Clearing this tells a running CancelTimer that a result arrived, so it shows no timeout
		// error.
		cancelTimerActive = false;
		
		if(ioFailure)
		{
			Debug.Log("Leaderboard " + Steamworks.SteamInterface.Stats.GetLeaderboardName(value.Leaderboard) + " was not found succesfully.");
			
			if( GUIDialogs.Singleton.ShowProgressDialog && leaderboardToShow != string.Empty && waitingToShowLeaderboard )
			{
				GUIDialogs.Singleton.ShowProgressDialog = false;
				GUIDialogs.Singleton.EnableModalDialog("Error", "Could not bring up leaderboard.\nPlease try again soon.");
			}
			return;
		}
		
		Debug.Log("Leaderboard found with id: " + value.Leaderboard.AsUInt64);
		
		string foundLeaderboardName = Steamworks.SteamInterface.Stats.GetLeaderboardName(value.Leaderboard);
		
		if(leaderboardToShow != string.Empty && waitingToShowLeaderboard)
		{
			if(foundLeaderboardName != string.Empty)
			{
				if(leaderboardToShow == foundLeaderboardName)
				{
					// ShowLeaderboard sets waitingToShowLeaderboard to true, so the reset on the
					// next line must come after this call.
					ShowLeaderboard(leaderboardToShow);
					waitingToShowLeaderboard = false;
				}
				else
				{
					Debug.LogError("Found leaderboard name does not match name of the leaderboard waiting to be shown");
					GUIDialogs.Singleton.ShowProgressDialog = false;
					GUIDialogs.Singleton.EnableModalDialog("Error", "Could not bring up leaderboard.\nPlease try again soon.");
				}
			}
			else
			{
				Debug.LogError("LeaderboardFound with empty found leaderboard name");
				GUIDialogs.Singleton.ShowProgressDialog = false;
				GUIDialogs.Singleton.EnableModalDialog("Error", "Could not bring up leaderboard.\nPlease try again soon.");
			}
		}
		
		// Iterates backwards because matching reports are removed from the list during the loop.
		for(int i = scoresToReport.Count - 1; i >= 0; i--)
		{
			ScoreReport report = scoresToReport[i];
			if(report.leaderboardName == foundLeaderboardName)
			{
				SteamworksManager.SetLeaderboardScore(report.leaderboardName, report.score);
				scoresToReport.Remove(report);
			}
		}
	}
	
	private void LeaderboardEntriesDownloaded(LeaderboardScoresDownloaded value, bool ioFailure)
	{
		GUIDialogs.Singleton.ShowProgressDialog = false;
		
		if(ioFailure)
		{
			GUIDialogs.Singleton.EnableModalDialog("Error", "Could not bring up leaderboard.\nPlease try again soon.");
			return;
		}
		
		if(SteamLeaderboardDisplay.instance == null)
		{
			Instantiate(LevelSelect.Singleton.steamLeaderboardDisplayPrefab);
		}
		
		// The array holds two strings per entry, the persona name followed by the score. For
		// example, 11 downloaded entries give 22 strings.
		string[] scoreStrings = new string[value.EntryCount*2];
		int counter = 0;
		
		for(int i = 0; i != value.EntryCount; ++i)
		{
			LeaderboardEntry leaderboardEntry;
			int[] details = new int[1];
			
			Steamworks.SteamInterface.Stats.GetDownloadedLeaderboardEntry(value.Entries, i, out leaderboardEntry, details);
			scoreStrings[counter] = Steamworks.SteamInterface.Friends.GetFriendPersonaName(leaderboardEntry.User);
			scoreStrings[counter + 1] = leaderboardEntry.Score.ToString();
			counter += 2;
		}
		
		if( !SteamLeaderboardDisplay.instance.visible )
		{
			StartCoroutine(SteamLeaderboardDisplay.instance.Show());			
		}
		
		SteamLeaderboardDisplay.instance.DisplayScores(startRange, endRange, scoreStrings);
	}
	
	public void ShowLeaderboard(string leaderboardName)
	{
		if(leaderboardName != string.Empty)
		{
			leaderboardToShow = leaderboardName;
			startRange = 0;
			endRange = 10;
			
			GUIDialogs.Singleton.EnableProgressDialog("Loading...");
			SteamworksManager.DownloadLeaderboardEntries(leaderboardName, startRange, endRange + 1);
			waitingToShowLeaderboard = true;
			cancelTimerActive = false;
			StartCoroutine(CancelTimer(leaderboardName));
		}
		else
		{
			Debug.LogError("Show Leaderboard called with empty leaderboard name");
		}
	}
	
	/// <summary>
	/// Polls once per frame. If more than 4 seconds pass while cancelTimerActive is still true, it
	/// treats the board as not found and swaps the progress dialog for an error. In every case it
	/// then clears waitingToShowLeaderboard and ends.
	/// </summary>
	public IEnumerator CancelTimer(string leaderboardName)
	{
		float startTime = Time.time;
		cancelTimerActive = true;
		
		while(true)
		{
			if(Time.time - startTime > 4.0f)
			{
				if(cancelTimerActive)
				{
					cancelTimerActive = false;
					
					Debug.Log("Leaderboard " + leaderboardName + " was not found succesfully.");
					
					if( GUIDialogs.Singleton.ShowProgressDialog && leaderboardToShow != string.Empty && waitingToShowLeaderboard )
					{
						GUIDialogs.Singleton.ShowProgressDialog = false;
						GUIDialogs.Singleton.EnableModalDialog("Error", "Could not bring up leaderboard.\nPlease try again soon.");
					}
				}
				waitingToShowLeaderboard = false;
				yield break;
			}
			yield return null;
		}
	}
	
	public void ShowNext10Scores()
	{
		// Moves the page forward by 10. From 0/10 this becomes 10/20, and the request passes 10
		// and 21 because endRange + 1 is sent.
		startRange += 10;
		endRange += 10;
		
		GUIDialogs.Singleton.EnableProgressDialog("Working...");
		SteamworksManager.DownloadLeaderboardEntries(leaderboardToShow, startRange, endRange + 1);
	}
	
	public void ShowPrevious10Scores()
	{
		// Guards the lower bound so the range never goes below 0; from 10/20 a call returns to
		// 0/10.
		if(startRange <= 0)
		{
			Debug.LogError("Start range is already zero or lower, can't show previous scores!");
			return;
		}
		
		startRange -= 10;
		endRange -= 10;
		
		GUIDialogs.Singleton.EnableProgressDialog("Working...");
		SteamworksManager.DownloadLeaderboardEntries(leaderboardToShow, startRange, endRange + 1);
	}
	
	public void CloseLeaderboardDisplay()
	{
		StartCoroutine(SteamLeaderboardDisplay.instance.Hide());
	}
	
	public void ShowAchievements()
	{
		if(Steamworks.SteamInterface != null)
		{
			Steamworks.SteamInterface.Friends.ActivateGameOverlayToWebPage(GetAchievementsURL());
		}
	}
	
	/// <summary>
	/// Posts the score straight away instead of queuing it in scoresToReport.
	/// </summary>
	public void ReportScore(int score, string leaderboardName)
	{
		if(leaderboardName != string.Empty)
		{
			SteamworksManager.SetLeaderboardScore(leaderboardName, score);
		}
		else
		{
			Debug.LogError("Report Score called with empty leaderboard name");
		}
	}
	
	private string GetAchievementsURL()
	{
		if(Steamworks.SteamInterface != null)
		{
			// Fills the URL template with the user's 64-bit Steam ID and the community name.
			return string.Format(achievementURLBase, Steamworks.SteamInterface.User.GetSteamID().AsUInt64, communityGameName);
		}
		return string.Empty;
	}
}
