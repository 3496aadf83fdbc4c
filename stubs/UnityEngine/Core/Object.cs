// Stand-in for Unity's Object (UnityEngine): a destroyed object compares == null and converts to false but stays usable
// as a C# object; Destroy takes effect at the end of the frame; Instantiate copies a GameObject hierarchy (serialized
// fields, with references inside the copy pointing to the copies) and wakes the copy.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		int id = ++Engine.lastId;
		string objectName = "";

		public string name
		{
			get { return this is Component c && (object)c.go != null ? c.go.name : objectName; }
			set { if (this is Component c && (object)c.go != null) c.go.name = value; else objectName = value; }
		}

		public int GetInstanceID() { return id; }

		public static Object Instantiate(Object original)
		{
			return Engine.Clone(original, null, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Engine.Clone(original, position, rotation);
		}

		// Any other Object (an asset such as a Material) is copied member by member.
		internal Object CloneAsset()
		{
			var o = (Object)MemberwiseClone();
			o.id = ++Engine.lastId;
			o.destroyed = false;
			o.objectName = objectName + "(Clone)";
			return o;
		}

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { if (obj != null) Engine.QueueDestroy(obj, t); }
		public static void DestroyImmediate(Object obj) { if (obj != null) Engine.DestroyNow(obj); }

		// Marks the root of the object's hierarchy as kept through scene loads.
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.go;
			if (go != null) go.transform.root.gameObject.keep = true;
		}

		// Live objects of the world (not templates) on active GameObjects, in creation order; the array's element type
		// is `type`, so `as Button[]` works.
		public static Object[] FindObjectsOfType(Type type)
		{
			var list = new List<Object>();
			foreach (GameObject go in Engine.objects)
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) list.Add(go);
				foreach (Component c in go.components)
					if (!c.destroyed && type.IsInstanceOfType(c)) list.Add(c);
			}
			var result = (Object[])Array.CreateInstance(type, list.Count);
			for (int i = 0; i < list.Count; i++) result[i] = list[i];
			return result;
		}

		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = (object)a == null || a.destroyed, bNull = (object)b == null || b.destroyed;
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return o != null; }
		public override bool Equals(object other) { return (other == null || other is Object) && this == (other as Object); }
		public override int GetHashCode() { return id; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
	}
}
