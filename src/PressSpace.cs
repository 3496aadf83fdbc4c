/*
 * Sets the continue prompt for touch or keyboard platforms, then removes only this component, so
 * the text stays.
 */
using UnityEngine;

public class PressSpace : MonoBehaviour {

	public TextMesh tm;
	
	static string iPhoneText = "Tap anywhere to continue...";
	static string standaloneText = "Press Space Bar to continue...";
	
	// Use this for initialization
	void Start () {
		if(Platforms.IsMobile){
			tm.text = iPhoneText;
		}
		else{
			tm.text = standaloneText;	
		}
		
		Destroy(this);
	}
}
