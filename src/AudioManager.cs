using UnityEngine;
using System.Collections.Generic;

// Plays sound effects. Each Play takes an idle AudioSource on this object (adding one when all
// are busy) and returns it, so a caller can keep hold of a looping sound and stop it later.
public class AudioManager : MonoBehaviour
{
	private static AudioManager singleton;
	public static AudioManager Singleton
	{
		get
		{
			if (singleton == null)
			{
				singleton = FindObjectOfType(typeof(AudioManager)) as AudioManager;
				if (singleton == null)
				{
					GameObject go = new GameObject("AudioManager");
					DontDestroyOnLoad(go);
					singleton = go.AddComponent<AudioManager>();
				}
			}
			return singleton;
		}
	}
	
	private List<AudioSource> sources = new List<AudioSource>();
	
	void Awake()
	{
		if (singleton == null)
			singleton = this;
	}
	
	public AudioSource Play(AudioClip clip, float volume = 1f, float pitch = 1f)
	{
		return Play(clip, false, volume, pitch);
	}
	
	public AudioSource Play(AudioClip clip, bool loop, float volume, float pitch)
	{
		if (clip == null)
			return null;
		
		AudioSource source = null;
		foreach (AudioSource s in sources)
		{
			if (s != null && !s.isPlaying)
			{
				source = s;
				break;
			}
		}
		if (source == null)
		{
			source = gameObject.AddComponent<AudioSource>();
			sources.Add(source);
		}
		
		source.clip = clip;
		source.loop = loop;
		source.volume = volume;
		source.pitch = pitch;
		source.Play();
		return source;
	}
}
