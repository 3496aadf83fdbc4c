/*
 * One wheel of a JCar: its transform, the pose it was built with, and what the last physics step
 * found under it. JCar fills floorcontact from a raycast down from the wheel every step.
 */
using UnityEngine;

public class WheelData
{
	public Transform transform;
	public Vector3 restLocalPosition;
	public Quaternion restLocalRotation;
	
	/// <summary>
	/// True while the ground is within the suspension travel below the wheel.
	/// </summary>
	public bool floorcontact;
	/// <summary>
	/// Distance of the wheel's rim above the ground along the car's down axis; negative when the
	/// wheel is pressed into it.
	/// </summary>
	public float groundDistance;
	/// <summary>
	/// Force the ground put on this wheel in the last step (mass times the stopped velocity per
	/// second).
	/// </summary>
	public float hitForce;
	
	public WheelData(Transform wheel)
	{
		transform = wheel;
		restLocalPosition = wheel.localPosition;
		restLocalRotation = wheel.localRotation;
	}
	
	public void Reset()
	{
		transform.localPosition = restLocalPosition;
		transform.localRotation = restLocalRotation;
		floorcontact = false;
		groundDistance = 0f;
		hitForce = 0f;
	}
}
