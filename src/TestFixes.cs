/*
 * Every frame, looks up the Car object and sets its rigidbody's center of mass.
 */
using UnityEngine;

public class TestFixes : MonoBehaviour {

	void Update () {
		
		Rigidbody carRB = GameObject.Find("Car").GetComponent<JCar>().rigidbody;
		
		carRB.centerOfMass = new Vector3(0.0f, -1.2f, 0.2f);
	}
}
