using UnityEngine;

// The level-select panel with the player's best run on the selected level (time and babies brought
// home), "not played yet", the full-version notice, and for community levels the player's rating
// with the rate buttons ("rate1".."rate5") and a first-time hint.
public class LevelSelect_BestRunRegion : MonoBehaviour
{
	public TextMesh titleText;
	public TextMesh infoText;
	// Holds the rate buttons, ratingStarRenderers and firstTimeRatingText.
	public GameObject ratingParent;
	public Renderer[] ratingStarRenderers;
	public Material starOnMaterial, starOffMaterial;
	public Renderer firstTimeRatingText;
	
	public void Hide()
	{
		titleText.renderer.enabled = false;
		infoText.renderer.enabled = false;
		ratingParent.SetActiveRecursively(false);
	}
	
	public void ShowOnlyInFullVersion()
	{
		Show("Full Version", "Get the full version\nto play this level!");
	}
	
	public void ShowLevelNotYetPlayed()
	{
		Show("Best Run", "Not played yet");
	}
	
	// bestTime in hundredths of a second.
	public void ShowBestRunData(int bestTime, int bestAliveCargo)
	{
		Show("Best Run", "Time: " + FormatTime(bestTime) + "\n" + CargoName + ": " + bestAliveCargo);
	}
	
	// Shows the stars of the player's own rating (none before rating); the hint shows until the
	// player has rated a level once.
	public void ShowLevelRating(LevelObject level)
	{
		ratingParent.SetActiveRecursively(true);
		for (int i = 0; i < ratingStarRenderers.Length; i++)
		{
			ratingStarRenderers[i].sharedMaterial = (i < level.PlayerRating) ? starOnMaterial : starOffMaterial;
		}
		firstTimeRatingText.enabled = PlayerPrefs.GetInt("hasSeenRatingArea", 0) == 0;
	}
	
	void Show(string title, string info)
	{
		titleText.text = title;
		infoText.text = info;
		titleText.renderer.enabled = true;
		infoText.renderer.enabled = true;
		ratingParent.SetActiveRecursively(false);
	}
	
	public static string CargoName
	{
		get { return Options.SnuggleEnabled ? "Fuzzies" : "Babies"; }
	}
	
	// Hundredths of a second as mm:ss:hh, the way the level timer shows it.
	public static string FormatTime(int hundredths)
	{
		int minutes = hundredths / 6000;
		int seconds = (hundredths / 100) % 60;
		return minutes.ToString("00") + ":" + seconds.ToString("00") + ":" + (hundredths % 100).ToString("00");
	}
}
