/*
 * Eases the indicator along local x toward the target's local x each frame, with acceleration,
 * damping and a snap once it is close and slow.
 */
using UnityEngine;

public class PortalTabSelectionIndicator : MonoBehaviour
{
	/// <summary>
	/// While null, Update does nothing.
	/// </summary>
	Transform target;
	public float acceleration;
	float velocity;
	public float damping;
	public float minDistanceMagnitude, maxDistanceMagnitude;
	public float stopVelocityThreshold;
	public float stopDistanceThreshold;
	
	Transform t;

	public Transform Target
	{
		get { return target; }
		set { target = value; }
	}
	
	private void Awake()
	{
		t = transform;
	}
	
	private void Update()
	{
		if (target == null)
			return;
		
		var pos = t.localPosition;
		var targetX = target.localPosition.x;
		
		var dir = Mathf.Sign(targetX-pos.x);
		var dist = Mathf.Abs(targetX - pos.x);
		// Distance is clamped to [min, max] before the snap test, so that test never sees less
		// than minDistanceMagnitude.
		dist = Mathf.Clamp(dist, minDistanceMagnitude, maxDistanceMagnitude);
		
		if (dist < stopDistanceThreshold && Mathf.Abs(velocity) < stopVelocityThreshold)
		{
			velocity = 0f;
			pos.x = targetX;
		}
		else
		{
			velocity += acceleration * dir * Time.deltaTime;
			// Each frame removes damping × deltaTime of the velocity, so damping 2 at 0.02 s
			// removes 4%.
			velocity -= velocity * damping * Time.deltaTime;
			pos.x += velocity * Time.deltaTime;
		}
		
		t.localPosition = pos;
	}
}
