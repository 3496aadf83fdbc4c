/*
 * Holds an array of audio clips assigned in the Inspector and has no behaviour of its own.
 */
using UnityEngine;

public class AudioClips : MonoBehaviour {
	
	public AudioClip[] clips;
}
