// Stand-in for Unity's Transform (UnityEngine): a real hierarchy of local position, rotation and scale; world values are
// composed through the parents; setting parent keeps the world pose; enumerating it yields the direct children.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform parentField;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		internal Transform() { }

		public Vector3 position
		{
			get { return (object)parentField == null ? localPosition : parentField.TransformPoint(localPosition); }
			set { localPosition = (object)parentField == null ? value : parentField.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return (object)parentField == null ? localRotation : parentField.rotation * localRotation; }
			set { localRotation = (object)parentField == null ? value : Quaternion.Inverse(parentField.rotation) * value; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

		public Vector3 lossyScale
		{
			// The local scales are multiplied axis by axis up the parent chain, ignoring the
			// rotations between them. Unity derives lossyScale from the world matrix, so the two
			// differ under a rotated parent with non-uniform scale.
			get { return (object)parentField == null ? localScale : Vector3.Scale(parentField.lossyScale, localScale); }
		}

		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		// Unity's setter keeps the world position, rotation and (as far as it can) scale.
		public Transform parent
		{
			get { return parentField; }
			set
			{
				if ((object)value == parentField) return;
				for (Transform p = value; (object)p != null; p = p.parentField)
					if ((object)p == this) return;
				Vector3 pos = position, scale = lossyScale;
				Quaternion rot = rotation;
				if ((object)parentField != null) parentField.children.Remove(this);
				parentField = value;
				if ((object)value != null) value.children.Add(this);
				position = pos;
				rotation = rot;
				Vector3 ps = (object)value == null ? Vector3.one : value.lossyScale;
				localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
				Engine.ActiveChanged(go);
			}
		}

		static float Div(float a, float b) { return b == 0f ? a : a / b; }

		public Transform root
		{
			get
			{
				Transform r = this;
				while ((object)r.parentField != null) r = r.parentField;
				return r;
			}
		}

		public int childCount { get { return children.Count; } }
		/// <summary>
		/// An index outside 0 to childCount - 1 throws the list's ArgumentOutOfRangeException here,
		/// whereas Unity throws a UnityException for a child index out of bounds.
		/// </summary>
		public Transform GetChild(int index) { return children[index]; }

		// A child by name, or a path of names ("a/b") below this transform; inactive ones too.
		public Transform Find(string name)
		{
			Transform cur = this;
			foreach (string part in name.Split('/'))
			{
				Transform next = null;
				foreach (Transform c in cur.children)
					if (c.go.name == part) { next = c; break; }
				if ((object)next == null) return null;
				cur = next;
			}
			return cur;
		}

		public Transform FindChild(string name) { return Find(name); }

		// The first child with that name, an active one if there is one (GameObject.Find paths).
		internal Transform ActiveChild(string name)
		{
			Transform found = null;
			foreach (Transform c in children)
				if (c.go.name == name)
				{
					if (c.go.activeField) return c;
					if ((object)found == null) found = c;
				}
			return found;
		}

		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		// This transform and all below it, depth first.
		internal List<Transform> Descendants()
		{
			var list = new List<Transform>();
			Collect(list);
			return list;
		}

		void Collect(List<Transform> list)
		{
			list.Add(this);
			foreach (Transform c in children) c.Collect(list);
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			for (Transform t = this; (object)t != null; t = t.parentField)
				p = t.localRotation * Vector3.Scale(t.localScale, p) + t.localPosition;
			return p;
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if ((object)parentField != null) p = parentField.InverseTransformPoint(p);
			p = Quaternion.Inverse(localRotation) * (p - localPosition);
			Vector3 s = localScale;
			return new Vector3(Div(p.x, s.x), Div(p.y, s.y), Div(p.z, s.z));
		}

		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
		public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }

		public void Rotate(Vector3 eulerAngles) { localRotation = localRotation * Quaternion.Euler(eulerAngles); }
		public void Rotate(float xAngle, float yAngle, float zAngle) { Rotate(new Vector3(xAngle, yAngle, zAngle)); }
	}
}
