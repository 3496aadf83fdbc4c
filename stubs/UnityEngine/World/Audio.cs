// Stand-in for Unity's AudioSource and AudioClip (UnityEngine): nothing is heard; Play makes isPlaying
// true for the clip's length (scaled time, divided by the pitch) unless it loops; a `new` clip is a 1 s placeholder.
using System;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length = 1f;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, pitch = 1f;
		public bool loop;
		bool playing;
		float startTime;

		public bool isPlaying
		{
			get { return playing && clip != null && (loop || Time.time - startTime < clip.length / Math.Max(Math.Abs(pitch), 0.01f)); }
		}

		public void Play() { playing = true; startTime = Time.time; }
		public void Stop() { playing = false; }
	}
}
