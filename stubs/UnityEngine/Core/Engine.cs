// Stand-in for Unity's player loop (UnityEngine): the host API (Reset, Boot, Frame, scene and prefab building) and the
// glue between the parts of the stand-in engine (events that Input, Physics and GUI subscribe to). Each frame is 1/60 s
// of real time: Start, FixedUpdate rounds (+ physics), Update, coroutines, LateUpdate, OnGUI, destroys, scene load.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static partial class Engine
	{
		public static event Action FrameStarting;
		public static event Action<float> PhysicsStep;
		public static event Action GUIStarting, GUIEnded;
		public static event Action WorldReset;

		public static Func<string, bool> SceneBuilder;
		public static List<string> SceneNames = new List<string> { "Loader", "MainMenu", "GameLevel", "LevelEditorScene" };
		public static Func<string, GameObject> PrefabLoader;
		public static string ResourcesFolder = Path.Combine(AppContext.BaseDirectory, "Resources");
		public static bool QuitRequested;

		static string dataFolder;
		// GAME_DATA_DIR, else ./data; a test may set its own.
		public static string DataFolder
		{
			get
			{
				if (dataFolder != null) return dataFolder;
				string env = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				return Path.GetFullPath(string.IsNullOrEmpty(env) ? "data" : env);
			}
			set { dataFolder = value; }
		}

		internal enum Mode { Play, Scene, Prefab }
		internal static Mode mode;
		internal static int lastId;
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<GameObject> templates = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<KeyValuePair<Object, double>> doomed = new List<KeyValuePair<Object, double>>();

		// The simulated clock: time and fixedTime are scaled, realtime is not.
		internal static double time, fixedTime, realtime;
		internal static float deltaTime, timeScale = 1f, fixedDeltaTime = 0.02f;
		internal static int frameCount;
		internal static bool inFixed;
		internal static int loadedLevel;
		internal static string loadedLevelName = "";
		static string pendingLevel;
		static AsyncOperation pendingOp;

		// A fresh world: every object gone (destroyed ones compare == null; no messages), the clock at 0, PlayerPrefs
		// read again from DataFolder, and WorldReset for the other parts.
		public static void Reset()
		{
			foreach (GameObject go in objects) Gone(go);
			foreach (GameObject go in templates) Gone(go);
			objects.Clear(); templates.Clear(); behaviours.Clear(); coroutines.Clear(); doomed.Clear();
			mode = Mode.Play;
			time = fixedTime = realtime = 0;
			deltaTime = 0f; timeScale = 1f; fixedDeltaTime = 0.02f;
			frameCount = fixedRounds = 0;
			inFixed = false;
			loadedLevel = 0; loadedLevelName = "";
			pendingLevel = null; pendingOp = null;
			QuitRequested = false;
			Application.targetFrameRate = -1;
			PlayerPrefs.Load();
			WorldReset?.Invoke();
		}

		static void Gone(GameObject go)
		{
			go.destroyed = true;
			foreach (Component c in go.components) c.destroyed = true;
		}

		// Builds the first scene (no OnLevelWasLoaded for it, as in Unity).
		public static void Boot(string scene) { LoadNow(scene, false); }

		// Objects made inside build() are prefab templates: outside the world, never woken, only copied by Instantiate.
		public static GameObject BuildPrefab(Func<GameObject> build)
		{
			Mode old = mode;
			mode = Mode.Prefab;
			try { return build(); }
			finally { mode = old; }
		}

		internal static void Register(GameObject go)
		{
			if (mode == Mode.Prefab) { go.template = true; templates.Add(go); }
			else objects.Add(go);
		}

		public static void Frame()
		{
			frameCount++;
			// Each frame advances real time by exactly 1/60 s and scaled time by timeScale/60,
			// whatever the wall clock did, unlike Unity, which measures each frame.
			realtime += 1.0 / 60.0;
			deltaTime = timeScale / 60f;
			time += deltaTime;
			FrameStarting?.Invoke();
			for (int i = 0; i < 10 && Starts(); i++) { }

			int rounds = 0;
			// At most 50 fixed rounds run per frame; past that, or with a fixedDeltaTime of 0 or
			// less, fixedTime jumps to time and the backlog is dropped, where Unity instead limits
			// the frame with Time.maximumDeltaTime.
			while (fixedDeltaTime > 0f && fixedTime + fixedDeltaTime <= time + 1e-7 && rounds < 50)
			{
				rounds++;
				fixedRounds++;
				fixedTime += fixedDeltaTime;
				inFixed = true;
				Phase("FixedUpdate");
				PhysicsStep?.Invoke(fixedDeltaTime);
				ResumeFixed();
				inFixed = false;
			}
			if (fixedDeltaTime <= 0f || rounds == 50) fixedTime = time;

			Phase("Update");
			ResumeRoutines();
			Phase("LateUpdate");
			GUIStarting?.Invoke();
			// OnGUI is sent once per frame here, where Unity sends it at least twice, for the
			// layout and repaint events.
			Phase("OnGUI");
			GUIEnded?.Invoke();

			for (int i = 0; i < 10 && DestroyDue(); i++) { }
			if (pendingLevel != null)
			{
				string level = pendingLevel;
				AsyncOperation op = pendingOp;
				pendingLevel = null; pendingOp = null;
				// An async load finishes in one step at the end of the frame that asked for it,
				// unlike Unity's LoadLevelAsync, which loads over later frames.
				LoadNow(level, true);
				if (op != null) op.isDone = true;
			}
			objects.RemoveAll(g => g.destroyed);
			behaviours.RemoveAll(b => b.destroyed);
			coroutines.RemoveAll(c => c.done);
		}

		static bool Starts()
		{
			bool any = false;
			foreach (MonoBehaviour b in behaviours.ToArray())
			{
				if (b.destroyed || !b.awoken || b.started || !b.enabled || !b.go.activeInHierarchy) continue;
				b.started = any = true;
				Send(b, "Start", null, false);
			}
			return any;
		}

		static void Phase(string message)
		{
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (!b.destroyed && b.started && b.enabled && b.go.activeInHierarchy) Send(b, message, null, false);
		}

		// Scene loads take effect at the end of the frame (Application.LoadLevel*).
		internal static bool RequestLoad(string name, AsyncOperation op)
		{
			if (!SceneNames.Contains(name))
			{
				Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return false;
			}
			pendingLevel = name;
			pendingOp = op;
			return true;
		}

		static void LoadNow(string name, bool notify)
		{
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && (object)go.transform.parentField == null && !go.keep) DestroyNow(go);
			objects.RemoveAll(g => g.destroyed);
			behaviours.RemoveAll(b => b.destroyed);
			Mode old = mode;
			mode = Mode.Scene;
			bool built = false;
			try { built = SceneBuilder != null && SceneBuilder(name); }
			catch (Exception e) { LogException(e); }
			finally { mode = old; }
			if (!built) Debug.LogError("Scene '" + name + "' has no builder.");
			loadedLevel = SceneNames.IndexOf(name);
			loadedLevelName = name;
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (!b.destroyed && !b.awoken && b.go.activeInHierarchy) Awaken(b);
			if (notify)
				foreach (MonoBehaviour b in behaviours.ToArray())
					if (!b.destroyed && b.awoken && b.go.activeInHierarchy) Send(b, "OnLevelWasLoaded", loadedLevel, true);
		}

		internal static void Awaken(MonoBehaviour b)
		{
			if (b.awoken) return;
			b.awoken = true;
			Send(b, "Awake", null, false);
		}

		// After an object's active state (or parent) changed: wake what became active, stop coroutines of what did not.
		internal static void ActiveChanged(GameObject go)
		{
			if (go.template || go.destroyed) return;
			foreach (Transform t in go.transform.Descendants())
			{
				bool active = t.go.activeInHierarchy;
				foreach (Component c in t.go.components.ToArray())
				{
					if (!(c is MonoBehaviour b) || b.destroyed) continue;
					// Active changes send no OnEnable or OnDisable, unlike Unity: deactivation
					// only stops coroutines, and activation only sends Awake to behaviours not yet
					// woken.
					if (!active) StopAll(b);
					else if (mode == Mode.Play) Awaken(b);
				}
			}
		}

		internal static void QueueDestroy(Object obj, float delay)
		{
			doomed.Add(new KeyValuePair<Object, double>(obj, time + delay));
		}

		static bool DestroyDue()
		{
			var due = doomed.FindAll(d => d.Value <= time + 1e-7);
			if (due.Count == 0) return false;
			doomed.RemoveAll(d => d.Value <= time + 1e-7);
			foreach (var d in due) DestroyNow(d.Key);
			return true;
		}

		internal static void DestroyNow(Object o)
		{
			if ((object)o == null || o.destroyed) return;
			if (o is GameObject go)
			{
				if (go.template) return;
				DestroyTree(go);
				Transform t = go.transform;
				if ((object)t.parentField != null) t.parentField.children.Remove(t);
				t.parentField = null;
			}
			else if (o is Transform) Debug.LogError("Destroying the transform component is not permitted.");
			else if (o is Component c)
			{
				if (c.go.template) return;
				if (c is MonoBehaviour b) Ending(b);
				c.destroyed = true;
				c.go.components.Remove(c);
			}
			else o.destroyed = true;
		}

		static void DestroyTree(GameObject go)
		{
			if (go.destroyed) return;
			foreach (Transform child in go.transform.children.ToArray()) DestroyTree(child.go);
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour b && !b.destroyed) Ending(b);
			Gone(go);
		}

		static void Ending(MonoBehaviour b)
		{
			if (b.awoken) Send(b, "OnDestroy", null, false);
			StopAll(b);
		}

		// Instantiate: copies the hierarchy, then the serialized fields (references into the copy go to the copies),
		// then wakes the active copies (after the build, while a scene is being built).
		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.go;
			if ((object)src == null) return original.CloneAsset();
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			var pairs = new List<KeyValuePair<Component, Component>>();
			GameObject copy = CopyTree(src, null, map, pairs);
			copy.name = src.name + "(Clone)";
			foreach (var p in pairs) Serial.Copy(p.Key, p.Value, map);
			if (position.HasValue) copy.transform.localPosition = position.Value;
			if (rotation.HasValue) copy.transform.localRotation = rotation.Value;
			if (mode == Mode.Play && !copy.template)
				foreach (Transform t in copy.transform.Descendants())
					if (t.go.activeInHierarchy)
						foreach (Component c in t.go.components.ToArray())
							if (c is MonoBehaviour b && !b.destroyed) Awaken(b);
			return map[original];
		}

		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			var go = new GameObject(src.name) { tag = src.tag, layer = src.layer };
			go.activeField = src.activeField;
			map[src] = go;
			map[src.transform] = go.transform;
			Transform t = go.transform, s = src.transform;
			if ((object)parent != null) { t.parentField = parent; parent.children.Add(t); }
			t.localPosition = s.localPosition;
			t.localRotation = s.localRotation;
			t.localScale = s.localScale;
			foreach (Component c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component n = go.AddRaw(c.GetType());
				map[c] = n;
				pairs.Add(new KeyValuePair<Component, Component>(c, n));
			}
			foreach (Transform child in s.children) CopyTree(child.go, t, map, pairs);
			return go;
		}

		// Messages: the most-derived declaration of the name (private too) runs; one with a parameter when there is an
		// argument to pass. An IEnumerator result runs as a coroutine. Exceptions are logged, as Unity does.
		static readonly Dictionary<(Type, string, bool), MethodInfo> messages = new Dictionary<(Type, string, bool), MethodInfo>();

		internal static MethodInfo FindMessage(Type type, string name, bool hasArg)
		{
			var key = (type, name, hasArg);
			if (messages.TryGetValue(key, out MethodInfo found)) return found;
			for (Type k = type; k != null && k != typeof(MonoBehaviour); k = k.BaseType)
			{
				MethodInfo none = null, one = null;
				foreach (MethodInfo m in k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.IsGenericMethodDefinition) continue;
					int n = m.GetParameters().Length;
					if (n == 0) none = m;
					else if (n == 1) one = m;
				}
				if (none != null || one != null) { found = hasArg ? one ?? none : none ?? one; break; }
			}
			messages[key] = found;
			return found;
		}

		internal static bool Send(MonoBehaviour b, string name, object arg, bool hasArg)
		{
			MethodInfo m = FindMessage(b.GetType(), name, hasArg);
			if (m == null) return false;
			try
			{
				object result = m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { arg });
				// Any message that returns an IEnumerator, Update and LateUpdate included, is
				// started as a coroutine here; Unity does not accept Update as a coroutine.
				if (result is System.Collections.IEnumerator routine) StartRoutine(b, routine, null);
			}
			catch (TargetInvocationException e) { LogException(e.InnerException ?? e); }
			catch (ArgumentException e) { Debug.LogError(name + ": " + e.Message); }
			return true;
		}

		internal static void LogException(Exception e) { Console.Error.WriteLine(e.ToString()); }
	}
}
