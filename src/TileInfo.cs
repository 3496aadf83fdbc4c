/*
 * Value record of a tile's type name, position and z scale.
 */
using UnityEngine;

public struct TileInfo {
	public string type;
	public Vector3 pos;
	public float zScale;
	
	public TileInfo(string type, Vector3 pos, float zScale){
		this.type = type;
		this.pos = pos;
		this.zScale = zScale;
	}
}
