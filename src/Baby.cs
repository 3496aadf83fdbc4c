/// <summary>
/// A launched baby that picks a material style, plays a shared looping drum cue and slows time near
/// the car's cargo trigger. While it falls close to that trigger, it also pulls the truck camera
/// sideways. Start wires the event handlers, starts or reuses the drum loop, launches the
/// ProcessBabyCatch coroutine, then keeps the baby on a no-collision layer for half a second. The
/// catch loop ends when the baby is caught, dies, lands on the car, drifts out of range, runs past
/// 4 s or the game ends; RestoreTimeAndZoom then undoes the slow motion. The drum source is static,
/// so every baby shares it, and whichever baby restores time stops and clears it.
/// </summary>
public class Baby : Immigrant
{
	public UnityEngine.Material[] snuggleMats;

	public UnityEngine.Material[] babyMats;

	public UnityEngine.Material[] bronyMats;

	/// <summary>
	/// Index into snuggleMats, babyMats and bronyMats; Random.Range with ints excludes the upper
	/// bound, so Start picks 0 or 1 and each array needs at least two entries.
	/// </summary>
	public int babyStyle;

	private UnityEngine.Transform cargoTrigger;

	private bool isSlowmo;

	private bool exitSlowmo;

	private TruckCamera truckCam;

	private UnityEngine.Vector3 initialOffset;

	/// <summary>
	/// Shared by all babies; null means no drum loop exists yet, and RestoreTimeAndZoom or the
	/// editor handler sets it back to null.
	/// </summary>
	private static UnityEngine.AudioSource babyCatchAudioSource;

	private System.Collections.IEnumerator Start()
	{
		PersistentGameController.Singleton.SnuggleEvent += SnuggleSwitchHandler;
		if (Utilities.IsLevelEditor)
		{
			LevelEditor.singleton.LevelEditorModeChanged += HandleLevelEditorModeChanged;
		}
		this.babyStyle = UnityEngine.Random.Range(0, 2);
		this.ChooseBabyMat();
		this.isInCargo = false;
		GameController.singleton.GameEndEvent += EndGameHandler;
		this.cargoTrigger = UnityEngine.GameObject.Find("/Car/cargoTrigger").transform;
		this.truckCam = UnityEngine.Camera.main.GetComponent<TruckCamera>();
		this.initialOffset = this.truckCam.startOffset;
		// When a source already exists it is restarted only if it has stopped, so babies launched
		// close together share one loop instead of stacking it.
		if (Baby.babyCatchAudioSource)
		{
			if (!Baby.babyCatchAudioSource.isPlaying)
			{
				Baby.babyCatchAudioSource.volume = 0.2f;
				Baby.babyCatchAudioSource.clip = GameController.singleton.drumAnticipation;
				Baby.babyCatchAudioSource.loop = true;
				Baby.babyCatchAudioSource.Play();
				StartCoroutine(GameController.singleton.RaiseVolume(Baby.babyCatchAudioSource, 0.3f));
			}
		}
		else
		{
			Baby.babyCatchAudioSource = AudioManager.Singleton.Play(GameController.singleton.drumAnticipation, true, 0.2f, 1f);
			StartCoroutine(GameController.singleton.RaiseVolume(Baby.babyCatchAudioSource, 0.3f));
		}
		StartCoroutine(ProcessBabyCatch());
		// For the first 0.5 s after spawning the baby collides with nothing, then it moves to the
		// immigrant layer.
		base.gameObject.layer = Layers.noCollisionLayer;
		yield return new UnityEngine.WaitForSeconds(0.5f);
		base.gameObject.layer = Layers.immigrantLayer;
	}

	/// <summary>
	/// Entering edit mode reports the baby as dead, removes it from the manager, stops the shared
	/// drum loop and destroys the object.
	/// </summary>
	protected override void HandleLevelEditorModeChanged(bool editModeEntered)
	{
		if (editModeEntered)
		{
			ImmigrantManager.Singleton.ImmigrantDied(this);
			ImmigrantManager.Singleton.RemoveImmigrant(this);
			if (Baby.babyCatchAudioSource != null)
			{
				Baby.babyCatchAudioSource.Stop();
				Baby.babyCatchAudioSource.loop = false;
				Baby.babyCatchAudioSource = null;
			}
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}

	private void SnuggleSwitchHandler()
	{
		this.ChooseBabyMat();
	}

	/// <summary>
	/// The brony preference wins over the snuggle option. SnuggleSwitchHandler calls this again, so
	/// toggling the option swaps the material while keeping the same babyStyle.
	/// </summary>
	private void ChooseBabyMat()
	{
		if (UnityEngine.PlayerPrefs.GetInt("enabledDlcCharactersBrony") == 1)
		{
			base.transform.FindChild("simplePlane").renderer.material = this.bronyMats[this.babyStyle];
		}
		else if (Options.SnuggleEnabled)
		{
			base.transform.FindChild("simplePlane").renderer.material = this.snuggleMats[this.babyStyle];
		}
		else
		{
			base.transform.FindChild("simplePlane").renderer.material = this.babyMats[this.babyStyle];
		}
	}

	private void OnDestroy()
	{
		// Each singleton is checked before unsubscribing because it may already be gone during
		// teardown.
		if (GameController.singleton)
		{
			GameController.singleton.GameEndEvent -= EndGameHandler;
		}
		if (PersistentGameController.singleton)
		{
			PersistentGameController.singleton.SnuggleEvent -= SnuggleSwitchHandler;
		}
		if (Utilities.IsLevelEditor && LevelEditor.singleton != null)
		{
			LevelEditor.singleton.LevelEditorModeChanged -= HandleLevelEditorModeChanged;
		}
	}

	private void OnCollisionEnter(UnityEngine.Collision aCollision)
	{
		this.HandleCollision(aCollision);
		// Touching the car only raises the flag; the catch loop sees it on its next pass and
		// restores time.
		if (aCollision.gameObject.layer == Layers.carLayer)
		{
			this.exitSlowmo = true;
		}
	}

	/// <summary>
	/// Waits while game events are off without advancing the timer. Squared distances avoid a
	/// square root: slowing starts under 81 (9 units) and, once slow motion is on, stops above
	/// 90.25 (9.5 units), so the gap keeps it from toggling at the edge.
	/// </summary>
	private System.Collections.IEnumerator ProcessBabyCatch()
	{
		float timeSlowMo = 0f;
		while (true)
		{
			if (this.exitSlowmo)
			{
				break;
			}
			while (!GameController.singleton.gameEventsEnabled)
			{
				yield return null;
			}
			float distSqr = Utilities.Vector3SqrDistance(this.t.position, this.cargoTrigger.position);
			// deltaTime is scaled, so once time is slowed the 4 s limit lasts longer in real time.
			timeSlowMo += UnityEngine.Time.deltaTime;
			if (timeSlowMo > 4f)
			{
				break;
			}
			if (!this.alive)
			{
				break;
			}
			if (this.isSlowmo && distSqr > 90.25f)
			{
				break;
			}
			// Slowing applies only while the baby is not yet caught, is within 9 units and is not
			// rising (vertical velocity under 0.1); once caught, the loop ends.
			if (!ImmigrantManager.Singleton.CaughtImmigrantsList.Contains(this))
			{
				if (distSqr < 81f && this.rb.velocity.y < 0.1f)
				{
					this.ZoomAndSlowTime();
				}
				yield return null;
				continue;
			}
			break;
		}
		this.RestoreTimeAndZoom();
	}

	/// <summary>
	/// Runs every frame of the approach, so its effect builds up. Each call eases the camera x
	/// offset 10% toward 40 and lowers timeScale by that frame's deltaTime, floored at 0.4; for
	/// example, 1.0 with a 0.016 s frame becomes 0.984.
	/// </summary>
	private void ZoomAndSlowTime()
	{
		this.isSlowmo = true;
		UnityEngine.Vector3 offset = this.truckCam.offset;
		offset.x = UnityEngine.Mathf.Lerp(offset.x, 40f, 0.1f);
		this.truckCam.offset = offset;
		TimeScaler.ChangeTimeScale(UnityEngine.Time.timeScale - UnityEngine.Time.deltaTime);
		if (UnityEngine.Time.timeScale < 0.4f)
		{
			UnityEngine.Time.timeScale = 0.4f;
		}
	}

	/// <summary>
	/// Reached on every exit from the catch loop. It sets drag to 0.25, resets timeScale to 1 and
	/// restores the camera offset captured in Start.
	/// </summary>
	private void RestoreTimeAndZoom()
	{
		this.isSlowmo = false;
		if (Baby.babyCatchAudioSource != null)
		{
			Baby.babyCatchAudioSource.Stop();
			Baby.babyCatchAudioSource.loop = false;
			Baby.babyCatchAudioSource = null;
		}
		this.rb.drag = 0.25f;
		TimeScaler.ChangeTimeScale(1f);
		this.truckCam.offset = this.initialOffset;
	}

	private void EndGameHandler()
	{
		this.exitSlowmo = true;
	}
}
