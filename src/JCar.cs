/*
 * The truck's drive model: raycast wheels, a gearbox and the engine sound. Awake builds the wheel
 * list (wheels[0] is the front wheel, wheels[1] the back one) and starts the engine loop. The
 * subclass calls HandleMotor once per physics step; each call raycasts down from every wheel
 * against the colliders, lets the ground hold the body up (the car carries its own weight, so it
 * falls with Physics.gravity when nothing is under it; a wheel presses on a body it stands on), pushes the body along its forward axis
 * while a wheel touches, updates MotorRPM from the forward speed and the gear, and sets the engine
 * pitch from the RPM while carControlsAudioPitch is on. Nothing here runs from Start, Update or
 * FixedUpdate, which the subclass declares for itself.
 */
using UnityEngine;

public class JCar : MonoBehaviour
{
	public Transform wheelFR;
	public Transform wheelBR;
	public float wheelRadius = 0.5f;
	/// <summary>
	/// How far below its rest position a wheel still finds the ground.
	/// </summary>
	public float suspensionTravel = 0.3f;
	/// <summary>
	/// Height of the car's origin above the ground when it lies on its roof or side; used only while
	/// no wheel touches.
	/// </summary>
	public float bodyClearance = 0.8f;
	/// <summary>
	/// Engine RPM per unit of forward speed in each gear; gear 0 is reverse. With these values gear 1
	/// reaches the usual 2700 RPM up-shift at 9 units/s and gear 5 runs out of revs at about 49.
	/// </summary>
	public float[] gearRatios = new float[] { 300f, 300f, 180f, 120f, 85f, 65f };
	public float idleRPM = 800f;
	public float maxRPM = 3200f;
	/// <summary>
	/// Forward acceleration at throttle 1 in the top gear; lower gears pull harder by the square
	/// root of their ratio to the top gear.
	/// </summary>
	public float motorAcceleration = 8f;
	public float brakeDeceleration = 30f;
	/// <summary>
	/// Fastest speed at which the ground pushes a sunken wheel back out.
	/// </summary>
	public float maxPushOutSpeed = 5f;
	public float minEnginePitch = 0.8f;
	public float maxEnginePitch = 1.6f;
	public bool carControlsAudioPitch = true;
	
	[HideInInspector]
	public WheelData[] wheels;
	/// <summary>
	/// The largest wheel force since the subclass last cleared it.
	/// </summary>
	[HideInInspector]
	public float greatestWheelHitForce;
	
	protected AudioSource audioSource;
	protected int currentGear = 1;
	
	float motorRPM;
	float wheelBase;
	Rigidbody carBody;
	Transform carT;
	
	// Rays start this far above a wheel so that they never begin inside the ground.
	const float rayLift = 1f;
	// Share of the pitch difference between the wheels that the ground corrects per step.
	const float groundAlign = 0.2f;
	
	public int CurrentGear
	{
		get
		{
			return currentGear;
		}
	}
	
	public float MotorRPM
	{
		get
		{
			return motorRPM;
		}
	}
	
	protected void Awake()
	{
		carT = transform;
		carBody = rigidbody;
		wheels = new WheelData[] { new WheelData(wheelFR), new WheelData(wheelBR) };
		wheelBase = Mathf.Max(0.5f, Mathf.Abs(wheelFR.localPosition.z - wheelBR.localPosition.z));
		motorRPM = idleRPM;
		
		audioSource = GetComponent<AudioSource>();
		if (!audioSource.isPlaying)
		{
			audioSource.loop = true;
			audioSource.Play();
		}
	}
	
	public void ShiftUp()
	{
		if (currentGear < gearRatios.Length - 1)
		{
			currentGear++;
		}
	}
	
	public void ShiftDown()
	{
		if (currentGear > 0)
		{
			currentGear--;
		}
	}
	
	/// <summary>
	/// One physics step of the car. accel drives in the direction of the gear (backwards in gear
	/// 0); with brake set, |accel| slows the car towards standstill instead.
	/// </summary>
	public void HandleMotor(float accel, bool brake)
	{
		float dt = Time.deltaTime;
		if (dt <= 0f || carBody.isKinematic)
		{
			return;
		}
		
		Vector3 up = carT.up;
		Vector3 v = carBody.velocity + Physics.gravity * dt;
		
		// Each touching wheel asks for the upward speed that brings its rim onto the ground within
		// this step; the body takes the largest, and the speed it loses is the wheel's hit force.
		float support = float.NegativeInfinity;
		foreach (WheelData w in wheels)
		{
			Vector3 center = w.transform.parent.TransformPoint(w.restLocalPosition);
			RaycastHit hit;
			w.floorcontact = CastToGround(center + up * rayLift, -up, rayLift + wheelRadius + suspensionTravel, out hit);
			w.hitForce = 0f;
			w.groundDistance = w.floorcontact ? hit.distance - rayLift - wheelRadius : suspensionTravel;
			w.transform.position = center - up * Mathf.Clamp(w.groundDistance, 0f, suspensionTravel);
			if (!w.floorcontact)
			{
				continue;
			}
			
			float needed = Mathf.Min(-w.groundDistance / dt, maxPushOutSpeed);
			if (needed > v.y)
			{
				w.hitForce = carBody.mass * (needed - v.y) / dt;
			}
			if (hit.rigidbody != null)
			{
				// the wheel presses on the body it stands on
				hit.rigidbody.AddForceAtPosition(-up * w.hitForce, hit.point);
			}
			greatestWheelHitForce = Mathf.Max(greatestWheelHitForce, w.hitForce);
			support = Mathf.Max(support, needed);
		}
		if (v.y < support)
		{
			v.y = support;
		}
		
		// The ground turns the car: with both wheels down it lines up with the ground, with one
		// down the other end falls (a positive x spin lowers the nose).
		WheelData front = wheels[0];
		WheelData back = wheels[1];
		Vector3 spin = carBody.angularVelocity;
		if (front.floorcontact && back.floorcontact)
		{
			spin.x = Mathf.Lerp(spin.x, (front.groundDistance - back.groundDistance) / wheelBase * groundAlign / dt, 0.5f);
		}
		else if (back.floorcontact)
		{
			spin.x -= 1.5f * Physics.gravity.y / wheelBase * dt;
		}
		else if (front.floorcontact)
		{
			spin.x += 1.5f * Physics.gravity.y / wheelBase * dt;
		}
		else
		{
			// No wheel down: the body itself rests on the ground when it lies on its roof or side.
			RaycastHit bodyHit;
			if (CastToGround(carT.position + Vector3.up * rayLift, Vector3.down, rayLift + bodyClearance, out bodyHit))
			{
				v.y = Mathf.Max(v.y, Mathf.Min((rayLift + bodyClearance - bodyHit.distance) / dt, maxPushOutSpeed));
				spin *= 0.9f;
				// Resting on its nose or tail, it topples the way its centre of mass leans past that end.
				if (Mathf.Abs(carT.forward.y) > Mathf.Abs(up.y))
				{
					spin.x -= 1.5f * Physics.gravity.y / wheelBase * Mathf.Sign(carT.forward.y) * carT.forward.z * dt;
				}
			}
		}
		carBody.angularVelocity = spin;
		
		Vector3 forward = carT.forward;
		float speed = Vector3.Dot(v, forward);
		motorRPM = Mathf.Max(idleRPM, Mathf.Abs(speed) * gearRatios[currentGear]);
		if (front.floorcontact || back.floorcontact)
		{
			if (brake)
			{
				float slowDown = Mathf.Min(Mathf.Abs(speed), Mathf.Abs(accel) * brakeDeceleration * dt);
				v -= forward * (Mathf.Sign(speed) * slowDown);
			}
			else if (accel > 0f && motorRPM < maxRPM)
			{
				float gearPull = Mathf.Sqrt(gearRatios[currentGear] / gearRatios[gearRatios.Length - 1]);
				v += forward * ((currentGear == 0 ? -1f : 1f) * accel * motorAcceleration * gearPull * dt);
			}
		}
		carBody.velocity = v;
		
		if (carControlsAudioPitch)
		{
			audioSource.pitch = Mathf.Lerp(minEnginePitch, maxEnginePitch, (motorRPM - idleRPM) / (maxRPM - idleRPM));
		}
	}
	
	/// <summary>
	/// Puts the wheels back on their built pose and forgets contact and forces, e.g. after the car
	/// was moved back to its start.
	/// </summary>
	public void ResetWheels()
	{
		foreach (WheelData w in wheels)
		{
			w.Reset();
		}
		greatestWheelHitForce = 0f;
		motorRPM = idleRPM;
	}
	
	/// <summary>
	/// Nearest solid collider on the ground, obstacle or default layer along the ray, passing
	/// through triggers and the car's own colliders; hit.distance is measured from origin.
	/// </summary>
	bool CastToGround(Vector3 origin, Vector3 direction, float length, out RaycastHit hit)
	{
		int mask = (1 << Layers.groundLayer) | (1 << Layers.obstacleLayer) | (1 << Layers.defaultLayer);
		float travelled = 0f;
		for (int i = 0; i < 4; i++)
		{
			if (!Physics.Raycast(new Ray(origin + direction * travelled, direction), out hit, length - travelled, mask))
			{
				return false;
			}
			if (!hit.collider.isTrigger && hit.rigidbody != carBody)
			{
				hit.distance += travelled;
				return true;
			}
			travelled += hit.distance + 0.01f;
		}
		hit = new RaycastHit();
		return false;
	}
}
