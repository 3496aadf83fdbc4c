/// <summary>
/// Launches babies from the car as it passes positions listed in the current level. Update walks
/// GameController.level.babies from babyProgressIdx and calls LaunchBaby once for each entry whose
/// z the car has passed. LaunchBaby spawns the prefab at the launch point with the car's velocity
/// plus random offsets, then raises BabyBornEvent. In the level editor launching stays off in edit
/// mode, and leaving edit mode rewinds the index.
/// </summary>
public class BabyLauncher : UnityEngine.MonoBehaviour
{
	public delegate void BabyBornHandler(Immigrant immigrant);

	public UnityEngine.GameObject babyPrefab;

	public UnityEngine.Material[] babyMaterials;

	public CargoTrigger cargoTrigger;

	public UnityEngine.Vector2 babyLaunchVelocityRangeY;

	public UnityEngine.Vector2 babyLaunchVelocityRangeZ;

	public UnityEngine.Vector2 babyLaunchRotationRangeX;

	public UnityEngine.Rigidbody carRigidbody;

	public UnityEngine.Transform babyLaunchPoint;

	private UnityEngine.Transform carT;

	private UnityEngine.GameObject baby;

	private bool launchBabies = true;

	private int babyProgressIdx;

	private bool allBabiesLaunched;

	/// <summary>
	/// Set in Awake, so the last launcher to wake becomes the shared instance.
	/// </summary>
	public static BabyLauncher singleton;

	public event BabyBornHandler BabyBornEvent;

	private void Awake()
	{
		BabyLauncher.singleton = this;
	}

	private void Start()
	{
		this.babyProgressIdx = 0;
		this.carT = this.carRigidbody.transform;
		if (Utilities.IsLevelEditor)
		{
			LevelEditor.singleton.LevelEditorModeChanged += HandleLevelEditorModeChanged;
			this.launchBabies = false;
		}
	}

	private void HandleLevelEditorModeChanged(bool editModeEntered)
	{
		if (editModeEntered)
		{
			this.launchBabies = false;
		}
		else
		{
			this.launchBabies = true;
			this.babyProgressIdx = 0;
			this.allBabiesLaunched = false;
		}
	}

	private void OnDestroy()
	{
		if (Utilities.IsLevelEditor && LevelEditor.singleton != null)
		{
			LevelEditor.singleton.LevelEditorModeChanged -= HandleLevelEditorModeChanged;
		}
	}

	private void Update()
	{
		// Nothing launches without a level, without entries, after all babies are out, or while
		// game events are off.
		if (!this.launchBabies || GameController.level == null || GameController.level.babies == null || GameController.level.babies.Count == 0 || this.allBabiesLaunched || !GameController.singleton.gameEventsEnabled)
		{
			return;
		}
		float z = this.carT.position.z;
		// Entries are consumed in list order and the loop stops at the first one not yet passed.
		// For example, with the car at z = 50, index 0 and entries at 10, 40 and 60, two babies
		// launch this frame and the index ends at 2.
		for (int i = this.babyProgressIdx; i < GameController.level.babies.Count; i++)
		{
			if (z > GameController.level.babies[i].position.z)
			{
				this.LaunchBaby();
				this.babyProgressIdx++;
				if (this.babyProgressIdx != GameController.level.babies.Count)
				{
					continue;
				}
				// allBabiesLaunched is set only in game levels; elsewhere the index stays at
				// Count, so later frames run no iterations until the editor resets it.
				if (Utilities.IsGameLevel)
				{
					this.allBabiesLaunched = true;
				}
			}
			break;
		}
	}

	private void LaunchBaby()
	{
		this.baby = UnityEngine.Object.Instantiate(this.babyPrefab, this.babyLaunchPoint.position, this.babyPrefab.transform.rotation) as UnityEngine.GameObject;
		// The parent is looked up by name on every launch.
		this.baby.transform.parent = UnityEngine.GameObject.Find("allImmigrants").transform;
		Baby baby = this.baby.GetComponent<Baby>();
		if (baby.rainbowTrail != null && UnityEngine.PlayerPrefs.GetInt("enabledDlcCharactersBrony") == 1)
		{
			baby.rainbowTrail.enabled = true;
		}
		// Launch velocity is relative to the car: the car's y and z velocity plus a random amount
		// from each range, with x always 0.
		float velocityY = this.carRigidbody.velocity.y + UnityEngine.Random.Range(this.babyLaunchVelocityRangeY.x, this.babyLaunchVelocityRangeY.y);
		float velocityZ = this.carRigidbody.velocity.z + UnityEngine.Random.Range(this.babyLaunchVelocityRangeZ.x, this.babyLaunchVelocityRangeZ.y);
		this.baby.rigidbody.velocity = new UnityEngine.Vector3(0f, velocityY, velocityZ);
		this.baby.rigidbody.AddTorque(UnityEngine.Random.Range(this.babyLaunchRotationRangeX.x, this.babyLaunchRotationRangeX.y), 0f, 0f);
		this.baby.rigidbody.drag = 0.15f;
		// Subscribers receive the new baby's Immigrant component.
		if (this.BabyBornEvent != null)
		{
			this.BabyBornEvent(this.baby.GetComponent<Immigrant>());
		}
	}
}
