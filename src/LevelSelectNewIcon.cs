using UnityEngine;

// The "NEW!" marker on the level select. It points the player at what is new: the store and the
// community level portal. Opening either for the first time removes it (DLCMenu, LevelSelect), and
// once that has happened it no longer appears.
public class LevelSelectNewIcon : MonoBehaviour
{
	void Awake()
	{
		if (PlayerPrefs.GetInt("hasSeenDLCMenu2", 0) == 1 || PlayerPrefs.GetInt("levelPortalTutorialShown", 0) == 1)
		{
			Destroy(gameObject);
		}
	}
}
