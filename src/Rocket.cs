/*
 * Runs the car's rocket and cargo-net effects started by Powerup. Both lower the car's center of
 * mass for 5 s, or 7.5 s with the extra boost, and flash the cargo net during the last 2 s; the
 * rocket also emits particles, plays its sound and boosts acceleration each frame. When a run
 * ends, Deactivate restores the old center of mass and calls Powerup.DisablePowerupFinished.
 * Entering edit mode sets breakLoops so a running loop exits early.
 */
using UnityEngine;
using System.Collections;

public class Rocket : MonoBehaviour {
    private const float rocketTime = 5f;
    private const float superRocketTime = 7.5f;
    private const float rocketTimeEnding = 3f;
    private const float superRocketTimeEnding = 5.5f;
	
	public float boostAmount;
	public JControlledCar jcontrolledcar;
	public ParticleEmitter[] emitters;

	public Powerup powerup;
	
	public AudioClip rocketSound;
	public AudioClip popSound;

	private Vector3 oldCom;
	private Vector3 newCom;

	bool breakLoops = false;
	float flashTime = 0f;
	float flashInterval = 0.2f;

	private void Start() {
		this.oldCom = new Vector3(0f, -1.2f, 0.3f);
		
		if (Utilities.IsLevelEditor) {
			LevelEditor.singleton.LevelEditorModeChanged += HandleLevelEditorModeChanged;
		}
	}
	
	void HandleLevelEditorModeChanged (bool editModeEntered)
	{
		// Clearing powerupAccrued first makes DisablePowerupFinished hide the button rather than
		// re-equip it.
		if (editModeEntered) {
			this.breakLoops = true;
			this.Deactivate();
			
			if (this.powerup != null) {
				this.powerup.powerupAccrued = false;
				this.powerup.DisablePowerupFinished();
			}
		}
	}
	
	private void OnDestroy() {
		if (Utilities.IsLevelEditor && LevelEditor.singleton != null) {
			LevelEditor.singleton.LevelEditorModeChanged -= HandleLevelEditorModeChanged;
		}
	}
	
	public IEnumerator CargoNetOnlyActivate(){
		this.newCom = new Vector3(0f, -2f, 0.3f);
		
		AudioManager.Singleton.Play(this.popSound, 0.72f);
		
		// Stopping the named coroutine first makes a new activation restart the timer instead of
		// running two loops.
		StopCoroutine("CountTime");
		yield return StartCoroutine("CountTime");
		Deactivate();
	}
	
	public IEnumerator Activate() {
		this.newCom = new Vector3(0f, -2f, 0.3f);

		foreach (ParticleEmitter pe in this.emitters) {
			pe.emit = true;
		}

		AudioManager.Singleton.Play(this.rocketSound, 0.72f);

		StopCoroutine("Afterburn");
		yield return StartCoroutine("Afterburn");
		Deactivate();
	}

	public IEnumerator Afterburn() {
		var startTime = Time.time;
		this.breakLoops = false;
		
		while (Time.time - startTime < (powerup.extraPowerupBoost ? superRocketTime : rocketTime))
        {
            // Set every frame so the lowered center of mass holds for the whole run.
            this.jcontrolledcar.rigidbody.centerOfMass = this.newCom;
			
			// A strong first puff for 0.3 s, then a steadier trail.
			if ((Time.time - startTime) < 0.3f) {
				var worldVel = this.emitters[0].worldVelocity;
				worldVel.z = -9;
				this.emitters[0].worldVelocity = worldVel;
			}
			else {
				var worldVel = this.emitters[0].worldVelocity;
				worldVel.z = -3;
				this.emitters[0].worldVelocity = worldVel;
			}

			if ((Time.time - startTime) > (powerup.extraPowerupBoost ? superRocketTimeEnding : rocketTimeEnding)) {
				this.Flash();
			}
			
			if (breakLoops) {
				// Clears the flag as it is consumed, so the next run isn't cut short.
				breakLoops = !breakLoops;
				break;
			}

			this.jcontrolledcar.ChangeCarAccelerationByFactor(this.boostAmount, true);

			yield return null;
		}

		// Runs once after the loop ends, whether by timeout or by break.
		this.jcontrolledcar.ChangeCarAccelerationByFactor(this.boostAmount, false);
	}
	
	public IEnumerator CountTime() {
		var startTime = Time.time;
		this.breakLoops = false;

		while (Time.time - startTime < (powerup.extraPowerupBoost ? superRocketTime : rocketTime))
        {
            this.jcontrolledcar.rigidbody.centerOfMass = this.newCom;
			
			if ((Time.time - startTime) > (powerup.extraPowerupBoost ? superRocketTimeEnding : rocketTimeEnding)) {
				this.Flash();
			}
			
			if (breakLoops) {
				breakLoops = !breakLoops;
				break;
			}

			yield return null;
		}
	}

	public void Deactivate() {
		foreach (ParticleEmitter pe in this.emitters) {
			pe.emit = false;
		}

		if (this.powerup) {
			this.powerup.DisablePowerupFinished();
		}
		
        this.jcontrolledcar.rigidbody.centerOfMass = this.oldCom;
	}

	public void Flash() {
		// Toggles the net's alpha between 0.3 and 1 once per 0.2 s of accumulated frame time.
		this.flashTime += Time.deltaTime;

		if (this.flashTime > this.flashInterval) {
            if (this.powerup) {
                var cnNewAlpha = this.powerup.cargoNet.renderer.material.color.a == 0.3f ? 1f : 0.3f;
				var cgNewColor = this.powerup.cargoNet.renderer.material.color;
				cgNewColor.a = cnNewAlpha;
                this.powerup.cargoNet.renderer.material.color = cgNewColor;
            }

            this.flashTime = 0f;
        }
	}
}
