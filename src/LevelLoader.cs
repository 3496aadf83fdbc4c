/*
 * Loads the levels that ship with the game: the level XML is a TextAsset in Resources, named by
 * the level (for example "Take It Easy", "DesertSource" or "DLC/<pack>/<level>").
 */
using UnityEngine;

public static class LevelLoader
{
	// Returns the level of that name, or null (with an error) if there is no such TextAsset.
	public static LevelObject LoadLevelFromResources(string levelName)
	{
		TextAsset asset = Resources.Load(levelName, typeof(TextAsset)) as TextAsset;
		if (asset == null)
		{
			Debug.LogError("Level " + levelName + " could not be found in Resources.");
			return null;
		}
		return new LevelObject(asset.text);
	}
}
