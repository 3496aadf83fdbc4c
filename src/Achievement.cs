/*
 * Records achievement progress in PlayerPrefs and slides a text banner in and out to announce it.
 * EarnAchievement is the entry point: it filters calls made in the level editor, then a Store
 * method saves the value and either starts DisplayAchievement at once or queues the type when a
 * banner is already showing. Update drains that queue one type at a time whenever
 * achievementDisplayInProgress is false, so one banner plays at a time. Cumulative counters go
 * through CheckIfRollingAchievementEarned, which turns exact milestone totals into separate
 * achievements that come back in through EarnAchievement.
 */
using UnityEngine;
using System.Collections;

using WellFired;

using System.Collections.Generic;

public class Achievement : MonoBehaviour {
	/// <summary>
	/// Assigned in Awake, so a later instance's Awake overwrites it.
	/// </summary>
	public static Achievement singleton;
	
	/// <summary>
	/// The object that is tweened up and down; Start sets it to this component's own GameObject.
	/// </summary>
	GameObject achievementPlane;
	
	public TextMesh achievementText;
	
	/// <summary>
	/// True from the moment DisplayAchievement sets its text until its final 0.9-second wait ends.
	/// The Store methods and Update check it to choose between starting a banner and queuing one.
	/// </summary>
	bool achievementDisplayInProgress;
	
	public void Awake(){
		singleton = this;
	}
	
	/// <summary>
	/// Y positions the banner tweens to: downPos while it is shown and upPos when it leaves. Start
	/// lowers downPos on some phone layouts.
	/// </summary>
	float downPos = 8.0f;
	float upPos = 12.0f;
	
	/// <summary>
	/// Types waiting for their banner. Contains checks keep each type in the list once, and Update
	/// takes from the end, so the most recently queued type plays first.
	/// </summary>
	private List<AchievementTypes> queuedAchievements = new List<AchievementTypes>();
	
	// Use this for initialization
	public void Start () {
		
		achievementPlane = gameObject;
		
		// The checks run in order, so a platform that matches both conditions ends with 7.3.
		if(Platforms.platform == Platform.iPhone4){
			downPos = 7.5f;
		}
		if(Platforms.platform == Platform.iPhone5 || Platforms.platform == Platform.iPhone || Platforms.IsMobileSixteenByNine){
			downPos = 7.3f;
		}
		
		if(Utilities.IsLevelEditor){
			
			Vector3 pos = transform.position;
			pos.x = 105.0f;
			transform.position = pos;
			
		}
	}
	
	// Update is called once per frame
	public void Update () {
		if(queuedAchievements.Count < 1) return;
		
		if(!achievementDisplayInProgress && queuedAchievements.Count > 0){			
			
			AchievementTypes type = queuedAchievements[queuedAchievements.Count-1];
			queuedAchievements.RemoveAt(queuedAchievements.Count-1);
			
			// Started by method name so the coroutine receives type as its one argument.
			// DisplayAchievement sets the in-progress flag before its first yield, so the next
			// Update waits.
			StartCoroutine("DisplayAchievement",type);
			
		}
	}
	
	/// <summary>
	/// Stores the text as given, with no comparison to the saved value, and always starts or queues
	/// a banner.
	/// </summary>
	public void EarnAchievement(AchievementTypes type, string str){
		
		// In the level editor only the create-level and submit-level achievements get through.
		// Every other type returns before anything is saved or shown, and all three overloads
		// apply this same filter.
		if(Utilities.IsLevelEditor && 
			type != AchievementTypes.createLevelAchievement && 
			type != AchievementTypes.submitLevelAchievement){
			return;
		}
		
		StoreAchievementString(type,str);
	}
	
	/// <summary>
	/// Without a style the int overload uses IfHigher, so the value is saved and announced only
	/// when it beats the stored one.
	/// </summary>
	public void EarnAchievement(AchievementTypes type, int num){
		
		if(Utilities.IsLevelEditor && 
			type != AchievementTypes.createLevelAchievement && 
			type != AchievementTypes.submitLevelAchievement){
			return;
		}
		
		StoreAchievementInt(type,num,AchievementSaveStyles.IfHigher);
	}
	
	public void EarnAchievement(AchievementTypes type, int num, AchievementSaveStyles style){
		
		if(Utilities.IsLevelEditor && 
			type != AchievementTypes.createLevelAchievement && 
			type != AchievementTypes.submitLevelAchievement){
			return;
		}
		
		StoreAchievementInt(type,num,style);
	}
	
	//Default - Only store if higher.
	void StoreAchievementInt(AchievementTypes type, int num) {

		// PlayerPrefs.GetInt returns 0 for a missing key, so on first use any positive num is
		// saved and zero or negative values are not. Example: stored 3 and num 3 saves and shows
		// nothing.
		if(num > PlayerPrefs.GetInt(type.ToString())){
			PlayerPrefs.SetInt(type.ToString(),num);
			
			// Two '%'-separated lists kept in step, one of type names and one of values. Each
			// entry is prefixed with '%', so Split yields an empty first element.
			string delayID = PlayerPrefs.GetString("gcAchievementDelayID");
			
			string[] delayIDs = delayID.Split(new char[1]{'%'});
			
			bool foundIt = false;
			
			// A type that is already listed is not appended again, so the value list keeps the num
			// from the type's first entry.
			foreach(string str in delayIDs){
				if(str == ""+type){
					foundIt = true;
				}
			}
			
			if(!foundIt){
				PlayerPrefs.SetString("gcAchievementDelayID",PlayerPrefs.GetString("gcAchievementDelayID")+"%"+type);
				PlayerPrefs.SetString("gcAchievementDelayVal",PlayerPrefs.GetString("gcAchievementDelayVal")+"%"+num);
			}
			
			if(!achievementDisplayInProgress)
				StartCoroutine("DisplayAchievement",type);
			else if(!queuedAchievements.Contains(type) ) 
					queuedAchievements.Add(type);
			
		}
	}
	
	void StoreAchievementInt(AchievementTypes type, int num, AchievementSaveStyles style) {
		
		// Additive and Subtractive change the stored total by num and do not announce it directly.
		// Only a milestone found by CheckIfRollingAchievementEarned leads to a banner.
		if(style == AchievementSaveStyles.Additive || style == AchievementSaveStyles.Subtractive){
			
			if(style == AchievementSaveStyles.Additive){
				PlayerPrefs.SetInt(type.ToString(),PlayerPrefs.GetInt(type.ToString()) + num);
			}
			else{
				PlayerPrefs.SetInt(type.ToString(),PlayerPrefs.GetInt(type.ToString()) - num);
			}
			
			// Example: a stored fuzzyCatchAchievement of 48 plus num 2 gives 50, which the check
			// turns into fuzzyCatchAchievement50. 48 plus 3 gives 51 and matches no milestone,
			// because the check compares for equality.
			int numCheck = PlayerPrefs.GetInt(type.ToString());
			bool gotIt = CheckIfRollingAchievementEarned(type,numCheck,style);
			
		}
		else if(style == AchievementSaveStyles.IfHigher){
			StoreAchievementInt(type,num);
		}
		else{
			print("Achievement Error: Save style not recognized.");
		}

	}
		
	void StoreAchievementString(AchievementTypes type, string str) {
		// Overwrites any earlier string saved under the type's name.
		PlayerPrefs.SetString(type.ToString(),str);
		
		if(!achievementDisplayInProgress)
			StartCoroutine("DisplayAchievement",type);
		else if(!queuedAchievements.Contains(type) ) 
			queuedAchievements.Add(type);
	}
	
	/// <summary>
	/// Only fuzzyCatchAchievement has milestones: totals of exactly 10, 50 or 200 earn the matching
	/// type with value 1 through the default IfHigher path. So each milestone's banner appears only
	/// while its stored value is still below 1. Returns true when a milestone matched.
	/// </summary>
	bool CheckIfRollingAchievementEarned (AchievementTypes type, int num, AchievementSaveStyles style) {
		
		//Earned these "fuzzy" achievements each time around 10 catches, 50 catches, etc was earned.
		//This allows Tapjoy to see that people ARE earning them, even if they earned 30 in a run less than the original 50.
		if(type == AchievementTypes.fuzzyCatchAchievement){
			
			if(num == 10){
				EarnAchievement(AchievementTypes.fuzzyCatchAchievement10,1);
				return true;
			}
			
			if(num == 50){
				EarnAchievement(AchievementTypes.fuzzyCatchAchievement50,1);
				return true;
			}
			
			if(num == 200){
				EarnAchievement(AchievementTypes.fuzzyCatchAchievement200,1);
				return true;
			}
			
			return false;
			
		}
		else{
			print("Unrecognized rollingachievement");
			
			return false;
		}
	}
	
	/// <summary>
	/// Sets the banner text, slides the banner down, holds it, slides it back and then clears the
	/// in-progress flag. A type with no line below, such as fuzzyCatchAchievement itself, keeps
	/// whatever text the previous banner left.
	/// </summary>
	IEnumerator DisplayAchievement(AchievementTypes type){
		
		// Options.SnuggleEnabled switches the catch-related wording between "Fuzzy" and "Baby";
		// the other messages are the same in both branches.
		if(Options.SnuggleEnabled){			
		
		if(type == AchievementTypes.fuzzyCatchAchievement10) achievementText.text = "10 Fuzzy Catches - Achievement unlocked!";
		if(type == AchievementTypes.fuzzyCatchAchievement50) achievementText.text = "50 Fuzzy Catches - Achievement unlocked!";
		if(type == AchievementTypes.fuzzyCatchAchievement200) achievementText.text = "200 Fuzzy Catches - Achievement unlocked!";
		if(type == AchievementTypes.flipAchievement) achievementText.text = "Truck flip achievement unlocked!";
		if(type == AchievementTypes.longWheelieAchievement) achievementText.text = "Wheelie achievement unlocked!";
		if(type == AchievementTypes.highFlier) achievementText.text = "High flier achievement unlocked!";
		if(type == AchievementTypes.massacreAchievement) achievementText.text = "Horrible driver achievement unlocked!";
		if(type == AchievementTypes.fuzzyRun) achievementText.text = "Fuzzy run achievement unlocked!";
		if(type == AchievementTypes.medals50Achievement) achievementText.text = "50 medals unlocked!";
		if(type == AchievementTypes.medals100Achievement) achievementText.text = "100 medals unlocked! Nice!";
		if(type == AchievementTypes.medalsAllAchievement) achievementText.text = "All medals unlocked! Whoa!";
        if(type == AchievementTypes.createLevelAchievement) achievementText.text = "Level created - Achievement unlocked!";
        if(type == AchievementTypes.submitLevelAchievement) achievementText.text = "Level submitted - Achievement unlocked!";

		}
		else{
			
			if(type == AchievementTypes.fuzzyCatchAchievement10) achievementText.text = "10 Baby Catches - Achievement unlocked!";
			if(type == AchievementTypes.fuzzyCatchAchievement50) achievementText.text = "50 Baby Catches - Achievement unlocked!";
			if(type == AchievementTypes.fuzzyCatchAchievement200) achievementText.text = "200 Baby Catches - Achievement unlocked!";
			if(type == AchievementTypes.flipAchievement) achievementText.text = "Truck flip achievement unlocked!";
			if(type == AchievementTypes.longWheelieAchievement) achievementText.text = "Wheelie achievement unlocked!";
			if(type == AchievementTypes.highFlier) achievementText.text = "High flier achievement unlocked!";
			if(type == AchievementTypes.massacreAchievement) achievementText.text = "Horrible driver achievement unlocked!";
			if(type == AchievementTypes.fuzzyRun) achievementText.text = "Baby run achievement unlocked!";
			if(type == AchievementTypes.medals50Achievement) achievementText.text = "50 medals unlocked!";
			if(type == AchievementTypes.medals100Achievement) achievementText.text = "100 medals unlocked! Nice!";
			if(type == AchievementTypes.medalsAllAchievement) achievementText.text = "All medals unlocked! Whoa!";
			if(type == AchievementTypes.createLevelAchievement) achievementText.text = "Level created - Achievement unlocked!";
            if(type == AchievementTypes.submitLevelAchievement) achievementText.text = "Level submitted - Achievement unlocked!";
		}
		
		// Set before the first yield. StartCoroutine runs the coroutine up to that yield at once,
		// so a second achievement earned in the same frame already sees the flag and is queued.
		achievementDisplayInProgress = true;
		
		// The tweens and waits use unscaled real time, so the banner still moves and times out
		// while the game is paused or time-scaled.
		iTween.MoveTo(achievementPlane,iTween.Hash("y",downPos,"time",0.8f,"ignoretimescale",true));
		
		yield return StartCoroutine(Utilities.WaitForRealtime(3.0f));
		
		iTween.MoveTo(achievementPlane,iTween.Hash("y",upPos,"time",0.8f,"ignoretimescale",true));
		
		// The 0.9-second wait covers the 0.8-second exit tween, so the next banner starts only
		// after this one has left.
		yield return StartCoroutine(Utilities.WaitForRealtime(0.9f));
		
		achievementDisplayInProgress = false;
	}

	//ONLY FOR TESTING!
	public static void ClearAllAchievements(){
		// Resets each listed int key to 0. The gcAchievementDelayID and gcAchievementDelayVal
		// lists are left as they are.
		PlayerPrefs.SetInt(AchievementTypes.fuzzyCatchAchievement.ToString(),0);
		PlayerPrefs.SetInt(AchievementTypes.fuzzyCatchAchievement10.ToString(),0);
		PlayerPrefs.SetInt(AchievementTypes.fuzzyCatchAchievement50.ToString(),0);
		PlayerPrefs.SetInt(AchievementTypes.fuzzyCatchAchievement200.ToString(),0);
		
		PlayerPrefs.SetInt(AchievementTypes.flipAchievement.ToString(),0);
		PlayerPrefs.SetInt(AchievementTypes.longWheelieAchievement.ToString(),0);
		PlayerPrefs.SetInt(AchievementTypes.highFlier.ToString(),0);
		PlayerPrefs.SetInt(AchievementTypes.fuzzyRun.ToString(),0);
		PlayerPrefs.SetInt(AchievementTypes.massacreAchievement.ToString(),0);
		
		PlayerPrefs.SetInt(AchievementTypes.medals50Achievement.ToString(),0);
		PlayerPrefs.SetInt(AchievementTypes.medals100Achievement.ToString(),0);
		PlayerPrefs.SetInt(AchievementTypes.medalsAllAchievement.ToString(),0);
		
		PlayerPrefs.SetInt(AchievementTypes.createLevelAchievement.ToString(),0);
        PlayerPrefs.SetInt(AchievementTypes.submitLevelAchievement.ToString(),0);
	}
    
	
	/// <summary>
	/// Polls realtimeSinceStartup each frame until waitTime seconds pass, so it ignores
	/// Time.timeScale. A zero or negative waitTime ends on the first check.
	/// </summary>
	IEnumerator WaitFor(float waitTime){
		
		float startTime = Time.realtimeSinceStartup;
		
		while(Time.realtimeSinceStartup - startTime < waitTime){
			yield return null;
		}
		
	}
	
}
