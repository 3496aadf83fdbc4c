/*
 * Opens a tutorial bubble the first time a collider on the car layer enters this trigger. It
 * pauses time, pops tutBubble and moves the continue prompt below the camera.
 */
using UnityEngine;
using System.Collections;

public class TutorialTrigger : MonoBehaviour {
	public GameObject bubble;
	
	public TutorialBubble tutBubble;
	
	public bool completed;
	
	public GameObject pressSpace;
	
	void OnTriggerEnter(Collider col){
		
		if(!completed && col.gameObject.layer == Layers.carLayer){
			
			// Set first, so later contacts from the car are ignored.
			completed = true;
			
			PauseTime();
			
			tutBubble.PopupBubble();
			
			ShowPressSpace();

		}
	}
	
	void ShowPressSpace(){
		
		Vector3 pos = Camera.main.transform.position;
		pos.x = 2.0f;
		pos.y = pos.y - 5.0f;
		
		pressSpace.transform.position = pos;
	}
	
	IEnumerator WaitFor(float waitTime){
		
		float startTime = Time.realtimeSinceStartup;
		
		while(Time.realtimeSinceStartup - startTime < waitTime){
			yield return null;
		}
		
	}
	
	void PauseTime(){
		
		TimeScaler.Pause();
	
	}
	
}
