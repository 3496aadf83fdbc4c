/*
 * Adds one player point at each game end while the tutorialCompleted preference is still 0, and
 * switches itself off in the MainMenu scene.
 */
using UnityEngine;

public class TutorialEndGameHandler : MonoBehaviour {

	[HideInInspector]
	public bool tutorialCompletedAtStart = false;
	
	void Awake(){
		
		if(Application.loadedLevelName == "MainMenu"){
			gameObject.SetActiveRecursively(false);
		}
	}
	
	// Use this for initialization
	void Start () {
		GameController.singleton.GameEndEvent += EndGameHandler;
		tutorialCompletedAtStart = PlayerPrefs.GetInt("tutorialCompleted",0) == 1;
	}
	
	void EndGameHandler(){
		
		if(PlayerPrefs.GetInt("tutorialCompleted",0) == 0){
			GameController.AddToPlayerPoints(1);			
		}
		
	}
	
	void OnDestroy(){
		// In MainMenu the object was deactivated in Awake, so Start never subscribed.
		if(Application.loadedLevelName != "MainMenu" && GameController.singleton != null){
			GameController.singleton.GameEndEvent -= EndGameHandler;
		}
	}
	
}
