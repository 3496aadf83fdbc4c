using UnityEngine;

public class EveryplayBubble : MonoBehaviour {
	public static EveryplayBubble singleton;
	public Renderer textRenderer;
	
	void Awake() {
		if(Platforms.IsMobileSlow && Platforms.IsiOS)
			Destroy(gameObject);//we dont want this feature for slow devices (the recorder slows the device down)
		
		if(singleton == null){
			singleton = this;
		}
	}
	
	public void CheckForBubble(){
		//if the player has seen the bubble, then destroy it
		if(PlayerPrefs.GetInt("hasSeenEveryplay") == 1)
			Destroy(gameObject);
		
		else if(PlayerPrefs.GetInt("tutorialCompleted") != 1){
			renderer.enabled = false;
			collider.enabled = false;
			textRenderer.enabled = false;
		}			
			
		else{
			renderer.enabled = true;
			collider.enabled = true;
			textRenderer.enabled = true;
			PlayerPrefs.SetInt("hasSeenEveryplay", 0);
		}
			
	}
}
