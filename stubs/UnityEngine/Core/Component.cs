// Stand-in for Unity's Component, Behaviour and MonoBehaviour (UnityEngine): components live on a GameObject; a
// MonoBehaviour's messages (Awake, Start, Update...) are called by Engine; coroutines run in Engine's frame loop.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject go;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }

		public T GetComponent<T>() where T : Component { return go.GetComponent<T>(); }
		public T GetComponentInChildren<T>() where T : Component { return go.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() where T : Component { return go.GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component { return go.GetComponentsInChildren<T>(includeInactive); }

		public Renderer renderer { get { return go.renderer; } }
		public AudioSource audio { get { return go.audio; } }
		public Rigidbody rigidbody { get { return go.rigidbody; } }
		public Collider collider { get { return go.collider; } }
		public Camera camera { get { return go.camera; } }
		public Animation animation { get { return go.animation; } }
		public GUITexture guiTexture { get { return go.guiTexture; } }
	}

	public class Behaviour : Component
	{
		/// <summary>
		/// Setting enabled here only changes a flag and sends no OnEnable or OnDisable, unlike
		/// Unity; a disabled behaviour only misses Start and the per-frame messages.
		/// </summary>
		public bool enabled { get; set; } = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;
		internal readonly List<Coroutine> running = new List<Coroutine>();

		public bool useGUILayout { get; set; } = true;

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartRoutine(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

		// By name: the method (private too) of the most-derived declaration; only these can be stopped by name.
		public Coroutine StartCoroutine(string methodName, object value)
		{
			var m = Engine.FindMessage(GetType(), methodName, value != null);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return Engine.DoneRoutine(this);
			}
			var routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
			return Engine.StartRoutine(this, routine, methodName);
		}

		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in running.ToArray())
				if (c.method == methodName) Engine.StopRoutine(c);
		}

		public static void print(object message) { Debug.Log(message); }
	}
}
