using UnityEngine;

public class EveryplayMainMenuButton : MonoBehaviour {
	public bool shouldDestroyIfEveryplayIsDisabled;
	
	void Awake () {
		if(Platforms.IsMobileSlow && Platforms.IsiOS)
			Destroy(gameObject);//we dont want this feature for slow devices (the recorder slows the device down)
		
		if(PlayerPrefs.GetInt("hasSeenEveryplay") != 1){
			Debug.Log("Destroying a button since everyplay is detecting you haven't seen it!");
			Destroy(gameObject);
		}
		
		if(shouldDestroyIfEveryplayIsDisabled && (PlayerPrefs.GetInt("everyplayActive") != 1)){
			Debug.Log("Death screen View Replay button being removed");
			Destroy(gameObject);
		}
	}
}
