/*
 * Lowers the pitch of every AudioSource in the scene over time and can restore it, taking pitch
 * control away from the car while slowing.
 */
using UnityEngine;
using System.Collections;

public class SlowAllAudio : MonoBehaviour {
	public JCar jcar;
	
	public static SlowAllAudio singleton;
	
	public bool stopSlowDown;
	
	public float pitchDownSpeed = 0.3f;

	private void Awake() {
		singleton = this;
	}
	
	private void Start() {
		if (Utilities.IsLevelEditor) {
			LevelEditor.singleton.LevelEditorModeChanged += HandleLevelEditorModeChanged;
		}
	}
	
	void HandleLevelEditorModeChanged (bool editModeEntered)
	{
		// Ends a running SlowAudio on its next frame.
		this.stopSlowDown = true;
		
		this.ResetAudioPitches();
	}
	
	private void OnDestroy() {
		if (Utilities.IsLevelEditor && LevelEditor.singleton != null) {
			LevelEditor.singleton.LevelEditorModeChanged -= HandleLevelEditorModeChanged;
		}
	}

	public IEnumerator SlowAudio(float bottomBounds) {
		this.jcar.carControlsAudioPitch = false;
		this.stopSlowDown = false;

		float audPitch = 1f;
		float lastRealTime = Time.realtimeSinceStartup;
		while (true){
			if (this.stopSlowDown) {
				yield break;
			}
			
			// Looked up each frame so that sources created later are slowed too.
			var srcs = (FindObjectsOfType(typeof(AudioSource)) as AudioSource[]);
			
			// Real time keeps the fall going whatever the time scale: at 0.3 per second, pitch
			// goes from 1 to a bound of 0.4 in 2 s, then holds.
			var delta = Time.realtimeSinceStartup - lastRealTime;
			lastRealTime = Time.realtimeSinceStartup;

			audPitch -= delta * pitchDownSpeed;
			audPitch = Mathf.Clamp(audPitch, bottomBounds, 1f);

			foreach (AudioSource src in srcs) {
				src.pitch = audPitch;
			}

			yield return null;
		}
	}

	public void ResetAudioPitches() {
		var srcs = (FindObjectsOfType(typeof(AudioSource)) as AudioSource[]);

		foreach (AudioSource src in srcs) {
			src.pitch = 1f;
			// Hands pitch back to any JCar that shares a source's GameObject.
			if (src.GetComponent<JCar>() != null) {
				src.GetComponent<JCar>().carControlsAudioPitch = true;
			}
		}
	}
}
