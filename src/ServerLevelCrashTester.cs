/*
 * Runs an endless automated loop that plays random levels from the newest-levels tab. Update
 * starts the loop on the T key or a touch with more than three fingers. PlayServerLevel picks and
 * loads a level; OnLevelWasLoaded reacts to the GameLevel scene by starting DelayedAutoWin, which
 * ends the game and calls PlayServerLevel again. The testRunning flag stops Update from starting a
 * second loop, and DontDestroyOnLoad in Awake keeps the object and its counters alive across scene
 * loads.
 */
using UnityEngine;
using System.Collections;

public class ServerLevelCrashTester : MonoBehaviour {

	
	/// <summary>
	/// Counts down once per chosen level; starting at 0 makes the first pass clear the saved
	/// levels.
	/// </summary>
	private int numLevelsToLoadUntilClearSavedLevels = 0;

	private int numTimesRun = 0;

	private bool testRunning = false;

	void Awake(){
		DontDestroyOnLoad(this.gameObject);
	}

	void OnLevelWasLoaded(int levelNum){
		if(!testRunning) 
		{
			return;
		}
		if(Application.loadedLevelName == "GameLevel") {
			StartCoroutine(DelayedAutoWin());
		}
	}
	

	private IEnumerator DelayedAutoWin()
	{
		numTimesRun++;

		Debug.Log("NUM TIMES RUN: " + numTimesRun);

		Debug.Log("Delayed Auto Win START");

		yield return new WaitForSeconds(0.2f);

		// Fast forward to win
		TimeScaler.ChangeTimeScale(3.0f);
		// WaitForSeconds uses scaled time, so the real length of this wait depends on the time
		// scale set just before it.
		yield return new WaitForSeconds(3.2f);
		TimeScaler.ChangeTimeScale(1.0f);

		Debug.Log("End Game");
		GameController.singleton.EndGame();
		
		yield return new WaitForSeconds(1.5f);

		TimeScaler.ChangeTimeScale(3.0f);
		yield return new WaitForSeconds(9.2f);

		StartCoroutine(PlayServerLevel());
	}

	private IEnumerator PlayServerLevel() {
		Debug.Log("Go to newest levels tab");
		yield return StartCoroutine(LevelSelect.Singleton.ShowNewestLevels(true));

		// Wait for tab fully transitions
		yield return new WaitForSeconds(2.5f);
		
		// Random.Range with ints excludes its upper bound, so a non-empty bucket 0 always gives a
		// valid index.
		Debug.Log("Selecting level out of " + LevelSelect.Singleton.currentBuckets[0].levelObjects.Count + " available levels.");

		// Select a random level
		int randomLevelIdx = Random.Range(0, LevelSelect.Singleton.currentBuckets[0].levelObjects.Count);
		LevelSelect.Singleton.ChangeLevel(0, randomLevelIdx);

		Debug.Log("Selected level at idx " + randomLevelIdx + " - name: " + LevelSelect.Singleton.SelectedLevelObject.Name + " - id: " + LevelSelect.Singleton.SelectedLevelObject.Id);
		
		// Determine if we need to clear our saved levels
		numLevelsToLoadUntilClearSavedLevels--;
		if(numLevelsToLoadUntilClearSavedLevels < 0)
		{
			// The int overload excludes 15, so the next clear comes after 8 to 14 more levels.
			numLevelsToLoadUntilClearSavedLevels = Random.Range(8, 15);

			Debug.Log("Resetting number of levels until we reset saved levels to: " + numLevelsToLoadUntilClearSavedLevels);

			// Empty saved cache
			for(int i = PrimaryController.Singleton.prevPlayedLevelList.Count - 1; i > -1; i--)
			{
				// Walking from the end keeps the remaining indices valid while RemoveAt shrinks
				// the list.
				PrimaryController.Singleton.DeleteLocalLevel(PrimaryController.Singleton.prevPlayedLevelList[i]);
				PrimaryController.Singleton.prevPlayedLevelList.RemoveAt(i);
			}

			Debug.Log("Reset saved levels");
		}

		Debug.Log("Loading level...");

		LevelSelect.Singleton.LoadLevel("GameLevel");
	}

	void Update () {
		if(testRunning)
		{
			return;
		}

		if(Input.GetKeyDown(KeyCode.T))
		{
			testRunning = true;
			StartCoroutine(PlayServerLevel());
		}
		else if(Input.touchCount > 3)
		{
			testRunning = true;
			StartCoroutine(PlayServerLevel());
		}
	}
}
