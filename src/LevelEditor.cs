/*
 * Runs an in-game level editor: mouse input picks, drags, rotates, scales, duplicates and deletes
 * level pieces, and OnGUI draws the handles, dashed outlines and a custom cursor that those same
 * hit tests rely on. Each frame Update reads the mouse, picks a state from the States enum on
 * button-down, drives the matching drag step while held, and finishes it on release. Every
 * finished edit writes back into the shared LevelObject through Level's add, remove and refresh
 * calls, then SaveLevel serializes it into the selected level's edit data. Initialize must run
 * after GameController has built the level; Awake only sets up platform thresholds, icon scale and
 * textures.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.IO;

/// <summary>
/// Kept as a singleton in Awake; disabling the component through ChangeLevelEditorMode stops both
/// Update and OnGUI.
/// </summary>
public class LevelEditor : MonoBehaviour
{
	/// <summary>
	/// Raised at the start of ChangeLevelEditorMode with true on entering edit mode and false on
	/// leaving it.
	/// </summary>
	public event HandleLevelEditorModeChanged LevelEditorModeChanged;
	public delegate void HandleLevelEditorModeChanged(bool editModeEntered);
	
	public GUIStyle redGUIStyle;
	public Texture2D scaleArrow, scaleArrowVert, scaleArrowUniform;
	/// <summary>
	/// 1 on desktop, 1.6 or 3 on touch platforms (see DetermineIconScaleFactor); multiplies every
	/// handle size, so hit areas and drawn icons grow together.
	/// </summary>
	private static float iconScaleFactor;
	
	private Camera levelCamera;
	private Camera hudCamera;
	
	/// <summary>
	/// The same LevelObject instance as GameController.levelObj; LoadLevel refills its lists
	/// instead of replacing it, so other holders of that reference see the new contents.
	/// </summary>
	private LevelObject levelObj;
	private Level level;
	private Transform levelT;
	
	/// <summary>
	/// The placeholder copy that follows the cursor while state is movePrefab; it has no colliders
	/// or rigidbodies and is destroyed on drop.
	/// </summary>
	private Transform draggedT;
	private string draggedTag;
	
	/// <summary>
	/// Set on mouse-down in Update and reset to none on every mouse-up; the held-button branch
	/// dispatches on it.
	/// </summary>
	public States state;
	public enum States
	{
		none,
		move,
		movePrefab,
		scale,
		rotate
	};
	
	public ScaleStates scaleState;
	public enum ScaleStates
	{
		scaleX,
		scaleY,
		scaleXY
	};
	/// <summary>
	/// Signs (+1/-1) of the mouse offset from the selection's screen centre, written by
	/// AnyScaleAreaContainsMouse; they flip scalePerWorldUnit so dragging away from the centre on
	/// either side grows the object.
	/// </summary>
	private Vector2 scaleMultipliers;
	private float startingYToZRatio;
	private Vector3 startingCenter;
	/// <summary>
	/// Scale units per world unit of mouse distance from the centre, fixed when a scale drag
	/// starts.
	/// </summary>
	private Vector2 scalePerWorldUnit;
	
	private Transform selectedT;
	private string selectedTag;
	private Renderer[] selectedRenderers;
	private Bounds selectedBounds;
	/// <summary>
	/// Local position, rotation and scale of every rigidbody under the selection, captured at drag
	/// start and written back on each drag frame.
	/// </summary>
	private Dictionary<Rigidbody, TransformData> childRbTransformData;
	
	/// <summary>
	/// These four flags are set only in Select from the selected tag and cleared in Deselect; both
	/// the input hit tests and OnGUI check them.
	/// </summary>
	private bool moveAllowed;
	private bool rotateAllowed;
	private bool scaleAllowed;
	private bool scaleYAllowed;
	
	public Texture2D deleteTexture, nothingTexture;
	public GUISkin levelEditorSkin;
	
	/// <summary>
	/// The prefab asset the drag placeholder was made from; DropPrefab instantiates the real piece
	/// from it, because the placeholder has lost its colliders.
	/// </summary>
	private GameObject lastSpawnedPrefab;
	
	/// <summary>
	/// Object hit on mouse-down; a mouse-up only selects when the ray hits this same transform
	/// again.
	/// </summary>
	private Transform clickedOnT;
	
	private static float zPositionEpsilon = 0.01f;// this is so that when you slide two ground tiles next to each other, 
										   // raycasts have a chance of hitting the left tile and not the right one. It also prevents 
										   // Z-fighting
	
	private static float clickThreshold = 0.3f;
	/// <summary>
	/// Touch platforms get a longer click time and a larger movement tolerance (0.7 s and 50 px
	/// instead of 0.3 s and 5 px); Awake copies these over the desktop values.
	/// </summary>
	private static float clickThresholdiOS = 0.7f;
	private static float moveDeltaThresh = 5;
	private static float moveDeltaThreshiOS = 50;
	private static int iconWidth = 20, iconHeight = 20;
	
	/// <summary>
	/// Fractions of the screen width and height used for the OnGUI clip group; the top (1 - y) of
	/// the screen is left outside the group.
	/// </summary>
	private static Vector2 guiClipRegion = new Vector2(0.883f, 0.84375f);
	private static Vector2 guiClipRegion16x9 = new Vector2(0.895f, 0.824f);
	private static Vector2 guiClipRegion16x10 = new Vector2(0.895f, 0.824f);
	
	/// <summary>
	/// this is the amount that shows up when dragging a ground tile
	/// </summary>
	private static float minimumGroundTileScaledLength = 2;
	
	/// <summary>
	/// Toggled on each spawn so successive obstacles or decorations alternate between two depths;
	/// see SpawnPrefab.
	/// </summary>
	private bool randomObstacleXEpsilon;
	private bool randomDecoXEpsilon;
	
	/// <summary>
	/// A drop target for a dragged ground or ceiling tile: the existing tile whose far end the new
	/// tile would attach to, and a full-height screen strip around that end.
	/// </summary>
	private struct GroundEdge
	{
		public GameObject groundGO;
		public Rect rect;
		
		public GroundEdge(GameObject _groundGO, Rect _rect)
		{
			groundGO = _groundGO;
			rect = _rect;
		}
	};
	private List<GroundEdge> groundEdges;
	public float groundEdgePadding;
	public Texture2D dashedLineTexture;
	public Texture2D activeDashedLineTexture;
	public Texture2D rotateTexture;
	
	public AudioClip dropSound;
	public AudioClip clickSound;
	public AudioClip cancelDropSound;
	
	private Vector3 mousePos;
	private Vector3 mouseClickStartPos;
	private float mouseClickStartTime;
	
	private Texture2D dashTopLeft, dashTopRight, dashBottomRight, dashBottomLeft, dashPixel;
	public int dashCornerSize, dashLineHeight, dashLineSpaceHeight;
	
	// cursors
	private float cursorAngle;
	private Texture2D cursorTexture;
	public Texture2D cursorPanTexture, cursorMoveTexture, cursorRotateTexture, cursorScaleTexture;
	
	public GameObject babyMarkerPrefab;
	
	public Collider duplicateButtonCollider;
	
	public static LevelEditor singleton;
	
	public bool downClickedOnHUD;
	
	
	/// <summary>
	/// Must run before Initialize; the static thresholds changed here stay changed for any later
	/// instance as well.
	/// </summary>
	void Awake()
	{
		singleton = this;
		
		if(Platforms.IsiOS || Platforms.IsBB10 || Platforms.IsWP8)
		{
			LevelEditor.clickThreshold = LevelEditor.clickThresholdiOS;
			LevelEditor.moveDeltaThresh = LevelEditor.moveDeltaThreshiOS;
			groundEdgePadding = 45;
		}
		
		// Computed once; handle rects and icons read this static value on every frame.
		iconScaleFactor = DetermineIconScaleFactor();
		
		cursorTexture = cursorPanTexture;
		// The system cursor starts hidden and OnGUI draws cursorTexture in its place;
		// DetermineCursor re-shows the system cursor over HUD elements and pickable objects.
		Screen.showCursor = false;
		
		groundEdges = new List<GroundEdge>(5);
		// Builds the corner and pixel textures from dashCornerSize, so that inspector value must
		// be set before Awake runs.
		GenerateDashTextures();
		
		// apply proper screen dimensions
		if(AspectRatios.GetAspectRatio() == AspectRatios.AspectRatio._16_9)
			guiClipRegion = guiClipRegion16x9;
		// Two separate ifs: a 16:10 result overwrites the region; any other ratio keeps the
		// default.
		if(AspectRatios.GetAspectRatio() == AspectRatios.AspectRatio._16_10)
			guiClipRegion = guiClipRegion16x10;
	}
	
	/// <summary>
	/// Binds the editor to the level GameController has already built, prepares its meshes and
	/// colliders through ProcessLevel, and awards the create-level achievement.
	/// </summary>
	public void Initialize ()
	{
		levelObj = GameController.levelObj;
		level = GameController.level;
		levelT = level.transform;
		levelCamera = Camera.main;
		
		hudCamera = GameObject.Find("/HUD/HUDCamera").GetComponent<Camera>();
		// Adds the fade plane layer to the HUD camera's culling mask without clearing the bits
		// already set.
		hudCamera.cullingMask |= 1 << Layers.fadePlaneLayer;// add the fade plane to the HUD camera's render mask
		
		ProcessLevel();
		
		Achievement.singleton.EarnAchievement(AchievementTypes.createLevelAchievement, 1);
		
		// If a level-select instance exists it is shifted to local y = -50; when none is found
		// nothing happens.
		GameObject levelSelectGO = GameObject.Find("LevelSelect(Clone)");
		if(levelSelectGO)
		{
			Vector3 localPos = levelSelectGO.transform.localPosition;
			localPos.y = -50;
			levelSelectGO.transform.localPosition = localPos;
		}
	}
	
	/// <summary>
	/// Switches editing on or off. Subscribers are told first, then pickable box colliders are
	/// added to or removed from decorations and baby markers, and finally the component is enabled
	/// or disabled.
	/// </summary>
	public void ChangeLevelEditorMode(bool enterEditMode)
	{
		// invokes the delegate, if there are any subscribers registered
		if(LevelEditorModeChanged != null)
			LevelEditorModeChanged.Invoke(enterEditMode);
		
		if(!enterEditMode)
			Deselect();
		
		// enables boxcolliders on all decorations and babies; disables on exit of Level Editor
        if(enterEditMode)
		{
			// Adds a collider only where one is missing, so re-entering edit mode never stacks a
			// second one on an object.
			for(int i = 0; i < level.decorations.Count; i++)
			{
				GameObject decoGO = level.decorations[i];
				if(decoGO.GetComponent<BoxCollider>() == null)
					decoGO.AddComponent<BoxCollider>();
			}
			for(int i = 0; i < level.babies.Count; i++)
			{
				GameObject babyMarkerGO = level.babies[i].gameObject;
				if(babyMarkerGO.GetComponent<BoxCollider>() == null)
					babyMarkerGO.AddComponent<BoxCollider>();
			}
		}
		else
		{
			// Leaving edit mode removes these colliders again; Destroy takes effect at the end of
			// the frame, not at once.
			for(int i = 0; i < level.decorations.Count; i++)
			{
				GameObject decoGO = level.decorations[i];
				BoxCollider boxCol = decoGO.GetComponent<BoxCollider>();
				if(boxCol != null)
					Destroy(boxCol);
			}
			for(int i = 0; i < level.babies.Count; i++)
			{
				GameObject babyMarkerGO = level.babies[i].gameObject;
				BoxCollider boxCol = babyMarkerGO.GetComponent<BoxCollider>();
				if(boxCol != null)
					Destroy(boxCol);
			}
		}
		
		enabled = enterEditMode;
	}
	
	/// <summary>
	/// Handles one frame of input. Mouse-down picks a handle (rotate is tested before scale, scale
	/// before move); holding drives the chosen drag; mouse-up either finishes it or, when idle,
	/// turns a short, still press into select or deselect. Keys are handled after the mouse.
	/// </summary>
	void  Update ()
	{
		// Cached so that OnGUI and the helper methods use the same position as this frame's input.
		mousePos = Input.mousePosition;
		
		if(levelCamera == null)
			return;
		// While any dialog is shown, editor input is ignored completely, including the keyboard
		// shortcuts below.
		if(GUIDialogs.Singleton.AnyDialogVisible)
			return;

		if(Input.GetMouseButtonDown(0))
		{			
			// start timing for a single click
			mouseClickStartTime = Time.time;
			// Start time and position let mouse-up tell a click from a drag or pan.
			mouseClickStartPos = mousePos;
			
			// Presses over HUD colliders, or made while a drag state is still active, only set
			// downClickedOnHUD and start nothing.
			if(state == States.none && !IsMouseOverHUDCollider())
			{
				downClickedOnHUD = false;
							
				// click on an object
				Ray ray = levelCamera.ScreenPointToRay(mousePos);
				RaycastHit hit;
				if(Physics.Raycast(ray, out hit))
					clickedOnT = hit.transform;
					
				// move/scale/rotate on an existing object
				if(selectedT != null)
				{
					// Input y counts up from the bottom, but GUI rects count down from the top, so
					// y is flipped before the hit tests.
					Vector2 mouseScreen = new Vector2(mousePos.x, ScreenEx.height - mousePos.y);
					
					if(rotateAllowed && GetRotateAreaRect().Contains(mouseScreen))
					{
						state = States.rotate;
						RotateSelectedStart();
					}
					else if(scaleAllowed && AnyScaleAreaContainsMouse(mouseScreen))
					{
						state = States.scale;
						// AnyScaleAreaContainsMouse has just set scaleState and scaleMultipliers
						// for this mouse position, and ScaleSelectedStart depends on both.
						ScaleSelectedStart();
					}
					else if(moveAllowed && GetMoveAreaRect().Contains(mouseScreen))
					{
						state = States.move;
						MoveSelectedStart();
					}
				}
			}
			else
				downClickedOnHUD = true;
		}
		else if(Input.GetMouseButton(0))
		{
			if(state == States.move && moveAllowed)
				MoveSelected();
			else if(state == States.movePrefab)
				MovePrefab();
			else if(state == States.rotate && rotateAllowed)
				RotateSelected();
			else if(state == States.scale && scaleAllowed)
				ScaleSelected();
		}
		else if(Input.GetMouseButtonUp(0))
		{
			if(state == States.none)
			{
				// Example on desktop: released after 0.2 s having moved 3 px, that is a click;
				// after 0.4 s, or after 6 px, it is not, and neither select nor deselect happens.
				float clickDuration = Time.time - mouseClickStartTime;
				Vector3 movementDelta = mousePos - mouseClickStartPos;
				bool isClick = (clickDuration < clickThreshold) && (movementDelta.magnitude <= moveDeltaThresh);
				
				// check if Clicked on something, and Mouse-Up occurs on that something then Select it
				Ray ray = levelCamera.ScreenPointToRay(mousePos);
				RaycastHit hit;
				if(Physics.Raycast(ray, out hit))
				{
					// Selection needs the press and the release to hit the same transform, so
					// dragging from one object onto another selects nothing.
					if(clickedOnT == hit.transform && isClick)
						Select(clickedOnT);
				}
				else
				{
					// clicked on nothing - deselect
					if(isClick && !IsMouseOverDuplicateButtonCollider())
						Deselect();
				}
			}
			else if(state == States.movePrefab)
				DropPrefab();
			else if(state == States.move)
				MoveSelectedEnd();
			else if(state == States.rotate)
				RotateSelectedEnd();
			else if(state == States.scale)
				ScaleSelectedEnd();
			
			// Every mouse-up returns to idle, including a drop cancelled over the HUD.
			state = States.none;
			clickedOnT = null;
		}
		else
		{
			// The cursor is only recomputed while no button is down, so it stays fixed during a
			// drag.
			DetermineCursor();
		}
		
		// Enter leaves edit mode; Delete or Backspace removes the selection; Shift+D duplicates
		// it.
		if(Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Return))
			ChangeLevelEditorMode(false);
		if (Input.GetKeyDown(KeyCode.Delete) || Input.GetKeyDown(KeyCode.Backspace))
			Delete();
		if (Input.GetKey(KeyCode.LeftShift) && Input.GetKeyDown(KeyCode.D))
			DuplicateSelected();
	}
	
	/// <summary>
	/// True when a ray from the HUD camera hits anything on the HUD layer.
	/// </summary>
	private bool IsMouseOverHUDCollider()
	{
		Ray ray = hudCamera.ScreenPointToRay(mousePos);
		return Physics.Raycast(ray, float.MaxValue, 1 << Layers.hudLayer);
	}
	
	/// <summary>
	/// Checks only the first HUD-layer hit, so another HUD collider in front of the duplicate
	/// button gives false.
	/// </summary>
	private bool IsMouseOverDuplicateButtonCollider()
	{
		Ray ray = hudCamera.ScreenPointToRay(mousePos);
		RaycastHit hit;
		if(Physics.Raycast(ray, out hit, float.MaxValue, 1 << Layers.hudLayer))
			return hit.collider == duplicateButtonCollider;
		return false;
	}
	
	/// <summary>
	/// Chooses between the system cursor and one of the drawn cursor textures, and the angle to
	/// draw it at, using the same handle order as the mouse-down logic: rotate, scale, move,
	/// delete, then the level ray.
	/// </summary>
	private void DetermineCursor()
	{
		if(IsMouseOverHUDCollider())
		{
			Screen.showCursor = true;
			return;
		}
		
		if(GUIDialogs.Singleton.AnyDialogVisible)
		{
			Screen.showCursor = true;
			return;
		}
		
		Vector2 mouseScreen = new Vector2(mousePos.x, ScreenEx.height - mousePos.y);
		
		if (selectedT != null)
		{
			Screen.showCursor = false;
			cursorAngle = 0;
			
			if(rotateAllowed && GetRotateAreaRect().Contains(mouseScreen))
				cursorTexture = cursorRotateTexture;
			else if(scaleAllowed && AnyScaleAreaContainsMouse(mouseScreen))
			{
				cursorTexture = cursorScaleTexture;
				if(scaleState == ScaleStates.scaleXY)
					cursorAngle = (Mathf.Abs(scaleMultipliers.x + scaleMultipliers.y) < 0.1f) ? 45 : 135;
				else if(scaleState == ScaleStates.scaleY)
					cursorAngle = 90;
			}
			else if(moveAllowed && GetMoveAreaRect().Contains(mouseScreen))
				cursorTexture = cursorMoveTexture;
			else if(GetDeleteRect().Contains(mouseScreen))
				Screen.showCursor = true;
			else
			{
				Ray ray = levelCamera.ScreenPointToRay(mousePos);
				RaycastHit hit;
				if(Physics.Raycast(ray, out hit))
					Screen.showCursor = true;
				else
					cursorTexture = cursorPanTexture;
			}
		}
		else
		{
			Ray ray = levelCamera.ScreenPointToRay(mousePos);
			RaycastHit hit;
			if(Physics.Raycast(ray, out hit))
			{
				// Objects tagged noSelect leave the cursor as it is.
				if(hit.transform.tag != "noSelect")
					Screen.showCursor = true;
			}
			else
			{
				Screen.showCursor = false;
				cursorTexture = cursorPanTexture;
			}
		}
	}
	
	/// <summary>
	/// Makes the clicked object the selection: clears the old one, resolves the object under the
	/// level root through Utilities, derives the allowed actions from its tag, and caches its
	/// renderers and bounds for the handle layout.
	/// </summary>
	private void Select(Transform selected)
	{
		Deselect();
		
		if(selected.tag == "noSelect")
			return;
		
		// reset selected transform and bounds
		selectedT = Utilities.FindParentThatIsChildOfOtherTransform(selected.transform, level.transform);
		if (selectedT == null)
			return;

		selectedTag = selectedT.tag;
		
		// Resulting rules: ground and ceiling may only be stretched along X; decoration and
		// obstacle may move, rotate and scale on X and Y; tags containing UniformScale may move
		// and scale uniformly; any other tag may only move.
		moveAllowed = !(selectedTag == "ground" || selectedTag == "ceiling");
		rotateAllowed = (selectedTag == "decoration" || selectedTag == "obstacle");
		scaleAllowed = (selectedTag == "ground" || selectedTag == "ceiling" || 
						selectedTag == "obstacle" || selectedTag == "decoration" ||
						selectedTag.Contains("UniformScale"));
		scaleYAllowed = (selectedTag == "obstacle" || selectedTag == "decoration");
		
		// Only MeshRenderers are cached; the drag methods recompute selectedBounds from this array
		// after each change.
		selectedRenderers = selectedT.GetComponentsInChildren<MeshRenderer>();
		selectedBounds = Utilities.GetBoundsContainingRenderers(selectedRenderers);
		
		AudioManager.Singleton.Play(clickSound);
	}
	
	/// <summary>
	/// selectedTag and selectedBounds keep their old values; code that reads them checks selectedT
	/// first.
	/// </summary>
	public void Deselect()
	{
		selectedT = null;
		selectedRenderers = null;
		
		moveAllowed = rotateAllowed = scaleAllowed = scaleYAllowed = false;
	}
	
	
	
	/// <summary>
	/// Removes the selection from Level, destroys it and saves. For ground and ceiling tiles, every
	/// tile further along z is first pulled back so no gap is left.
	/// </summary>
	private void Delete()
	{
		if(selectedT == null)
			return;
		
		if(selectedTag == "ground" || selectedTag == "ceiling")
		{
			GroundTile gt = selectedT.GetComponent<GroundTile>();
			
			// Now shift all the other tiles over to make up for the deleted one.
			float zPosThresh = selectedT.localPosition.z + zPositionEpsilon;
			// Tiles past the removed one move back by its length minus the overlap epsilon, and
			// down by its rise (end height minus start height). Example: a tile of length 4 rising
			// from 1 to 3 shifts the later tiles by z -3.99 and y -2.
			float yOffset = -1 * (gt.startEndHeights.y - gt.startEndHeights.x);
			float zOffset = -1 * (gt.ScaledLength - zPositionEpsilon);
			List<GameObject> tiles = (selectedTag == "ground" ? level.groundTiles : level.ceilingTiles);
			ShiftTiles(tiles, zPosThresh, yOffset, zOffset);
			
			if(selectedTag == "ground")
				level.RemoveGroundTile(selectedT.gameObject, levelObj);
			else if(selectedTag == "ceiling")
				level.RemoveCeilingTile(selectedT.gameObject, levelObj);
		}
		else if(selectedTag == "decoration")
			level.RemoveDecoration(selectedT.gameObject, levelObj);
		else if(selectedTag == "obstacle" || selectedTag.Contains("obstacle"))
			level.RemoveObstacle(selectedT.gameObject, levelObj);
		else if(selectedTag == "special")
			level.RemoveSpecial(selectedT.gameObject, levelObj);
		else if(selectedTag == "babyMarker")
			level.RemoveBaby(selectedT, levelObj);
		else
			Debug.LogError("SelectedTag is not recognized: " + selectedTag);
		
		// Level has already dropped its reference above, so the GameObject can be destroyed here.
		Destroy(selectedT.gameObject);
		Deselect();
		
		AudioManager.Singleton.Play(cancelDropSound);
		
		SaveLevel();
	}

	/// <summary>
	/// Returns the screen rect of a scale handle in GUI coordinates: axis 0 sits to the right of
	/// the bounds, axis 1 above them, and any other value gives the uniform handle at the lower
	/// left. The side is 26 × iconScaleFactor, for example 26 px on desktop and 78 px when the
	/// factor is 3.
	/// </summary>
	private Rect GetScaleArrowRect(int axis)
	{
		int length = 26;

		if(selectedT == null)
			return new Rect(0,0,0,0);

		Rect rect = Utilities.BoundsYZToScreenRect(selectedBounds, levelCamera);
		if(selectedTag == "ground") // make the rect taller so the arrow doesn't appear in the centroid of the ground tile
			rect.height = 100;

		if(axis == 0) // z-axis
		{
			if(selectedTag == "ceiling")
				return new Rect(rect.xMax, rect.yMax - 50f - (length * iconScaleFactor)/2, length * iconScaleFactor, length * iconScaleFactor);
			return new Rect(rect.xMax, rect.yMin + rect.height/2 - (length * iconScaleFactor)/2, length * iconScaleFactor, length * iconScaleFactor);
		}
		else if(axis == 1) // y-axis
			return new Rect(rect.xMin + rect.width/2 - (length * iconScaleFactor)/2, rect.yMin - length*iconScaleFactor, length * iconScaleFactor, length * iconScaleFactor);
		else // Uniform Scale
		{
			int padding = (Platforms.IsiOS || Platforms.IsBB10 || Platforms.IsWP8) ? 10 : 3;
			float size = (length * iconScaleFactor);
			return new Rect(rect.xMin - padding - size, rect.yMin + rect.height + padding, size, size);
		}
	}

	/// <summary>
	/// Hit-tests the scale handles and, as a side effect, writes scaleMultipliers and scaleState;
	/// DetermineCursor, OnGUI and ScaleSelectedStart then read these values.
	/// </summary>
	private bool AnyScaleAreaContainsMouse(Vector2 pos)
	{
		Rect rect = Utilities.BoundsYZToScreenRect(selectedBounds, levelCamera);
		Vector2 center = new Vector2(rect.x + rect.width * 0.5f, rect.y + rect.height * 0.5f);

		// Example: with the centre at (400, 300), a mouse at (450, 250) gives multipliers (+1,
		// +1); a mouse at (350, 350) gives (-1, -1).
		scaleMultipliers = new Vector2(Mathf.Sign(pos.x - center.x), Mathf.Sign(center.y - pos.y));

		if(selectedTag == "ground" || selectedTag == "ceiling")
		{
			scaleState = ScaleStates.scaleX;
			return GetScaleArrowRect(0).Contains(pos);
		}
		else
		{
			bool horizontalArrow = GetScaleArrowRect(0).Contains(pos);
			bool verticalArrow = GetScaleArrowRect(1).Contains(pos);
			bool uniformArrow = GetScaleArrowRect(-1).Contains(pos);
			
			bool uniformScalingEnabled = selectedTag.Contains("UniformScale");

			// Handles overlap only if the bounds are tiny; in that case the horizontal arrow wins,
			// then the vertical one, then the uniform one.
			if(!horizontalArrow && !verticalArrow && !uniformArrow)
				return false;
			
			// Objects with UniformScale in the tag only react to the uniform handle, even though
			// the other arrows are hit-tested here.
			if(horizontalArrow && !uniformScalingEnabled)
			{
				scaleState = ScaleStates.scaleX;
				return true;
			}
			
			if(verticalArrow && scaleYAllowed && !uniformScalingEnabled)
			{
				scaleState = ScaleStates.scaleY;
				return true;
			}
			
			if(uniformArrow)
			{
				scaleState = ScaleStates.scaleXY;
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// The whole projected bounds act as the move handle, so a press anywhere on the object starts
	/// a move when no other handle was hit first.
	/// </summary>
	private Rect GetMoveAreaRect()
	{
		if(selectedT == null)
			return new Rect(0,0,0,0);

		Rect rect = Utilities.BoundsYZToScreenRect(selectedBounds, levelCamera);
		return rect;
	}

	/// <summary>
	/// The rotate icon sits just outside the top-left corner of the bounds, separated by 10 px on
	/// touch platforms and 3 px elsewhere.
	/// </summary>
	private Rect GetRotateAreaRect()
	{
		if(selectedT == null)
			return new Rect(0,0,0,0);

		Rect rect = Utilities.BoundsYZToScreenRect(selectedBounds, levelCamera);
		int padding = (Platforms.IsiOS || Platforms.IsBB10 || Platforms.IsWP8) ? 10 : 3;
		float iconSize = iconWidth * iconScaleFactor;
		return new Rect(rect.xMin - padding - iconSize, rect.yMin - iconSize - padding, iconSize, iconSize);
	}

	/// <summary>
	/// The delete icon sits above the top-right corner, or below the bottom-right corner for
	/// ceilings, whose upper part may lie off screen.
	/// </summary>
	private Rect GetDeleteRect()
	{
		if(selectedT == null)
			return new Rect(0,0,0,0);

		Rect rect = Utilities.BoundsYZToScreenRect(selectedBounds, levelCamera);
		int padding = (Platforms.IsiOS || Platforms.IsBB10 || Platforms.IsWP8) ? 10 : 3;
		if(selectedTag == "ceiling")
			return new Rect(rect.xMax + padding, rect.yMax + (iconHeight * iconScaleFactor) + padding, iconWidth * iconScaleFactor, iconHeight * iconScaleFactor);
		else
			return new Rect(rect.xMax + padding, rect.yMin - (iconHeight * iconScaleFactor) - padding, iconWidth * iconScaleFactor, iconHeight * iconScaleFactor);
	}

	/// <summary>
	/// Turns the dragged placeholder into a real level piece. A release over the HUD cancels the
	/// drop. A ground or ceiling tile is placed only where the cursor is inside a recorded edge
	/// strip; other tags drop where the placeholder is. Afterwards the placeholder is destroyed,
	/// the level saved and all rigidbodies made kinematic.
	/// </summary>
	private void DropPrefab()
	{
		// do not drop if mouse is over the HUD collider
		if(IsMouseOverHUDCollider())
		{
			Destroy(draggedT.gameObject);
			draggedT = null;
			draggedTag = string.Empty;
			groundEdges.Clear();
			return;
		}

		// Special case for ground edges, everything else handled in else block
		if(draggedTag == "ground" || draggedTag == "ceiling")
		{
			// drop only within the ground edges
			bool tileDropped = false;
			for(int i = 0; i < groundEdges.Count; i++)
			{
				Rect rect = groundEdges[i].rect;
				// The raw mouse position is used, which works because each strip covers the full
				// screen height, so only x decides the hit.
				if(rect.Contains(mousePos))
				{
					GameObject groundGO = groundEdges[i].groundGO;
					GroundTile gt = groundGO.GetComponent<GroundTile>();
					// The new tile starts where the edge tile ends, less the epsilon, so the two
					// overlap slightly.
					Vector3 newPos = groundGO.transform.position + Vector3.forward * (gt.ScaledLength - zPositionEpsilon);
					GameObject newGroundGO = Instantiate(lastSpawnedPrefab, newPos, draggedT.rotation) as GameObject;
					GroundTile newGt = newGroundGO.GetComponent<GroundTile>();
					newGroundGO.transform.parent = draggedT.parent;

					if(draggedTag == "ground")
						newGroundGO.transform.localPosition += Vector3.up * (gt.startEndHeights.y - newGt.startEndHeights.x);
					else if (draggedTag == "ceiling")
						newGroundGO.transform.localPosition -= Vector3.up * (gt.startEndHeights.x - newGt.startEndHeights.y);
					
					
					// The same front-mesh stretching and collider setup that ProcessLevel gives to
					// loaded tiles.
					List<GameObject> gameObjects = Utilities.GetChildrenWithTagContains(newGroundGO.transform, "front");
					foreach(GameObject go in gameObjects)
						MoveBottomVertsDown(go);
					
					List<GameObject> fGos = Utilities.GetChildrenWithTag(newGroundGO.transform, "front");
					foreach(GameObject fGo in fGos)
						fGo.AddComponent<MeshCollider>();
					
					newGt.UV();
					
					// Tiles beyond the edge tile are pushed forward by the new tile's length minus
					// the epsilon and up by its rise; this runs before the new tile is added to
					// the level.
					float zPosThresh = groundGO.transform.localPosition.z + zPositionEpsilon;
					float yOffset = newGt.startEndHeights.y - newGt.startEndHeights.x;
					float zOffset = newGt.ScaledLength - zPositionEpsilon;
					List<GameObject> tiles = (draggedTag == "ground" ? level.groundTiles : level.ceilingTiles);
					ShiftTiles(tiles, zPosThresh, yOffset, zOffset);
						
					if(draggedTag == "ground")
						level.AddGroundTile(newGroundGO, levelObj);
					else if(draggedTag == "ceiling")
						level.AddCeilingTile(newGroundGO, levelObj);
						
					tileDropped = true;
					break;
				}
			}
			
			// play sound differently if dropped or not
			AudioManager.Singleton.Play(tileDropped ? dropSound : cancelDropSound);
		}// end ground/ceiling editor placement
		else if(draggedTag == "decoration")
		{
			GameObject go = Instantiate(lastSpawnedPrefab, draggedT.position, draggedT.rotation) as GameObject;
			go.transform.parent = draggedT.parent;
			go.AddComponent<BoxCollider>();
			level.AddDecoration(go, levelObj);
		}
		else if(draggedTag == "obstacle" || draggedTag.Contains("obstacle"))
		{
			GameObject go = Instantiate(lastSpawnedPrefab, draggedT.position, draggedT.rotation) as GameObject;
			go.transform.parent = draggedT.parent;
			level.AddObstacle(go, levelObj);
		}
		else if(draggedTag == "special")
		{
			GameObject go = Instantiate(lastSpawnedPrefab, draggedT.position, draggedT.rotation) as GameObject;
			go.transform.parent = draggedT.parent;
			level.AddSpecial(go, levelObj);
		}
		else if(draggedTag == "babyMarker")
		{
			GameObject go = Instantiate(lastSpawnedPrefab, draggedT.position, draggedT.rotation) as GameObject;
			go.transform.parent = draggedT.parent;
			go.AddComponent<BoxCollider>();
			level.AddBaby(go.transform, levelObj);
		}
		else
		{
			Debug.LogError("Dragged Tag is not recognized: " + draggedTag);
			// An unknown tag returns early, leaving the placeholder in the scene and nothing
			// saved.
			return;
		}
		
		Destroy(draggedT.gameObject);
		draggedT = null;
		draggedTag = string.Empty;
		
		groundEdges.Clear();
		
		SaveLevel();
		AllRigidbodiesToKinematic();
	}

	/// <summary>
	/// For all the tiles, find those with a localPosition.z > startingZPos, and offset by the given y and z values.
	/// </summary>
	/// <param name='tiles'>
	/// Tiles.
	/// </param>
	/// <param name='zOffset'>
	/// Z offset. (Expected to be the ScaledLength of the ground tile)
	/// </param>
	private void ShiftTiles(List<GameObject> tiles, float startingZPos, float yOffset, float zOffset)
	{
		foreach(GameObject tile in tiles)
		{
			Transform tileT = tile.transform;
			if(tileT.localPosition.z > startingZPos)
			{
				tileT.localPosition += Vector3.forward * zOffset + Vector3.up * yOffset;
				// also need to update the UV!
				tile.GetComponent<GroundTile>().UV();
			}
		}
	}
	
	/// <summary>
	/// Pulls every vertex sharing the lowest y of a mesh down to y = -400 in local space,
	/// stretching the front face far downward. Mathf.Approximately tolerates float noise between
	/// vertices at that same lowest y.
	/// </summary>
	private void MoveBottomVertsDown(GameObject piece)
	{
		MeshFilter mf = piece.GetComponent<MeshFilter>();
		// MeshFilter.mesh gives this object its own mesh instance, so other objects using the
		// shared mesh are not changed.
		Mesh mesh = mf.mesh;
		Vector3[] verts = mesh.vertices;
		float minY = float.MaxValue;
		for(int i = 0; i < mesh.vertexCount; i++)
		{
			if(verts[i].y < minY)
				minY = verts[i].y;
		}
		for(int i = 0; i < mesh.vertexCount; i++)
		{
			float y = verts[i].y;
			if(Mathf.Approximately(y, minY))
				verts[i].y = -400;
		}
		mesh.vertices = verts;
		mesh.RecalculateBounds();
		mf.mesh = mesh;
	}

	/// <summary>
	/// Captures the local pose of every rigidbody under the parent, inactive ones included, and
	/// reuses the dictionary after clearing it.
	/// </summary>
	private void StoreRigidbodyTransformData(Transform parent)
	{
		if(childRbTransformData == null)
			childRbTransformData = new Dictionary<Rigidbody, TransformData>(5);
		else
			childRbTransformData.Clear();
		
		Rigidbody[] rbs = parent.GetComponentsInChildren<Rigidbody>(true);
		foreach(Rigidbody rb in rbs)
		{
			Transform rbT = rb.transform;
			childRbTransformData.Add(rb, new TransformData(rbT.localPosition, rbT.localRotation, rbT.localScale));
		}
	}

	/// <summary>
	/// Writes the captured local poses back, so child bodies stay where they were relative to the
	/// piece while it is transformed.
	/// </summary>
	private void ApplyRigidbodyTransformData()
	{
		foreach(KeyValuePair<Rigidbody, TransformData> pair in childRbTransformData)
		{
			Rigidbody rb = pair.Key;
			Transform rbT = rb.transform;
			TransformData td = pair.Value;
			rbT.localPosition = td.localPosition;
			rbT.localScale = td.localScale;
			rbT.localRotation = td.localRotation;
		}
	}

	private Vector3 startingPosition = Vector3.zero;
	/// <summary>
	/// Stores where a move started; MoveSelected measures the grab offset against this position.
	/// </summary>
	private void MoveSelectedStart()
	{
		startingPosition = selectedT.localPosition;
		StoreRigidbodyTransformData(selectedT);
	}

	/// <summary>
	/// Keeps the offset between the first click point and the object's starting position, so the
	/// object moves with the cursor without jumping its origin onto it; both points are projected
	/// onto the object's own x plane.
	/// </summary>
	private void MoveSelected()
	{
		// convert mouse position to world coordinates
		Vector3 mouseStart = MouseToWorld(selectedT.position.x, mouseClickStartPos);
		Vector3 normalizedDelta = mouseStart - startingPosition;
		Vector3 mouseCurrent = MouseToWorld(selectedT.position.x);
		selectedT.position = (mouseCurrent - normalizedDelta);

		// update bounding box information
		selectedBounds = Utilities.GetBoundsContainingRenderers(selectedRenderers);

		// move the rigidbody data with everything else
		ApplyRigidbodyTransformData();
	}

	/// <summary>
	/// Every drag end pushes the changed category back into the LevelObject and then saves.
	/// </summary>
	private void MoveSelectedEnd()
	{
		RefreshLevel();
		SaveLevel();
	}

	private Quaternion startingRotation = Quaternion.identity;
	private float rotationPerPixel = 1; // degrees per pixel (currently linear relationship)
	private void RotateSelectedStart()
	{
		startingRotation = selectedT.localRotation;
		StoreRigidbodyTransformData(selectedT);
	}

	private void RotateSelected()
	{
		// With rotationPerPixel at 1 the added x angle equals the horizontal mouse travel since
		// the press, e.g. 30 px to the right adds 30°.
		selectedT.localRotation = startingRotation * Quaternion.Euler(rotationPerPixel * mousePos.x - mouseClickStartPos.x, 0, 0);

		// update bounding box information
		selectedBounds = Utilities.GetBoundsContainingRenderers(selectedRenderers);

		// rotate the rigidbody data with everything else
		ApplyRigidbodyTransformData();
	}

	private void RotateSelectedEnd()
	{
		RefreshLevel();
		SaveLevel();
	}

	private Vector3 startingScale = Vector3.zero;
	/// <summary>
	/// Works out scale per world unit from how far the press was from the bounds centre. Example: a
	/// z scale of 2 pressed 4 units from the centre gives 0.5, so dragging to 6 units gives 3. The
	/// sign from scaleMultipliers keeps drags on the negative side growing too.
	/// </summary>
	private void ScaleSelectedStart()
	{
		startingScale = selectedT.localScale;
		startingYToZRatio = selectedT.localScale.x / selectedT.localScale.z;
		
		startingCenter = selectedBounds.center;
		Vector3 world = MouseToWorld(startingCenter.x, mouseClickStartPos);
		float dz = Mathf.Abs(world.z - startingCenter.z);
		float dy = Mathf.Abs(world.y - startingCenter.y);
		scalePerWorldUnit = new Vector2(startingScale.z / dz, startingScale.y / dy);
		scalePerWorldUnit.Scale(scaleMultipliers);
		
		StoreRigidbodyTransformData(selectedT);
	}

	private void ScaleSelected()
	{
		// The absolute scale follows from the current distance to the starting centre, not from
		// the distance moved this frame.
		Vector3 world = MouseToWorld(startingCenter.x, mousePos);
		Vector2 deltaOffset = new Vector2(world.z - startingCenter.z, world.y - startingCenter.y);
		Vector2 scaleOffset = Vector2.Scale(deltaOffset, scalePerWorldUnit);
		
		if(selectedT.GetComponent<GroundTile>() != null && scaleState == ScaleStates.scaleX)
		{
			GroundTile gt = selectedT.GetComponent<GroundTile>();
			float beforeLength = gt.ScaledLength;
			
			// For tiles the new z scale is the average of the mouse-derived value and the starting
			// one, e.g. start 2 and raw 4 give 3.
			scaleOffset.x = scaleOffset.x * 0.5f + startingScale.z * 0.5f;
			
			{
				Vector3 temp = selectedT.localScale;
				temp.z = scaleOffset.x;
				selectedT.localScale = temp;
			}
			
			// The length never drops below minimumGroundTileScaledLength; assigning it back
			// through ScaledLength applies that lower limit.
			float scaledLength = (gt.ScaledLength < minimumGroundTileScaledLength ? minimumGroundTileScaledLength : gt.ScaledLength);
			gt.ScaledLength = scaledLength;
			
			// update bounding box information
			selectedBounds = Utilities.GetBoundsContainingRenderers(selectedRenderers);
			
			gt.UV();
			
			// Shift all the other tiles
			{
				float zPosThresh = selectedT.localPosition.z + zPositionEpsilon;
				float yOffset = 0;
				// Later tiles move by exactly the change in length, so the row stays joined while
				// the tile is stretched.
				float zOffset = (scaledLength - beforeLength);
				List<GameObject> tiles = (selectedTag == "ground" ? level.groundTiles : level.ceilingTiles);
				ShiftTiles(tiles, zPosThresh, yOffset, zOffset);
			}
		}
		else
		{
			Vector3 temp = selectedT.localScale;
			
			if(scaleState == ScaleStates.scaleX)
				temp.z = scaleOffset.x;
			if(scaleState == ScaleStates.scaleY)
				temp.y = scaleOffset.y;
			if(scaleState == ScaleStates.scaleXY)
			{
				// Uniform scaling is driven by whichever offset is larger, and the other axis
				// keeps the starting y:z proportion. Example: a start of y 1, z 2 with offsets x
				// 3, y 1 gives z 3 and y 1.5.
				if(scaleOffset.y > scaleOffset.x)
				{
					temp.y = scaleOffset.y;
					temp.z = scaleOffset.y * (startingScale.z / startingScale.y);
				}
				else
				{
					temp.z = scaleOffset.x;
					temp.y = scaleOffset.x * (startingScale.y / startingScale.z);
				}
			}
			
			selectedT.localScale = temp;
			selectedBounds = Utilities.GetBoundsContainingRenderers(selectedRenderers);
		}

		// scale the rigidbody data with everything else
		ApplyRigidbodyTransformData();
	}

	private void ScaleSelectedEnd()
	{
		RefreshLevel();
		SaveLevel();
	}

	/// <summary>
	/// The placeholder keeps its spawn x, which SpawnPrefab picked per tag; only y and z follow the
	/// cursor.
	/// </summary>
	private void MovePrefab()
	{
		// move prefab in 2D on y/z plane, x position is static
		Vector3 startPos = draggedT.position;
		Vector3 cursorPos = MouseToWorld(draggedT.position.x);
		startPos.y = cursorPos.y;
		startPos.z = cursorPos.z;
		draggedT.position = startPos;
	}

	/// <summary>
	/// Creates the placeholder under the cursor at a depth chosen per tag, removes its colliders
	/// and rigidbodies so it cannot be hit or fall, and for tiles records the screen strips where
	/// it may be dropped. Ends in the movePrefab state, so the next mouse-up in Update calls
	/// DropPrefab.
	/// </summary>
	public void SpawnPrefab(GameObject prefab)
	{
		Deselect();

		mousePos = Input.mousePosition;

		float zOffset = 0;
		if(prefab.tag == "ground" || prefab.tag == "ceiling")
			zOffset = 0.5f;
		else if(prefab.tag == "decoration")
		{
			// Flipping before the test means the first decoration gets -1.0 and the next -0.5, and
			// so on alternately; obstacles below do the same with their own toggle.
			randomDecoXEpsilon = !randomDecoXEpsilon;
			zOffset = -0.5f;// the decoration needs to be behind the obstacles
			if(randomDecoXEpsilon)
				zOffset -= 0.5f; // because decos are randomly placed behind two planes
		}
		else if(prefab.tag == "obstacle" || prefab.tag.Contains("obstacle"))
		{
			randomObstacleXEpsilon = !randomObstacleXEpsilon;
			zOffset = -0.5f;// all prefabs need to be on the y/z, not x
			if(randomObstacleXEpsilon)
				zOffset -= 0.5f; // because we're randomizing an extra epsilon
		}
		else if(prefab.tag == "special")
			zOffset = -5.5f;
		else if(prefab.tag == "babyMarker")
			zOffset = 0.2f;// need to drop the baby marker within the ground piece
		else
			Debug.LogError("Unrecognized tag for prefab: " + prefab.tag);
		
		// The depth passed is camera x minus zOffset, which puts the spawn at world x = zOffset in
		// the same way MouseToWorld places points at a given x.
		Vector3 worldPos = levelCamera.ScreenToWorldPoint(new Vector3(mousePos.x, mousePos.y, levelCamera.transform.position.x - zOffset));
		GameObject go = Instantiate(prefab, worldPos, prefab.transform.rotation) as GameObject;
		go.transform.parent = levelT;
		Collider[] cols = go.GetComponentsInChildren<Collider>();
		for(int i = 0; i < cols.Length; i++)
		{
			// Destroy is deferred to the end of the frame, so these components still exist for the
			// rest of this call.
			Destroy(cols[i]);
		}
		Rigidbody[] rbs = go.GetComponentsInChildren<Rigidbody>();
		for(int i = 0; i < rbs.Length; i++)
		{
			Destroy(rbs[i]);
		}
		draggedT = go.transform;
		draggedTag = prefab.tag;
		
		lastSpawnedPrefab = prefab;
		
		// Determine where to allow this prefab to be dropped
		if(prefab.tag == "ground" || prefab.tag == "ceiling")
		{
			List<GameObject> tiles = (prefab.tag == "ground" ? level.groundTiles : level.ceilingTiles);
			foreach(GameObject tile in tiles)
			{
				// Tiles named EndFlag never get a drop strip, so no tile can be attached after
				// them.
				if(tile.name.StartsWith("EndFlag"))
					continue;
				
				Bounds bounds = Utilities.GetBoundsContainingRenderers(tile.GetComponentsInChildren<Renderer>());
				// Only the far z end of each tile is projected; strips for ends outside the
				// horizontal viewport are skipped. Each strip spans groundEdgePadding pixels on
				// both sides (45 on touch platforms).
				Vector2 viewXPos = levelCamera.WorldToViewportPoint(new Vector3(0, levelCamera.transform.position.y, bounds.max.z));
				if(viewXPos.x > 0 && viewXPos.x < 1)
				{
					Vector2 screenXPos = levelCamera.ViewportToScreenPoint(viewXPos);
					Rect rect = Rect.MinMaxRect(screenXPos.x - groundEdgePadding, 0, screenXPos.x + groundEdgePadding, ScreenEx.height);
					groundEdges.Add(new GroundEdge(tile, rect));
				}
			}
		}

		AudioManager.Singleton.Play(clickSound);
		state = States.movePrefab;
	}

	private Vector3 MouseToWorld(float xPos)
	{
		return MouseToWorld(xPos, Input.mousePosition);
	}
	
	/// <summary>
	/// Depth is camera x minus the target x, so the returned point lies on the world plane x =
	/// xPos; the parameter is a copy, so the caller's vector is unchanged.
	/// </summary>
	private Vector3 MouseToWorld(float xPos, Vector3 mousePos)
	{
		mousePos.z = levelCamera.transform.position.x - xPos;
		Vector3 worldPos = levelCamera.ScreenToWorldPoint(mousePos);

		return worldPos;
	}

	/// <summary>
	/// Reloads the source level for the current type: the enum's name with its first letter
	/// capitalised plus Source, e.g. a value named forest loads ForestSource.
	/// </summary>
	public void ClearLevel()
	{
		Deselect();

		// load the original source file associated with this levelObject's level type
		char[] chars = levelObj.LevelType.ToString().ToCharArray();
		chars[0] = char.ToUpper(chars[0]);
		string newLevelName = new string(chars) + "Source";
		LoadLevel(newLevelName);
	}

	/// <summary>
	/// Syncs only the category of the current selection into the LevelObject; babies are sorted
	/// first. Tags outside these cases sync nothing.
	/// </summary>
	private void RefreshLevel()
	{
		if(selectedTag == "ground")
			level.RefreshLevelObjectGroundTiles(levelObj);
		else if(selectedTag == "ceiling")
			level.RefreshLevelObjectCeilingTiles(levelObj);
		else if(selectedTag == "decoration")
			level.RefreshLevelObjectDecorations(levelObj);
		else if(selectedTag.Contains("obstacle"))
			level.RefreshLevelObjectObstacles(levelObj);
		else if(selectedTag == "babyMarker")
		{
			level.SortBabies();
			level.RefreshLevelObjectBabies(levelObj);
		}
		else if(selectedTag == "special")
			level.RefreshLevelObjectSpecials(levelObj);
	}

	/// <summary>
	/// Serializes the level and stores it as the edit data of the selected level.
	/// </summary>
	public void SaveLevel()
	{
		string levelXMLStr = LevelSerializer.LevelToString(levelObj);
		if(PrimaryController.Singleton.selectedLevel != null)
		{
			PrimaryController.Singleton.EditData = levelXMLStr;
		}
	}

	/// <summary>
	/// Writes the level as &lt;Name&gt;.xml into Resources/Level XMLs under Application.dataPath,
	/// creating the folder if needed.
	/// </summary>
	public void SaveLevelPCUnityEditorOnly()
	{
		string path = Application.dataPath + "/Resources/Level XMLs/";
		DirectoryInfo dirInfo = new DirectoryInfo(path);
		if(!dirInfo.Exists)
			dirInfo.Create();
		string xmlLevelPath = dirInfo.FullName + levelObj.Name + ".xml";
		LevelSerializer.SaveLevelToFile(levelObj, xmlLevelPath);

		print("saving xml to " + xmlLevelPath);
	}
	
	/// <summary>
	/// Replaces the level in place: destroys the scene object, copies every list from the loaded
	/// LevelObject into the existing one, saves, rebuilds the scene level from it, re-themes only
	/// if the level type changed, then prepares meshes and colliders.
	/// </summary>
	public void LoadLevel(string levelName)
	{
		Destroy(level.gameObject);

		LevelObject.LevelTypes oldType = levelObj.LevelType;
		LevelObject newLevelObj = LevelLoader.LoadLevelFromResources(levelName);
		levelObj.LevelType = newLevelObj.LevelType;
		levelObj.GroundTiles = newLevelObj.GroundTiles;
		levelObj.CeilingTiles = newLevelObj.CeilingTiles;
		levelObj.Decorations = newLevelObj.Decorations;
		levelObj.Obstacles = newLevelObj.Obstacles; 
		levelObj.Specials = newLevelObj.Specials;
		levelObj.Babies = newLevelObj.Babies;
		newLevelObj = null;
		
		levelObj.WriteData();
		SaveLevel();

		// The level is rebuilt after WriteData and SaveLevel, so it is made from the updated
		// LevelObject.
		level = GameController.CreateLevelFromLevelObject();
		levelT = level.transform;
		
		// only update the level theme if our new level is a different type of ground/ceiling
		if(oldType != levelObj.LevelType)
		{
			LevelThemeManager.singleton.DestroyExistingThemeElements();
			LevelThemeManager.singleton.ApplyLevelTheme();
			TabManager.singleton.Initialize ();
		}

		ProcessLevel();
		
		AllRigidbodiesToKinematic();
	}

	/// <summary>
	/// Prepares a freshly built level for editing: stretches the front meshes down, re-runs UVs,
	/// and adds mesh colliders to tiles and box colliders to decorations and babies. It adds
	/// colliders without checking for existing ones, so it expects a new level each time.
	/// </summary>
	private void ProcessLevel()
	{
		// UV ground tiles and ceilings
		foreach(GameObject gtGO in level.groundTiles)
		{
			// Stretching applies to children whose tag contains front, but colliders go only to
			// children tagged exactly front.
			List<GameObject> gameObjects = Utilities.GetChildrenWithTagContains(gtGO.transform, "front");
			foreach(GameObject go in gameObjects)
				MoveBottomVertsDown(go);

			GroundTile gt = gtGO.GetComponent<GroundTile>();
			gt.UV();
			
			if(!gtGO.name.StartsWith("EndFlag") && !gtGO.name.StartsWith("startWithCollider"))// don't add a collider to the kill hill mound
			{
				List<GameObject> fGos = Utilities.GetChildrenWithTag(gtGO.transform, "front");
				foreach(GameObject fGo in fGos)
				{
					fGo.AddComponent<MeshCollider>();
				}
			}
		}
		foreach(GameObject gtGO in level.ceilingTiles)
		{
			List<GameObject> gos = Utilities.GetChildrenWithTagContains(gtGO.transform, "front");
			foreach(GameObject go in gos)
				MoveBottomVertsDown(go);

			GroundTile gt = gtGO.GetComponent<GroundTile>();
			gt.UV();

			// Ceiling tiles whose names start with cave_ceiling_start get no mesh collider.
			if(!gtGO.name.StartsWith("cave_ceiling_start"))
			{
				List<GameObject> fGos = Utilities.GetChildrenWithTag(gtGO.transform, "front");
				foreach(GameObject fGo in fGos)
				{
					fGo.AddComponent<MeshCollider>();
				}
			}
		}
		
		// add a box collider to decorations
		for(int i = 0; i < level.decorations.Count; i++)
		{
			level.decorations[i].AddComponent<BoxCollider>();
		}
		// add a box collider to babies
		for(int i = 0; i < level.babies.Count; i++)
		{
			level.babies[i].gameObject.AddComponent<BoxCollider>();
		}		
	}



	/// <summary>
	/// Everything is drawn inside a clip group whose top is guiClipHeight pixels down, so each rect
	/// built in full-screen GUI coordinates has that amount subtracted. Example: at 768 px height
	/// and a region y of 0.84375, the group starts 120 px down.
	/// </summary>
	private void OnGUI()
	{
		GUI.skin = levelEditorSkin;

		// start a clip region beyond the pause and editButtons (HUD elements)
		float guiClipHeight = ScreenEx.height * (1 - guiClipRegion.y);
		GUI.BeginGroup(new Rect(0, guiClipHeight, ScreenEx.width * guiClipRegion.x, ScreenEx.height * guiClipRegion.y));
		
		// draw the dropping, dragged prefab
		if(draggedT != null)
		{
			Rect prefabRect = BoundsToScreenRect(Utilities.GetBoundsContainingRenderers(draggedT.GetComponentsInChildren<Renderer>()), levelCamera);
			DrawDashedBox(prefabRect, guiClipHeight);
			
			if(draggedTag == "ground" || draggedTag == "ceiling")
			{
				// draw the line of where to drop the tile
				bool activeLineDrawn = false;
				for(int i = 0; i < groundEdges.Count; i++)
				{
					Rect rect = groundEdges[i].rect;
					// A 2 px line is drawn at the centre of each strip; only the first strip under
					// the cursor gets the 6 px active line, matching the first-match rule in
					// DropPrefab.
					Rect lineRect = new Rect(rect.x + rect.width*0.5f - 1, 0, 2, ScreenEx.height);
					lineRect.y -= guiClipHeight; // offset for popped GUI box
					if(rect.Contains(mousePos) && !activeLineDrawn)
					{
						activeLineDrawn = true;
						
						// draw a thicker line
						lineRect = new Rect(rect.x + rect.width*0.5f - 3, 0, 6, ScreenEx.height);
						GUI.DrawTexture(lineRect, activeDashedLineTexture);
					}
					else
						GUI.DrawTexture(lineRect, dashedLineTexture);
				}
			}
		}
			
		// draw buttons relevant to the selected prefab
		if(selectedT != null)
		{
			// Unlike the handles, the outline uses all child renderers, not just the cached
			// MeshRenderers.
			Rect selectedRect = BoundsToScreenRect(Utilities.GetBoundsContainingRenderers(selectedT.GetComponentsInChildren<Renderer>()), levelCamera);
			
			// Translate
			if(moveAllowed)
			{
				Rect moveRect = GetMoveAreaRect();
				moveRect.y -= guiClipHeight;
				GUI.Box(moveRect, string.Empty);
			}
				
			// Scale
			if(scaleAllowed)
			{
				bool uniformScaleAllowed = selectedTag.Contains("UniformScale");
				if(!uniformScaleAllowed)
				{
					Rect scaleZRect = GetScaleArrowRect(0);
					scaleZRect.y -= guiClipHeight;
					GUI.DrawTexture(scaleZRect, scaleArrow);
				}

				if(selectedTag != "ground" && selectedTag != "ceiling" && !uniformScaleAllowed)
				{
					Rect scaleYRect = GetScaleArrowRect(1);
					scaleYRect.y -= guiClipHeight;
					GUI.DrawTexture(scaleYRect, scaleArrowVert);
				}
				
				if(selectedTag != "ground" && selectedTag != "ceiling")
				{
					Rect scaleXYRect = GetScaleArrowRect(-1);
					scaleXYRect.y -= guiClipHeight;
					GUI.DrawTexture(scaleXYRect, scaleArrowUniform);
				}
			}
			
			// rotation
			if(rotateAllowed)
			{
				Rect rotateRect = GetRotateAreaRect();
				rotateRect.y -= guiClipHeight;
				GUI.DrawTexture(rotateRect, rotateTexture);
			}
			
			// delete
			Rect deleteRect = GetDeleteRect();
			deleteRect.y -= guiClipHeight;
			GUI.DrawTexture(deleteRect, deleteTexture);
			// A click on the icon's invisible button runs the same Delete as the keyboard
			// shortcut.
			if(GUI.Button(deleteRect, nothingTexture))
			{
				Delete();
			}
			
			// white selected bounding box
			DrawDashedBox(selectedRect, guiClipHeight);

		}// end if(selectedT != null)

		// draw the cursor
		if(!Screen.showCursor)
		{
			// The cursor texture is centred on the mouse, flipped into GUI y and shifted by the
			// group offset; GUI.matrix is saved and restored so the rotation affects only this
			// texture.
			Rect cursorRect = new Rect(mousePos.x - cursorTexture.width * 0.5f, ScreenEx.height - (mousePos.y + cursorTexture.height * 0.5f) - guiClipHeight, cursorTexture.width, cursorTexture.height);
			Matrix4x4 m = GUI.matrix;
			GUIUtility.RotateAroundPivot(cursorAngle, new Vector2(cursorRect.x + cursorRect.width*0.5f, cursorRect.y + cursorRect.height*0.5f));
			GUI.DrawTexture(cursorRect, cursorTexture, ScaleMode.ScaleToFit, true);
			GUI.matrix = m;
		}

		GUI.EndGroup();
	}

	/// <summary>
	/// Draws four corner marks and then dashes along each side. Example: for a 100 px high rect
	/// with corner 10, dash 4 and space 4, there are 80 px between the corners and 10 vertical
	/// dashes per side, the first 14 px below the top. Sides lying off screen are skipped, and
	/// dashes stop once past the screen edge.
	/// </summary>
	private void DrawDashedBox(Rect rect, float yOffset)
	{
		int length = dashCornerSize;
		// draw 4 focal points
		GUI.DrawTexture(new Rect(rect.xMin, rect.yMin - yOffset, length, length), dashTopLeft);
		GUI.DrawTexture(new Rect(rect.xMax - length, rect.yMin - yOffset, length, length), dashTopRight);
		GUI.DrawTexture(new Rect(rect.xMin, rect.yMax - length - yOffset, length, length), dashBottomLeft);
		GUI.DrawTexture(new Rect(rect.xMax - length, rect.yMax - length - yOffset, length, length), dashBottomRight);

		// draw dashes between focal points
		length = dashLineHeight;
		int spaceHeight = dashLineSpaceHeight;
		int rectHeight = (int)(rect.yMax - rect.yMin) - dashCornerSize * 2;
		int rectWidth = (int)(rect.xMax - rect.xMin) - dashCornerSize * 2;
		int numLinesVert = Mathf.FloorToInt((float)rectHeight / (length + spaceHeight));
		int numLinesHoriz = Mathf.FloorToInt((float)rectWidth / (length + spaceHeight));

		// calculate remainder
		int deltaHeight = rectHeight % length;
		int deltaWidth = rectWidth % length;

		Rect lineRect = new Rect(rect.xMin, rect.yMin + dashCornerSize + spaceHeight + deltaHeight/2f, 1, length);
		lineRect.y -= yOffset;
		if(lineRect.x > -1 && lineRect.x < ScreenEx.width + 1)
		{
			for(int i = 0; i < numLinesVert; i++)
			{
				if(lineRect.y > ScreenEx.height)
					break;
				GUI.DrawTexture(lineRect, dashPixel);
				lineRect.y += length + spaceHeight;
			}
		}

		lineRect = new Rect(rect.xMax - 1, rect.yMin + dashCornerSize + spaceHeight + deltaHeight/2f, 1, length);
		lineRect.y -= yOffset;
		if(lineRect.x > -1 && lineRect.x < ScreenEx.width + 1)
		{
			for(int i = 0; i < numLinesVert; i++)
			{
				if(lineRect.y > ScreenEx.height)
					break;
				GUI.DrawTexture(lineRect, dashPixel);
				lineRect.y += length + spaceHeight;
			}
		}
		
		lineRect = new Rect(rect.xMin + dashCornerSize + spaceHeight + deltaWidth/2f, rect.yMin, length, 1);
		lineRect.y -= yOffset;
		if(lineRect.y > -1 && lineRect.y < ScreenEx.height + 1)
		{
			for(int i = 0; i < numLinesHoriz; i++)
			{
				if(lineRect.x > ScreenEx.width)
					break;
				GUI.DrawTexture(lineRect, dashPixel);
				lineRect.x += length + spaceHeight;
			}
		}

		lineRect = new Rect(rect.xMin + dashCornerSize + spaceHeight + deltaWidth/2f, rect.yMax - 1, length, 1);
		lineRect.y -= yOffset;
		if(lineRect.y > -1 && lineRect.y < ScreenEx.height + 1)
		{
			for(int i = 0; i < numLinesHoriz; i++)
			{
				if(lineRect.x > ScreenEx.width)
					break;
				GUI.DrawTexture(lineRect, dashPixel);
				lineRect.x += length + spaceHeight;
			}
		}
	}
	
	/// <summary>
	/// Projects two corners of the bounds (at +x extent: +y/-z and -y/+z) to screen space and
	/// builds a GUI rect from them, with y flipped so the origin is at the top.
	/// </summary>
	private Rect BoundsToScreenRect(Bounds b, Camera cam)
	{
		Vector3 screenTopLeft = cam.WorldToScreenPoint(b.center + new Vector3(b.extents.x, b.extents.y, -b.extents.z));
		Vector3 screenBottomRight = cam.WorldToScreenPoint(b.center + new Vector3(b.extents.x, -b.extents.y, b.extents.z));
		
		Rect screenRect = new Rect(screenTopLeft.x, ScreenEx.height - screenTopLeft.y, screenBottomRight.x - screenTopLeft.x, screenTopLeft.y - screenBottomRight.y);
		return screenRect;
	}

	/// <summary>
	/// Each corner texture has one white row and one white column and is clear elsewhere; texture
	/// row 0 is the bottom, so the top corners use row dashCornerSize - 1.
	/// </summary>
	private void GenerateDashTextures()
	{
		dashTopLeft = new Texture2D(dashCornerSize, dashCornerSize, TextureFormat.ARGB32, false);
		SetLinePixels(dashTopLeft, 0, dashCornerSize - 1, dashCornerSize, dashCornerSize);
		dashTopLeft.Apply();
		
		dashTopRight = new Texture2D(dashCornerSize, dashCornerSize, TextureFormat.ARGB32, false);
		SetLinePixels(dashTopRight, dashCornerSize - 1, dashCornerSize - 1, dashCornerSize, dashCornerSize);
		dashTopRight.Apply();
		
		dashBottomLeft = new Texture2D(dashCornerSize, dashCornerSize, TextureFormat.ARGB32, false);
		SetLinePixels(dashBottomLeft, 0, 0, dashCornerSize, dashCornerSize);
		dashBottomLeft.Apply();
		
		dashBottomRight = new Texture2D(dashCornerSize, dashCornerSize, TextureFormat.ARGB32, false);
		SetLinePixels(dashBottomRight, dashCornerSize - 1, 0, dashCornerSize, dashCornerSize);
		dashBottomRight.Apply();
		
		dashPixel = new Texture2D(1, 1, TextureFormat.RGB24, false);
		dashPixel.SetPixel(0, 0, Color.white);
		dashPixel.Apply();
	}
	
	/// <summary>
	/// Paints white every pixel on column _x or row _y and clears the rest; the caller must call
	/// Apply for the change to show.
	/// </summary>
	private void SetLinePixels(Texture2D tex, int _x, int _y, int width, int height)
	{
		for(int x = 0; x < width; x++)
		{
			for(int y = 0; y < height; y++)
			{
				if(x == _x || y == _y)
					tex.SetPixel(x, y, Color.white);
				else
					tex.SetPixel(x, y, Color.clear);
			}
		}
	}

	/// <summary>
	/// Makes every active rigidbody in the scene kinematic, so placed pieces do not fall or get
	/// pushed while editing.
	/// </summary>
	private void AllRigidbodiesToKinematic()
	{
		Rigidbody[] rbs = (Rigidbody[])Rigidbody.FindObjectsOfType(typeof(Rigidbody));
		foreach(Rigidbody rb in rbs)
		{
			rb.isKinematic = true;
		}
	}
	
	/// <summary>
	/// Returns 1 unless Platforms reports one of the three touch platforms; among those, the first
	/// three Platform values checked give 3, and all others give 1.6.
	/// </summary>
	private float DetermineIconScaleFactor()
	{
		if (!Platforms.IsiOS && !Platforms.IsBB10 && !Platforms.IsWP8)
			return 1.0f;
		
		if (Platforms.platform == Platform.iPad
		    || Platforms.platform == Platform.PlayBook
		    || Platforms.platform == Platform.Slate) {
			return 3.0f;
		} else if (Platforms.platform == Platform.Phone) { 
			return 1.6f;
		}
		
		return 1.6f;
	}
	
	/// <summary>
	/// Clones the selection 2.5 units further along local z, selects the clone and saves; ground
	/// and ceiling tiles cannot be duplicated.
	/// </summary>
	public void DuplicateSelected()
	{
		if(selectedT == null || selectedTag == "ground" || selectedTag == "ceiling")
			return;
		
		// A null result means the tag is not recognized, and nothing else happens.
		Transform newT = DropNewPrefab(selectedT);
		if(newT == null) return;

		Vector3 localPos = newT.localPosition;
		localPos.z += 2.5f;
		newT.localPosition = localPos;
		
		Select(newT);
		RefreshLevel();
		SaveLevel();
	}
	
	/// <summary>
	/// Clones the live object rather than its prefab, so the copy keeps its current scale, rotation
	/// and colliders. The name is reset after Instantiate so the clone is saved under the same name
	/// as the original.
	/// </summary>
	private Transform DropNewPrefab(Transform selectedT)
	{
		string tag = selectedT.tag;
		string name = selectedT.name;
		
		// do not allow a duplicate if dropping a tile
		if(tag == "ground" || tag == "ceiling")
			return null;
			
		// place a new prefab in the world
		Transform newT = null;
		if(tag == "decoration")
		{
			GameObject decoGO = Instantiate(selectedT.gameObject, selectedT.position, selectedT.rotation) as GameObject;
			decoGO.name = name;
			decoGO.transform.parent = selectedT.parent;
			level.AddDecoration(decoGO, levelObj);
			newT = decoGO.transform;
		}
		else if(tag == "obstacle" || tag.Contains("obstacle"))
		{
			GameObject oGO = Instantiate(selectedT.gameObject, selectedT.position, selectedT.rotation) as GameObject;
			oGO.name = name;
			oGO.transform.parent = selectedT.parent;
			level.AddObstacle(oGO, levelObj);
			newT = oGO.transform;
		}
		else if(tag == "special")
		{
			GameObject sGO = Instantiate(selectedT.gameObject, selectedT.position, selectedT.rotation) as GameObject;
			sGO.name = name;
			sGO.transform.parent = selectedT.parent;
			level.AddSpecial(sGO, levelObj);
			newT = sGO.transform;
		}
		else if(tag == "babyMarker")
		{
			GameObject babyGO = Instantiate(selectedT.gameObject, selectedT.position, selectedT.rotation) as GameObject;
			babyGO.name = name;
			babyGO.transform.parent = selectedT.parent;
			level.AddBaby(babyGO.transform, levelObj);
			newT = babyGO.transform;
		}
		else
		{
			Debug.LogError("Tag is not recognized: " + tag);
			return null;
		}
		
		// save changes, update bookkeeping
		SaveLevel();
		AllRigidbodiesToKinematic();
		return newT;
	}
}
