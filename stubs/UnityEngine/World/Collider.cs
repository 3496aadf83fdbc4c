// Stand-in for Unity's Collider, BoxCollider and MeshCollider (UnityEngine): shapes are their world-space bounding boxes
// (what Physics.cs tests rays and overlaps against). A BoxCollider with no size set fits its MeshFilter's mesh, as Unity's
// does when added; a MeshCollider with no mesh set uses the MeshFilter's.
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger;

		// The Rigidbody on this object or the nearest parent.
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					var r = t.GetComponent<Rigidbody>();
					if (r != null) return r;
				}
				return null;
			}
		}

		internal Mesh FilterMesh { get { var mf = GetComponent<MeshFilter>(); return mf != null ? mf.sharedMesh : null; } }

		public virtual Bounds bounds { get { return Physics.WorldBox(transform, Vector3.zero, Vector3.one); } }
	}

	public class BoxCollider : Collider
	{
		bool fitted;
		Vector3 c, s = Vector3.one;

		void Fit()
		{
			if (fitted) return;
			fitted = true;
			Mesh m = FilterMesh;
			if (m != null) { c = m.bounds.center; s = m.bounds.size; }
		}

		public Vector3 center { get { Fit(); return c; } set { Fit(); c = value; } }
		public Vector3 size { get { Fit(); return s; } set { Fit(); s = value; } }
		public override Bounds bounds { get { return Physics.WorldBox(transform, center, size); } }
	}

	public class MeshCollider : Collider
	{
		Mesh mesh;
		public Mesh sharedMesh { get { return mesh != null ? mesh : FilterMesh; } set { mesh = value; } }

		public override Bounds bounds
		{
			get { Mesh m = sharedMesh; return m != null ? Physics.WorldBox(transform, m.bounds.center, m.bounds.size) : base.bounds; }
		}
	}
}
