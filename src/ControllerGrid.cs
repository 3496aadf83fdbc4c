/// <summary>
/// Lets a joystick move a highlight between menu items laid out on an integer grid. Each
/// ControllerGridBlock pairs a UI object with its grid cell, an optional object to tint instead,
/// and offsets and rotation for the selection icon. Start derives the grid bounds and finds the
/// starting block. Update switches between mouse and joystick modes, steps the selection once per
/// stick push with wrap-around at the edges, fires Navigated and the button action, and pulses the
/// icon and block color. SelectBlock sets the selection directly.
/// </summary>
[System.Serializable]
public class ControllerGridBlock
{
	/// <summary>
	/// Compared with CurrentUIBlock to find the selection; its Button component supplies the action
	/// on select.
	/// </summary>
	public UnityEngine.GameObject Obj;
	/// <summary>
	/// When set, this object's renderer gets the highlight tint instead of Obj's.
	/// </summary>
	public UnityEngine.GameObject AltRenderedObj;
	/// <summary>
	/// Grid cell; cells may be empty, since moves fall back to the nearest block in the same row or
	/// column.
	/// </summary>
	public int X;
	public int Y;
	/// <summary>
	/// Icon offset from the block; which world axes these map to depends on OffsetX and OffsetZ.
	/// </summary>
	public float SelectOffsetX;
	public float SelectOffsetY;
	/// <summary>
	/// Icon rotation applied on top of the rotation the icon had at Start.
	/// </summary>
	public UnityEngine.Vector3 EulerRotation;
	/// <summary>
	/// Color put back when the highlight leaves this block or the grid enters mouse mode.
	/// </summary>
	public UnityEngine.Color DefaultColor = UnityEngine.Color.white;
}

public class ControllerGrid : UnityEngine.MonoBehaviour
{
	public delegate void NavigatedMethod();

	/// <summary>
	/// Static, so one click puts every grid into mouse mode and one stick push puts every grid back
	/// into joystick mode.
	/// </summary>
	private static bool mouseMode = true;

	public static bool GlobalDisable;

	public MenuController Menu;

	/// <summary>
	/// Remembered so Update can re-fetch MainMenu.singleton each frame in case it changes.
	/// </summary>
	private bool usesMenu;

	public GameController Game;

	public UnityEngine.GameObject SelectedIcon;

	private UnityEngine.Quaternion selectedIconRotationIdentity;

	public UnityEngine.GameObject CurrentUIBlock;

	internal UnityEngine.GameObject LastUIBlock;

	public bool OffsetX;

	public bool OffsetZ;

	private ControllerGridBlock currentBlock;

	public ControllerGridBlock[] Blocks;

	/// <summary>
	/// Min and max X and Y over all blocks. The Rect starts at the origin with zero size, so the
	/// bounds always include 0 on both axes; blocks at X 1 to 3 give xMin 0 and xMax 3.
	/// </summary>
	private UnityEngine.Rect bounds;

	/// <summary>
	/// Latch that allows one step per stick push; it is cleared only after both axes return inside
	/// ±0.5.
	/// </summary>
	private bool moved;

	/// <summary>
	/// True only in a frame where moveSelectedBlock accepted a step; Update clears it before the
	/// moves and reads it afterwards.
	/// </summary>
	private bool firstMove;

	/// <summary>
	/// Phase angle in radians driving the icon scale pulse and the color pulse.
	/// </summary>
	private float selectRot;

	internal bool disabled;

	public bool ForceStaticTimeStep;

	public bool UseSelectedIcon = true;

	public bool UseColorIndication = true;

	/// <summary>
	/// Adds a full right push for one frame, then Update clears it.
	/// </summary>
	public bool SimulateJoystickMoveRight;

	public ControllerGrid.NavigatedMethod Navigated;

	internal float scaleX = 1f;

	public bool FirstMove
	{
		get
		{
			return this.firstMove;
		}
	}

	/// <summary>
	/// Menu is used only when no GameController is assigned. Blocks and CurrentUIBlock must be set
	/// before this runs; if no block matches, it only logs, and Update then returns early every
	/// frame.
	/// </summary>
	private void Start()
	{
		this.Menu = MainMenu.singleton;
		if (this.Game != null)
		{
			this.Menu = null;
		}
		if (this.Menu != null)
		{
			this.usesMenu = true;
		}
		this.LastUIBlock = this.CurrentUIBlock;
		ControllerGridBlock[] blocks = this.Blocks;
		foreach (ControllerGridBlock controllerGridBlock in blocks)
		{
			if (controllerGridBlock.X < this.bounds.xMin)
			{
				this.bounds.xMin = controllerGridBlock.X;
			}
			if (controllerGridBlock.X > this.bounds.xMax)
			{
				this.bounds.xMax = controllerGridBlock.X;
			}
			if (controllerGridBlock.Y < this.bounds.yMin)
			{
				this.bounds.yMin = controllerGridBlock.Y;
			}
			if (controllerGridBlock.Y > this.bounds.yMax)
			{
				this.bounds.yMax = controllerGridBlock.Y;
			}
		}
		blocks = this.Blocks;
		foreach (ControllerGridBlock block in blocks)
		{
			if (this.CurrentUIBlock == block.Obj)
			{
				this.currentBlock = block;
				break;
			}
		}
		if (this.currentBlock == null)
		{
			UnityEngine.Debug.Log("Failed to find current block!");
		}
		this.selectedIconRotationIdentity = this.SelectedIcon.transform.rotation;
	}

	private void Update()
	{
		if (this.usesMenu)
		{
			this.Menu = MainMenu.singleton;
		}
		// With neither a menu nor a game to send actions to, the grid disables itself.
		if (this.Menu == null && this.Game == null)
		{
			this.disabled = true;
		}
		if (this.disabled || ControllerGrid.GlobalDisable)
		{
			if (this.SelectedIcon != null)
			{
				this.SelectedIcon.SetActive(false);
			}
			return;
		}
		if (this.SelectedIcon != null)
		{
			this.SelectedIcon.SetActive(true);
		}
		if (this.Blocks == null || this.Blocks.Length == 0 || this.CurrentUIBlock == null || this.currentBlock == null)
		{
			return;
		}
		if (GUIController.sharedInstance != null && !GUIController.sharedInstance.LevelSelectInputEnabled)
		{
			return;
		}
		// A click in joystick mode only switches modes this frame. A stick push in mouse mode
		// switches back and sets moved, so that same push does not also step the selection.
		if (!ControllerGrid.mouseMode && (UnityEngine.Input.GetMouseButtonDown(0) || UnityEngine.Input.GetMouseButtonDown(1) || UnityEngine.Input.GetMouseButtonDown(2)))
		{
			ControllerGrid.mouseMode = true;
			return;
		}
		if (ControllerGrid.mouseMode && (UnityEngine.Mathf.Abs(UnityEngine.Input.GetAxis("JoystickMenuAxisX")) >= 0.5f || UnityEngine.Mathf.Abs(UnityEngine.Input.GetAxis("JoystickMenuAxisY")) >= 0.5f))
		{
			ControllerGrid.mouseMode = false;
			this.moved = true;
			return;
		}
		// In mouse mode the icon is hidden and the current block gets its default color back.
		if (ControllerGrid.mouseMode)
		{
			this.SelectedIcon.SetActive(false);
			if (this.currentBlock.AltRenderedObj != null && this.currentBlock.AltRenderedObj.renderer != null)
			{
				this.currentBlock.AltRenderedObj.renderer.material.color = this.currentBlock.DefaultColor;
			}
			else if (this.currentBlock.Obj.renderer != null)
			{
				this.currentBlock.Obj.renderer.material.color = this.currentBlock.DefaultColor;
			}
			return;
		}
		this.SelectedIcon.SetActive(true);
		float moveX = UnityEngine.Input.GetAxis("JoystickMenuAxisX") + ((!this.SimulateJoystickMoveRight) ? 0f : 1f);
		// The Y axis is negated, so a positive axis value steps toward lower grid Y.
		float moveY = 0f - UnityEngine.Input.GetAxis("JoystickMenuAxisY");
		this.SimulateJoystickMoveRight = false;
		if (UnityEngine.Mathf.Abs(moveX) < 0.5f && UnityEngine.Mathf.Abs(moveY) < 0.5f)
		{
			this.moved = false;
		}
		this.firstMove = false;
		ControllerGridBlock previousBlock = this.currentBlock;
		this.LastUIBlock = this.CurrentUIBlock;
		// Each direction is tried, but the first accepted step sets moved and the rest return
		// early, so at most one step happens per frame, with x checked before y.
		if (moveX < -0.5f)
		{
			this.moveSelectedBlock(-1, 0);
		}
		if (moveX > 0.5f)
		{
			this.moveSelectedBlock(1, 0);
		}
		if (moveY < -0.5f)
		{
			this.moveSelectedBlock(0, -1);
		}
		if (moveY > 0.5f)
		{
			this.moveSelectedBlock(0, 1);
		}
		// The block that lost the selection gets its default color back.
		if (this.UseColorIndication && previousBlock != this.currentBlock)
		{
			if (previousBlock.AltRenderedObj != null)
			{
				previousBlock.AltRenderedObj.renderer.material.color = previousBlock.DefaultColor;
			}
			else
			{
				previousBlock.Obj.renderer.material.color = previousBlock.DefaultColor;
			}
		}
		if (this.firstMove && this.Navigated != null)
		{
			this.Navigated();
		}
		// Select fires on button release and routes the block's Button action to the menu if there
		// is one, otherwise to the game.
		if (UnityEngine.Input.GetButtonUp("JoystickMenuSelect"))
		{
			Button button = this.CurrentUIBlock.GetComponent<Button>();
			if (button != null)
			{
				if (this.Menu != null)
				{
					this.Menu.DoButtonAction(button.action);
				}
				else if (this.Game != null)
				{
					this.Game.DoButtonAction(button.action);
				}
			}
		}
		if (this.UseSelectedIcon && this.SelectedIcon != null)
		{
			if (this.OffsetX)
			{
				this.SelectedIcon.transform.position = this.CurrentUIBlock.transform.position + new UnityEngine.Vector3(-0.1f, this.currentBlock.SelectOffsetX, this.currentBlock.SelectOffsetY);
			}
			else if (this.OffsetZ)
			{
				this.SelectedIcon.transform.position = this.CurrentUIBlock.transform.position + new UnityEngine.Vector3(-0.1f, this.currentBlock.SelectOffsetY, 0f - this.currentBlock.SelectOffsetX);
			}
			else
			{
				this.SelectedIcon.transform.position = this.CurrentUIBlock.transform.position + new UnityEngine.Vector3(this.currentBlock.SelectOffsetX, this.currentBlock.SelectOffsetY, -0.1f);
			}
			// Scale pulses between 2 and 5 as 3·|sin(selectRot)| + 2, reaching 5 at selectRot =
			// π/2; x is then multiplied by scaleX.
			UnityEngine.Vector3 localScale = UnityEngine.Vector3.one * 3f * UnityEngine.Mathf.Abs(UnityEngine.Mathf.Sin(this.selectRot)) + UnityEngine.Vector3.one * 2f;
			localScale.x *= this.scaleX;
			this.SelectedIcon.transform.localScale = localScale;
			if (this.OffsetZ)
			{
				// For OffsetZ grids the block rotation is turned onto other axes: new x = -y, new
				// y = x, and z gains 90°.
				UnityEngine.Vector3 eulerRotation = this.currentBlock.EulerRotation;
				eulerRotation.x = 0f - this.currentBlock.EulerRotation.y;
				eulerRotation.y = this.currentBlock.EulerRotation.x;
				eulerRotation.z += 90f;
				this.SelectedIcon.transform.rotation = this.selectedIconRotationIdentity * UnityEngine.Quaternion.Euler(eulerRotation);
			}
			else
			{
				this.SelectedIcon.transform.rotation = this.selectedIconRotationIdentity * UnityEngine.Quaternion.Euler(this.currentBlock.EulerRotation);
			}
		}
		if (this.UseColorIndication)
		{
			// Tint pulses between 0.8 and 1.0 grey, in phase with the icon scale.
			UnityEngine.Color color = new UnityEngine.Color(0.2f, 0.2f, 0.2f) * UnityEngine.Mathf.Abs(UnityEngine.Mathf.Sin(this.selectRot)) + new UnityEngine.Color(0.8f, 0.8f, 0.8f);
			if (this.currentBlock.AltRenderedObj != null)
			{
				this.currentBlock.AltRenderedObj.renderer.material.color = color;
			}
			else
			{
				this.CurrentUIBlock.renderer.material.color = color;
			}
		}
		// The phase advances 5 radians per second. A fixed 1/60 s step is used when deltaTime is 0
		// or ForceStaticTimeStep is set, so the pulse keeps running while time is paused.
		this.selectRot += 5f * ((UnityEngine.Time.deltaTime == 0f || this.ForceStaticTimeStep) ? 0.016666668f : UnityEngine.Time.deltaTime);
	}

	/// <summary>
	/// Does nothing if obj matches no block; with duplicates, the first match in Blocks wins.
	/// </summary>
	public void SelectBlock(UnityEngine.GameObject obj)
	{
		ControllerGridBlock[] blocks = this.Blocks;
		foreach (ControllerGridBlock controllerGridBlock in blocks)
		{
			if (controllerGridBlock.Obj == obj)
			{
				this.currentBlock = controllerGridBlock;
				this.CurrentUIBlock = controllerGridBlock.Obj;
				break;
			}
		}
	}

	/// <summary>
	/// Accepts only a single-axis step and only once per push. Past an edge it wraps by searching
	/// the same row from the opposite X bound, or the same column from the opposite Y bound. Inside
	/// the bounds an exact cell is taken first. Otherwise it picks the nearest block in the target
	/// column for horizontal moves, or in the target row for vertical ones. From (2,1) stepping
	/// right to an empty (3,1), with blocks at (3,0) and (3,4), it picks (3,0) at distance 1.
	/// </summary>
	private void moveSelectedBlock(int offsetX, int offsetY)
	{
		if (offsetX == 0 && offsetY == 0)
		{
			return;
		}
		if (offsetX != 0 && offsetY != 0)
		{
			return;
		}
		if (this.moved)
		{
			return;
		}
		this.moved = true;
		this.firstMove = true;
		int targetX = this.currentBlock.X + offsetX;
		int targetY = this.currentBlock.Y + offsetY;
		if (targetX < this.bounds.xMin)
		{
			this.findClosestX((int)this.bounds.xMax, targetY);
		}
		else if (targetX > this.bounds.xMax)
		{
			this.findClosestX((int)this.bounds.xMin, targetY);
		}
		else if (targetY < this.bounds.yMin)
		{
			this.findClosestY(targetX, (int)this.bounds.yMax);
		}
		else if (targetY > this.bounds.yMax)
		{
			this.findClosestY(targetX, (int)this.bounds.yMin);
		}
		else
		{
			ControllerGridBlock[] blocks = this.Blocks;
			foreach (ControllerGridBlock controllerGridBlock in blocks)
			{
				if (controllerGridBlock != this.currentBlock && controllerGridBlock.X == targetX && controllerGridBlock.Y == targetY)
				{
					this.currentBlock = controllerGridBlock;
					this.CurrentUIBlock = controllerGridBlock.Obj;
					return;
				}
			}
			if (offsetX != 0)
			{
				this.findClosestY(targetX, targetY);
			}
			else
			{
				this.findClosestX(targetX, targetY);
			}
		}
	}

	/// <summary>
	/// Searches only row y for the smallest |X − x|. Ties keep the earlier block in Blocks, and if
	/// there is no match the selection stays unchanged.
	/// </summary>
	private void findClosestX(int x, int y)
	{
		int closestDistance = int.MaxValue;
		ControllerGridBlock[] blocks = this.Blocks;
		foreach (ControllerGridBlock controllerGridBlock in blocks)
		{
			int distance = UnityEngine.Mathf.Abs(controllerGridBlock.X - x);
			if (controllerGridBlock.Y == y && distance < closestDistance)
			{
				closestDistance = distance;
				this.currentBlock = controllerGridBlock;
				this.CurrentUIBlock = controllerGridBlock.Obj;
			}
		}
	}

	/// <summary>
	/// Searches only column x for the smallest |Y − y|, with the same tie and no-match rules as
	/// findClosestX.
	/// </summary>
	private void findClosestY(int x, int y)
	{
		int closestDistance = int.MaxValue;
		ControllerGridBlock[] blocks = this.Blocks;
		foreach (ControllerGridBlock controllerGridBlock in blocks)
		{
			int distance = UnityEngine.Mathf.Abs(controllerGridBlock.Y - y);
			if (controllerGridBlock.X == x && distance < closestDistance)
			{
				closestDistance = distance;
				this.currentBlock = controllerGridBlock;
				this.CurrentUIBlock = controllerGridBlock.Obj;
			}
		}
	}
}
