/*
 * Holds the normal-mode scream clips that ImmigrantManager reads in Start.
 */
using UnityEngine;

public class ImmigrantSounds : MonoBehaviour 
{
	public AudioClip[] screamClips;
	public AudioClip[] babyScreamClips;
}
