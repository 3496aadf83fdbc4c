/*
 * Value record of a special object's type name and position.
 */
using UnityEngine;

public struct SpecialInfo {
	public string type;
	public Vector3 pos;
	
	public SpecialInfo(string type, Vector3 pos){
		this.type = type;
		this.pos = pos;
	}
}
