// Stand-in for Unity's Mesh, MeshFilter and TextMesh/Font (UnityEngine): geometry holders; a blank `new Mesh()` has unit
// bounds until it gets triangles or RecalculateBounds; MeshFilter.mesh hands out the filter's own copy, as Unity does.
namespace UnityEngine
{
	public class Mesh : Object
	{
		internal object owner;	// the filter whose own copy this is
		Vector3[] verts = new Vector3[0];
		Vector2[] uvs = new Vector2[0];
		int[] tris = new int[0];

		public Bounds bounds { get; set; } = new Bounds(Vector3.zero, Vector3.one);
		public Mesh() { }
		internal Mesh(Mesh m) { name = m.name + " Instance"; verts = m.verts; uvs = m.uvs; tris = m.tris; bounds = m.bounds; }

		public Vector3[] vertices { get { return (Vector3[])verts.Clone(); } set { verts = (Vector3[])value.Clone(); } }
		public int vertexCount { get { return verts.Length; } }
		public Vector2[] uv { get { return (Vector2[])uvs.Clone(); } set { uvs = (Vector2[])value.Clone(); } }
		public int[] triangles { get { return (int[])tris.Clone(); } set { tris = (int[])value.Clone(); RecalculateBounds(); } }

		public void RecalculateBounds()
		{
			if (verts.Length == 0) { bounds = new Bounds(Vector3.zero, Vector3.zero); return; }
			Vector3 lo = verts[0], hi = verts[0];
			foreach (Vector3 v in verts)
			{
				lo = new Vector3(System.Math.Min(lo.x, v.x), System.Math.Min(lo.y, v.y), System.Math.Min(lo.z, v.z));
				hi = new Vector3(System.Math.Max(hi.x, v.x), System.Math.Max(hi.y, v.y), System.Math.Max(hi.z, v.z));
			}
			bounds = new Bounds((lo + hi) * 0.5f, hi - lo);
		}

		public void RecalculateNormals() { }	// nothing is lit or drawn
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }

		public Mesh mesh
		{
			get
			{
				if ((object)sharedMesh != null && sharedMesh.owner != (object)this) sharedMesh = new Mesh(sharedMesh) { owner = this };
				return sharedMesh;
			}
			set { sharedMesh = value; }
		}
	}

	public class Font : Object { }

	public class TextMesh : Component
	{
		public string text { get; set; } = "";
		public Font font { get; set; }
	}
}
