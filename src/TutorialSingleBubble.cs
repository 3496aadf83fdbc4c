/*
 * Shows a second bubble 0.8 real seconds after something enters this object's trigger, then closes
 * it once parentBubble is no longer popped.
 */
using UnityEngine;
using System.Collections;

public class TutorialSingleBubble : MonoBehaviour {
	
	public GameObject myBubble;
	
	public TutorialBubble parentBubble;

    void Awake()
    {
        myBubble.transform.localScale = new Vector3(0.05f, 0.05f, 0.05f);
        myBubble.renderer.enabled = false;
    }
	
	public IEnumerator OnTriggerEnter(){

		yield return StartCoroutine(Utilities.WaitForRealtime(0.8f));

		myBubble.renderer.enabled = true;
		
		// The negative x scale mirrors the bubble horizontally.
		iTween.ScaleTo(myBubble,
			iTween.Hash("scale",new Vector3(-19.63f,19.63f,19.63f),
		            "time",0.5f,
		            "ignoretimescale",true));
		
		// Polls every frame. If the parent has already closed when the wait ends, this bubble
		// closes at once.
		while(true){
			
			if(!parentBubble.bubblePopped){	
				CloseBubble();
				yield return false;
			}
			yield return null;
		}

	}
	
	void CloseBubble(){
		myBubble.SetActiveRecursively(false);
	}

}
