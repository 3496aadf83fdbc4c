/*
 * Turns pointer input into menu button actions and moves the camera between named screen anchors.
 * Init records every Button in the scene, jumps to the first screen and resets all buttons; each
 * frame Update raycasts from the camera, and CheckButtons sets pressed states and calls
 * MenuController.DoButtonAction. Input is processed only while all three enable flags are true,
 * combined by CheckInputEnabled whenever one of them is set.
 */
using UnityEngine;
using System.Collections.Generic;

public class GUIController : MonoBehaviour
{
	public Camera cam;
	protected Transform camT;
	protected List<Button> buttons;
	public StringTransformPair[] screens;
	protected StringTransformPair currentScreen;
	public string currentScreenName;
	public Int3 cameraMoveAxes;
	/// <summary>
	/// Complement of cameraMoveAxes: 1 on each axis where the camera keeps its own coordinate.
	/// </summary>
	protected Int3 invertedCameraMoveAxes;
	/// <summary>
	/// Button under the pointer when the press began; a release fires an action only over this same
	/// button.
	/// </summary>
	private Button initialButton;
	
	public MenuController menu;
	
	public static GUIController sharedInstance = null;
	
	/// <summary>
	/// Never set directly: it is the AND of the three flags below, recomputed in each of their
	/// setters.
	/// </summary>
	private bool inputEnabled = true;
	public bool InputEnabled
	{
		get
		{
			return inputEnabled;
		}
	}
	
	private bool levelSelectInputEnabled = true;
	public bool LevelSelectInputEnabled
	{
		get
		{
			return levelSelectInputEnabled;
		}
		set
		{
			levelSelectInputEnabled = value;
			
			CheckInputEnabled();
		}
	}
	
	private bool guiDialogsInputEnabled = true;
	public bool GUIDialogsInputEnabled
	{
		get
		{
			return guiDialogsInputEnabled;
		}
		set
		{
			guiDialogsInputEnabled = value;
			
			CheckInputEnabled();
		}
	}
	
	private bool genericInputEnabled = true;
	public bool GenericInputEnabled
	{
		get
		{
			return genericInputEnabled;
		}
		set
		{
			genericInputEnabled = value;
			
			CheckInputEnabled();
		}
	}
	
	void CheckInputEnabled ()
	{
		inputEnabled = LevelSelectInputEnabled && GUIDialogsInputEnabled && GenericInputEnabled;
	}
	
	void Start ()
	{
		Init();
	}
	
	protected virtual void Init ()
	{
		// e.g. cameraMoveAxes (1,0,0) gives (0,1,1), so screen changes move the camera along x
		// only.
		invertedCameraMoveAxes = new Int3(cameraMoveAxes.x == 0 ? 1 : 0, cameraMoveAxes.y == 0 ? 1 : 0, cameraMoveAxes.z == 0 ? 1 : 0);
		
		camT = cam.transform;
		
		if (currentScreen == null && screens != null && screens.Length > 0)
		{
			currentScreen = screens[0];
		}
		
		if (currentScreen != null)
		{
			GoToScreen(currentScreen.name);
		}
		
		Button[] allButtons = FindObjectsOfType(typeof(Button)) as Button[];
		buttons = new List<Button>(allButtons.Length);
		buttons.AddRange(allButtons);
		
		SetButtonsToDefault();
	}
	
	void Update ()
	{
		if (!inputEnabled)
		{
			return;
		}
		
		if (cam == null)
		{
			return;
		}
		
		// On these touch platforms the raycast runs only while a touch is down or just released,
		// so no hover highlight comes from a stale pointer position; elsewhere it runs every frame
		// to show hover.
		if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.BB10Player || Application.platform == RuntimePlatform.WP8Player)
		{
			if (Input.GetMouseButtonDown(0) || Input.GetMouseButton(0) || Input.GetMouseButtonUp(0))
			{
				Ray ray = cam.ScreenPointToRay(Input.mousePosition);
				RaycastHit hit = new RaycastHit();
				
				if (Physics.Raycast(ray, out hit))
				{
					CheckButtons(hit.collider);
				}
				else
				{
					SetButtonsToDefault();
				}
			}
		}
		else
		{
			Ray ray = cam.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit = new RaycastHit();
			
			if (Physics.Raycast(ray, out hit))
			{
				CheckButtons(hit.collider);
			}
			else
			{
				SetButtonsToDefault();
			}
		}
	}

	void SetButtonsToDefault ()
	{
		foreach (Button button in buttons)
		{
			button.SetState(Button.ButtonStates.normal);
		}
	}
	
	void CheckButtons (Collider col)
	{
		Button button = col.GetComponent<Button>();
		if (button == null)
		{
			return;
		}
		if (!button.buttonEnabled)
		{
			return;
		}
		
		if (Input.GetMouseButtonDown(0))
		{
			initialButton = button;
		}
		
		// Buttons created after Init are added on their first hit so later resets include them.
		if (!buttons.Contains(button))
		{
			buttons.Add(button);
		}
		
		// All highlights are cleared before this button's state is set, so at most one button
		// looks pressed.
		SetButtonsToDefault();
		
		// On iPhone a release-fired button shows pressed whenever it is the initial button; other
		// platforms show it pressed only while the mouse is held.
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			if (button.actionOnDown)
			{
				if (Input.GetMouseButtonDown(0))
				{
					menu.DoButtonAction(button.action);
					button.PlaySound();
					SetButtonsToDefault();
				}
			}
			else if (button == initialButton)
			{
				button.SetState(Button.ButtonStates.pressed);
				
				if (Input.GetMouseButtonUp(0))
				{
					menu.DoButtonAction(button.action);
					button.PlaySound();
					SetButtonsToDefault();
				}
			}
		}
		else
		{
			if (button.actionOnDown)
			{
				button.SetState(Button.ButtonStates.pressed);
				
				if (Input.GetMouseButtonDown(0))
				{
					menu.DoButtonAction(button.action);
					button.PlaySound();
					SetButtonsToDefault();
				}
			}
			else if (button == initialButton)
			{
				if (Input.GetMouseButtonUp(0))
				{
					menu.DoButtonAction(button.action);
					button.PlaySound();
					SetButtonsToDefault();
				}
				else if (Input.GetMouseButton(0))
				{
					button.SetState(Button.ButtonStates.pressed);
				}
			}
		}
		
		// Clearing the press origin on every release means the next action needs a fresh press on
		// a button.
		if (Input.GetMouseButtonUp(0))
		{
			initialButton = null;
		}
	}
	
	/// <summary>
	/// Runs an action as if tapped, still honouring the combined input flag but with no raycast or
	/// sound.
	/// </summary>
	public void SimulateButtonAction (string action)
	{
		if (!inputEnabled)
		{
			return;
		}
		
		menu.DoButtonAction(action);
	}
	
	public virtual void GoToScreen (string screenName)
	{
		// The loop does not stop at a match, so with duplicate names the last one wins; an unknown
		// name leaves the camera where it is.
		for (int i=0; i<screens.Length; i++)
		{
			if (screens[i].name.Equals(screenName))
			{
				currentScreen = screens[i];
				// Takes the anchor's coordinates on the move axes and keeps the camera's own
				// elsewhere; e.g. axes (1,0,0), anchor (20,5,0), camera (0,1,-10) gives
				// (20,1,-10).
				camT.position = Int3.ScaleVector3(screens[i].t.position, cameraMoveAxes) + Int3.ScaleVector3(camT.position, invertedCameraMoveAxes);
				currentScreenName = screenName;
			}
		}
	}
}
