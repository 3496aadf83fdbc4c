// Stand-in for Unity's legacy Animation, AnimationState, AnimationClip and AnimationCurve (UnityEngine): nothing moves;
// states keep time (scaled, times speed) and stop at the clip's end. Asking for a state by a name that has none makes one
// with a 1 s placeholder clip of that name (the scene tables do not list every clip).
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationClip : Object
	{
		public float length = 1f;
	}

	public class AnimationState
	{
		public AnimationClip clip;
		public string name;
		public float speed = 1f;
		internal bool playing;
		float time0, startedAt;

		public float length { get { return clip.length; } }

		public float time
		{
			get { Check(); return playing ? time0 + (Time.time - startedAt) * speed : time0; }
			set { time0 = value; startedAt = Time.time; }
		}

		public float normalizedTime { get { return length > 0f ? time / length : 0f; } set { time = value * length; } }

		// A state that ran past its end (or before its start, when reversed) stops and rewinds, as Unity's do.
		internal void Check()
		{
			if (!playing) return;
			float t = time0 + (Time.time - startedAt) * speed;
			if (t > length || t < 0f) Stop();
		}

		internal void Start() { Check(); if (!playing) { playing = true; startedAt = Time.time; } }
		internal void Stop() { playing = false; time0 = 0f; }
	}

	public class Animation : Behaviour
	{
		public AnimationClip clip;
		[System.NonSerialized] Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();	// a copy starts afresh

		public AnimationState this[string name]
		{
			get
			{
				name = name ?? "";
				AnimationState s;
				if (!states.TryGetValue(name, out s))
				{
					AnimationClip c = clip != null && clip.name == name ? clip : new AnimationClip { name = name };
					states[name] = s = new AnimationState { clip = c, name = name };
				}
				return s;
			}
		}

		public bool isPlaying { get { foreach (AnimationState s in states.Values) { s.Check(); if (s.playing) return true; } return false; } }

		public bool Play() { return clip != null && Play(clip.name); }

		public bool Play(string name)
		{
			AnimationState s = this[name];
			foreach (AnimationState o in states.Values) if (o != s) o.Stop();
			s.Start();
			return true;
		}

		public void Stop() { foreach (AnimationState s in states.Values) s.Stop(); }
	}

	public struct Keyframe
	{
		public float time, value;
		public Keyframe(float time, float value) { this.time = time; this.value = value; }
	}

	// Evaluated piecewise-linearly between its keys, clamped at both ends (no keys: 0, as Unity).
	public class AnimationCurve
	{
		public Keyframe[] keys;
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

		public float Evaluate(float time)
		{
			if (keys == null || keys.Length == 0) return 0f;
			if (time <= keys[0].time) return keys[0].value;
			for (int i = 1; i < keys.Length; i++)
				if (time <= keys[i].time)
				{
					Keyframe a = keys[i - 1], b = keys[i];
					return b.time > a.time ? a.value + (b.value - a.value) * (time - a.time) / (b.time - a.time) : b.value;
				}
			return keys[keys.Length - 1].value;
		}
	}
}
