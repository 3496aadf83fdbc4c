/*
 * Orders Vector3 values by z alone, in ascending order, ignoring x and y.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TransformZCompare : Comparer<Vector3>
{
	public override int Compare(Vector3 x, Vector3 y)
	{
		return x.z.CompareTo(y.z);
	}
}
