/*
 * Spins the object about one axis, using only the first true flag among x, y and z. Without
 * doRigidbody, Update turns the transform by speed degrees per second; with it, FixedUpdate steers
 * the rigidbody instead.
 */
using UnityEngine;

public class RotateMe : MonoBehaviour {
	public bool doRigidbody;
	public bool x;
	public bool y;
	public bool z;
	public float speed;
	
	void Update () {
		
		if(doRigidbody) return;
		
		Vector3 rotation = Vector3.zero;
		
		if(x){
			rotation = new Vector3(speed*Time.deltaTime,0,0);
		}
		else if(y){
			rotation = new Vector3(0,speed*Time.deltaTime,0);
		}
		else if(z){
			rotation = new Vector3(0,0,speed*Time.deltaTime);
		}
		
		transform.Rotate(rotation);
		
	}
	
	void FixedUpdate () {
	
		if(!doRigidbody) return;
		
		Vector3 rotation = Vector3.zero;
		
		if(x){
			rotation = new Vector3(speed*Time.deltaTime,0,0);
		}
		else if(y){
			rotation = new Vector3(0,speed*Time.deltaTime,0);
		}
		else if(z){
			rotation = new Vector3(0,0,speed*Time.deltaTime);
		}
		
		// Slerp clamps t to 1. With speed 90 and a 0.02-second step, the full 1.8° step is
		// applied; with speed 10, only 0.2 of its 0.2° step is applied.
		rigidbody.rotation = Quaternion.Slerp(rigidbody.rotation,
		                                      rigidbody.rotation*Quaternion.Euler(rotation),
		                                      Time.deltaTime*Mathf.Abs(speed));
		
	}
}
