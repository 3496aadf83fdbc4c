using UnityEngine;

// Points a mesh at one cell of a sprite sheet whose cells lie side by side along u.
public static class WorldUVMesh
{
	// Maps the mesh's u range onto cell cellIndex of cellCount cells; (mesh, 0, 1) shows the
	// whole sheet again. The mesh's current u range is taken as its full extent, so it can be
	// re-sliced any number of times.
	public static void SetUVRange(Mesh mesh, int cellIndex, int cellCount)
	{
		if (cellCount < 1)
			return;
		
		Vector2[] uv = mesh.uv;
		if (uv.Length == 0)
			return;
		
		float min = uv[0].x, max = uv[0].x;
		foreach (Vector2 p in uv)
		{
			min = Mathf.Min(min, p.x);
			max = Mathf.Max(max, p.x);
		}
		float range = max - min;
		
		for (int i = 0; i < uv.Length; i++)
		{
			float u = range > 0f ? (uv[i].x - min) / range : 0f;
			uv[i].x = (cellIndex + u) / cellCount;
		}
		mesh.uv = uv;
	}
}
