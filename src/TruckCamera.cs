/*
 * Keeps the main camera beside its target (the truck, or whatever the game points it at) at
 * offset; x is the camera's distance across the track, since it looks along -x at the z-y plane.
 * startOffset keeps the offset the camera began with, so zoom effects can restore it.
 * DesiredZoomOutFactor (0 for normal framing) eases the camera further out, e.g. while the truck
 * flies high above the ground. A null target stops the camera where it is.
 */
using UnityEngine;

public class TruckCamera : MonoBehaviour
{
	public Transform target;
	public Vector3 offset;
	[HideInInspector]
	public Vector3 startOffset;
	/// <summary>
	/// Share of the way to its goal position the camera covers per second of game time.
	/// </summary>
	public float followSpeed = 8f;
	public float zoomSpeed = 1.5f;
	
	float desiredZoomOutFactor;
	float zoomOutFactor;
	Transform t;
	
	public float DesiredZoomOutFactor
	{
		get
		{
			return desiredZoomOutFactor;
		}
		set
		{
			desiredZoomOutFactor = value;
		}
	}
	
	void Awake()
	{
		t = transform;
		startOffset = offset;
	}
	
	void Start()
	{
		if (target != null)
		{
			t.position = target.position + offset;
		}
	}
	
	void LateUpdate()
	{
		if (target == null)
		{
			return;
		}
		
		zoomOutFactor = Mathf.Lerp(zoomOutFactor, desiredZoomOutFactor, Time.deltaTime * zoomSpeed);
		Vector3 goal = target.position + offset + new Vector3(zoomOutFactor, 0f, 0f);
		t.position = Vector3.Lerp(t.position, goal, Time.deltaTime * followSpeed);
	}
}
