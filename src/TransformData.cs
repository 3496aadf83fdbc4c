/*
 * A snapshot of a transform's local position, rotation and scale, kept so it can be put back.
 */
using UnityEngine;

public struct TransformData
{
	public Vector3 localPosition;
	public Quaternion localRotation;
	public Vector3 localScale;
	
	public TransformData(Vector3 localPosition, Quaternion localRotation, Vector3 localScale)
	{
		this.localPosition = localPosition;
		this.localRotation = localRotation;
		this.localScale = localScale;
	}
}
