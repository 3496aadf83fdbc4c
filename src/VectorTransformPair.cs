using UnityEngine;

// A transform and a position that belongs to it (where a panel sits on or off screen).
[System.Serializable]
public class VectorTransformPair
{
	public Vector3 vec;
	public Transform t;
	
	public VectorTransformPair(Vector3 vec, Transform t)
	{
		this.vec = vec;
		this.t = t;
	}
}
