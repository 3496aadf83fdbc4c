/*
 * Turns player input into motor, gear and tilt torque for the truck built on JCar. It also watches
 * the wheels each frame to play impact sounds, detect flights, wheelies and flips, and trigger the
 * fall death. Update samples acceleration and tilt once per frame, and FixedUpdate applies them
 * each physics step through gear shifting, HandleMotor and the rotate methods. In the level editor
 * the car listens for mode changes. Entering edit mode snaps it back to its start pose, makes it
 * kinematic and disabled, and fades the engine out. Leaving edit mode restores physics and volume.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public class JControlledCar : JCar {

	public ParticleEmitter carExhaust;
	public ParticleRenderer carExhaustRenderer;
	public Material carExhaustMat;
	public Material carExhaustFireMat;
	public Material carExhaustSnowflakeMat;
	public float tilt;
	public float tiltSensitivity;
	public float tiltDeadZone;
	/// <summary>
	/// Shift thresholds on MotorRPM: above shiftUpRPM while accelerating shifts up, and below
	/// shiftDownRPM in a gear above 1 shifts down. The gap between the two values keeps the gear
	/// from flipping back and forth every step.
	/// </summary>
	public float shiftDownRPM = 1500f;
	public float shiftUpRPM = 2700f;
	/// <summary>
	/// Accumulates time with no wheel touching the ground. A flight starts only after more than 0.2
	/// s of this while the ground below is more than 0.5 units away.
	/// </summary>
	float noContactDuration;
	float noContactStartTimeThreshold = .2f;
	float noContactHeightThreshold = .5f;
	public bool inFlight;
	public bool noContact;
	public TruckCamera truckCam;
	public Transform wheelShineBack;
	public Transform wheelShineFront;
	public float acceleration;
	public Vector2 accelerationMinMax;
	private bool brake = false;

	/// <summary>
	/// The wheelie length is measured along world z from wheelieStartPos, which is re-set on every
	/// frame that wheels[0] is down.
	/// </summary>
	private float wheelieDist;
	private float wheelieStartPos;

	/// <summary>
	/// Sums the degrees turned per frame while in flight; it is checked and cleared once the truck
	/// is back on the ground.
	/// </summary>
	float angularCounter;
	Quaternion lastAngle;

	Transform t;
	Rigidbody rb;

	Vector3 carStartingPos;
	Quaternion carStartingRot;

	bool canPlayWheelHitSounds = true;
	public AudioClip[] impacts;
	public AudioClip[] impactsGround;

	public float impactThresh = 2000f;
	public float impactThreshHigh = 4000f;
	
	/// <summary>
	/// The most recent greatestWheelHitForce samples, newest first and capped at four, averaged to
	/// detect sudden force jumps.
	/// </summary>
	public List<float> wheelForceValues = new List<float>();

	void Start() {
		t = transform;
		rb = rigidbody;
		// Caps spin speed so tilt torque cannot rotate the truck arbitrarily fast.
		rb.maxAngularVelocity = 2f;
		SyncWheelShinePositions();

		// Lower drag while gravity is modified
		if (Physics.gravity.y != -12) {
			this.rigidbody.drag = 0.1f;
		}
		else {
			this.rigidbody.drag = 0.25f;
		}

		// The start pose is kept so entering edit mode can put the car back where the level placed
		// it.
		carStartingPos = t.position;
		carStartingRot = t.rotation;

		if (Utilities.IsLevelEditor) {
			LevelEditor.singleton.LevelEditorModeChanged += HandleLevelEditorModeChanged;
		} else {
			StartCoroutine(FadeInCarAudio());
		}
	}

	IEnumerator FadeInCarAudio () {
		// Volume rises by 0.1 per second, reaching 0.2 after about two seconds; the final
		// assignment removes any overshoot from the last step.
		while (audioSource.volume < 0.2f) {
			audioSource.volume += Time.deltaTime * 0.1f;
			yield return null;
		}
		audioSource.volume = 0.2f;
	}

	void HandleLevelEditorModeChanged(bool editModeEntered) {
		if (editModeEntered) {
			// Motion is cleared before teleporting so no leftover velocity carries into the
			// restored pose; a kinematic body is skipped.
			if (!rb.isKinematic) {
				rb.velocity = Vector3.zero;
				rb.angularVelocity = Vector3.zero;
			}
			t.position = carStartingPos;
			t.rotation = carStartingRot;
			ResetWheels();
			StartCoroutine(FadeOutEngineVolume());
			rb.isKinematic = true;
		} else { 
			StartCoroutine(CarVolumeUp());
			rb.isKinematic = false;
			rb.WakeUp();
		}
		SyncWheelShinePositions();
		// Disabling the component stops Update and FixedUpdate, so no input or motor force is
		// applied while editing.
		this.enabled = !editModeEntered;
	}

	public IEnumerator CarVolumeUp()
	{
		while(true)
		{
			// Rises by 1 per second, ten times faster than the start fade, and stops once past
			// 0.2.
			if(audioSource.volume > 0.2f)
			{
				break;
			}
			audioSource.volume += Time.deltaTime;
			yield return null;
		}

	}

	void OnDestroy() {
		// Unsubscribes so the editor event no longer calls into a destroyed component.
		if (Utilities.IsLevelEditor && LevelEditor.singleton != null) {
			LevelEditor.singleton.LevelEditorModeChanged -= HandleLevelEditorModeChanged;
		}
	}

	IEnumerator FadeOutEngineVolume() {
		float currentVolume = audioSource.volume;
		float currentPitch = audioSource.pitch;
		float targetVolume = 0.01f;
		float targetPitch = 0.7f;
		float duration = .5f;
		float startTime = Time.time;
		// Pitch and volume are lerped from their current values toward 0.7 and 0.01 over half a
		// second; the assignments after the loop land exactly on the targets.
		while (Time.time - startTime < duration) {
			float percentage = (Time.time - startTime) / duration;
			audioSource.pitch = Mathf.Lerp(currentPitch, targetPitch, percentage);
			audioSource.volume = Mathf.Lerp(currentVolume, targetVolume, percentage);
			yield return null;
		}
		audioSource.pitch = targetPitch;
		audioSource.volume = targetVolume;
	}

	float AverageList (List<float> list) {
		float total = 0;
		
		for (int i=0; i<list.Count; i++) {
			total += list[i];
		}
		
		return total/list.Count;
	}

	void Update() {
		// Read acceleration input
		acceleration = Mathf.Clamp(GameInput.CarAcceleration * Mathf.Max(Mathf.Abs(accelerationMinMax.x), Mathf.Abs(accelerationMinMax.y)), accelerationMinMax.x, accelerationMinMax.y);

		// Read tilt input
		tilt = GameInput.CarTilt;
		SyncWheelShinePositions();

		// Impact check: the four-sample average before and after adding this frame's force is
		// compared. Example: history 0,0,0,0 and a new sample of 10000 give averages 0 and 2500, a
		// rise of 2500 > 2000. That plays an impact at volume 0.2 + 2500 × 0.00006 = 0.35, and no
		// ground sound because 2500 < 4000. The flag blocks a second sound on consecutive rising
		// frames, and any frame without a big rise re-arms it.
		float startForce = AverageList(wheelForceValues);
		wheelForceValues.Insert(0, greatestWheelHitForce);
		if (wheelForceValues.Count > 4) {
			wheelForceValues.RemoveAt(4);
		}

		float endForce = AverageList(wheelForceValues);
		if(endForce - startForce > impactThresh && canPlayWheelHitSounds) {
			canPlayWheelHitSounds = false;
			float val = .2f;
			val += Mathf.Abs(endForce - startForce) * 0.00006f;
			AudioManager.Singleton.Play(impacts[UnityEngine.Random.Range(0, impacts.Length)], Mathf.Clamp(val, .2f, .5f));
			if (endForce - startForce > impactThreshHigh) {
				AudioManager.Singleton.Play(impactsGround[UnityEngine.Random.Range(0, impactsGround.Length)]);
			}
		} else {
			canPlayWheelHitSounds = true;
		}

		// Zeroed after sampling, so each frame's entry holds only the force set since the previous
		// frame.
		greatestWheelHitForce = 0;
		
		
		// Am I in the air?
		noContact = true;
		foreach (WheelData wheelData in wheels) {
			if (wheelData.floorcontact) {
				noContact = false;
				break;
			}
		}
		// While flying, any wheel contact ends the flight and resets the camera zoom. Otherwise
		// zoom follows the height above ground: at 3 units it is 3.6, and at 0.5 or less it is 0.
		if (inFlight) {
			if (!noContact) {
				inFlight = false;
				truckCam.DesiredZoomOutFactor = 0;
			}
			else {
				RaycastHit rayHit;
				// The downward ray only hits ground and obstacle layers. Over a bottomless gap it
				// hits nothing, and the zoom keeps its last value.
				int layerMask = (1 << Layers.groundLayer) | (1 << Layers.obstacleLayer);
				if (Physics.Raycast(new Ray(t.position, Vector3.down), out rayHit, Mathf.Infinity, layerMask)) {
					truckCam.DesiredZoomOutFactor = (rayHit.distance > noContactHeightThreshold ? rayHit.distance * 1.2f : 0);
				}
			}
		}
		else {
			if (noContact) {
				noContactDuration += Time.deltaTime;
				RaycastHit rayHit;
				int layerMask = (1 << Layers.groundLayer) | (1 << Layers.obstacleLayer);
				// Flight begins only when ground is found below, the wheels have been off for over
				// 0.2 s and the drop exceeds 0.5 units, so small bumps do not count.
				if (Physics.Raycast(new Ray(t.position, Vector3.down), out rayHit, Mathf.Infinity, layerMask)
					&& noContactDuration > noContactStartTimeThreshold && rayHit.distance > noContactHeightThreshold) {
					inFlight = true;
					lastAngle = rb.rotation;
				}
			}
			else {
				noContactDuration = 0;
			}
		}

		// Wheelie Count
		if (wheels[1].floorcontact && !wheels[0].floorcontact) {
			// While only wheels[1] touches the ground, the wheelie length is the z distance
			// travelled since wheels[0] last touched.
			wheelieDist = base.transform.position.z - wheelieStartPos;
		}
		
		// Contact on wheels[0] ends the wheelie. A length over 100 earns the achievement with the
		// floored distance, for example 123.7 gives 123.
		if (wheels[0].floorcontact) {
			if (wheelieDist > 100f) {
				Achievement.singleton.EarnAchievement(AchievementTypes.longWheelieAchievement, Mathf.FloorToInt(wheelieDist));
			}

			wheelieDist = 0f;
			wheelieStartPos = base.transform.position.z;
		}
		
		// Deathcase by falling down heigth
		if (GameController.singleton.gameEventsEnabled) { 
			// Checked every frame, so the death menu is requested on each frame the truck stays
			// below deathHeight while game events are on.
			if (t.position.y < GameController.singleton.deathHeight) {
				GameController.singleton.ShowDeathMenu();
			}
		}

		// Quaternion.Angle is never negative, so the counter only grows during a flight. On the
		// first grounded frame a total of 320 or more, such as one 360-degree loop, earns one
		// flip. Both grounded branches clear the counter, so each jump is counted separately.
		if (inFlight) {
			float angle = Quaternion.Angle(rb.rotation, lastAngle);
			angularCounter += angle;

			lastAngle = rb.rotation;
		} else if (Mathf.Abs(angularCounter) >= 320f) {
			if (GameController.singleton.gameEventsEnabled) {
				Achievement.singleton.EarnAchievement(AchievementTypes.flipAchievement, 1);
			}

			angularCounter = 0f;
		} else {
			angularCounter = 0f;
		}
	}
	
	void FixedUpdate () {
		
		// Forward speed along world z drives the brake and reverse decisions below.
		float newVelocity = rb.velocity.z;

		// Shift Up and Down
		brake = (acceleration < 0 && newVelocity > 0.1f && CurrentGear != 0) || (acceleration > 0 && newVelocity < -0.1f && CurrentGear == 0);

		// Gear 0 works as reverse. Without braking, pulling back in gear 1 shifts into it, and
		// pushing forward in gear 0 shifts out of it. Otherwise the RPM thresholds move between
		// forward gears, at most one shift per step.
		float calculatedAcceleration = acceleration;
		if (CurrentGear == 1 && acceleration < 0 && !brake) {
			ShiftDown();
		}
		else if (CurrentGear == 0 && acceleration > 0 && !brake) {
			ShiftUp();
		}
		else if (MotorRPM > shiftUpRPM && acceleration > 0) {
			ShiftUp();
		}
		else if (MotorRPM < shiftDownRPM && CurrentGear > 1) {
			ShiftDown();
		}

		// In reverse the sign is flipped, so input -1 reaches HandleMotor as +1.
		if (CurrentGear == 0) {
			calculatedAcceleration = -acceleration;
		}

		HandleMotor(calculatedAcceleration, brake);

		// On mobile devices outside the editor, tilt is a target pitch steered toward; elsewhere
		// tilt is applied directly as torque.
		if (Platforms.IsMobile && Application.platform != RuntimePlatform.OSXEditor && Application.platform != RuntimePlatform.WindowsEditor) {
			RotateTo();
		} else {
			AdditiveRotate();
		}

		// Exhaust grows with throttle plus random jitter. At acceleration 1, amount is 63 × [0,2)
		// and rate is 1.9. At -1, amount goes below zero and is clamped to 0. Android then scales
		// the amount to 35%.
		float amount = Mathf.Max(0f, (acceleration * 60f + 3f) * UnityEngine.Random.Range(0f, 2f));
		float rate = Mathf.Max(0f, acceleration * 0.7f + 1.2f);

		if (Platforms.platform == Platform.Android) {
			amount *= 0.35f;
		}

		carExhaust.maxEmission = amount;
		carExhaust.minEmission = amount / 2f;
		carExhaust.minSize = rate * 0.7f;
		carExhaust.maxSize = rate;

		// CurrentCarMat values 7 and 8 pick the fire and snowflake exhaust materials; any other
		// value uses the default.
		if (CarUtil.singleton.CurrentCarMat() == 7) {
			carExhaustRenderer.material = carExhaustFireMat;
		} else if(CarUtil.singleton.CurrentCarMat() == 8) {
			carExhaustRenderer.material = carExhaustSnowflakeMat;
		} else {
			carExhaustRenderer.material = carExhaustMat;
		}
	}
	
	void AdditiveRotate () {
		rigidbody.AddTorque(tilt * tiltSensitivity, 0f, 0f, ForceMode.Acceleration);
	}

	void RotateTo () {
		// DeltaAngle gives the signed shortest difference in -180..180 from the current pitch to
		// the tilt target, which is halved and then scaled into torque.
		float angleBetween = Mathf.DeltaAngle(rb.rotation.eulerAngles.x, tilt);
		angleBetween -= angleBetween * 0.5f;
		rb.AddTorque(angleBetween * tiltSensitivity * .025f, 0f, 0f, ForceMode.Acceleration);

		float currentXAngVel = rb.angularVelocity.x;
		float countersteer = 0.06f;
		// Between 3 and 20 degrees off target, an extra torque proportional to the offset times
		// the current x angular velocity is applied in the opposite sign, damping the swing.
		if (Mathf.Abs(angleBetween) > 3 && Mathf.Abs(angleBetween) < 20) {
			rb.AddTorque(-Mathf.Abs(angleBetween) * tiltSensitivity * currentXAngVel * countersteer, 0f, 0f, ForceMode.Acceleration);
		}
	}

	/// <summary>
	/// Multiplying also sets currentGear to 5; dividing leaves the gear alone. Update recomputes
	/// acceleration from input every frame, so the scaled value lasts until the next Update.
	/// </summary>
	public void ChangeCarAccelerationByFactor(float amount, bool multiply) {
		if (multiply) {
			acceleration *= amount;
			currentGear = 5;
		} else {
			acceleration /= amount;	
		}
	}

	/// <summary>
	/// Runs every Update and after edit-mode resets, so the shine objects always sit on the front
	/// and back right wheels.
	/// </summary>
	public void SyncWheelShinePositions() {
		wheelShineFront.position = wheelFR.position;
		wheelShineBack.position = wheelBR.position;
	}
}
