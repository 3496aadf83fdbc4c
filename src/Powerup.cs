/*
 * Handles a pickup that, when the car's collider enters its trigger, arms a powerup button on the
 * car and, when fired, starts a rocket boost, a cargo-net-only run or a level-timer freeze.
 * OnTriggerEnter calls Equip, which shows the button with the type's material and registers this
 * instance on the Rocket. AttemptFirePowerup then calls Enable, which hands the rocket and
 * cargo-net types to Rocket coroutines and runs the freeze itself. Rocket calls
 * DisablePowerupFinished when its run ends, which hides the net and its colliders. The freeze
 * fields are static, so every Powerup in the scene shares one freeze.
 */
using UnityEngine;
using System.Collections;

public class Powerup : MonoBehaviour {
	public PowerupType type;

	/// <summary>
	/// Freeze lengths in seconds; the super value is used while extraPowerupBoost is true.
	/// </summary>
	private float freezeTimeAmount = 3.0f;
	private float superFreezeTimeAmount = 4.5f;

	public Material powerupButtonRocketMat;
	public Material powerupButtonCargoNetMat;
	public Material powerupButtonFreezetimeMat;

	private GameObject powerupButton;

	private Rocket rocket;

	public GameObject cargoNet;
	private GameObject cargoNetBack;

	private GameObject[] cargoNetColliderGOs;

	public bool powerupAccrued;
	public PowerupType powerupTypeAccrued;
	public bool permanentlyUsed;
	
	/// <summary>
	/// Static so a second freeze pickup can extend the freeze the first one started; it stays at
	/// MaxValue until a freeze begins.
	/// </summary>
	private static float freezeStartTime = float.MaxValue;
	private static float freezeTimeLeft = 0.0f;

	/// <summary>
	/// Reset in OnDestroy, since static state would otherwise outlive the scene.
	/// </summary>
	private static bool isFrozen = false;
	
	public bool extraPowerupBoost = false;

	private void Awake() {
		this.powerupButton = GameObject.Find("Car/powerupButton");
		
		var car = GameObject.Find("/Car");
		this.rocket = car.GetComponentInChildren<Rocket>();
		
		this.cargoNet = GameObject.Find("/Car/cargoNet");
		this.cargoNetBack = GameObject.Find("/Car/cargoNet/cargoNetBack");

		this.cargoNetColliderGOs = new GameObject[] {
			GameObject.Find("/Car/cargoNetCollider1"),
			GameObject.Find("/Car/cargoNetCollider2"),
		};
	}

	private void Start() {
		if (Utilities.IsLevelEditor) {
			LevelEditor.singleton.LevelEditorModeChanged += HandleLevelEditorModeChanged;
		}
		this.RefreshPowerupBoosts();
	}
	
	void HandleLevelEditorModeChanged (bool editModeEntered)
	{
		// Restores the pickup on every editor mode change, whether entering or leaving edit mode.
		this.ReEnablePowerups();
	}
	
	private void OnDestroy() {
		isFrozen = false;
		if (Utilities.IsLevelEditor && LevelEditor.singleton != null) {
			LevelEditor.singleton.LevelEditorModeChanged -= HandleLevelEditorModeChanged;
		}
	}
	
	public void AttemptFirePowerup() {
		if (this.powerupAccrued) {
			this.Enable(this.powerupTypeAccrued);
			this.powerupAccrued = false;
		}
	}

	private void OnTriggerEnter(Collider acollider) {
		if(acollider.gameObject.tag == "carCollider") {
			// A pickup that was already used still hides itself but arms nothing; ReEnablePowerups
			// clears the flag.
			if (!this.permanentlyUsed) {
				this.powerupTypeAccrued = this.type;
				this.Equip(this.powerupTypeAccrued);
			}
			
			DisablePowerupPickup();
		}
	}

	private void DisablePowerupPickup() {
		// hide powerup collectible
		this.renderer.enabled = false;
		this.permanentlyUsed = true;
	}

	public void ReEnablePowerups() {
		// show powerup collectible
		this.renderer.enabled = true;
		this.permanentlyUsed = false;
	}

	private IEnumerator CooldownKeyTimer(float seconds) {
		yield return new WaitForSeconds(seconds);
	}

	public void DisablePowerupFinished() {
		// If a powerup was picked up while a run was active, the button stays and is re-equipped
		// instead of hidden.
		if(!this.powerupAccrued) {
			this.powerupButton.renderer.enabled = false;
		}

		if (this.powerupAccrued) {
			this.Equip(this.powerupTypeAccrued);
		}

		// Moves the net colliders to the no-collision layer.
		this.ToggleCargoNetColliders(false);
		this.cargoNet.renderer.enabled = false;
		this.cargoNetBack.renderer.enabled = false;
	}

	private void Equip(PowerupType pt) {
		this.powerupAccrued = true;
		this.powerupButton.renderer.enabled = true;
		// Lets Rocket read the boost flag and call back into DisablePowerupFinished.
		this.rocket.powerup = this;

		if (pt == PowerupType.rocket) {
			this.powerupButton.renderer.material = this.powerupButtonRocketMat;
		}
		else if (pt == PowerupType.cargoNetOnly) {
			this.powerupButton.renderer.material = this.powerupButtonCargoNetMat;
		}
		else if (pt == PowerupType.freezetime) {
			this.powerupButton.renderer.material = this.powerupButtonFreezetimeMat;
		}
	}
	
	private void RefreshPowerupBoosts() {
		// True while the stored counter is above zero.
		this.extraPowerupBoost = PlayerPrefs.GetInt("dlcNumUpPowerupsLeft") > 0;
	}
	
	private void Enable(PowerupType pt) {
		// Freeze has no net. The other types show the net at full alpha, since Rocket.Flash may
		// have left it at 0.3, and make its colliders solid.
		if (pt != PowerupType.freezetime) {
			this.cargoNet.renderer.enabled = true;

			var newCargoNetColor = this.cargoNet.renderer.material.color;
			newCargoNetColor.a = 1.0f;
			this.cargoNet.renderer.material.color = newCargoNetColor;

			this.cargoNetBack.renderer.enabled = true;
			this.ToggleCargoNetColliders(true);
		}
		
		// The flag is read before the decrement, so the use that spends the last boost is still
		// boosted: a count of 1 sets the flag true and stores 0, and a count of 0 stays 0 after
		// clamping.
		this.RefreshPowerupBoosts();
		int numUpsLeft = PlayerPrefs.GetInt("dlcNumUpPowerupsLeft");
		PlayerPrefs.SetInt("dlcNumUpPowerupsLeft", Mathf.Clamp(numUpsLeft - 1, 0, int.MaxValue));
		
		this.powerupButton.renderer.enabled = false;

		if (pt == PowerupType.rocket) {
			StartCoroutine(this.rocket.Activate());
		}
		else if (pt == PowerupType.cargoNetOnly) {
			StartCoroutine(this.rocket.CargoNetOnlyActivate());
		}
		else if (pt == PowerupType.freezetime) {
			// While a freeze runs, pushing freezeStartTime later lengthens the running loop: with
			// 3 s started at t=10, a second pickup at t=11 moves the start to 13, so the loop ends
			// at 16 instead of 13.
			if (isFrozen) {
				// extend freeze time
				var freezeTimeAmountCalculated = extraPowerupBoost ? superFreezeTimeAmount : freezeTimeAmount;
				freezeTimeLeft += freezeTimeAmountCalculated;
				freezeStartTime += freezeTimeAmountCalculated;
				LevelTimer.singleton.AddStartTime(freezeTimeAmountCalculated);
			}
			else {
				StartCoroutine(this.FreezeTime());
			}
		}
	}

	private void ToggleCargoNetColliders(bool enabled) {
		for (var i = 0; i < this.cargoNetColliderGOs.Length; i++) {
			this.cargoNetColliderGOs[i].layer = enabled ? Layers.defaultLayer : Layers.noCollisionLayer;
		}
	}

	private IEnumerator FreezeTime() {
		// The length is fixed for this loop when it starts; later extensions move freezeStartTime
		// instead.
		var freezeTimeAmountCalculated = extraPowerupBoost ? superFreezeTimeAmount : freezeTimeAmount;
		freezeTimeLeft += freezeTimeAmountCalculated;
		
		if (isFrozen == false) {
			// Only the first freeze records its start and stops the level timer.
			freezeStartTime = Time.time;
			
			LevelTimer.singleton.StopTimer(false);  
		}
		
		LevelTimer.singleton.AddStartTime(freezeTimeAmountCalculated);
		
		while (Time.time - freezeStartTime < freezeTimeAmountCalculated) {
			// Set inside the loop, whose first pass runs before StartCoroutine returns, so Enable
			// sees the freeze at once.
			isFrozen = true;
			freezeTimeLeft -= Time.deltaTime;
			
		    yield return null;
		}
		
		isFrozen = false;
		
		// Resumes the timer once the possibly shifted end time has passed.
		LevelTimer.singleton.StartTimer(false);
	}
}
