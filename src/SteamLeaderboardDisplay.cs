/*
 * Slides a ten-row panel in and out under the level-select screen and fills it with either
 * leaderboard pairs or achievement pages, depending on UseAchievementMode. Awake registers the
 * object in one of two static slots by mode and parks it off screen, after which callers use Show,
 * a Display method per page, and Hide. Each Display call clears the rows, shows a placeholder when
 * nothing is left, fills up to ten rows, and sets the paging buttons from the offset and the
 * remaining count. Show and Hide tween the panel and the fade plane and switch level-select input
 * off and back on.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Globalization;

public class SteamLeaderboardDisplay : MonoBehaviour 
{
    // toggle this bool depending on if we are dealing with achievements or leaderboard scores
    public bool UseAchievementMode = false;
    
	public GameObject nextButton;
    public GameObject previousButton;
    
    /// <summary>
    /// Both lists are indexed 0 to 9 by the Display methods, so each needs at least ten entries; in
    /// achievement mode timeTexts holds the descriptions.
    /// </summary>
    public List<TextMesh> nameTexts;
    public List<TextMesh> timeTexts;
    
    // achievement data
    public List<GameObject> achievementIcons;

    public TextMesh nameHeader;
    public Vector3 onScreenLocalPosition;
    public Vector3 offScreenLocalPosition;
    public float slideTime;
    public GameObject fadePlane;
    [System.NonSerialized]
    public bool visible;
    
    public static SteamLeaderboardDisplay instance;
    public static SteamLeaderboardDisplay achievementInstance;

    const string nameHeaderText = "Name ({0}-{1})";
    const string separator = ":";
    const string timeFormat = "00";

    void Awake()
    {
        // Each mode has its own static slot, so a leaderboard panel and an achievement panel can
        // coexist; a second panel of the same mode destroys itself and returns before it is
        // reparented.
        if(UseAchievementMode) {
            // set this up as a singleton
            if (achievementInstance == null) {
                achievementInstance = this;
            }
            else 
            {
                Debug.Log("There's already an achievementInstance of SteamLeaderboardDisplay. Destroying self.", achievementInstance);
                Destroy(gameObject);
                return;
            }
        } else {
            // set this up as a singleton
            if (instance == null) {
                instance = this;
            }
            else
            {
                Debug.Log("There's already an instance of SteamLeaderboardDisplay. Destroying self.", instance);
                Destroy(gameObject);
                return;
            }
        }

        // begin offscreen
        transform.parent = LevelSelect.Singleton.transform;
        // Starting at the off-screen position under the level-select object is what lets Show
        // slide the panel in.
        transform.localPosition = offScreenLocalPosition;
        transform.localRotation = Quaternion.identity;
    }
	
    void OnDestroy()
    {
        if(instance == this) {
            instance = null;
        }
    }

    public void DisplayAchievements(int offset, string[] achievementNames, string[] achievementDescs, bool[] achievementComplete, Texture[] achievementImages) {
        if(!UseAchievementMode) {
            return;
        }

        // reset all
        nameTexts.ForEach( x => x.text = string.Empty);
        timeTexts.ForEach( x => x.text = string.Empty);
        achievementIcons.ForEach( x => x.GetComponent<Renderer>().enabled = false);

        // Only names from offset onward are checked; if all of them are empty, the placeholder row
        // is shown and only the previous button can stay enabled.
        bool fail = true;
        for(int j = offset; j < achievementNames.Length; j++) {
            if(achievementNames[j] != string.Empty) {
                fail = false;
                break;
            }
        }
        if(achievementNames.Length == 0 || fail) {
            nameTexts[0].text = "No Achievement Entries.";
            ToggleNextButton(false);
            TogglePreviousButton(offset != 0);
            return;
        }

        // fill with results
        for(int i = offset, cardEntryIndex = 0; i < achievementNames.Length && cardEntryIndex < 10; i++, cardEntryIndex++)
        {
            // Descriptions and images are read at the same index as names, so those arrays must be
            // at least as long as achievementNames.
            nameTexts[cardEntryIndex].text = achievementNames[i];
			timeTexts[cardEntryIndex].text = achievementDescs[i];

			achievementIcons[cardEntryIndex].GetComponent<Renderer>().enabled = true;
            achievementIcons[cardEntryIndex].GetComponent<Renderer>().material.mainTexture = achievementImages[i];
        }


        // cull next button for when there are not enough entries
        ToggleNextButton(achievementNames.Length - offset > 10 );
        TogglePreviousButton(offset != 0);
    }

	public void DisplayScores(int rangeLow, int rangeHigh, string[] scoreEntries)
	{
        if(UseAchievementMode) {
            return;
        }

		nameHeader.text = string.Format(nameHeaderText, rangeLow, rangeHigh);

        nameTexts.ForEach( x => x.text = string.Empty);
        timeTexts.ForEach( x => x.text = string.Empty);

        bool fail = true;
        for(int j = 0; j < scoreEntries.Length; j++) {
            if(scoreEntries[j] != string.Empty) {
                fail = false;
                break;
            }
        }
        if(scoreEntries.Length == 0 || fail) {
            nameTexts[0].text = "No Score Entries.";
            ToggleNextButton(false);
            TogglePreviousButton(rangeLow != 0);
            return;
        }

        // grab the next 10 scores
		for(int i = 0, j = 0; i < scoreEntries.Length && j < 10; i+=2, j++)
		{
            string userStr = scoreEntries[i];
    
            if(userStr == string.Empty) {
                Debug.Log("Empty user in userScoreEntries array");
                break;
            }

            if((i+1) >= scoreEntries.Length) {
                Debug.Log("Abrupt ending to userScoreEntries array");
                break;
            }

            // float.Parse throws on a score string that is not a number, leaving the rows filled
            // so far and the buttons unchanged.
            float floatScore = float.Parse(scoreEntries[i+1], NumberStyles.Any, CultureInfo.InvariantCulture);
            Debug.Log("score is " + floatScore);

			nameTexts[j].text = userStr;
			timeTexts[j].text = FormatScore(floatScore);
            Debug.Log("formatted score is: " + (timeTexts[j].text));
		}

        // cull next button for when there are not enough entries
        ToggleNextButton(scoreEntries.Length > 20);
        TogglePreviousButton(rangeLow != 0);
	}

    public string FormatScore(float score)
    {
        // The score is split as hundredths, 6000 per minute and 100 per second. Example: 12345
        // gives 2 minutes, 3 seconds and 45 left over, formatted as 02:03:45.
        int minutes = Mathf.FloorToInt(score / 6000);
        int seconds = Mathf.FloorToInt((score - (6000 * minutes)) / 100);
        int mseconds = Mathf.FloorToInt(score - (6000 * minutes) - (100 * seconds));
        return minutes.ToString(timeFormat) + separator + seconds.ToString(timeFormat) + separator + mseconds.ToString(timeFormat);
    }

    public void ToggleNextButton(bool buttonEnabled)
    {
        nextButton.SetActive(buttonEnabled);
    }

    public void TogglePreviousButton(bool buttonEnabled)
    {
        previousButton.SetActive(buttonEnabled);
    }

    public IEnumerator Show()
    {
        visible = true;
        iTween.MoveTo(gameObject, iTween.Hash("position", onScreenLocalPosition, "time", slideTime, "isLocal", true));
        fadePlane.GetComponent<Renderer>().enabled = true;
        iTween.FadeTo(fadePlane, iTween.Hash("alpha", 0.7f, "time", slideTime));
        // Generic input is off only during the slide and comes back after slideTime, while
        // level-list and level-select input stay off until Hide.
        GUIController.sharedInstance.GenericInputEnabled = false;
        LevelList.instance.InputEnabled = false;
        ToggleLevelSelectInput(false);
        yield return new WaitForSeconds(slideTime);

        GUIController.sharedInstance.GenericInputEnabled = true;
    }

    public IEnumerator Hide()
    {
        iTween.MoveTo(gameObject, iTween.Hash("position", offScreenLocalPosition, "time", slideTime, "isLocal", true));
        iTween.FadeTo(fadePlane, iTween.Hash("alpha", 0f, "time", slideTime));
        yield return new WaitForSeconds(slideTime);

        GUIController.sharedInstance.GenericInputEnabled = true;
        LevelList.instance.InputEnabled = true;
        ToggleLevelSelectInput(true);
        // The fade plane renderer is disabled only after the fade to zero has had slideTime to
        // finish, and visible is cleared last.
        fadePlane.GetComponent<Renderer>().enabled = false;
        visible = false;
    }

    void ToggleLevelSelectInput(bool toggle)
    {
        BoxCollider[] listItems = LevelSelect.Singleton.transform.GetComponentsInChildren<BoxCollider>();
        foreach (BoxCollider item in listItems)
        {
            // Colliders whose direct parent is this panel are skipped, so the panel's own row
            // colliders keep their setting; all others become triggers while input is off.
            if (item.transform.parent != transform)
            {
                item.isTrigger = !toggle;
            }
        }

        // buy button in DLC
        if(DLCMenu.singleton.buyButton != null) {
            BoxCollider collider = DLCMenu.singleton.buyButton.GetComponent<BoxCollider>();
            if(collider != null) {
                collider.isTrigger = !toggle;
            }
        }
    }
}
