// Stand-in for Unity's GameObject (UnityEngine): name, tag, layer, (Unity 4) active state, components, Find by name or
// "/A/B" path, SendMessage to the most-derived declaration (private too), and the Unity 4 component shortcuts.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeField = true, template, keep;
		readonly Transform t;

		/// <summary>
		/// Any string is accepted as a tag here, where Unity rejects a tag that is not defined in
		/// its tag list.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }
		public Transform transform { get { return t; } }
		public GameObject gameObject { get { return this; } }

		public GameObject() : this("New Game Object") { }

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			t = new Transform();
			t.go = this;
			this.components.Add(t);
			Engine.Register(this);
			foreach (Type type in components) AddComponent(type);
		}

		public bool activeSelf { get { return activeField; } }

		public bool activeInHierarchy
		{
			get
			{
				for (Transform p = t; (object)p != null; p = p.parentField)
					if (!p.go.activeField) return false;
				return true;
			}
		}

		// Unity 4's active: reads as activeInHierarchy, sets like SetActive.
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

		public void SetActive(bool value)
		{
			if (activeField == value) return;
			activeField = value;
			Engine.ActiveChanged(this);
		}

		public void SetActiveRecursively(bool state)
		{
			foreach (Transform c in t.Descendants()) c.go.activeField = state;
			Engine.ActiveChanged(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (req.m_Type0 != null && !req.m_Type0.IsAbstract && GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
			Component c = AddRaw(type);
			if (c is MonoBehaviour mb)
			{
				Serial.FillDefaults(mb);
				if (Engine.mode == Engine.Mode.Play && !template && activeInHierarchy) Engine.Awaken(mb);
			}
			return c;
		}

		internal Component AddRaw(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			components.Add(c);
			if (c is MonoBehaviour mb && !template) Engine.behaviours.Add(mb);
			return c;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}

		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

		public T GetComponentInChildren<T>() where T : Component
		{
			foreach (Transform d in t.Descendants())
				if (d.go.activeInHierarchy && d.go.GetComponent(typeof(T)) is T c) return c;
			return null;
		}

		public T[] GetComponentsInChildren<T>() where T : Component { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
		{
			var list = new List<T>();
			foreach (Transform d in t.Descendants())
			{
				if (!includeInactive && !d.go.activeInHierarchy) continue;
				foreach (Component c in d.go.components)
					if (!c.destroyed && c is T tc) list.Add(tc);
			}
			return list.ToArray();
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			if (!destroyed && !template && activeInHierarchy)
				foreach (Component c in components.ToArray())
					if (c is MonoBehaviour mb && !mb.destroyed && Engine.Send(mb, methodName, value, true)) received = true;
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		// Nothing is animated, so sampling a clip leaves the pose as it is.
		public void SampleAnimation(AnimationClip clip, float time) { }

		// First active object with that name; with a '/', a path of names from a root ("/A/B") or from any object ("A/B").
		public static GameObject Find(string name)
		{
			if (name.IndexOf('/') < 0)
			{
				foreach (GameObject go in Engine.objects)
					if (!go.destroyed && go.name == name && go.activeInHierarchy) return go;
				return null;
			}
			bool rooted = name.StartsWith("/");
			string[] parts = name.Substring(rooted ? 1 : 0).Split('/');
			foreach (GameObject go in Engine.objects)
			{
				if (go.destroyed || go.name != parts[0] || (rooted && (object)go.t.parentField != null)) continue;
				Transform cur = go.t;
				for (int i = 1; i < parts.Length && (object)cur != null; i++) cur = cur.ActiveChild(parts[i]);
				if ((object)cur != null && cur.go.activeInHierarchy) return cur.go;
			}
			return null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			// A tag that no object has gives an empty array here, even one never defined, where
			// Unity throws for an undefined tag.
			var list = new List<GameObject>();
			foreach (GameObject go in Engine.objects)
				if (!go.destroyed && go.tag == tag && go.activeInHierarchy) list.Add(go);
			return list.ToArray();
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public GUITexture guiTexture { get { return GetComponent<GUITexture>(); } }
	}
}
