/*
 * The user-level controller: the player's own levels (My Levels) and the community levels of the
 * level portal on the game's server. It keeps the lists that the level select shows:
 * completeUserLevelList (own levels), prevPlayedLevelList (community levels played before, the
 * Saved tab) and currLevelList (the last newest, top-rated or search answer; newest and top rated
 * come 10 at a time). The first two are kept by LocalStorage and are edited in place, because
 * LevelSelect's buckets hold the same list objects. It talks to the server through WWW in
 * coroutines and answers LevelSelect (SearchComplete/SearchFailed, LevelLoadSuccess/LevelLoadError)
 * and GUIDialogs (progress, username and submit dialogs). On the portal the player is a user id
 * made on first use and a user name claimed before the first submission (PlayerPrefs
 * "levelLobbyUserID", "levelLobbyUsername").
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

public class PrimaryController : MonoBehaviour
{
	const string serverUrl = "http://levels.example/portal/";
	const int pageSize = 10;
	const string networkErrorText = "Unable to connect to the Level Portal. This feature requires a network connection.";
	
	public LevelObject selectedLevel;
	public List<LevelObject> completeUserLevelList = new List<LevelObject>();
	public List<LevelObject> prevPlayedLevelList = new List<LevelObject>();
	public List<LevelObject> currLevelList = new List<LevelObject>();
	
	bool submitAfterUsername = false;
	
	private static PrimaryController singleton;
	public static PrimaryController Singleton
	{
		get
		{
			if (singleton == null)
			{
				singleton = FindObjectOfType(typeof(PrimaryController)) as PrimaryController;
				if (singleton == null)
				{
					singleton = new GameObject("PrimaryController").AddComponent<PrimaryController>();
				}
			}
			return singleton;
		}
	}
	
	void Awake()
	{
		if (singleton == null)
		{
			singleton = this;
		}
		else if (singleton != this)
		{
			Destroy(gameObject);
			return;
		}
		DontDestroyOnLoad(gameObject);
		
		completeUserLevelList.AddRange(LocalStorage.Singleton.LoadLevels(LocalStorage.myLevelsFile));
		prevPlayedLevelList.AddRange(LocalStorage.Singleton.LoadLevels(LocalStorage.savedLevelsFile));
	}
	
	string UserID
	{
		get
		{
			string id = PlayerPrefs.GetString("levelLobbyUserID", string.Empty);
			if (id == string.Empty)
			{
				id = System.Guid.NewGuid().ToString("N");
				PlayerPrefs.SetString("levelLobbyUserID", id);
			}
			return id;
		}
	}
	
	string Username
	{
		get { return PlayerPrefs.GetString("levelLobbyUsername", string.Empty); }
	}
	
	// ---- My Levels ----
	
	// A new own level from a template ("DesertSource", ...), named "Level(N)", added at the end.
	public void CreateNewLevel(string sourceLevelName)
	{
		LevelObject level = LevelLoader.LoadLevelFromResources(sourceLevelName);
		int number = completeUserLevelList.Count + 1;
		while (UserLevelsContainName("Level(" + number + ")"))
		{
			number++;
		}
		level.Name = "Level(" + number + ")";
		level.Id = NewLocalId();
		level.UserID = UserID;
		level.Status = LevelObject.StatusType.Unsubmitted;
		level.WriteData();
		
		completeUserLevelList.Add(level);
		SaveMyLevels();
	}
	
	// Unsubmitted own levels get ids "custom<N>" (PlayerPrefs "customLevelID" holds the last N).
	string NewLocalId()
	{
		int last;
		int.TryParse(PlayerPrefs.GetString("customLevelID", string.Empty), out last);
		string id;
		do
		{
			last++;
			id = "custom" + last;
		}
		while (completeUserLevelList.Exists(level => level.Id == id));
		PlayerPrefs.SetString("customLevelID", last.ToString());
		return id;
	}
	
	// Removes an own level from My Levels, or the stored copy of a saved level.
	public void DeleteLocalLevel(LevelObject level)
	{
		if (completeUserLevelList.Remove(level))
		{
			SaveMyLevels();
		}
		else
		{
			LocalStorage.Singleton.DeleteLevel(LocalStorage.savedLevelsFile, level.Id);
		}
	}
	
	public bool UserLevelsContainName(string levelName)
	{
		foreach (LevelObject level in completeUserLevelList)
		{
			if (level.Name.Equals(levelName, System.StringComparison.InvariantCultureIgnoreCase))
			{
				return true;
			}
		}
		return false;
	}
	
	// The level settings dialog's fields, then the editor's XML of the selected level.
	public string EditName
	{
		set
		{
			if (selectedLevel.Name != value)
			{
				selectedLevel.Name = value;
				LevelSelect.Singleton.RefreshMyLevelsIfNecessary();
			}
		}
	}
	
	public string EditShortDescription { set { selectedLevel.ShortDescription = value; } }
	public string EditMedalBronzeTime { set { selectedLevel.BronzeTime = int.Parse(value); } }
	public string EditMedalSilverTime { set { selectedLevel.SilverTime = int.Parse(value); } }
	public string EditMedalGoldTime { set { selectedLevel.GoldTime = int.Parse(value); } }
	public string EditMedalSmugglersRunTime { set { selectedLevel.SmugglerTime = int.Parse(value); } }
	
	// A change to a submitted level makes it "submitted with local changes" until it is submitted again.
	public string EditData
	{
		set
		{
			selectedLevel.Data = value;
			if (selectedLevel.Status == LevelObject.StatusType.Submitted)
			{
				selectedLevel.Status = LevelObject.StatusType.SubmittedWithLocalChanges;
				LevelSelect.Singleton.RefreshMyLevelsIfNecessary();
			}
			SaveMyLevels();
		}
	}
	
	void SaveMyLevels()
	{
		LocalStorage.Singleton.SaveLevels(LocalStorage.myLevelsFile, completeUserLevelList);
	}
	
	// ---- Level portal lists ----
	
	// totalCount 0 asks for the first page; otherwise the next page after totalCount levels is appended.
	public void LoadNewestList(int totalCount = 0)
	{
		StartCoroutine(LoadList("list?order=newest&start=" + totalCount + "&count=" + pageSize + "&userid=" + UserID, totalCount > 0));
	}
	
	public void LoadTopRatedList(int totalCount = 0)
	{
		StartCoroutine(LoadList("list?order=toprated&start=" + totalCount + "&count=" + pageSize + "&userid=" + UserID, totalCount > 0));
	}
	
	public void SearchForList(string searchString)
	{
		StartCoroutine(LoadList("search?q=" + WWW.EscapeURL(searchString) + "&userid=" + UserID, false));
	}
	
	IEnumerator LoadList(string request, bool append)
	{
		WWW www = new WWW(serverUrl + request);
		yield return www;
		
		List<LevelObject> levels = string.IsNullOrEmpty(www.error) ? ReadLevelHeaders(www.text) : null;
		if (levels == null)
		{
			LevelSelect.Singleton.SearchFailed();
			yield break;
		}
		
		if (!append)
		{
			currLevelList.Clear();
		}
		currLevelList.AddRange(levels);
		LevelSelect.Singleton.SearchComplete(append, levels.Count);
	}
	
	// The server lists levels as <level> elements with the root attributes and medal thresholds of
	// the level XML plus id, userid, username and myrating; the pieces come with LoadLevelData.
	List<LevelObject> ReadLevelHeaders(string text)
	{
		try
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(text);
			List<LevelObject> levels = new List<LevelObject>();
			foreach (XmlElement e in doc.DocumentElement.SelectNodes("level"))
			{
				LevelObject level = new LevelObject(e.OuterXml);
				level.Data = string.Empty;
				level.Id = e.GetAttribute("id");
				level.UserID = e.GetAttribute("userid");
				level.Username = e.GetAttribute("username");
				level.Status = LevelObject.StatusType.Submitted;
				level.PlayerRating = int.Parse(e.GetAttribute("myrating"));
				levels.Add(level);
			}
			return levels;
		}
		catch (System.Exception e)
		{
			Debug.LogWarning("Unreadable level list from the Level Portal: " + e.Message);
			return null;
		}
	}
	
	// ---- Playing, rating and submitting ----
	
	// Downloads the level's XML. A community level is then kept in the saved levels (replacing an
	// older copy), so that it shows under "SavedLevels" after it has been played.
	public void LoadLevelData(LevelObject level)
	{
		StartCoroutine(DownloadLevel(level));
	}
	
	IEnumerator DownloadLevel(LevelObject level)
	{
		WWW www = new WWW(serverUrl + "level?id=" + WWW.EscapeURL(level.Id));
		yield return www;
		
		if (!string.IsNullOrEmpty(www.error) || !ReadLevelData(level, www.text))
		{
			LevelSelect.Singleton.LevelLoadError("The level could not be downloaded from the Level Portal. This feature requires a network connection.");
			yield break;
		}
		
		if (MakeBucketFromServerLevels.singleton != null)
		{
			MakeBucketFromServerLevels.singleton.AddLevelData(www.text);
			yield break;
		}
		
		if (completeUserLevelList.Contains(level))
		{
			SaveMyLevels();
		}
		else
		{
			int index = prevPlayedLevelList.FindIndex(saved => saved.Id == level.Id);
			if (index >= 0)
			{
				prevPlayedLevelList[index] = level;
			}
			else
			{
				prevPlayedLevelList.Add(level);
			}
			LocalStorage.Singleton.SaveLevels(LocalStorage.savedLevelsFile, prevPlayedLevelList);
		}
		LevelSelect.Singleton.LevelLoadSuccess(level);
	}
	
	bool ReadLevelData(LevelObject level, string data)
	{
		try
		{
			level.ReadData(data);
			return true;
		}
		catch (XmlException e)
		{
			Debug.LogWarning("Unreadable level from the Level Portal: " + e.Message);
			return false;
		}
	}
	
	// Shows the player's stars at once and sends the rating; the server keeps one rating per player.
	public void RateLevel(LevelObject level, int rating)
	{
		level.PlayerRating = rating;
		if (prevPlayedLevelList.Contains(level))
		{
			LocalStorage.Singleton.SaveLevels(LocalStorage.savedLevelsFile, prevPlayedLevelList);
		}
		if (LevelSelect.Singleton.IsSearchBuckets)
		{
			LevelSelect.Singleton.bestRunRegion.ShowLevelRating(level);
		}
		StartCoroutine(SendRating(level.Id, rating));
	}
	
	IEnumerator SendRating(string id, int rating)
	{
		WWWForm form = new WWWForm();
		form.AddField("id", id);
		form.AddField("userid", UserID);
		form.AddField("rating", rating);
		WWW www = new WWW(serverUrl + "rate", form);
		yield return www;
		
		string refusal = Refusal(www);
		if (refusal != null)
		{
			GUIDialogs.Singleton.EnableModalDialog("Error", refusal);
		}
	}
	
	// Uploads the selected own level (settings already saved by the dialog). The first time, the
	// player chooses a user name first and the submission goes on once the name is claimed.
	public void SubmitLevel()
	{
		if (Username == string.Empty)
		{
			submitAfterUsername = true;
			GUIDialogs.Singleton.EnableUsernameSelectionDialog();
			return;
		}
		StartCoroutine(Submit(selectedLevel));
	}
	
	IEnumerator Submit(LevelObject level)
	{
		GUIDialogs.Singleton.EnableProgressDialog("Submitting...");
		WWWForm form = new WWWForm();
		form.AddField("userid", UserID);
		form.AddField("username", Username);
		form.AddField("id", level.Status == LevelObject.StatusType.Unsubmitted ? string.Empty : level.Id);
		form.AddField("data", level.Data);
		WWW www = new WWW(serverUrl + "submit", form);
		yield return www;
		
		GUIDialogs.Singleton.ShowProgressDialog = false;
		string refusal = Refusal(www);
		if (refusal != null)
		{
			GUIDialogs.Singleton.EnableModalDialog("Error", refusal);
			yield break;
		}
		
		level.Id = www.text.Substring(3).Trim();
		level.Username = Username;
		level.Status = LevelObject.StatusType.Submitted;
		SaveMyLevels();
		
		GUIDialogs.Singleton.ShowSubmitDialog = false;
		GUIDialogs.Singleton.EnableModalDialog("Level Submitted", level.Name + " is now in the Level Portal for everyone to play!");
		if (Achievement.singleton != null)
		{
			Achievement.singleton.EarnAchievement(AchievementTypes.submitLevelAchievement, 1);
		}
		ResearchManager.Instance.LevelSubmitted();
		LevelSelect.Singleton.RefreshMyLevelsIfNecessary();
	}
	
	public void TryChooseUsername(string username)
	{
		StartCoroutine(ChooseUsername(username));
	}
	
	IEnumerator ChooseUsername(string username)
	{
		GUIDialogs.Singleton.EnableProgressDialog("Working...");
		WWWForm form = new WWWForm();
		form.AddField("userid", UserID);
		form.AddField("username", username);
		WWW www = new WWW(serverUrl + "username", form);
		yield return www;
		
		GUIDialogs.Singleton.ShowProgressDialog = false;
		if (string.IsNullOrEmpty(www.error) && www.text == "TAKEN")
		{
			GUIDialogs.Singleton.EnableModalDialog("Attention", "The username " + username + " is already taken. Please choose another one.");
			yield break;
		}
		string refusal = Refusal(www);
		if (refusal != null)
		{
			GUIDialogs.Singleton.EnableModalDialog("Error", refusal);
			yield break;
		}
		
		PlayerPrefs.SetString("levelLobbyUsername", username);
		GUIDialogs.Singleton.ShowUsernameSelectionDialog = false;
		if (submitAfterUsername)
		{
			submitAfterUsername = false;
			SubmitLevel();
		}
	}
	
	public void UsernameSelectionDialogCanceled()
	{
		submitAfterUsername = false;
	}
	
	// null when the server said "OK ..."; otherwise what to tell the player.
	string Refusal(WWW www)
	{
		if (!string.IsNullOrEmpty(www.error))
		{
			return networkErrorText;
		}
		if (www.text.StartsWith("OK"))
		{
			return null;
		}
		return www.text.StartsWith("ERROR ") ? www.text.Substring(6) : www.text;
	}
}
