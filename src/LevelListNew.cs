/*
 * Runs a vertically scrolling level-select list that draws through its own camera and is moved by
 * drag, flick inertia, mouse wheel, gamepad and scripted calls. Awake picks the settings entry for
 * the platform. It also fills pools of bucket headers, level rows and separators under a parent
 * that survives scene loads, and registers the level rows that exist at that point with the
 * controller grid. SetBuckets reuses pooled objects to lay the list out from the top down and
 * derives the bottom scroll limit. Every scroll goes through the ScrollPosition setter, which
 * moves the camera's local y and starts RubberbandBack after an overshoot. CalculateHeightParams
 * must run before layout, because the top limit, viewport height and start height come from it.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class LevelListNew : LevelList {
	
	/// <summary>
	/// Reading returns the stored value. Writing goes through SetScrollPosition, so the clamp, the
	/// camera move and the rubberband check happen on every assignment, including the -= and +=
	/// used by the input code.
	/// </summary>
	public float ScrollPosition {
		get {
			return this.scrollPosition;
		}
		set {
			SetScrollPosition (value);
		}
	}
	
	// Rubberband
	private float rubberbandDistance = 2.5f;
	/// <summary>
	/// The camera may overshoot either limit by rubberbandDistance world units. rubberbandSpeed
	/// scales Time.deltaTime in RubberbandBack, so at 7 the return takes about 1/7 of a second.
	/// </summary>
	private float rubberbandSpeed = 7.0f;
	
	// Clicking
	private const float clickTimeThreshold = 0.5f;
	/// <summary>
	/// A release counts as a click only if it comes within 0.5 s of the press, lands on the same
	/// collider, and the pointer's screen y moved less than 2 pixels.
	/// </summary>
	private const float clickScrollPositionThreshold = 2.0f;
	
	// Initialization
	private const int initialBucketItemCount = 5;
	/// <summary>
	/// There are 6 * 7 = 42 pooled level rows. The separator pool starts at 42 - 5 = 37. The pools
	/// grow on demand when SetBuckets needs more.
	/// </summary>
	private const int initialLevelItemCount = 6 * 7;
	private const int initialLevelSeparatorCount = initialLevelItemCount - initialBucketItemCount;
	
	// Height parameter calculation
	private bool heightParamsCalculated = false;
    /// <summary>
    /// These three values are captured at press time and compared at release time to tell a click
    /// from a drag.
    /// </summary>
    UnityEngine.Collider initialCollider = null;
    float initialTime = 0.0f;
    float initialScrollPosition = 0.0f;
    /// <summary>
    /// lastSelectedLevelItem is the row currently drawn bold. lastLevelItem holds the selection
    /// before it, which joystickNavigated returns to.
    /// </summary>
    private LevelItem lastSelectedLevelItem = null;
    /// <summary>
    /// These are filled once by CalculateHeightParams, except bottomCamHeight, which SetBuckets
    /// sets. Until then both limits are 0, so scrolling is clamped to [-2.5, 2.5].
    /// </summary>
    float itemStartHeight = 0.0f;
    float viewportHeight = 0.0f;
    float topCamHeight = 0.0f;
    float bottomCamHeight = 0.0f;
    /// <summary>
    /// This flag keeps a second RubberbandBack coroutine from starting while one is running.
    /// </summary>
    bool rubberbandReturning = false;
    public float scrollWheelSpeedModifier;
    public float dragScrollSpeedModifier;
	public LevelListNewSettings[] allSettings;
	[HideInInspector]
	public LevelListNewSettings mySettings;
	public Material[] medalMaterials;
	public GameObject levelItemPrefab;
    public GameObject bucketItemPrefab;
    public GameObject levelSeparatorPrefab;
    private Transform levelListItemsT;
    private bool viewportRectangleCalculated = false;
    public Renderer boundsRenderer;
	
	// GameObject references
	public BoundsResizer boundsResizer;
	public Camera cam;
	[HideInInspector]
	public Transform camT;
    private List<BucketItem> bucketItems;
    /// <summary>
    /// The LINQ query is built once and is deferred. Each FirstOrDefault therefore rescans the list
    /// as it stands, and sees newly created items and changed visibility.
    /// </summary>
    private IEnumerable<BucketItem> freeBucketItemQuery = null;
	
	// Controller support
	public ControllerGrid controllerGrid;
    private List<LevelItem> levelItems;
	// Optimization: http://answers.unity3d.com/questions/186419/c-make-a-list-of-interfaces-get-those-objects-of-a.html
    private IEnumerable<LevelItem> freeLevelItemQuery = null;
	
	private readonly Quaternion levelSeparatorLocalRotation = Quaternion.Euler (new Vector3 (270, 0, 0));
    private List<GameObject> levelSeparators;
	// Optimization: http://answers.unity3d.com/questions/186419/c-make-a-list-of-interfaces-get-those-objects-of-a.html
    private IEnumerable<GameObject> freeLevelSeparatorQuery = null;
    private bool trackInput = false;
	private float lockIconPosX;
    private float lockIconPosYOffset;
	private Transform t;
    private LevelItem lastLevelItem;
    /// <summary>
    /// Returns the first hidden pooled header, or creates one, which also adds it to the pool. The
    /// caller must make the item visible before asking again, or the same item comes back.
    /// </summary>
    private BucketItem NextBucketItem {
        get {
            // deferred
            if (this.freeBucketItemQuery == null) {
                this.freeBucketItemQuery = from item in this.bucketItems
                                           where !item.Visible
                                           select item;
            }

            BucketItem bucketItem = this.freeBucketItemQuery.FirstOrDefault<BucketItem>();
            if (bucketItem == null) {
                bucketItem = this.CreateBucketItem();
            }
            return bucketItem;
        }
    }
    /// <summary>
    /// Works the same way as NextBucketItem, for level rows.
    /// </summary>
    private LevelItem NextLevelItem
    {
      get
      {
        // deferred
        if(this.freeLevelItemQuery == null)
        {
          this.freeLevelItemQuery = from free in this.levelItems
                                     where !free.Visible
                                     select free;
        }

        LevelItem item = this.freeLevelItemQuery.FirstOrDefault<LevelItem>();
        if (item == null)
        {
          item = this.CreateLevelItem();
        }
        return item;
      }
    }
    /// <summary>
    /// Works the same way, but separators count as free by their GameObject active flag rather than
    /// a Visible property.
    /// </summary>
    private GameObject NextLevelSeparator
    {
      get
      {
        // deferred
        if(this.freeLevelSeparatorQuery == null)
        {
          this.freeLevelSeparatorQuery = from free in this.levelSeparators
                                          where !free.active
                                          select free;
        }

        GameObject item = this.freeLevelSeparatorQuery.FirstOrDefault<GameObject>();
        if (item == null)
        {
          item = this.CreateLevelSeparator();
        }
        return item;
      }
    }
	/// <summary>
	/// Turning drawing on enables the list camera. The first time it is drawn, the camera's screen
	/// rectangle is also computed.
	/// </summary>
	public override bool Draw {
		get {
			return this.draw;
		}
		set {
			this.draw = value;
			this.cam.enabled = this.draw;
			if (this.draw && this.viewportRectangleCalculated == false) {
				CalculateViewportRectangle();
			}
		}
	}

	/// <summary>
	/// Darkness is inverted into a colour factor. For example, darkness 0.3 tints the shared
	/// materials by 0.7.
	/// </summary>
	public override float Darkness {
		get {
			return this.darknessAmount;
		}
		set {
			this.darknessAmount = value;
			SetFadeItemsColor (1f - this.darknessAmount);
		}
	}
	/// <summary>
	/// The value is stored and pushed straight to every shared material that SetItemsAlpha touches.
	/// </summary>
	public override float Alpha {
		get {
			return this.alphaAmount;
		}
		set {
			this.alphaAmount = value;
			SetItemsAlpha (this.alphaAmount);
		}
	}
	
	/// <summary>
	/// Clamps to the limits widened by the rubberband distance. With top 10 and bottom -20, the
	/// range is [-22.5, 12.5]. A value of 11 with the mouse up moves the camera to 11 and starts
	/// the spring back to 10. While the button is held, the overshoot stays, so the drag feels
	/// elastic. The next assignment after release starts the return.
	/// </summary>
	private void SetScrollPosition (float val) {
		float modVal = val;
        this.scrollPosition = Mathf.Clamp(modVal, this.bottomCamHeight - this.rubberbandDistance, this.topCamHeight + this.rubberbandDistance);
		
		Vector3 camPos = this.camT.localPosition;
		camPos.y = this.scrollPosition;
		this.camT.localPosition = camPos;
		
		if (this.scrollPosition > this.topCamHeight) {
			if (!Input.GetMouseButton (0) && rubberbandReturning == false) {
				StartCoroutine (RubberbandBack(this.scrollPosition));
			}
		} else if (this.scrollPosition < this.bottomCamHeight) {
			if (!Input.GetMouseButton (0) && rubberbandReturning == false) {
				StartCoroutine (RubberbandBack(this.scrollPosition));
			}
		}
	}
	/// <summary>
	/// Snaps to a limit when within 4 units of it, and never overshoots or rubberbands. With top
	/// 10, a value of 7 becomes 10. If the limits are closer than 8 units apart, both tests can
	/// fire and the bottom one wins, because it runs second.
	/// </summary>
	private void SetScrollPositionInstant (float val) {
		float modVal = val;
		if (modVal > this.topCamHeight - 4.0f) {
			modVal = this.topCamHeight;
		}
		if (modVal < this.bottomCamHeight + 4.0f) {
			modVal = this.bottomCamHeight;
		}
        this.scrollPosition = modVal;

        Vector3 camPos = this.camT.localPosition;
        camPos.y = this.scrollPosition;
        this.camT.localPosition = camPos;
	}

	// Use this for initialization
	void Awake() {
		// On these platforms the component does nothing, and Start returns early as well.
		if (Platforms.IsiOS || Platforms.IsBB10 || Platforms.IsWP8) {
			return;
		}
		
		LevelList.instance = this;

        bool setMySettings = false;
        // The first settings entry whose platform list contains the current platform wins. On
        // Android, BB10 and WP8, the entry's androidRatio must also match the screen aspect or be
        // All. The flag breaks the outer loop once the inner one has matched.
        for (int i = 0; i < allSettings.Length; i++) {
            for (int j = 0; j < allSettings[i].platform.Length; j++) {
                if (Platforms.platform == allSettings[i].platform[j]) {
                    if (Platforms.platform == Platform.Android ||
                        Platforms.platform == Platform.BB10 ||
                        Platforms.platform == Platform.WP8) {
                        
                        if (AspectRatios.GetAspectRatio() == allSettings[i].androidRatio 
                            || allSettings[i].androidRatio == AspectRatio.All) {
                            Debug.Log("Setting mySettings for Android, BB10 or WP8" + allSettings[i].androidRatio);
                            mySettings = allSettings[i];
                            setMySettings = true;
                            break;
                        }
                    } else {
                        mySettings = allSettings[i];
                        setMySettings = true;
                        break;
                    }
                }
            }
            if (setMySettings) break;
        }
        
		this.t = this.transform;
		this.camT = this.cam.transform;
		
		base.useGUILayout = false;

        cam.orthographicSize = mySettings.orthographicSize;

		// The pooled items live under this runtime parent, a sibling of this transform set one
		// unit along its forward axis, and it persists across scene loads.
		this.levelListItemsT = new GameObject("LevelListItems").transform;
		GameObject.DontDestroyOnLoad (this.levelListItemsT.gameObject);
        this.levelListItemsT.parent = this.t.parent;
		this.levelListItemsT.localPosition = t.localPosition + t.forward;

        // Each Create method adds its item to the pool list itself, so these loops discard the
        // return value. mySettings must already be chosen, because CreateLevelItem reads it.
        this.bucketItems = new List<BucketItem>(LevelListNew.initialBucketItemCount);
        for (int i = 0; i < LevelListNew.initialBucketItemCount; i++) {
            this.CreateBucketItem();
        }
		
		this.levelItems = new List<LevelItem>(LevelListNew.initialLevelItemCount);
		for (int i = 0; i < LevelListNew.initialLevelItemCount; i++) {
            this.CreateLevelItem();
        }

		this.levelSeparators = new List<GameObject>(LevelListNew.initialLevelItemCount);
        for (int i = 0; i < LevelListNew.initialLevelSeparatorCount; i++) {
			this.CreateLevelSeparator();
		}

        this.levelListItemsT.localRotation = Quaternion.identity;

        // hook up the controller with the buckets/levels
        List<ControllerGridBlock> blocks = new List<ControllerGridBlock>(this.controllerGrid.Blocks);

        int newY = 0;
        foreach (LevelItem item in this.levelItems)
        {
            blocks.Add(new ControllerGridBlock() { Obj = item.gameObject, AltRenderedObj = item.gameObject.GetComponentsInChildren<TextMesh>()[0].gameObject, Y = -newY, SelectOffsetX = 2.0f, EulerRotation = new Vector3(0.0f, -180.0f, 0.0f), DefaultColor = Color.black});
            newY++;
        }

		this.controllerGrid.Blocks = blocks.ToArray ();
		
		// Set Up the Joystick Events
		this.controllerGrid.Navigated = new ControllerGrid.NavigatedMethod (this.joystickNavigated);
	}
	
	/// <summary>
	/// Acts only when the grid's new current block is a level row. If the previous block was not a
	/// row, focus came from elsewhere, so the grid is told to select the last remembered row. It
	/// then snaps the scroll to the current block's world y and selects that row, notifying the
	/// level select.
	/// </summary>
	private void joystickNavigated () {
        bool foundLevel = false;
        foreach (LevelItem item in this.levelItems) {
            if (this.controllerGrid.CurrentUIBlock == item.gameObject) {
                foundLevel = true;
                break;
            }
        }

        if (!foundLevel) {
            return;
        } else {
            foundLevel = false;
        }

        foreach (LevelItem item in this.levelItems) {
            if (this.controllerGrid.LastUIBlock == item.gameObject) {
                foundLevel = true;
                break;
            }
        }

        if (!foundLevel && lastLevelItem != null) {
            this.controllerGrid.SelectBlock(lastLevelItem.gameObject);
        }

        this.SetScrollPositionInstant(this.controllerGrid.CurrentUIBlock.transform.position.y);

        LevelItem levelItem = this.controllerGrid.CurrentUIBlock.GetComponent<LevelItem>();
        this.SelectLevelItem(levelItem, true);
	}

    void Start() {
        if (Platforms.IsiOS || Platforms.IsBB10 || Platforms.IsWP8) {
            return;
        }
		
		levelSelect = LevelSelect.Singleton;
		
		// Medal materials depend on the snuggle option, so every switch refreshes them. OnDestroy
		// removes this handler.
		PersistentGameController.Singleton.SnuggleEvent += SnuggleSwitchHandler;
    }
	
	void OnDestroy() {
		if (PersistentGameController.singleton != null) {
			PersistentGameController.singleton.SnuggleEvent -= SnuggleSwitchHandler;
		}
	}
	
	/// <summary>
	/// Walks every pooled header's rows and recomputes each row's medal material.
	/// </summary>
	private void SnuggleSwitchHandler () {
		foreach (BucketItem bucketItem in this.bucketItems) {
			foreach (LevelItem item in bucketItem.levelItems) {
				SetLevelItemMedal(item);
			}
		}
	}
	
	/// <summary>
	/// Rubberbands the view back to the nearest scroll limit.
	/// </summary>
	private IEnumerator RubberbandBack(float scrollPosition) {
		// progress rises by deltaTime times the speed, and the camera is lerped from the overshoot
		// to the nearer limit. From 11 toward top 10, progress 0.5 gives 10.5. The stored
		// scrollPosition stays at the overshoot until the final assignment, which is in range and
		// so starts no new coroutine.
		float progress = 0.0f;
		this.rubberbandReturning = true;
		
		bool top = scrollPosition > this.topCamHeight ? true : false;
		
		while (true) {
			progress += (Time.deltaTime * this.rubberbandSpeed);
			
			Vector3 camPos = this.camT.localPosition;
			if (progress < 1.0f) {
				camPos.y = Mathf.Lerp(scrollPosition, top ? this.topCamHeight : this.bottomCamHeight, progress);
				this.camT.localPosition = camPos;
				yield return null;
			} else {
				this.ScrollPosition = top ? this.topCamHeight : this.bottomCamHeight;
				this.rubberbandReturning = false;
				break;
			}
		}
	}
	
	/// <summary>
	/// New headers start hidden, join the pool and sit under the shared parent with identity
	/// rotation.
	/// </summary>
	private BucketItem CreateBucketItem() {
        GameObject bu = GameObject.Instantiate(bucketItemPrefab) as GameObject;
		BucketItem bi = bu.GetComponent<BucketItem>();
		bi.Visible = false;
        this.bucketItems.Add(bi);
		
		Transform t = bi.transform;

		t.parent = this.levelListItemsT;

        t.localRotation = Quaternion.identity;

        return bi;
    }
	
	/// <summary>
	/// Rows also get their text moved to the unselected x offset from the settings.
	/// </summary>
	private LevelItem CreateLevelItem() {
        GameObject li = GameObject.Instantiate(levelItemPrefab) as GameObject;
		LevelItem item = li.GetComponent<LevelItem>();
		item.Visible = false;
        this.levelItems.Add(item);
		
		Transform t = item.transform;

		t.parent = this.levelListItemsT;

        t.localRotation = Quaternion.identity;
		
		Transform transformToOffset = item.levelText.transform;
		Vector3 localPosition = transformToOffset.localPosition;
		localPosition.x = mySettings.normalTextPos;
		transformToOffset.localPosition = localPosition;

        return item;
    }

    
    /// <summary>
    /// Separators start inactive at the parent's origin, rotated 270 degrees about x.
    /// </summary>
    private GameObject CreateLevelSeparator() {
        GameObject seperator = GameObject.Instantiate(levelSeparatorPrefab) as GameObject;
        seperator.active = false;
		
        this.levelSeparators.Add(seperator);
		
		Transform t = seperator.transform;
		t.parent = this.levelListItemsT;
		t.localPosition = Vector3.zero;
		t.localRotation = this.levelSeparatorLocalRotation;
		
		return seperator;
	}
	
	/// <summary>
	/// Projects the bounds renderer onto the screen with the HUD camera in game levels, or the main
	/// camera elsewhere. It clamps x to at least 0 and flips y between top-down and bottom-up
	/// origins, then sets it as the pixel rectangle of the camera on this GameObject.
	/// </summary>
	void CalculateViewportRectangle () {
        Camera camera = Utilities.IsGameLevel ? GameObject.Find("/HUD/HUDCamera").camera : Camera.main;
		Rect worldRect = Utilities.BoundsYZToScreenRect (this.boundsRenderer.bounds, camera);
		worldRect.x = Mathf.Max (0.0f, worldRect.x);
		worldRect.y = ScreenEx.height - (worldRect.y + worldRect.height);
		this.camera.pixelRect = worldRect;
		this.viewportRectangleCalculated = true;
	}
	// Update is called once per frame
	void Update () {
		// The gamepad select button acts only when the GUI is on "levelselect" with input enabled,
		// the grid is past its first move, and the focused block is an unlocked row. It then
		// simulates a move to the right.
		if (!this.InputEnabled) {
            return;
        }

        // SELECT Button on gamepad
        if(Input.GetButtonUp("JoystickMenuSelect") && !this.controllerGrid.FirstMove && GUIController.sharedInstance.currentScreenName == "levelselect" && GUIController.sharedInstance.LevelSelectInputEnabled){
            foreach(LevelItem item in this.levelItems){
                if (this.controllerGrid.CurrentUIBlock == item.gameObject) {
                    if (!item.Locked){
                        this.controllerGrid.SimulateJoystickMoveRight = true;
                        break;
                    }
                }
            }            
        }

		// Pointer tracking is switched on by ActivateInput and off again at release.
		if (this.trackInput) {
			if (Input.GetMouseButtonDown (0)) {
				scrollVelocity = 0.0f;
				lastPosition = Input.mousePosition.y;
				
				this.initialCollider = this.GetHitCollider();
				this.initialTime = Time.time;
				this.initialScrollPosition = this.lastPosition;
				this.mouseButtonDownObtained = true;
				
			} else if (Input.GetMouseButton (0)) {
				// This branch covers tracking that started while the button was already down, so
				// the press state still gets captured once.
				if (this.mouseButtonDownObtained == false) {
					scrollVelocity = 0.0f;
					lastPosition = Input.mousePosition.y;
					
					this.initialCollider = this.GetHitCollider();
					this.initialTime = Time.time;
					this.initialScrollPosition = this.lastPosition;
					this.mouseButtonDownObtained = true;
				}
				
			} else if (Input.GetMouseButtonUp (0)) {
				
				// The flick velocity is the last frame's pixel delta, clamped to ±10.
				scrollVelocity = Mathf.Clamp (deltaPosition, -10.0f, 10.0f);
				timeTouchPhaseEnded = Time.time;
				
				UnityEngine.Collider finalCollider = this.GetHitCollider();
				if (this.initialCollider == finalCollider
					&& this.initialCollider != null
					&& (Time.time - this.initialTime) < clickTimeThreshold
					&& Mathf.Abs (this.lastPosition - this.initialScrollPosition) < clickScrollPositionThreshold) {
					// Climbs from the hit collider to the pooled item root directly under the
					// items parent, so hits on child colliders still resolve to their row or
					// header.
					Transform currentT = Utilities.FindParentThatIsChildOfOtherTransform (this.initialCollider.transform, this.levelListItemsT);
					
					BucketItem bucketItem = currentT.GetComponent<BucketItem>();
					if (bucketItem != null) {
						// Stored so that ScrollToMoreLevels can return relative to this point.
						this.scrollPositionAtBucketClickTime = this.ScrollPosition;
						// bucketText.text holds the name of the bucket
						LevelSelect.Singleton.BucketClicked(bucketItem.bucketText.text);
					} else {
						this.SelectLevelItem(currentT.GetComponent<LevelItem>(), true);
					}
				}
				this.initialCollider = null;
				this.mouseButtonDownObtained = false;
				this.trackInput = false;
			}
			
			// Dragging up gives a positive delta and lowers the scroll position. A 5 pixel move
			// with a modifier of 0.02 moves the camera down by 0.1.
			deltaPosition = Input.mousePosition.y - lastPosition;
			lastPosition = Input.mousePosition.y;
			
			this.ScrollPosition -= deltaPosition * this.dragScrollSpeedModifier;
		}
		
		// Seconds since release act as the lerp factor, so velocity decays faster each frame and
		// is forced to zero from one second on. At 0.5 s, a velocity of 10 drops to 5 in that
		// frame.
		float timeProgress = (Time.time - timeTouchPhaseEnded) / 1.0f;
		
		// Inertia for flick
		scrollVelocity = Mathf.Lerp (scrollVelocity, 0.0f, timeProgress);
		
		ScrollPosition -= scrollVelocity * scrollSpeedModifier * Time.deltaTime;
		if (timeProgress >= 1.0f) {
			scrollVelocity = 0.0f;
		}
	}
	
	void OnGUI () {
		if (!this.InputEnabled) {
			return;
		}

        Event e = Event.current;
        
        // A positive wheel delta scrolls down, scaled by scrollWheelSpeedModifier.
        if (e.type == EventType.ScrollWheel) {
            ScrollPosition -= e.delta.y * this.scrollWheelSpeedModifier;
        }
	}
	
	void SelectLevelItem (LevelItem levelItem, bool notifyLevelSelect) {
		SelectLevelItem(levelItem, notifyLevelSelect, true);
	}
	
	/// <summary>
	/// Locked or hidden rows are ignored. The level select gets the bucket's index in the buckets
	/// list, not the pool. The previous row is restyled before this one turns bold and moves to the
	/// selected text x, and the old selection is kept in lastLevelItem.
	/// </summary>
	void SelectLevelItem (LevelItem levelItem, bool notifyLevelSelect, bool playAudio) {
		if (levelItem.Locked) {
			return;
		}
		
		// Invisible LevelItems?
        if (!levelItem.Visible) {
            return;
        }
		
		if (notifyLevelSelect) {
			this.levelSelect.ChangeLevel(levelItem.bucketItem.index, levelItem.index);
        }
		
		// GUI sound.
        if (playAudio) {
            AudioManager.Singleton.Play(this.clickSound);
        }
		
		this.DeselectLevelItem ();
			
		levelItem.levelText.font = this.mySettings.boldFont;
		levelItem.levelTextRenderer.sharedMaterial = this.mySettings.boldBlackFontMaterial;
		
		Transform transformToOffset = levelItem.levelText.transform;
		Vector3 localPosition = transformToOffset.localPosition;
		localPosition.x = this.mySettings.selectedTextPos;
		transformToOffset.localPosition = localPosition;
		
		if (this.lastSelectedLevelItem != null) {
            this.lastLevelItem = this.lastSelectedLevelItem;
        }
            
        this.lastSelectedLevelItem = levelItem;

        this.controllerGrid.SelectBlock(this.lastSelectedLevelItem.gameObject);
	}
	
	/// <summary>
	/// Undoes the bold styling but leaves lastSelectedLevelItem set, so SelectLevelItem can still
	/// record it.
	/// </summary>
	void DeselectLevelItem () {
		if (this.lastSelectedLevelItem != null) {
			this.lastSelectedLevelItem.levelText.font = this.mySettings.normalFont;
			this.lastSelectedLevelItem.levelTextRenderer.sharedMaterial = this.mySettings.normalBlackFontMaterial;
			
			Transform transformToOffset = this.lastSelectedLevelItem.levelText.transform;
			Vector3 localPosition = transformToOffset.localPosition;
			localPosition.x = this.mySettings.normalTextPos;
			transformToOffset.localPosition = localPosition;
		}
	}

	/// <summary>
	/// Maps the mouse into this camera's viewport. With a pixel rect from y 100 to 500 and the
	/// mouse at 300, y - yMax is -200, divided by -400 gives 0.5, and 1 - 0.5 gives 0.5. The ray
	/// returns the nearest collider hit, or null.
	/// </summary>
	Collider GetHitCollider () {
		Vector3 mousePos = Input.mousePosition;
		
		mousePos.x -= this.cam.pixelRect.xMin;
		mousePos.y -= this.cam.pixelRect.yMax;
		
		Vector3 viewportPoint = new Vector3 (mousePos.x / this.cam.pixelWidth, 1.0f - (mousePos.y / (-this.cam.pixelHeight)), 0.0f);
		Ray ray = this.cam.ViewportPointToRay (viewportPoint);
		RaycastHit hit;
		Collider foundCollider = null;
		if (Physics.Raycast (ray, out hit)) {
			foundCollider = hit.collider;
		}
		return foundCollider;
	}
	
	/// <summary>
	/// bucketIdx indexes the buckets list, and the header is matched by bucket reference. When the
	/// list is not drawn, the camera centres on the row within the limits. Otherwise it scrolls
	/// only enough to show the whole row. With viewport 10, scroll 0, a row at 6 and half height
	/// 0.5, 6.5 exceeds 5, so the new position is 1.5.
	/// </summary>
	public override void ScrollToLevel (int bucketIdx, int levelIdx, bool selectLevel, bool playAudio) {
		BucketItem bucketItem = this.bucketItems.Find (x => x.bucket == this.buckets[bucketIdx]);
		if (bucketItem == null) {
			return;
		}
		if (levelIdx < 0 || levelIdx >= bucketItem.levelItems.Count) {
			return;
		}
		LevelItem levelItem = bucketItem.levelItems[levelIdx];
		if (selectLevel) {
            this.SelectLevelItem(levelItem, false, playAudio);
        }
		
				float halfHeight = this.levelItemPrefab.transform.FindChild("collider").collider.bounds.extents.y;
		float levelPos = levelItem.transform.position.y;
		
		if (this.draw == false) {
			this.ScrollPosition = Mathf.Clamp (levelPos, this.bottomCamHeight, this.topCamHeight);
		} else if (levelPos + halfHeight > this.scrollPosition + this.viewportHeight * 0.5f) {
			this.ScrollPosition = Mathf.Min (levelPos + halfHeight - this.viewportHeight * 0.5f, this.topCamHeight);
		} else if (levelPos - halfHeight < this.scrollPosition - this.viewportHeight * 0.5f) {
			this.ScrollPosition = Mathf.Max (levelPos - halfHeight + this.viewportHeight * 0.5f, this.bottomCamHeight);
		}
	}
	
	/// <summary>
	/// Scrolls one bucket gap below where the list was when a header was last clicked.
	/// </summary>
	public override void ScrollToMoreLevels () {
		this.ScrollPosition = this.scrollPositionAtBucketClickTime - this.mySettings.bucketItemGap;
	}
	
	/// <summary>
	/// Resets the delta and the last position so the first tracked frame causes no jump.
	/// </summary>
	public override void ActivateInput () {
		if (this.InputEnabled && this.trackInput == false) {
			this.trackInput = true;
			this.deltaPosition = 0.0f;
			this.lastPosition = Input.mousePosition.y;
		}
	}
	
	/// <summary>
	/// The indices address the pool directly and are checked only against the upper bounds.
	/// </summary>
	public override void RefreshLastMedalAchieved (int selectedBucketIdx, int selectedLevelIdx) {
		if (selectedBucketIdx < this.bucketItems.Count) {
			if (selectedLevelIdx < this.bucketItems[selectedBucketIdx].levelItems.Count) {
				LevelItem levelItem = this.bucketItems[selectedBucketIdx].levelItems[selectedLevelIdx];
				SetLevelItemMedal (levelItem);
			} else {
				Debug.Log ("Bad level trying to be refreshed. Skipping");
			}
		} else {
			Debug.Log ("Bad bucket being specified. Skipping");
		}
	}
	
	/// <summary>
	/// The medal is hidden in "my buckets" mode or when the index is -1. With snuggle on, the visa
	/// index is replaced by material index 6.
	/// </summary>
	private void SetLevelItemMedal (LevelItem levelItem) {
		if (LevelSelect.Singleton.IsMyBuckets) {
            levelItem.medalRenderer.enabled = false;
            return;
        }
		
		int medalIdx = levelItem.levelObject.LastAchievedMedalIdx;
		if (Options.SnuggleEnabled && medalIdx == LevelObject.visaIdx) {
			medalIdx = 6;
		}

		if (medalIdx == -1) {
			levelItem.medalRenderer.enabled = false;
		} else {
			levelItem.medalRenderer.enabled = true;
			levelItem.medalRenderer.sharedMaterial = this.medalMaterials[medalIdx];
		}
	}
	public override void ShowGUI () {
	}

	/// <summary>
	/// Hides everything and computes the height parameters once. Each drawn bucket places a header,
	/// drops by bucketItemGap, then for each row drops half a levelItemGap, adds a separator
	/// between rows and drops the other half. With start 8, bucket gap 2, level gap 1.5 and two
	/// rows: header at 8, rows at 6 and 4.5, separator at 5.25, ending at 3.
	/// </summary>
	public override void SetBuckets (List<Bucket> _buckets, bool smaller) {
		this.buckets = _buckets;

        DeselectLevelItem();
		foreach (BucketItem bucketItem in this.bucketItems) {
			bucketItem.Visible = false;
		}
		foreach (LevelItem item in this.levelItems) {
			item.Visible = false;
		}
		foreach (GameObject separator in this.levelSeparators) {
			separator.active = false;
		}
		
		if (heightParamsCalculated == false) {
			CalculateHeightParams();
		}

        float startheight = this.itemStartHeight;
		float height = startheight;
		for (int i = 0; i < this.buckets.Count; i++) {
			
			Bucket bucket = this.buckets[i];
			// Skipped buckets still use up their index i, so header indices stay aligned with the
			// buckets list.
			if (!bucket.drawInLevelList) {
				continue;
			}
			
			BucketItem bucketItem = NextBucketItem;
			bucketItem.index = i;
			bucketItem.bucket = bucket;
			if (bucketItem.levelItems == null) {
				bucketItem.levelItems = new List<LevelItem>();
			}
			bucketItem.levelItems.Clear();
			
			bucketItem.bucketText.font = this.mySettings.boldFont;
			bucketItem.bucketText.text = bucket.name;
			bucketItem.bucketTextRenderer.sharedMaterial = this.mySettings.boldWhiteFontMaterial;
			bucketItem.Visible = true;
			
			Transform t = bucketItem.transform;
			t.localPosition = new Vector3(0f, height, 0f);
			t.localRotation = Quaternion.identity;
			
			height -= this.mySettings.bucketItemGap;
			
			if (bucket.levelObjects == null) {
				continue;
			}
			for (int j = 0; j < bucket.levelObjects.Count; j++) {
				LevelObject levelObject = bucket.levelObjects[j];
				
				LevelItem levelItem = NextLevelItem;
				levelItem.index = j;
				levelItem.bucketItem = bucketItem;
				levelItem.levelObject = levelObject;
				levelItem.levelText.font = this.mySettings.normalFont;
				levelItem.levelText.text = (Options.SnuggleEnabled) ? levelObject.Name : levelObject.Name.Replace("Fuzzy", "Baby");
				levelItem.Locked = bucket.locked;
				
				levelItem.levelTextRenderer.sharedMaterial = this.mySettings.normalBlackFontMaterial;
				levelItem.Visible = true;
				
				// Medal update
				SetLevelItemMedal (levelItem);

				// Update Object name
				levelItem.gameObject.name = i.ToString() + ':' + j.ToString();
				
				t = levelItem.transform;
				t.localPosition = new Vector3(0f, height, 0f);
				t.localRotation = Quaternion.identity;
	            
	            bucketItem.levelItems.Add(levelItem);
				
				height -= this.mySettings.levelItemGap * 0.5f;

	            if (j != bucket.levelObjects.Count - 1) {
	                GameObject levelSeparator = this.NextLevelSeparator;
					levelSeparator.active = true;
					t = levelSeparator.transform;
					float x =  t.localPosition.x;
	                t.localPosition = new Vector3(x, height, 0f);
					
					t.localRotation = this.levelSeparatorLocalRotation;
				}
				height -= this.mySettings.levelItemGap * 0.5f;
			}
		}
		
		float totalLength = startheight - height;
		// Larger camera sizes require another bounds renderer
		bool shouldUseSmallerBounds = smaller && totalLength * 1.05f > viewportHeight; 	// Just requiring it to fit a little bit larger than the total length
		if (this.boundsResizer.SwitchSizes(shouldUseSmallerBounds)) {
			CalculateViewportRectangle();
		}
		
		// With top 5, viewport 10 and length 30, the bottom limit is -15. Content shorter than the
		// viewport leaves bottom equal to top, so there is no scrolling.
		this.bottomCamHeight = Mathf.Min(this.topCamHeight, this.topCamHeight - totalLength + this.viewportHeight);
		
		this.ScrollPosition = 0.0f;
	}
	
	/// <summary>
	/// Only unlocked rows are renamed. With snuggle off, "Fuzzy" in the name becomes "Baby".
	/// </summary>
	public override void SnuggleChangeLevelNames () {
		foreach (BucketItem bucketItem in this.bucketItems) {
			foreach (LevelItem item in bucketItem.levelItems) {
				if (!item.Locked) {
					item.levelText.text = (Options.SnuggleEnabled) ? item.levelObject.Name : item.levelObject.Name.Replace("Fuzzy", "Baby");
				}
			}
		}
	}
	
	/// <summary>
	/// The top limit is the camera's current centre y. The start height puts the first header's
	/// centre half its height below the viewport top. With top 5 and bottom -5, the viewport is 10
	/// and the top limit 0, and a header 1 tall starts at 4.5. The temporary instance exists only
	/// to be measured.
	/// </summary>
	private void CalculateHeightParams () {
		float top = this.cam.ViewportToWorldPoint (Vector3.one).y;
		float bottom = this.cam.ViewportToWorldPoint (Vector3.zero).y;
		this.viewportHeight = top - bottom;
		this.topCamHeight = top - this.viewportHeight * 0.5f;
		
		GameObject bucketItemInstance = GameObject.Instantiate (this.bucketItemPrefab) as GameObject;
		top -= Utilities.GetBoundsContainingRenderers (bucketItemInstance.GetComponentsInChildren<Renderer>()).size.y * 0.5f;
		this.itemStartHeight = top;
		GameObject.Destroy (bucketItemInstance);
		
		this.heightParamsCalculated = true;
	}
	
	/// <summary>
	/// Alpha rises linearly from 0 to 1 over 0.5 s, so it is 0.5 at 0.25 s. The final call makes
	/// sure it ends exactly at 1.
	/// </summary>
	public override IEnumerator FadeIn () {
		this.Draw = true;
		float startAlpha = 0f;
		float endAlpha = 1f;
		float currentAlpha = startAlpha;
		float startTime = Time.time;
		float duration = 0.5f;
		while (Time.time - startTime < duration) {
			currentAlpha = Mathf.Lerp (startAlpha, endAlpha, (Time.time - startTime) / duration);
			SetItemsAlpha (currentAlpha);
			yield return null;
		}
		SetItemsAlpha (endAlpha);
	}

	/// <summary>
	/// Input is re-enabled at the end, or at once when nothing is unlocked. A missing header stops
	/// the animation without re-enabling input. Each row is scrolled into view, unlocked, renamed,
	/// given an effect 0.1 units in front of it on the level list layer, and followed by a sound
	/// whose last argument grows by 0.2 per row, 0.25 s apart.
	/// </summary>
	public override IEnumerator AnimateUnlockNewLevels () {
		Bucket lastUnlockedBucket = levelSelect.GetLastUnlockedBucket();
		if (lastUnlockedBucket == null) {
			this.InputEnabled = true;
			yield break;
		}
		
		BucketItem bucketItem = this.bucketItems.Find (x => x.bucket == lastUnlockedBucket);
		if (bucketItem == null) {
			Debug.LogError ("We couldn't find the bucket item for the bucket: " + lastUnlockedBucket.name);
			yield break;
		}
		int lastUnlockedBucketIndex = bucketItem.index;

		for (int i = 0; i < lastUnlockedBucket.levelObjects.Count; i++) {
			this.ScrollToLevel (lastUnlockedBucketIndex, i, false, true);
			LevelItem levelItem = bucketItem.levelItems[i];
			levelItem.Locked = false;
			levelItem.levelText.text = (Options.SnuggleEnabled) ? lastUnlockedBucket.levelObjects[i].Name : lastUnlockedBucket.levelObjects[i].Name.Replace("Fuzzy", "Baby");
			
			Transform levelItemT = levelItem.transform;
			Vector3 worldPos = levelItemT.position - levelItemT.forward * 0.1f;
			GameObject unlockFXInst = GameObject.Instantiate (this.unlockFX, worldPos, levelItemT.rotation) as GameObject;
			unlockFXInst.layer = Layers.levelListLayer;
			
			AudioManager.Singleton.Play (this.popSound, false, 1.0f, 1.0f + i * 0.2f);
			yield return new WaitForSeconds (0.25f);
		}
		this.InputEnabled = true;
	}
	
	/// <summary>
	/// Scrolls down and then back up as a hint. Each leg starts at a velocity of 12 and lerps
	/// toward zero with a factor that reaches 1 after 3 s, so each loop ends within 3 s. The two
	/// legs are one second apart.
	/// </summary>
	public override IEnumerator ScrollDemonstration () {
			this.scrollVelocity = -12.0f;
			float startTime = Time.time;
			while (this.scrollVelocity < -0.01f) {
				float t = (Time.time - startTime) / 3.0f;
				this.scrollVelocity = Mathf.Lerp (this.scrollVelocity, 0.0f, t);
				this.ScrollPosition += this.scrollVelocity * this.scrollSpeedModifier * Time.deltaTime;
				yield return null;
			}
			yield return new WaitForSeconds (1.0f);
			
			this.scrollVelocity = 12.0f;
			startTime = Time.time;
			while (this.scrollVelocity > 0.01f) {
				float t = (Time.time - startTime) / 3.0f;
				this.scrollVelocity = Mathf.Lerp (this.scrollVelocity, 0.0f, t);
				this.ScrollPosition += this.scrollVelocity * this.scrollSpeedModifier * Time.deltaTime;
				yield return null;
			}
	}
	
	/// <summary>
	/// The materials are shared, so tinting the first item's material affects every instance. The
	/// medal materials and the bold white font are tinted too.
	/// </summary>
	private void SetFadeItemsColor (float color) {
		if (this.bucketItems != null && this.bucketItems.Count > 0) {
			Utilities.SetMaterialColor (this.bucketItems[0].bucketBgRenderer.sharedMaterial, color);
		}
		if (this.levelItems != null && this.levelItems.Count > 0) {
			Utilities.SetMaterialColor (this.levelItems[0].lockRenderer.sharedMaterial, color);
		}
		for (int i = 0; i < this.medalMaterials.Length; i++) {
			Utilities.SetMaterialColor (this.medalMaterials[i], color);
		}
		
		Utilities.SetMaterialColor(mySettings.boldWhiteFontMaterial, color);
	}
	
	/// <summary>
	/// Uses the same shared-material approach as SetFadeItemsColor, and also covers the separators
	/// and all three font materials.
	/// </summary>
	private void SetItemsAlpha (float alpha) {
		if (this.bucketItems != null && this.bucketItems.Count > 0) {
			Utilities.SetMaterialAlpha (this.bucketItems[0].bucketBgRenderer.sharedMaterial, alpha);
		}
		if (this.levelItems != null && this.levelItems.Count > 0) {
			Utilities.SetMaterialAlpha (this.levelItems[0].lockRenderer.sharedMaterial, alpha);
		}
		for (int i = 0; i < this.medalMaterials.Length; i++) {
			Utilities.SetMaterialAlpha (this.medalMaterials[i], alpha);
		}
		
		if (this.levelSeparators != null && this.levelSeparators.Count > 0) {
			Utilities.SetMaterialAlpha (this.levelSeparators[0].renderer.sharedMaterial, alpha);
		}
		
		Utilities.SetMaterialAlpha(mySettings.boldBlackFontMaterial, alpha);
		Utilities.SetMaterialAlpha(mySettings.boldWhiteFontMaterial, alpha);
		Utilities.SetMaterialAlpha(mySettings.normalBlackFontMaterial, alpha);
	}
	
	// Settings for different platforms
	[System.Serializable]
	public class LevelListNewSettings {
		public Platform[] platform;
        /// <summary>
        /// This is checked only on Android, BB10 and WP8, where All matches any aspect ratio.
        /// </summary>
        public AspectRatio androidRatio;
		public float orthographicSize;
		public Font normalFont;
		public Font boldFont;
		public Material normalBlackFontMaterial;
		public Material boldBlackFontMaterial;
		public Material boldWhiteFontMaterial;
		/// <summary>
		/// These are the local x positions of a row's text when unselected and when selected.
		/// </summary>
		public float normalTextPos;
		public float selectedTextPos;
		/// <summary>
		/// This is the full spacing between consecutive rows, split evenly above and below each
		/// separator.
		/// </summary>
		public float levelItemGap;
		/// <summary>
		/// This is the space after each header, and also the offset that ScrollToMoreLevels uses.
		/// </summary>
		public float bucketItemGap;
	}
}
