/*
 * Resets all saved progress. It blanks the per-level score strings and clears ratings and stored
 * copies of saved and player-made levels. It then empties the first bucket of each of those lists,
 * writes default values back to the general prefs and clears achievements.
 */
using UnityEngine;

public class ClearAllPrefs : MonoBehaviour {

	public static void ClearPrefs () {
		foreach (Bucket b in LevelSelect.gameBuckets){
			if (b.levelObjects == null){
				continue;
			}
			for (int i = 0; i < b.levelObjects.Count; i++){
				// An empty string is the value that LevelScore's string constructor reads as a
				// reset score.
				PlayerPrefs.SetString("_level" + b.levelObjects[i].Name, string.Empty);
			}
		}
		// now saved buckets and levels
		
		LevelSelect.Singleton.PopulateSavedLevels();
		// The saved and player-made buckets are filled first so the loops below see every stored
		// level.
		LevelSelect.Singleton.PopulateMyLevels();
		foreach (Bucket b in LevelSelect.savedBuckets){
			if (b.levelObjects == null){
				continue;
			}
			for (int i = 0; i < b.levelObjects.Count; i++){
				PlayerPrefs.SetString("_level" + b.levelObjects[i].Name, string.Empty);
				b.levelObjects[i].PlayerRating = -1;
				LocalStorage.Singleton.DeleteLevelFromLocalStorage(b.levelObjects[i].Id);
			}
		}
		
		foreach (Bucket b in LevelSelect.myBuckets){
			if (b.levelObjects == null){
				continue;
			}
			for (int i = 0; i < b.levelObjects.Count; i++){
				LocalStorage.Singleton.DeleteLevelFromLocalStorage(b.levelObjects[i].Id);
			}
		}
		
		// This assumes each list holds at least one bucket; only the first bucket of each is
		// emptied, after its levels were deleted from local storage.
		LevelSelect.myBuckets[0].levelObjects.Clear();
		LevelSelect.savedBuckets[0].levelObjects.Clear();
		
		LevelSelect.Singleton.RefreshSetBuckets();      
		
		// Prefs are written back to defaults rather than deleted, e.g. snuggle becomes 1 only on
		// iOS.
		PlayerPrefs.SetInt("playerPoints", 0);
		PlayerPrefs.SetInt("LastEditedLevel", 0);
		PlayerPrefs.SetString("LastPlayedGameLevel", string.Empty);
		PlayerPrefs.SetInt("music", 1);
		PlayerPrefs.SetInt("snuggle", Platforms.IsiOS ? 1 : 0);
		PlayerPrefs.SetInt("gameCenter", 1);
		PlayerPrefs.SetInt("tutorialCompleted", 0);
		PlayerPrefs.SetInt("numTimesEnteredLevelEditorScene", 0);
		PlayerPrefs.SetInt("numTimesEnteredLevelEditorMenuLS", 0);
		PlayerPrefs.SetString("customLevelID", string.Empty);
		PlayerPrefs.SetInt("jumpToLevelSelect", 0);
		PlayerPrefs.SetInt("safariWarning", 0);
		PlayerPrefs.SetInt("numTimesUntilShowRating", 20);
		PlayerPrefs.SetInt("firstLoadHappened", 0);
		PlayerPrefs.SetInt("v15firstLoadHappened", 0);
		PlayerPrefs.SetInt("numTimesLaunched", 0);
		PlayerPrefs.SetInt("levelSelectTutorialShown", 0);
		PlayerPrefs.SetInt("levelPortalTutorialShown", 0);
		PlayerPrefs.SetString("gcAchievementDelayID", string.Empty);
		PlayerPrefs.SetString("gcAchievementDelayVal", string.Empty);
		PlayerPrefs.SetInt("previousPrefsCleared", 0);
		PlayerPrefs.SetInt("hasSeenRatingArea", 0);
		PlayerPrefs.SetInt("everyplayActive", 0);
		Achievement.ClearAllAchievements();
	}
}
