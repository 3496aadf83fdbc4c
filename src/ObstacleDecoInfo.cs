/*
 * Value record of an obstacle's or decoration's type name, position, rotation and scale.
 */
using UnityEngine;

public struct ObstacleDecoInfo {
	public string type;
	public Vector3 pos, rot, scale;
	
	public ObstacleDecoInfo(string type, Vector3 pos, Vector3 rot, Vector3 scale){
		this.type = type;
		this.pos = pos;
		this.rot = rot;
		this.scale = scale;
	}
}
