using UnityEngine;
using System.Collections.Generic;

// Leaderboards and achievements where the platform has no overlay of its own (BlackBerry 10): scores
// go to the level's leaderboard through SteamworksManager, and the achievements the player has
// earned (stored in PlayerPrefs by Achievement) are listed ten to a page in the achievement mode of
// SteamLeaderboardDisplay. The achievement pages are also paged this way on Steam.
public class BB10Leaderboards : MonoBehaviour
{
	const int achievementsPerPage = 10;
	
	// Title and description of each AchievementTypes member, in the enum's order.
	static readonly string[] achievementTexts =
	{
		"Fuzzy Catcher", "Catch a fuzzy.",
		"10 Fuzzy Catches", "Catch 10 fuzzies.",
		"50 Fuzzy Catches", "Catch 50 fuzzies.",
		"200 Fuzzy Catches", "Catch 200 fuzzies.",
		"Truck Flip", "Flip the truck all the way over.",
		"Wheelie", "Drive a long way on the back wheels.",
		"Horrible Driver", "Lose 8 fuzzies in quick succession.",
		"High Flier", "Fly high with the truck.",
		"Fuzzy Run", "Finish a level with 12 or more fuzzies.",
		"50 Medals", "Earn 50 medals.",
		"100 Medals", "Earn 100 medals.",
		"All Medals", "Earn every medal.",
		"Level Creator", "Create a level in the level editor.",
		"Level Submitter", "Submit a level to the level portal."
	};
	
	int achievementOffset = 0;
	
	private static BB10Leaderboards singleton;
	public static BB10Leaderboards Singleton
	{
		get
		{
			if (singleton == null)
			{
				singleton = FindObjectOfType(typeof(BB10Leaderboards)) as BB10Leaderboards;
				if (singleton == null)
				{
					singleton = new GameObject("BB10Leaderboards").AddComponent<BB10Leaderboards>();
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
			DontDestroyOnLoad(gameObject);
		}
		else if (singleton != this)
		{
			Destroy(gameObject);
		}
	}
	
	public void ReportScore(int score, string leaderboardName)
	{
		if (leaderboardName != string.Empty)
		{
			SteamworksManager.SetLeaderboardScore(leaderboardName, score);
		}
		else
		{
			Debug.LogError("Report Score called with empty leaderboard name");
		}
	}
	
	public void ShowAchievements()
	{
		achievementOffset = 0;
		ShowAchievementPage();
	}
	
	public void ShowNextAchievements()
	{
		if (achievementOffset + achievementsPerPage < EarnedAchievements().Count)
		{
			achievementOffset += achievementsPerPage;
		}
		ShowAchievementPage();
	}
	
	public void ShowPreviousAchievements()
	{
		achievementOffset = Mathf.Max(0, achievementOffset - achievementsPerPage);
		ShowAchievementPage();
	}
	
	void ShowAchievementPage()
	{
		List<int> earned = EarnedAchievements();
		string[] names = new string[earned.Count];
		string[] descriptions = new string[earned.Count];
		bool[] complete = new bool[earned.Count];
		for (int i = 0; i < earned.Count; i++)
		{
			names[i] = SnuggleWords(achievementTexts[earned[i] * 2]);
			descriptions[i] = SnuggleWords(achievementTexts[earned[i] * 2 + 1]);
			complete[i] = true;
		}
		
		if (SteamLeaderboardDisplay.achievementInstance == null)
		{
			Instantiate(LevelSelect.Singleton.achievementBoardDisplayPrefab);
		}
		SteamLeaderboardDisplay display = SteamLeaderboardDisplay.achievementInstance;
		if (!display.visible)
		{
			StartCoroutine(display.Show());
		}
		display.DisplayAchievements(achievementOffset, names, descriptions, complete, new Texture[earned.Count]);
	}
	
	// The AchievementTypes members the player has earned, the same test MainMenu uses to push them to Steam.
	static List<int> EarnedAchievements()
	{
		List<int> earned = new List<int>();
		string[] achievementNames = System.Enum.GetNames(typeof(AchievementTypes));
		for (int i = 0; i < achievementNames.Length; i++)
		{
			if (PlayerPrefs.GetInt(achievementNames[i]) > 0)
			{
				earned.Add(i);
			}
		}
		return earned;
	}
	
	static string SnuggleWords(string text)
	{
		return Options.SnuggleEnabled ? text : text.Replace("Fuzzy", "Baby").Replace("fuzzies", "babies").Replace("fuzzy", "baby");
	}
}
