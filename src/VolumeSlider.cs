/*
 * Turns a dragged knob into a volume from 0 to 1. Start places the knob from the saved volume.
 * Update starts a drag when a click hits this object, tracks the pointer and fires
 * VolumeSetCallback on release.
 */
using UnityEngine;

public class VolumeSlider : MonoBehaviour
{
	public delegate void VolumeSetCallbackMethod(float volume);
	public event VolumeSetCallbackMethod VolumeSetCallback;
	
	public Camera MainCamera;
	public Transform Slider;
	public float Size;
	private float volume;
	private bool sliderActive;
	private Vector3 hitPos;
	
	void Start ()
	{
		volume = PlayerPrefs.GetFloat("SoundVolumeValue", 1);
		Vector3 sliderPos = Slider.transform.localPosition;
		// The knob x equals volume − 0.5, clamped to ±0.4375. A volume of 1 gives 0.5, which
		// clamps to 0.4375.
		sliderPos.x = volume - 0.5f;
		float max = 0.4375f;
		if (sliderPos.x < -max)
			sliderPos.x = -max;
		if (sliderPos.x > max)
			sliderPos.x = max;
		Slider.transform.localPosition = sliderPos;
	}
			
	void Update ()
	{
		RaycastHit hit;
		
		// A drag begins only when the press ray hits this slider's own collider.
		if (Input.GetMouseButtonDown(0) && Physics.Raycast(MainCamera.ScreenPointToRay(Input.mousePosition), out hit)) {
			VolumeSlider vs = hit.collider.GetComponent<VolumeSlider>();
			if (vs == this) {
				sliderActive = true;
				hitPos = hit.point;
			}
		}
		// Every mouse release fires the callback, even without a drag.
		if (Input.GetMouseButtonUp(0)) {
			sliderActive = false;
			if (VolumeSetCallback != null)
				VolumeSetCallback(volume);
		}
		RaycastHit correctPosHit;
		if (sliderActive && Physics.Raycast(MainCamera.ScreenPointToRay(Input.mousePosition), out correctPosHit)) {
			VolumeSlider vs = correctPosHit.collider.GetComponent<VolumeSlider>();
			if (vs == this) {
				Vector3 sliderPos = Slider.transform.localPosition;
				Vector3 delta = correctPosHit.point - transform.position;
				// With Size 5 and a 3-unit offset, x is 0.3 and the volume is 0.8. Past the
				// limits, the volume snaps to 0 or 1.
				sliderPos.x = delta.x / (Size * 2);
				volume = sliderPos.x + 0.5f;
				float max = 0.4375f;
				if (sliderPos.x < -max) {
					sliderPos.x = -max;
					volume = 0;
				}
				if (sliderPos.x > max) {
					sliderPos.x = max;
					volume = 1;
				}
				Slider.transform.localPosition = sliderPos;
			}
		}
	}
}
