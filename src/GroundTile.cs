/*
 * One ground or ceiling piece of a level. The piece starts at its local origin and runs along +z
 * for length units (before scaling); startEndHeights holds the height of its surface at the start
 * (x) and at the end (y), so the next piece can be lined up with it. UV maps the textures of its
 * meshes from world y/z, so the texture runs on seamlessly across pieces however they are moved
 * or stretched.
 */
using UnityEngine;

public class GroundTile : MonoBehaviour
{
	public Vector2 startEndHeights;
	// Unscaled length of the piece along z.
	public float length = 20f;
	// Texture repeats per world unit.
	public float uvScale = 0.1f;
	
	// Length along z including the z scale; setting it stretches the piece to that length.
	public float ScaledLength
	{
		get { return length * transform.localScale.z; }
		set
		{
			Vector3 scale = transform.localScale;
			scale.z = value / length;
			transform.localScale = scale;
		}
	}
	
	public void UV()
	{
		foreach (MeshFilter mf in GetComponentsInChildren<MeshFilter>())
		{
			Mesh mesh = mf.mesh;
			if (mesh == null)
			{
				continue;
			}
			Vector3[] verts = mesh.vertices;
			Vector2[] uvs = new Vector2[verts.Length];
			for (int i = 0; i < verts.Length; i++)
			{
				Vector3 world = mf.transform.TransformPoint(verts[i]);
				uvs[i] = new Vector2(world.z * uvScale, world.y * uvScale);
			}
			mesh.uv = uvs;
		}
	}
}
