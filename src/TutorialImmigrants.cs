/*
 * Shows a tutorial bubble the first time a caught immigrant dies. It listens to ImmigrantManager's
 * CaughtImmigrantDiedEvent, spawns the bubble prefab near the camera, pauses time, pops the bubble
 * and moves the continue prompt into view.
 */
using UnityEngine;

public class TutorialImmigrants : MonoBehaviour {

	public bool triggeredImmigrantBubble;
	
	public GameObject bubble;

	public GameObject pressSpace;
	
	private TutorialBubble tb;

	void Start () {
		ImmigrantManager.Singleton.CaughtImmigrantDiedEvent += ImmigrantDied;
	}
	
	void ImmigrantDied(Immigrant immigrant){
		if(!triggeredImmigrantBubble){
			
			triggeredImmigrantBubble = true;
			
			SpawnBubble();

		}
	}
	
	void OnDestroy(){
		
		if(ImmigrantManager.Singleton != null){
			ImmigrantManager.Singleton.CaughtImmigrantDiedEvent -= ImmigrantDied;
		}
		
	}
	
	void SpawnBubble(){
		
		Vector3 pos = Camera.main.transform.position;
		pos.x = -2.0f;
		pos.y = pos.y + 3.0f;
		
		GameObject newBubble = Instantiate(bubble,pos,Quaternion.identity) as GameObject;

        tb = newBubble.GetComponentInChildren<TutorialBubble>();
		
		// Time is paused before PopupBubble, whose tweens ignore the time scale; the bubble's
		// CloseBubble resumes time.
		TimeScaler.Pause();
		
		tb.PopupBubble();
		
		ShowPressSpace();
	}

	void ShowPressSpace(){
		
		Vector3 pos = Camera.main.transform.position;
		pos.x = 2.0f;
		pos.y = pos.y - 5.0f;
		
		pressSpace.transform.position = pos;
	}
}
