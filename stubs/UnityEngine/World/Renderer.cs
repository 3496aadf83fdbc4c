// Stand-in for Unity's Renderer family (UnityEngine): nothing is drawn; a renderer holds enabled and its materials
// (`material`/`materials` hand out this renderer's own copies, as Unity does); bounds follow the transform and the mesh.
namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
		Material[] mats = new Material[1];

		public Material sharedMaterial
		{
			get { return mats.Length > 0 ? mats[0] : null; }
			set { if (mats.Length == 0) mats = new Material[1]; mats[0] = value; }
		}
		public Material[] sharedMaterials { get { return (Material[])mats.Clone(); } set { mats = (Material[])value.Clone(); } }
		public Material material { get { return mats.Length > 0 ? Own(0) : null; } set { sharedMaterial = value; } }
		public Material[] materials
		{
			get { for (int i = 0; i < mats.Length; i++) Own(i); return (Material[])mats.Clone(); }
			set { mats = (Material[])value.Clone(); }
		}

		// The first use through `material` swaps in a copy that only this renderer uses.
		Material Own(int i)
		{
			Material m = mats[i];
			if ((object)m != null && m.owner != (object)this) mats[i] = m = new Material(m) { name = m.name + " (Instance)", owner = this };
			return m;
		}

		public Bounds bounds
		{
			get
			{
				var mf = GetComponent<MeshFilter>();
				Mesh mesh = mf != null ? mf.sharedMesh : null;
				return mesh != null ? Physics.WorldBox(transform, mesh.bounds.center, mesh.bounds.size) : Physics.WorldBox(transform, Vector3.zero, Vector3.one);
			}
		}
	}

	public class MeshRenderer : Renderer { }
	public class LineRenderer : Renderer { }
	public class TrailRenderer : Renderer { }
	public class ParticleRenderer : Renderer { }
}
