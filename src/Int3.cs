using UnityEngine;

// Three whole numbers, used as per-axis switches (1 = on, 0 = off).
[System.Serializable]
public struct Int3
{
	public int x;
	public int y;
	public int z;
	
	public Int3(int x, int y, int z)
	{
		this.x = x;
		this.y = y;
		this.z = z;
	}
	
	// Multiplies each axis of v by the matching switch.
	public static Vector3 ScaleVector3(Vector3 v, Int3 s)
	{
		return new Vector3(v.x * s.x, v.y * s.y, v.z * s.z);
	}
}
