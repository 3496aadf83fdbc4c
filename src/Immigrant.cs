/*
 * A passenger (Baby derives from it). Awake caches the transform and body, remembers the placed
 * pose and registers with ImmigrantManager, so babies that replace Start are registered too. While
 * in the cargo a passenger rides with the truck; outside it falls with Physics.gravity. A hard hit
 * on anything but the truck or another passenger kills it: ImmigrantManager hears of the death,
 * a scream plays (at most one per screamInterval across all passengers) and, in a game level, the
 * body is removed a little later. A passenger that stays out of the cargo for outOfCargoLifetime
 * is lost and dies the same way. In the level editor, entering edit mode puts it back where it was
 * placed. Passengers of the main menu's ImmigrantManager (mainMenuImmigrants) only sit and fly.
 */
using UnityEngine;

public class Immigrant : MonoBehaviour
{
	public bool alive = true;
	[HideInInspector]
	public int audioIdx;
	/// <summary>
	/// Time.time when the passenger last left the cargo; float.MaxValue while it never did.
	/// </summary>
	[HideInInspector]
	public float timeLeftCargo = float.MaxValue;
	public TrailRenderer rainbowTrail;
	
	public float deathImpactSpeed = 15f;
	public float outOfCargoLifetime = 3f;
	public float removeDelay = 2f;
	/// <summary>
	/// Share of the difference to the truck's velocity taken over each physics step in the cargo.
	/// </summary>
	public float cargoGrip = 0.8f;
	
	const float screamInterval = 0.25f;
	
	protected Transform t;
	protected Rigidbody rb;
	protected bool isInCargo;
	
	Vector3 startLocalPosition;
	Quaternion startLocalRotation;
	Rigidbody carBody;
	
	protected void Awake()
	{
		t = transform;
		rb = rigidbody;
		startLocalPosition = t.localPosition;
		startLocalRotation = t.localRotation;
		
		if (ImmigrantManager.Singleton != null)
		{
			ImmigrantManager.Singleton.RegisterImmigrant(this);
		}
	}
	
	void Start()
	{
		if (Utilities.IsLevelEditor)
		{
			LevelEditor.singleton.LevelEditorModeChanged += HandleLevelEditorModeChanged;
		}
	}
	
	void OnDestroy()
	{
		if (Utilities.IsLevelEditor && LevelEditor.singleton != null)
		{
			LevelEditor.singleton.LevelEditorModeChanged -= HandleLevelEditorModeChanged;
		}
		if (ImmigrantManager.Singleton != null)
		{
			ImmigrantManager.Singleton.RemoveImmigrant(this);
		}
	}
	
	/// <summary>
	/// False in the main menu (its manager is marked mainMenuImmigrants) or wherever no game runs.
	/// </summary>
	bool InGame
	{
		get
		{
			ImmigrantManager manager = ImmigrantManager.Singleton;
			return manager != null && !manager.mainMenuImmigrants && GameController.singleton != null;
		}
	}
	
	Rigidbody CarBody
	{
		get
		{
			if (carBody == null)
			{
				GameObject car = GameObject.Find("/Car");
				if (car != null)
				{
					carBody = car.rigidbody;
				}
			}
			return carBody;
		}
	}
	
	protected virtual void HandleLevelEditorModeChanged(bool editModeEntered)
	{
		if (editModeEntered)
		{
			rb.velocity = Vector3.zero;
			rb.angularVelocity = Vector3.zero;
			t.localPosition = startLocalPosition;
			t.localRotation = startLocalRotation;
			alive = true;
			gameObject.layer = Layers.immigrantLayer;
			rb.isKinematic = true;
		}
		else
		{
			rb.isKinematic = false;
			rb.WakeUp();
		}
	}
	
	public void ToggleInCargoPhysics(bool inCargo)
	{
		isInCargo = inCargo;
		if (!inCargo)
		{
			timeLeftCargo = Time.time;
		}
	}
	
	protected void Update()
	{
		if (alive && !isInCargo && InGame && GameController.singleton.gameEventsEnabled && Time.time - timeLeftCargo > outOfCargoLifetime)
		{
			Die();
		}
	}
	
	protected void FixedUpdate()
	{
		if (!InGame || rb.isKinematic)
		{
			return;
		}
		
		if (isInCargo && alive && CarBody != null)
		{
			rb.velocity = Vector3.Lerp(rb.velocity, CarBody.velocity, cargoGrip);
		}
		else
		{
			rb.velocity += Physics.gravity * Time.deltaTime;
		}
	}
	
	void OnCollisionEnter(Collision aCollision)
	{
		HandleCollision(aCollision);
	}
	
	protected void HandleCollision(Collision aCollision)
	{
		if (!alive || !InGame || !GameController.singleton.gameEventsEnabled)
		{
			return;
		}
		
		int layer = aCollision.gameObject.layer;
		if (layer == Layers.carLayer || layer == Layers.immigrantLayer || layer == Layers.noCollisionLayer)
		{
			return;
		}
		
		if (aCollision.relativeVelocity.magnitude > deathImpactSpeed)
		{
			Die();
		}
	}
	
	void Die()
	{
		alive = false;
		ImmigrantManager manager = ImmigrantManager.Singleton;
		manager.ImmigrantDied(this);
		
		if (Time.time - manager.lastCollisionAudioTime > screamInterval)
		{
			manager.lastCollisionAudioTime = Time.time;
			manager.PlayRandomScreamClip(this);
		}
		
		gameObject.layer = Layers.noCollisionLayer;
		if (Utilities.IsGameLevel)
		{
			Destroy(gameObject, removeDelay);
		}
	}
}
