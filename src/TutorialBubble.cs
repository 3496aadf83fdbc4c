/*
 * Drives a tutorial speech bubble. Awake sets the platform text and either shows the bubble or
 * hides it shrunk. PopupBubble tweens it open and hides the pause button and the bonus planes, and
 * Update closes it on a touch, the space key or joystick, or a powerup event. The popup timestamp
 * is static and shared by every instance, and CloseBubble acts only once 0.8 real seconds have
 * passed since the last popup; it then resumes time and restores the pause button.
 */
using UnityEngine;

public class TutorialBubble : MonoBehaviour {
	public TextMesh bubbleText;
	
	/// <summary>
	/// float.MaxValue means no popup is open: now minus MaxValue is negative, so CloseBubble does
	/// nothing until PopupBubble records a time. Example: a bubble popped at 10.0 s ignores a tap
	/// at 10.5 s and closes on one at 11.0 s.
	/// </summary>
	private static float timeOfBubblePopup = float.MaxValue;
	
	public string tutString;
	public string tutStringiOS;
	public string tutStringBM;
	public bool bubblePopped;
	public bool autoPopBubble;
	
	private bool powerupEvent;
	
	void Awake () {
		
		ApplyText();
		
		if(autoPopBubble){
			
			if(bubblePopped){
				// Already popped, so the bubble jumps straight to the scale and position that
				// PopupBubble would tween it to.
				float scaleVal = 2.0f;
				
				if(Platforms.platform == Platform.iPhone4 || Platforms.IsMobileThreeByTwo){
                    scaleVal = 3.5f;
				}
				else if(Platforms.platform == Platform.iPhone5 || Platforms.platform == Platform.iPhone || Platforms.IsMobileSixteenByNine){
                    scaleVal = 2.75f;
				}
                
				
				transform.localScale = Vector3.one*scaleVal;
				transform.localPosition = new Vector3(0.2f,0.0f,0.2f);
			}
			else{
				PopupBubble();
			}
		}
		else{
			HideBubble();
		}
	}
	
	void PowerupEventHandler(){
		powerupEvent = true;
	}
	
	void ApplyText (){
		
		if(Platforms.IsiOS||Platforms.IsAndroid||Platforms.IsBB10||Platforms.IsWP8){
			bubbleText.text = tutStringiOS;	
		}
		
		if(!Platforms.IsiOS && !Platforms.IsAndroid && !Platforms.IsBB10 && !Platforms.IsWP8){
			bubbleText.text = tutString;	
		}
		
		// Needs the bubble to have a parent transform. This override replaces whichever platform
		// text was set above.
		if(Options.SnuggleEnabled && transform.parent.name == "tutorialSign4"){
			bubbleText.text = "The zoo is straight\nahead... Gun it!";
		}
	}
	
	void HideBubble () {
		transform.localScale = new Vector3(0.05f,0.05f,0.05f);
		renderer.enabled = false;
	}
	
	public void PopupBubble () {
		
		bubblePopped = true;
		renderer.enabled = true;
		
		float scaleVal = 2.0f;
		
		if(Platforms.platform == Platform.iPhone4 || Platforms.IsMobileThreeByTwo){
            scaleVal = 3.5f;
		}
		else if(Platforms.platform == Platform.iPhone5 || Platforms.platform == Platform.iPhone || Platforms.IsMobileSixteenByNine){
            scaleVal = 2.75f;
		}
        
			
		// The tweens ignore the time scale, so the bubble opens while the game is paused.
		iTween.ScaleTo(gameObject,iTween.Hash("scale",Vector3.one*scaleVal,"time",0.5f,"ignoretimescale",true));
		iTween.MoveTo(gameObject,iTween.Hash("position",new Vector3(0.2f,0.0f,0.2f),"time",0.5f,"ignoretimescale",true,"islocal",true));
	
		timeOfBubblePopup = Time.realtimeSinceStartup;

		GameGUIController.singleton.HidePauseButton(true);

		GameObject[] planes = GameObject.FindGameObjectsWithTag("bonusPlane");
		foreach(GameObject g in planes){
			if(g.animation != null){
				g.animation.Stop();
			}
			if(g.renderer != null){
				g.renderer.enabled = false;
			}
		}

	}
	
	
	void Update () {
		
		if(Platforms.IsiOS||Platforms.IsAndroid||Platforms.IsBB10||Platforms.IsWP8){
			// On touch platforms any new touch calls CloseBubble, even when this bubble has not
			// popped; the shared timestamp check decides whether it acts.
			foreach(Touch t in Input.touches){
				if(t.phase == TouchPhase.Began){
					CloseBubble();
				}
			}
		}
		else{
			if(Input.GetKeyDown(KeyCode.Space) || Input.GetAxisRaw("JoystickSpacebar") > 0.2f){
				if(bubblePopped){
					CloseBubble();
				}
			}
		}
		
		if(powerupEvent){
			powerupEvent = false;
			CloseBubble();
		}
	}
	
	public void CloseBubble() {
		if(Time.realtimeSinceStartup - timeOfBubblePopup > 0.8f) {
			
			timeOfBubblePopup = float.MaxValue; 
			
			TimeScaler.Resume();
			
			bubblePopped = false;
			
			GameGUIController.singleton.HidePauseButton(false);
			
		}
		
		
		
	}
}
