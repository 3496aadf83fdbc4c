/*
 * A development routine that drives the level-select screen to search for each name in levelNames
 * in turn, asks for that level's data, and keeps whatever text arrives through AddLevelData. Once
 * every name has had its turn, it writes each collected text to an XML file under Resources and
 * writes one bucket file listing all the names. levelsData and levelsLoaded are shared between the
 * Start coroutine and AddLevelData. The only thing linking a response to its level is timing:
 * AddLevelData writes to the slot for the current index, and that index only moves on after a
 * fixed wait.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class MakeBucketFromServerLevels : MonoBehaviour
{
	/// <summary>
	/// Array order sets each level's index in levelsData. Each name is used as the search term, and
	/// (with each character that a file name cannot hold turned into '_') as the output file name
	/// and as the bucket entry.
	/// </summary>
	private string[] levelNames = new string[]{"Bottomless pit", "Levelarch", "Bombs!", "The mountain", "Luoip", "Aieeeeeeeee", "Loop-the-Loop", "Omer1", "Hard Now", "asdasd", "HA HA", "collapes of boxes", "The pic", "hell", "Modded", "Beware", "Good luck", "Tres dur", "felix", "Hhhhhhh", "RunMe", "Air Time Ending", "Angry Tunnel", "Becareful", "Hizli", "Bad Trip", "Long moose jump", "Taco Run", "lole1", "Two Ways", "Bomber mine", "panastacio", "Mashead1", "Ache", "Mashead2", "Moutain climb", "Ridiculous", "\"Level(1)\"", "Highest mountain", "Desert Master", "Watch out!", "Shred", "Level FAVS", "Iop", "Almost there", "Desert of death !", "Deep", "kings", "Miner's Refrain", "Controlled Chaos", "Crossing-over", "Fly high", "Toxic ManKinds", "Rui", "Do you hate log?", "Mine Terror", "Death mountain", "Feel Among", "High in the sky", "Danger from above", "Rocekt", "DangerFromAbove2", "Rolling", "kikrio", "Hilllevel,',,....", "Awsome", "Goooooooooooood", "Fuzzies", "Rock Tunnel", "Bumpy Way", "Deadly descent", "Crazy name", "baby&rocket", "TNT attack", "Droppy Drop", "Beam Success", "My Level", "Estamas test", "Jiggedy jag", "Servic Destruct", "Crazy level", "Clook, no!", "Masterpiece", "Extreme trip", "Speed", "The Flip", "TNT fun", "Bang", "Crazy Spin - C", "^Princip^LEVEL", "Crabland"};
	private string[] levelsData;
	/// <summary>
	/// Index of the level currently being requested, and the slot AddLevelData writes to. It also
	/// counts how many levels have finished, which ends the loop.
	/// </summary>
	private int levelsLoaded = 0;
	
	public static MakeBucketFromServerLevels singleton;
	
	private void Awake() {
		// Set in Awake so the static reference exists before Start's loop begins requesting
		// levels.
		singleton = this;
	}
	
	private IEnumerator Start() {
		yield return null;
		yield return null;
		
		// Sized from levelNames so each name and its data share an index.
		levelsData = new string[levelNames.Length];
		
		GUIController.sharedInstance.GoToScreen("levelselect");
		
		yield return null;
		
		StartCoroutine(LevelSelect.Singleton.ShowSearchLevels(false));
		
		yield return null;
		
		LevelSelect.Singleton.DoSearch(string.Empty);
		
		yield return null;
		
		GUIDialogs.Singleton.ShowSearchDialog = false;
		
		// A fixed pause before the first selection; nothing here checks that the search has
		// finished.
		yield return new WaitForSeconds(8f);
		
		// Each pass selects a level, requests its data and then waits 4 seconds before
		// incrementing. Data that arrives during that wait is stored under this level's index.
		while(levelsLoaded < levelNames.Length) {
			Debug.Log("selecting " + levelNames[levelsLoaded]);
			LevelSelect.Singleton.FindAndChangeToLevel(levelNames[levelsLoaded]);
			PrimaryController.Singleton.LoadLevelData( PrimaryController.Singleton.selectedLevel );
			yield return new WaitForSeconds(4f);
			levelsLoaded++;
		}
		
		int i;
		// A slot that never received data is still null, and StreamWriter.Write with a null string
		// writes nothing, so that level's file comes out empty.
		for(i = 0; i < levelsData.Length; i++) {
			// CreateText overwrites any existing file with the same name.
			levelNames[i] = string.Join("_", levelNames[i].Split(Path.GetInvalidFileNameChars()));
			FileInfo file = new FileInfo(Application.dataPath + "/Resources/Level XMLs/" + levelNames[i] + ".xml");
			StreamWriter writer = file.CreateText();
			
			writer.Write(levelsData[i]);
			writer.Close();
		}
		
		FileInfo bucketFile = new FileInfo(Application.dataPath + "/Resources/BucketsServer.xml");
		StreamWriter bucketWriter = bucketFile.CreateText();
		
		bucketWriter.WriteLine("<buckets>");
			bucketWriter.WriteLine("<bucket name=\"Server Levels\" unlock=\"0\">");
			for(i = 0; i < levelNames.Length; i++) {
				// SecurityElement.Escape replaces XML-special characters so the attribute stays
				// well formed: for example the name "Level(1)", which includes its quotes, is
				// written as &quot;Level(1)&quot; where a file name can hold quotes.
				bucketWriter.WriteLine("<level name=\"" + System.Security.SecurityElement.Escape(levelNames[i]) + "\" />");
			}
			bucketWriter.WriteLine("</bucket>");
		bucketWriter.WriteLine("</buckets>");
		bucketWriter.Close();
		
		Debug.Log("BUCKET WRITTEN");
	}
	
	/// <summary>
	/// Stores the text at the current levelsLoaded slot. It expects Start to have allocated
	/// levelsData; a text that arrives once the loading loop has ended is dropped.
	/// </summary>
	public void AddLevelData(string levelData) {
		if(levelsLoaded < levelsData.Length)
			levelsData[levelsLoaded] = levelData;
		Debug.Log("added level data " + levelsLoaded);
	}
}
