/*
 * Marks the portal tutorial as shown, both in saved prefs and on the level-select singleton.
 */
using UnityEngine;

public class LevelPortal_Tutorial : LevelSelect_Tutorial
{
    protected override void SetPrefShown()
    {
		PlayerPrefs.SetInt("levelPortalTutorialShown", 1);
        LevelSelect.Singleton.levelPortalTutorialShown = true;
    }
}
