// Stand-in for iTween (tweening library): moves, scales, fades and punches GameObjects over time.
// A hidden iTween component (kept across scenes) steps every tween each frame. Argument keys are
// matched case-insensitively; "ignoretimescale" tweens run on real time (they go on while
// Time.timeScale is 0). A tween that starts replaces a running tween of the same kind on the same
// object.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
	/// <summary>
	/// Only four curves exist here. iTween's own EaseType names many more, such as easeInQuad,
	/// spring and punch.
	/// </summary>
	public enum EaseType { linear, easeOutExpo, easeOutQuad, easeInOutCubic }

	class Tween
	{
		public GameObject target;
		public string kind;
		public float delay, time, elapsed;
		public bool realtime, started;
		public EaseType ease;
		public Action begin;
		public Action<float> apply;
	}

	static iTween runner;
	readonly List<Tween> tweens = new List<Tween>();
	float lastRealtime;

	[System.Runtime.CompilerServices.ModuleInitializer]
	internal static void Init()
	{
		Engine.WorldReset += () => runner = null;
	}

	public static Hashtable Hash(params object[] args)
	{
		Hashtable h = new Hashtable();
		// With an odd count, this stub silently drops the last argument. iTween's Hash logs an
		// error and returns null instead.
		for (int i = 0; i + 1 < args.Length; i += 2)
			h[args[i].ToString().ToLowerInvariant()] = args[i + 1];
		return h;
	}

	public static void MoveTo(GameObject target, Vector3 position, float time)
	{
		MoveTo(target, Hash("position", position, "time", time));
	}

	public static void MoveTo(GameObject target, Hashtable args)
	{
		Dictionary<string, object> a = Args(args);
		Transform t = target.transform;
		bool local = Bool(a, "islocal");
		Vector3 from = Vector3.zero, to = Vector3.zero;
		Add(target, "move", a, () => { from = local ? t.localPosition : t.position; to = Target(a, "position", from); },
			p => SetPosition(t, local, Vector3.Lerp(from, to, p)));
	}

	public static void MoveFrom(GameObject target, Hashtable args)
	{
		Dictionary<string, object> a = Args(args);
		Transform t = target.transform;
		bool local = Bool(a, "islocal");
		Vector3 to = local ? t.localPosition : t.position;
		Vector3 from = Target(a, "position", to);
		SetPosition(t, local, from);
		Add(target, "move", a, null, p => SetPosition(t, local, Vector3.Lerp(from, to, p)));
	}

	public static void ScaleTo(GameObject target, Hashtable args)
	{
		Dictionary<string, object> a = Args(args);
		Transform t = target.transform;
		Vector3 from = Vector3.zero, to = Vector3.zero;
		Add(target, "scale", a, () => { from = t.localScale; to = Target(a, "scale", from); },
			p => t.localScale = Vector3.Lerp(from, to, p));
	}

	public static void ScaleFrom(GameObject target, Hashtable args)
	{
		Dictionary<string, object> a = Args(args);
		Transform t = target.transform;
		Vector3 to = t.localScale;
		Vector3 from = Target(a, "scale", to);
		t.localScale = from;
		Add(target, "scale", a, null, p => t.localScale = Vector3.Lerp(from, to, p));
	}

	public static void FadeTo(GameObject target, Hashtable args)
	{
		Dictionary<string, object> a = Args(args);
		float to = Float(a, "alpha", 0f);
		Renderer[] rs = null;
		float[] from = null;
		Add(target, "fade", a, () =>
		{
			rs = target.GetComponentsInChildren<Renderer>();
			from = new float[rs.Length];
			for (int i = 0; i < rs.Length; i++)
				from[i] = rs[i].material.color.a;
		}, p =>
		{
			for (int i = 0; i < rs.Length; i++)
			{
				if (rs[i] == null) continue;
				Color c = rs[i].material.color;
				c.a = Mathf.Lerp(from[i], to, p);
				rs[i].material.color = c;
			}
		});
	}

	public static void PunchScale(GameObject target, Vector3 amount, float time)
	{
		PunchScale(target, Hash("amount", amount, "time", time));
	}

	public static void PunchScale(GameObject target, Hashtable args)
	{
		Dictionary<string, object> a = Args(args);
		Transform t = target.transform;
		Vector3 start = Vector3.zero, amount = Target(a, "amount", Vector3.zero);
		Punch(target, "punchscale", a, () => start = t.localScale, p => t.localScale = start + amount * p);
	}

	public static void PunchPosition(GameObject target, Vector3 amount, float time)
	{
		Dictionary<string, object> a = Args(Hash("time", time));
		Transform t = target.transform;
		Vector3 start = Vector3.zero;
		Punch(target, "punchposition", a, () => start = t.localPosition, p => t.localPosition = start + t.localRotation * (amount * p));
	}

	public static void PunchRotation(GameObject target, Vector3 amount, float time)
	{
		Dictionary<string, object> a = Args(Hash("time", time));
		Transform t = target.transform;
		Vector3 start = Vector3.zero;
		Punch(target, "punchrotation", a, () => start = t.localEulerAngles, p => t.localEulerAngles = start + amount * p);
	}

	// A punch swings out by up to the amount and dies away back to the start.
	static void Punch(GameObject target, string kind, Dictionary<string, object> a, Action begin, Action<float> apply)
	{
		Tween tw = Add(target, kind, a, begin, p => apply(Mathf.Sin(p * Mathf.PI * 6f) * (1f - p)));
		tw.ease = EaseType.linear;
	}

	static Tween Add(GameObject target, string kind, Dictionary<string, object> a, Action begin, Action<float> apply)
	{
		Tween tw = new Tween();
		tw.target = target;
		tw.kind = kind;
		tw.time = Float(a, "time", 1f);
		tw.delay = Float(a, "delay", 0f);
		tw.realtime = Bool(a, "ignoretimescale");
		tw.ease = a.ContainsKey("easetype") && a["easetype"] is EaseType ? (EaseType)a["easetype"] : EaseType.easeOutExpo;
		tw.begin = begin;
		tw.apply = apply;
		// Every tween runs on one shared hidden runner object. iTween instead adds an iTween
		// component to the target GameObject itself, so GetComponent<iTween>() on a target finds
		// nothing in this stub.
		if (runner == null)
		{
			GameObject go = new GameObject("iTween");
			DontDestroyOnLoad(go);
			runner = go.AddComponent<iTween>();
		}
		runner.tweens.Add(tw);
		return tw;
	}

	void Awake()
	{
		lastRealtime = Time.realtimeSinceStartup;
	}

	void Update()
	{
		float realDelta = Time.realtimeSinceStartup - lastRealtime;
		lastRealtime = Time.realtimeSinceStartup;
		foreach (Tween tw in tweens.ToArray())
		{
			if (tw.target == null)
			{
				tweens.Remove(tw);
				continue;
			}
			float dt = tw.realtime ? realDelta : Time.deltaTime;
			if (!tw.started)
			{
				tw.delay -= dt;
				if (tw.delay > 0f) continue;
				tw.started = true;
				tweens.RemoveAll(o => o != tw && o.started && o.target == tw.target && o.kind == tw.kind);
				if (tw.begin != null) tw.begin();
				dt = -tw.delay;
			}
			tw.elapsed += dt;
			float p = tw.time > 0f ? Mathf.Clamp01(tw.elapsed / tw.time) : 1f;
			tw.apply(Ease(tw.ease, p));
			if (p >= 1f) tweens.Remove(tw);
		}
	}

	static float Ease(EaseType ease, float p)
	{
		switch (ease)
		{
			case EaseType.easeOutExpo: return p >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * p);
			case EaseType.easeOutQuad: return -p * (p - 2f);
			case EaseType.easeInOutCubic: return p < 0.5f ? 4f * p * p * p : 1f + 4f * (p - 1f) * (p - 1f) * (p - 1f);
			default: return p;
		}
	}

	static Dictionary<string, object> Args(Hashtable args)
	{
		Dictionary<string, object> a = new Dictionary<string, object>();
		foreach (DictionaryEntry e in args)
			a[e.Key.ToString().ToLowerInvariant()] = e.Value;
		return a;
	}

	static float Float(Dictionary<string, object> a, string key, float fallback)
	{
		return a.ContainsKey(key) ? Convert.ToSingle(a[key]) : fallback;
	}

	static bool Bool(Dictionary<string, object> a, string key)
	{
		return a.ContainsKey(key) && (bool)a[key];
	}

	// The Vector3 under key, else current with the "x"/"y"/"z" values replaced.
	static Vector3 Target(Dictionary<string, object> a, string key, Vector3 current)
	{
		if (a.ContainsKey(key)) return (Vector3)a[key];
		if (a.ContainsKey("x")) current.x = Float(a, "x", 0f);
		if (a.ContainsKey("y")) current.y = Float(a, "y", 0f);
		if (a.ContainsKey("z")) current.z = Float(a, "z", 0f);
		return current;
	}

	static void SetPosition(Transform t, bool local, Vector3 v)
	{
		if (local) t.localPosition = v;
		else t.position = v;
	}
}
