/*
 * Reads the player's driving input once per frame. CarAcceleration (-1..1: Up/W forward, Down/S
 * brake and reverse) and CarTilt (-1..1: Right/D leans the truck forward, Left/A back) come from
 * the keys plus the joystick axes "JoystickAcceleration" and "JoystickTilt". Space (or the
 * joystick's "JoystickSpacebar") fires the equipped power-up, H or a click on the truck (carRect,
 * the truck's screen rectangle in GUI coordinates that CarUtil publishes every frame) sounds the
 * horn, and C switches to the next unlocked truck skin. While inputEnabled is off (the countdown)
 * or the game is paused, over or dead, the truck gets no input and the actions do nothing.
 */
using UnityEngine;

public class GameInput : MonoBehaviour
{
	public static GameInput singleton;
	
	public bool inputEnabled = true;
	[HideInInspector]
	public Rect carRect;
	
	static float carAcceleration;
	static float carTilt;
	
	bool joystickFireHeld;
	Rocket rocket;
	
	public static float CarAcceleration
	{
		get
		{
			return carAcceleration;
		}
	}
	
	public static float CarTilt
	{
		get
		{
			return carTilt;
		}
	}
	
	void Awake()
	{
		singleton = this;
		carAcceleration = 0f;
		carTilt = 0f;
	}
	
	void Update()
	{
		bool joystickFire = Input.GetAxisRaw("JoystickSpacebar") > 0.2f;
		bool joystickFirePressed = joystickFire && !joystickFireHeld;
		joystickFireHeld = joystickFire;
		
		if (!inputEnabled || (GameController.singleton != null && !GameController.singleton.gameEventsEnabled))
		{
			carAcceleration = 0f;
			carTilt = 0f;
			return;
		}
		
		float accel = Input.GetAxis("JoystickAcceleration");
		if (Input.GetKey(KeyCode.UpArrow) || Input.GetKey(KeyCode.W))
		{
			accel += 1f;
		}
		if (Input.GetKey(KeyCode.DownArrow) || Input.GetKey(KeyCode.S))
		{
			accel -= 1f;
		}
		
		float tilt = Input.GetAxis("JoystickTilt");
		if (Input.GetKey(KeyCode.RightArrow) || Input.GetKey(KeyCode.D))
		{
			tilt += 1f;
		}
		if (Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.A))
		{
			tilt -= 1f;
		}
		
		carAcceleration = Mathf.Clamp(accel, -1f, 1f);
		carTilt = Mathf.Clamp(tilt, -1f, 1f);
		
		if (Input.GetKeyDown(KeyCode.Space) || joystickFirePressed)
		{
			FirePowerup();
		}
		
		Vector2 mouse = new Vector2(Input.mousePosition.x, ScreenEx.height - Input.mousePosition.y);
		if (Input.GetKeyDown(KeyCode.H) || (Input.GetMouseButtonDown(0) && carRect.Contains(mouse)))
		{
			CarUtil.singleton.PlayHorn();
		}
		
		if (Input.GetKeyDown(KeyCode.C))
		{
			CarUtil.singleton.SetNextCarMat();
		}
	}
	
	/// <summary>
	/// Fires the power-up last equipped on the truck (the one its Rocket points at), if any.
	/// </summary>
	void FirePowerup()
	{
		if (rocket == null)
		{
			GameObject car = GameObject.Find("/Car");
			if (car != null)
			{
				rocket = car.GetComponentInChildren<Rocket>();
			}
		}
		
		if (rocket != null && rocket.powerup != null)
		{
			rocket.powerup.AttemptFirePowerup();
		}
	}
}
