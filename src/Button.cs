/*
 * Switches a renderer's shared material between normal and pressed looks and plays a click clip
 * through the audio manager; Awake picks the renderer, so it must run before SetState.
 */
using UnityEngine;

public class Button : MonoBehaviour {
	public enum ButtonStates {normal,pressed};
	public ButtonStates state;
	public Material[] materials;
	public string action;
	public bool actionOnDown;
	public AudioClip buttonAudioClip;
	public Renderer buttonRenderer;
	
	public bool buttonEnabled = true;
	
	private Renderer rend;
	
	void Awake() {
		if(buttonRenderer) { rend = buttonRenderer; }
		else { rend = renderer; }
	}
	
	public void SetState(ButtonStates newState) {
		// Repeat states, a disabled button or no renderer change nothing, not even the stored
		// state.
		if(state != newState && buttonEnabled && rend != null) {
			state = newState;
			
			// The state's enum value indexes materials, so pressed uses index 1; with fewer than
			// two, only the state changes.
			if(materials != null && materials.Length > 1) {
				Material m = materials[(int)state];
				
				if(m != null) {
					rend.sharedMaterial = m;
				}
			}
		}
	}
	
	public void PlaySound() {
		if(buttonAudioClip) {
			AudioManager.Singleton.Play(buttonAudioClip);
		}
	}
}
