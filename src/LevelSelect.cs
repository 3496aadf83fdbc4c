/*
 * Runs the level selection screen as one persistent object that survives scene loads. It loads the
 * game's level buckets from an XML resource and from DLC packs, and keeps track of which bucket
 * list is current: game levels, the user's own levels, saved levels or portal search results. The
 * selection is stored as a bucket index and a level index for each list. ChangeLevel is the
 * central path: it checks both indices, sets SelectedLevelObject (which redraws the header), reads
 * the stored score, updates the medal and best-run regions, and scrolls LevelList. Tab switches go
 * through SetCurrentBuckets, usually wrapped in FadeLevelList coroutines. Portal lists fill
 * asynchronously: request methods set waitingOnSearch and show a progress dialog, and
 * SearchComplete or SearchFailed clears it.
 */
using UnityEngine;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// Only one instance is meant to exist: the Singleton getter and Awake keep the first one, and the
/// many public fields are serialized scene references used to drive the screen's visuals.
/// </summary>
public class LevelSelect : MonoBehaviour
{
	public LevelSelect_NextMedalRegion nextMedalRegion;
	public LevelSelect_BestRunRegion bestRunRegion;
	public LevelSelect_TrophyCase trophyCase;
	public BucketProgressBar bucketProgressBar;
	public GameObject leaderboardLevelStarParent;
	public GameObject designerParent;
	public TextMesh designerHeaderText;
	public TextMesh designerText;
	public Renderer leaderboardButton;
	public Material lbDeactivatedMat;
	public Material lbActiveMat;
	public Transform nextMedalT;
	public Material blackBarMaterial;
	/// <summary>
	/// Set to true in AnimateNewBestScores when the level select tutorial prefab is spawned after
	/// the Tutorial level, and reset to false at the start of that step.
	/// </summary>
	public bool showingLevelSelectTutorial = false;
	
	/// <summary>
	/// These names are stored as the first bucket's name in the portal lists. The IsNewestLevels,
	/// IsTopRatedLevels and IsSearchLevels properties compare against them, so renaming one changes
	/// which portal tab the code thinks is showing.
	/// </summary>
	const string newestLevelsName = "Newest Levels";
	const string topRatedLevelsName = "Top Rated Levels";
	const string savedLevelsName = "Saved Levels";
	const string searchLevelsName = "Search Results";
	/// <summary>
	/// The trailing placeholder bucket in newest and top rated results carries this name.
	/// BucketClicked recognises the placeholder only by this exact string.
	/// </summary>
	const string loadMoreBucketName = "Load 10 more";
	/// <summary>
	/// Resources path of the prefab that the Singleton getter instantiates when no instance is
	/// found in the scene.
	/// </summary>
	const string prefabPath = "LevelSelect";
	
	/// <summary>
	/// These lists are shared statically. The Is* properties below compare currentBuckets to them
	/// by reference, so currentBuckets must be assigned the same list object, never a copy.
	/// </summary>
	public static List<Bucket> gameBuckets;
	public static List<Bucket> myBuckets;
	public static List<Bucket> savedBuckets;
	public static List<Bucket> searchBuckets;	
	/// <summary>
	/// Keyed by pack name; a second pack with the same name is logged and skipped in LoadDLCLevels.
	/// </summary>
	public static Dictionary<string, DLCLevelPack> dlcLevelPackDictionary;
	public TextAsset dlcLevelPackTextAsset;
	
	[HideInInspector]
	public List<Bucket> currentBuckets;
	
	/// <summary>
	/// Name of the last portal list that was not a search, used by SearchDialogCanceled to return
	/// to that tab when the search dialog is dismissed.
	/// </summary>
	string lastPortalBuckets = string.Empty;
	List<Bucket> portalBuckets;
	public List<Bucket> PortalBuckets
	{
		get { return portalBuckets; }
		// The setter reads value[0], so the assigned list must hold at least one bucket. Search
		// results are not remembered, so cancelling a search goes back to the previous newest, top
		// rated or saved tab.
		set
		{
			portalBuckets = value;
			if (portalBuckets[0].name != searchLevelsName)
			{ 
				lastPortalBuckets = portalBuckets[0].name; 
			}
		}
	}
	
	public LevelsTab gameLevelsTab;
	public LevelsTab myLevelsTab;
	public LevelsTab communityLevelsTab;
	/// <summary>
	/// Reference comparison: true only while currentBuckets is the gameBuckets list object itself.
	/// </summary>
	public bool IsGameBuckets { get { return currentBuckets != null && currentBuckets == gameBuckets; } }
	public bool IsMyBuckets { get { return currentBuckets != null && currentBuckets == myBuckets; } }
	/// <summary>
	/// The portal covers both the saved list and the single search list, whose first bucket's name
	/// tells newest, top rated and search apart.
	/// </summary>
	public bool IsLevelPortal { get { return IsSavedBuckets || IsSearchBuckets; } }
	public bool IsSavedBuckets { get { return currentBuckets != null && currentBuckets == savedBuckets; } }
	public bool IsSearchBuckets { get { return currentBuckets != null && currentBuckets == searchBuckets; } }
	/// <summary>
	/// Newest, top rated and search results all live in searchBuckets; InitializeSearchBuckets
	/// renames bucket 0 to switch between them. Each of these three properties requires
	/// PortalBuckets to be non-null once IsSearchBuckets is true.
	/// </summary>
	public bool IsNewestLevels { get { return IsSearchBuckets && PortalBuckets[0].name == newestLevelsName; } }
	public bool IsTopRatedLevels { get { return IsSearchBuckets && PortalBuckets[0].name == topRatedLevelsName; } }
	public bool IsSearchLevels { get { return IsSearchBuckets && PortalBuckets[0].name == searchLevelsName; } }
		
	public GameObject emptyMyLevelsParent;
	public GameObject emptySavedLevelsParent;
	public GameObject searchTabBackground;
	public Renderer noResultsFoundTextRenderer;

	LevelObject selectedLevelObject;
	public LevelObject SelectedLevelObject
	{
		get { return selectedLevelObject; }
		// Every assignment redraws the header, so setting null hides the play, delete and
		// leaderboard controls and blanks the level name and description.
		set
		{
			selectedLevelObject = value;
			UpdateHeaderSection();
		}
	}
	/// <summary>
	/// Each list keeps its own remembered indices, so switching tabs and back reselects the same
	/// level. All portal lists share the single portalBucketIdx but keep separate level indices.
	/// </summary>
	int gameBuckets_SelectedBucketIdx = 0;
	int gameBuckets_SelectedLevelIdx = 0;
	int myBuckets_SelectedBucketIdx = 0;
	int myBuckets_SelectedLevelIdx = 0;
	int portalBucketIdx = 0;
	int newestLevels_SelectedLevelIdx = 0;
	int topRatedLevels_SelectedLevelIdx = 0;
	int savedLevels_SelectedLevelIdx = 0;
	int searchLevels_SelectedLevelIdx = 0;
	LevelScore selectedLevelScore;
	
	/// <summary>
	/// Routes to the index slot of the current list. The getter falls through to portalBucketIdx
	/// for anything else, including a null currentBuckets. The setter ignores the write when no
	/// list matches.
	/// </summary>
	int SelectedBucketIdx
	{
		get
		{
			if (IsGameBuckets)
			{
				return gameBuckets_SelectedBucketIdx;
			}
			else if (IsMyBuckets)
			{
		 		return myBuckets_SelectedBucketIdx;
			}
			else //one of the two portal buckets
			{
				return portalBucketIdx;
			}
		}
			
		set
		{
			if (IsGameBuckets)
			{
				gameBuckets_SelectedBucketIdx = value;
			}
			else if (IsMyBuckets)
			{
				myBuckets_SelectedBucketIdx = value;
			}
			else if (IsLevelPortal)
			{
				portalBucketIdx = value;
			}
		}
	}
	
	/// <summary>
	/// Chooses the level index slot matching the current list and portal tab. Reads return 0 and
	/// writes are dropped when nothing matches, for example when searchBuckets is current but its
	/// first bucket has some other name.
	/// </summary>
	int SelectedLevelIdx
	{
		get
		{
			if (IsGameBuckets)
			{
				return gameBuckets_SelectedLevelIdx;
			}
			else if (IsMyBuckets)
			{
				return myBuckets_SelectedLevelIdx;
			}
			else if (IsSavedBuckets)
			{
				return savedLevels_SelectedLevelIdx;				
			}
			else if (IsNewestLevels)
			{
				return newestLevels_SelectedLevelIdx;
			}
			else if (IsTopRatedLevels)
			{
				return topRatedLevels_SelectedLevelIdx;
			}
			else if (IsSearchLevels)
			{
				return searchLevels_SelectedLevelIdx;
			}
			else
			{
				return 0;
			}
		}
		
		set
		{
			if (IsGameBuckets)
			{
				gameBuckets_SelectedLevelIdx = value;
			}
			else if (IsMyBuckets)
			{
				myBuckets_SelectedLevelIdx = value;
			}
			else if (IsSavedBuckets)
			{
				savedLevels_SelectedLevelIdx = value;
			}
			else if (IsNewestLevels)
			{
				newestLevels_SelectedLevelIdx = value;
			}
			else if (IsTopRatedLevels)
			{
				topRatedLevels_SelectedLevelIdx = value;
			}
			else if (IsSearchLevels)
			{
				searchLevels_SelectedLevelIdx = value;
			}
		}
	}
	
	/// <summary>
	/// Empty string rather than null when nothing is selected, so callers can compare names without
	/// a null check.
	/// </summary>
	public string SelectedLevelName
	{
		get
		{
			if (SelectedLevelObject != null)
			{
				return SelectedLevelObject.Name;
			}
			return string.Empty;
		}
	}
	
	public string SelectedLevelLeaderboardName
	{
		get
		{
			if (SelectedLevelObject != null)
			{
				return SelectedLevelObject.LeaderboardName;
			}
			return string.Empty;
		}
	}
	
	/// <summary>
	/// Indexed by medal position. The entry at LevelObject.visaIdx is swapped between two material
	/// sets by SnuggleSwitchMaterialAndTextures.
	/// </summary>
	public Material[] earnedMedalMaterials;
	public Material[] unearnedMedalMaterials;
	public Material visaMedalSnuggle;
	public Material visaMedalUnearnedSnuggle;
	public Material visaMedalOriginal;
	public Material visaMedalUnearnedOriginal;
	/// <summary>
	/// Indexed with the same loop index as trophyCase.earnedMedalRenderers in AnimateNewBestScores,
	/// so it needs at least as many entries as there are medal renderers.
	/// </summary>
	public string[] earnedMedalText;
	public TextMesh levelNameText;
	public TextMesh levelDescriptionText;
	/// <summary>
	/// Maps the 0 to 1 time fraction in MoveScroller to the lerp factor between the scroller's
	/// start and on-screen positions.
	/// </summary>
	public AnimationCurve scrollerMoveCurve;
	
	Dictionary<string, float> newBestScores;
	
	/// <summary>
	/// Each vec here is an offset that Hide adds to the child's local position. In
	/// onScreenPositions, vec is the absolute local position recorded in Start, which Show writes
	/// back.
	/// </summary>
	public VectorTransformPair[] offScreenPositions;
	VectorTransformPair[] onScreenPositions;
	
	public Renderer playButtonGlowRenderer;
	public Animation playButtonGlowAnimation;
	public GameObject playLevelButton;
	public GameObject playlevelButtonColliderGO;
	public Material[] playButtonMaterials;
	public Material[] editButtonMaterials;
	
	public GameObject everyplayButton;
	public Material[] everyplayButtonMaterials;
	
	public GameObject deleteLevelButton;
	public TextMesh deleteLevelText;
	
	public GameObject createNewLevelButton;
	public TextMesh createNewLevelText;
	
	public GameObject portalButtonsParent;
	public PortalTabSelectionIndicator portalTabSelectionIndicator;
	public Transform newestLevelsButtonT;
	public Transform topRatedLevelsButtonT;
	public Transform savedLevelsButtonT;
	public Transform searchLevelsButtonT;
	
	public GameObject levelSelectTutorialPrefab;
	public GameObject levelPortalTutorialPrefab;
	[HideInInspector]
	public bool levelPortalTutorialShown = false;
	
	/// <summary>
	/// While true, Update lets the player hold the mouse button to run the medal animation at
	/// triple speed.
	/// </summary>
	bool animatingScores = false;
	/// <summary>
	/// Set by BucketProgressAnimation and read later in AnimateNewBestScores to decide whether
	/// LevelList plays its unlock animation.
	/// </summary>
	bool bucketsUnlocked = false;
	
	/// <summary>
	/// Guards against starting a second portal request while one is pending. The Show*Levels
	/// coroutines exit immediately while it is true; SearchComplete and SearchFailed clear it.
	/// </summary>
	bool waitingOnSearch = false;
	
	public AudioClip[] medalAudio;
	public AudioClip clickSound;
	
	public float adShowInterval = 70f;
    public string lastPlayedLevelName = string.Empty;
	
	public GameObject steamLeaderboardDisplayPrefab;
	public GameObject achievementBoardDisplayPrefab;
	
	static private LevelSelect singleton = null;
	/// <summary>
	/// Seconds the up or down arrow has been held, shared by both keys, driving auto-repeat in
	/// Update.
	/// </summary>
	private float timeKeyHeld = 0f;
	/// <summary>
	/// Set to Time.realtimeSinceStartup whenever AnimateNewBestScores shows an ad.
	/// </summary>
	public float lastAdShowTime = 0f;
	
	/// <summary>
	/// Cached only by the instance that claims the singleton in Awake.
	/// </summary>
	private Transform t;
	private bool hackSetGUIStart_WP8;
	
	/// <summary>
	/// Name of a portal level just loaded into the game level scene. SceneDependentInitialization
	/// consumes it to select that level in the saved list, then clears it.
	/// </summary>
	string switchToSavedLevel = string.Empty;
	/// <summary>
	/// Scene to open once level data arrives. LoadLevel sets it when data must be fetched first,
	/// and LevelLoadSuccess reads it.
	/// </summary>
	string sceneToLoadUponLevelLoadSuccess = string.Empty;
	
	/// <summary>
	/// Lazily resolves the instance: an existing object in the scene first, otherwise a fresh copy
	/// of the Resources prefab. That copy's Awake claims the static field during Instantiate.
	/// </summary>
	public static LevelSelect Singleton
	{
		get
		{
			if (singleton == null)
			{
				singleton = FindObjectOfType(typeof(LevelSelect)) as LevelSelect;
				
				if (singleton == null)
				{
					singleton = (Instantiate(Resources.Load(prefabPath, typeof(GameObject)) as GameObject) as GameObject).GetComponent<LevelSelect>();
				}
			}
			
			return singleton;
		}
	}
	
	/// <summary>
	/// The first instance claims the singleton and is kept across scene loads. Any later copy, such
	/// as the one in a reloaded menu scene, destroys itself before loading or subscribing to
	/// anything.
	/// </summary>
	void Awake()
	{
		if (singleton == null)
		{
			singleton = this;
			t = transform;
			DontDestroyOnLoad(gameObject);
		}
		else if (singleton != this)
		{
			Destroy(gameObject);
			return;
		}
		
		// Order matters: CheckDLCOwnership looks up the "DLC levels" bucket inside gameBuckets and
		// reads dlcLevelPackDictionary, so both must be loaded first.
		LoadGameBuckets();
		LoadDLCLevels();
		CheckDLCOwnership();
		
		// Unsubscribed in OnDestroy so the persistent controller keeps no handler pointing at a
		// destroyed object.
		PersistentGameController.Singleton.SnuggleEvent += SnuggleSwitchHandler;
		
		portalButtonsParent.SetActiveRecursively(false);
		// On iOS without the service, the leaderboard renderer and achievement objects are
		// removed. On every non-iOS platform only the GCIcon object is removed.
		if (Platforms.IsiOS && !Options.GameCenterAvailable)
		{
			Destroy(leaderboardButton);
			Destroy(GameObject.Find("AchievementButton"));
			Destroy(GameObject.Find("GCIcon"));
		}
		else if (!Platforms.IsiOS)
		{
			Destroy(GameObject.Find("GCIcon"));
		}
		
		levelPortalTutorialShown = (PlayerPrefs.GetInt("levelPortalTutorialShown", 0) == 1);
		
		// Brings each bucket's locked flag in line with the saved playerPoints before the first
		// display; the return value is ignored here.
		UnlockBuckets();
		
		// Widens the screen horizontally to fill wider mobile displays. For example, a 16:9 device
		// gets an x scale of 1.33, while unlisted ratios stay at 1.
		if (Platforms.IsAndroid || Platforms.IsBB10 || Platforms.IsWP8)
        {
            Vector3 scaleChange = Vector3.one;
            if (Platforms.IsMobileThreeByTwo)
            {
                scaleChange.x = 1.1f;
            }
            else if (Platforms.IsMobileSixteenByNine)
            {
                scaleChange.x = 1.33f;
            }
            else if (Platforms.IsMobileSixteenByTen)
            {
                scaleChange.x = 1.2f;
            }
            else if (Platforms.IsMobileFiveByThree)
            {
                scaleChange.x = 1.25f;
            }
            else if (Platforms.IsMobileSeventeenByTen)
            {
                scaleChange.x = 1.275f;
            }
            else
            {
                scaleChange.x = 1.0f;
            }
            transform.localScale = scaleChange;
        }
	}
	
	IEnumerator Start()
	{
		yield return null; //wait one frame so all gameobjects are guaranteed to be initialized
		
		//Record the on-screen positions of all child transforms
		onScreenPositions = new VectorTransformPair[t.childCount];
		for(int i = 0; i < t.childCount; i++)
		{
			Transform childT = t.GetChild(i);
			onScreenPositions[i] = new VectorTransformPair(childT.localPosition, childT);
		}
		
		// The game list is made current first, so the last-played lookup below searches the game
		// buckets.
		SetCurrentBuckets(gameBuckets);
		
		// Written by LoadLevel only when a game-bucket level is played, so portal and user levels
		// are never restored here.
		string lastPlayedGameLevel = PlayerPrefs.GetString("LastPlayedGameLevel", string.Empty);
		if (lastPlayedGameLevel != string.Empty)
		{	
			FindAndChangeToLevel(lastPlayedGameLevel);
		}
		
		SceneDependentInitialization();
	}
	
	/// <summary>
	/// Unity calls this on each scene load. Because the object persists, it re-parents and shows or
	/// hides itself for the new scene.
	/// </summary>
	void OnLevelWasLoaded(int levelNum)
	{
		SceneDependentInitialization();
	}
	
	/// <summary>
	/// In the main menu the screen is parented under /LevelSelectScreen at zero offset and shown.
	/// In a game level or the editor it is detached, parked 105 units along x and turned 90
	/// degrees, then hidden.
	/// </summary>
	void SceneDependentInitialization()
	{
		RefreshSelection();
		if (Utilities.IsMainMenu)
		{
			t.parent = GameObject.Find("/LevelSelectScreen").transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			Show();
			blackBarMaterial.color = Color.black;
		}
		else if (Utilities.IsGameLevel || Utilities.IsLevelEditor)
		{
			t.parent = null;
			t.localPosition = new Vector3(105.0f, 0.0f, 0.0f);
			t.localRotation = Quaternion.Euler(Vector3.up * 90.0f);
			// After a portal level has been loaded and played, the screen switches to the saved
			// list and selects that level, so returning to the selection shows it. A mismatch is
			// only logged.
			if (Utilities.IsGameLevel && switchToSavedLevel != string.Empty)
			{
				// Cleared first because ShowSavedLevels exits without doing anything while a
				// request is still marked pending.
				waitingOnSearch = false;
				StartCoroutine(ShowSavedLevels(false));
				FindAndChangeToLevel(switchToSavedLevel);
				if (SelectedLevelObject == null || switchToSavedLevel != SelectedLevelObject.Name)
				{
					Debug.Log("Error #111: Could not select level " + switchToSavedLevel + ", instead selected " + (SelectedLevelObject == null ? "null" : SelectedLevelObject.Name));
				}
				switchToSavedLevel = string.Empty;
			}
			Hide();
		}
		
		// Resets list darkness and alpha in case a fade or dimming was left part-way when the
		// scene changed.
		LevelList.instance.Darkness = 0.0f;
		LevelList.instance.Alpha = 1.0f;
		trophyCase.HideMedalSelector();
		RefreshEveryplayMaterials();
	}
	
	public void SnuggleSwitchHandler()
	{
		SnuggleSwitchMaterialAndTextures();
		SnuggleSwitchForceReset();
	}
	
	/// <summary>
	/// Picks the medal material at visaIdx and the medal text set from Options.SnuggleEnabled; the
	/// two text sets differ only in entries 3 and 4. RefreshSelection then redraws the trophy case
	/// with the new materials.
	/// </summary>
	public void SnuggleSwitchMaterialAndTextures()
	{
		if (Options.SnuggleEnabled)
		{
			earnedMedalMaterials[LevelObject.visaIdx] = visaMedalSnuggle;
			unearnedMedalMaterials[LevelObject.visaIdx] = visaMedalUnearnedSnuggle;
			earnedMedalText = new string[]{"Bronze Medal Earned!", "Silver Medal Earned!", "Gold Medal Earned!", "Ark Medal Earned!", "Speed Run Earned!", "Tutorial Medal Earned!"};
		}
		else
		{
			earnedMedalMaterials[LevelObject.visaIdx] = visaMedalOriginal;
			unearnedMedalMaterials[LevelObject.visaIdx] = visaMedalUnearnedOriginal;
			earnedMedalText = new string[]{"Bronze Medal Earned!", "Silver Medal Earned!", "Gold Medal Earned!", "Visa Card Earned!", "Smuggler's Run Earned!", "Tutorial Medal Earned!"};
		}
		RefreshSelection();
	}
	/// <summary>
	/// Redraws the header, whose game-level names and descriptions depend on the same option, and
	/// renames the list entries.
	/// </summary>
	public void SnuggleSwitchForceReset()
	{
		UpdateHeaderSection();
		LevelList.instance.SnuggleChangeLevelNames();
	}
	
	/// <summary>
	/// Toggles the everyplayActive preference between 0 and 1. A missing key reads as 0, so the
	/// first call turns it on. Material 0 is the off look and 1 the on look; turning it on also
	/// records hasSeenEveryplay.
	/// </summary>
	public void EveryplaySwitchHandler()
	{
		if(PlayerPrefs.GetInt("everyplayActive") == 1)
		{
			PlayerPrefs.SetInt("everyplayActive", 0);
			everyplayButton.renderer.material = everyplayButtonMaterials[0];
            ResearchManager.Instance.EveryplayDisabled();
		}
		else
		{
			PlayerPrefs.SetInt("everyplayActive", 1);
			PlayerPrefs.SetInt("hasSeenEveryplay", 1);
			everyplayButton.renderer.material = everyplayButtonMaterials[1];
            ResearchManager.Instance.EveryplayEnabled();
        }
		Debug.Log("set everyplay active to " + PlayerPrefs.GetInt("everyplayActive"));
	}
	
	/// <summary>
	/// Syncs the button material with the stored preference, skipping when this scene has no such
	/// button.
	/// </summary>
	public void RefreshEveryplayMaterials()
	{
		if(everyplayButton != null)
		{
			if(PlayerPrefs.GetInt("everyplayActive") == 1)
			{
				everyplayButton.renderer.material = everyplayButtonMaterials[1];
			}
			else
			{
				everyplayButton.renderer.material = everyplayButtonMaterials[0];
			}
		}
	}
	
	/// <summary>
	/// Forces the preference on without setting hasSeenEveryplay or notifying ResearchManager,
	/// unlike the toggle.
	/// </summary>
	public void EveryplaySwitchOn()
	{
		PlayerPrefs.SetInt("everyplayActive", 1);
		everyplayButton.renderer.material = everyplayButtonMaterials[1];
		Debug.Log("everyplay manually set to true");
	}
	
	void OnDestroy()
	{
		if (PersistentGameController.singleton != null)
		{
			PersistentGameController.singleton.SnuggleEvent -= SnuggleSwitchHandler;
		}
	}
	
	/// <summary>
	/// Time.timeScale is set every frame while animatingScores is true. AnimateNewBestScores sets
	/// it back to 1 when it finishes, because this code stops touching it afterwards.
	/// </summary>
	void Update()
	{
		if (animatingScores)
		{
			if (Input.GetMouseButton(0))
			{
				Time.timeScale = 3f;
			}
			else
			{
				Time.timeScale = 1f;
			}
		}

		if (LevelList.instance.InputEnabled)
		{
			// A fresh press steps once and zeroes the hold timer. While a key stays down, the
			// timer grows; past 0.4 s it steps and drops to 0.35, so after the first 0.4 s the
			// selection repeats every 0.05 s. Both arrows share the same timer.
			if (Input.GetKeyDown(KeyCode.UpArrow))
			{
				Singleton.SelectPreviousLevel();
				timeKeyHeld = 0f;
			}
			if (Input.GetKeyDown(KeyCode.DownArrow))
			{
				Singleton.SelectNextLevel();
				timeKeyHeld = 0f;
			}
			if (Input.GetKey(KeyCode.DownArrow))
			{
				timeKeyHeld += Time.deltaTime;
				if(timeKeyHeld > 0.4f)
				{
					Singleton.SelectNextLevel();
					timeKeyHeld = 0.35f;
				}
			}
			if (Input.GetKey(KeyCode.UpArrow))
			{
				timeKeyHeld += Time.deltaTime;
				if(timeKeyHeld > 0.4f)
				{
					Singleton.SelectPreviousLevel();
					timeKeyHeld = 0.35f;
				}
			}
			
			// Enter edits on the My Levels tab and plays elsewhere, routed to MainMenu or
			// GameController depending on the scene. In the level editor scene nothing happens.
			if ((Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter)) && SelectedLevelObject != null)
			{
				if (Utilities.IsMainMenu)
				{
					if (IsMyBuckets)
					{
						MainMenu.singleton.DoButtonAction("edit");
					}
					else
					{
						MainMenu.singleton.DoButtonAction("play");
					}
				}
				else if (Utilities.IsGameLevel)
				{
					if (IsMyBuckets)
					{
						GameController.singleton.DoButtonAction("edit");
					}
					else
					{
						GameController.singleton.DoButtonAction("play");
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Moves down one level, or into the first level of the next drawn bucket. It stops at the end
	/// of the list or at a locked, null or empty bucket. The current bucket index must be valid for
	/// currentBuckets.
	/// </summary>
	public void SelectNextLevel()
	{
		if (currentBuckets[SelectedBucketIdx].levelObjects == null)
		{
			return;
		}
		
		int levelIdx = SelectedLevelIdx + 1;
		
		if (levelIdx < currentBuckets[SelectedBucketIdx].levelObjects.Count)
		{
			Bucket bucket = currentBuckets[SelectedBucketIdx];
			
			if (bucket.locked)
			{
				return;
			}
			
			ChangeLevel(SelectedBucketIdx, levelIdx);
		}
		else
		{
			int bucketIdx = SelectedBucketIdx;
			
			// The do-while always advances at least once and skips hidden buckets. For example,
			// with buckets [A drawn, B hidden, C drawn] and the last level of A selected, the
			// index goes 1 then 2, and the first level of C is chosen.
			do
			{
				bucketIdx++;
			}
			while(bucketIdx < currentBuckets.Count && bucketIdx >= 0 && !currentBuckets[bucketIdx].drawInLevelList);
				  
			if (bucketIdx < currentBuckets.Count)
			{
				Bucket bucket = currentBuckets[bucketIdx];
				
				if (bucket.locked)
				{
					return;
				}
				
				if (bucket.levelObjects == null)
				{
					return;
				}
				if (bucket.levelObjects.Count == 0)
				{
					return;
				}
				
				levelIdx = 0;
				
				ChangeLevel(bucketIdx, levelIdx);
			}
		}
	}
	
	/// <summary>
	/// Mirror of SelectNextLevel: moves up one level, or into the last level of the previous drawn
	/// bucket, stopping at a locked, null or empty bucket or at index -1.
	/// </summary>
	public void SelectPreviousLevel()
	{
		int levelIdx = SelectedLevelIdx - 1;
		
		if (levelIdx > -1)
		{
			Bucket bucket = currentBuckets[SelectedBucketIdx];
			
			if (bucket.locked)
			{
				return;
			}
			
			ChangeLevel(SelectedBucketIdx, levelIdx);
		}
		else
		{
			int bucketIdx = SelectedBucketIdx;
			do
			{
				bucketIdx--;
			}
			while(bucketIdx < currentBuckets.Count && bucketIdx >= 0 && !currentBuckets[bucketIdx].drawInLevelList);
				  
			if (bucketIdx > -1)
			{
				Bucket bucket = currentBuckets[bucketIdx];
				
				if (bucket.locked)
				{
					return;
				}
				
				if (bucket.levelObjects == null)
				{
					return;
				}
				if (bucket.levelObjects.Count == 0)
				{
					return;
				}
				
				levelIdx = bucket.levelObjects.Count - 1;
				
				ChangeLevel(bucketIdx, levelIdx);
			}
		}
	}
	
	/// <summary>
	/// Exact-name linear search over drawn buckets with level lists. When nothing matches,
	/// bucketIdx ends equal to currentBuckets.Count, so ChangeLevel fails and leaves no level
	/// selected.
	/// </summary>
	public void FindAndChangeToLevel(string _levelName)
	{
		int bucketIdx;
		int levelIdx = 0;
		
		int levelWasFound = 0;
		
		for (bucketIdx = 0; bucketIdx<currentBuckets.Count; bucketIdx++)
		{		
			Bucket bucket = currentBuckets[bucketIdx];
			
			if (bucket.drawInLevelList && bucket.levelObjects!=null)
			{			
				for (levelIdx = 0; levelIdx < bucket.levelObjects.Count; levelIdx++)
				{				
					if(bucket.levelObjects[levelIdx].Name == _levelName)
					{
						levelWasFound = 1;
						break;
					}
				}
					
				if (levelWasFound == 1) break;
				
				// After a bucket with no match, the inner loop leaves levelIdx at that bucket's
				// count, so it is put back to 0.
				levelIdx = 0;
			}		
		}
		
		ChangeLevel(bucketIdx, levelIdx);	
	}
	
	/// <summary>
	/// Clears the selection first, so any failing check below leaves nothing selected and returns
	/// false. It succeeds only when the bucket is drawn, its list is non-null and both indices are
	/// in range.
	/// </summary>
	public bool ChangeLevel(int bucketIdx, int levelIdx)
	{
		SelectedLevelObject = null;
		PrimaryController.Singleton.selectedLevel = null;
		
		if (bucketIdx < 0 || bucketIdx >= currentBuckets.Count)
		{
			return false;
		}
		
		Bucket bucket = currentBuckets[bucketIdx];
		if (!bucket.drawInLevelList || bucket.levelObjects == null)
		{
			return false;
		}
		
		if (levelIdx < 0 || levelIdx >= bucket.levelObjects.Count)
		{
			return false;
		}
		
		LevelObject levelObject = bucket.levelObjects[levelIdx];
		// The level object is set before the indices, so the header redraw in its setter already
		// sees the new level. The index setters route by currentBuckets, which must already point
		// at the right list.
		SelectedLevelObject = levelObject;
		SelectedBucketIdx = bucketIdx;
		SelectedLevelIdx = levelIdx;
		
		// PrimaryController's selected level is only set for user and portal levels, which it
		// loads, rates or deletes. Game levels leave it null.
		if (IsMyBuckets || IsLevelPortal)
		{
			PrimaryController.Singleton.selectedLevel = SelectedLevelObject;
		}
		
		// Scores are stored per level name only for levels played from game or portal lists; user
		// levels keep whatever score was last queried, which ApplyLevelStats does not show for
		// them.
		if (!IsMyBuckets)
		{    
			QueryScore();
		}
		
		ApplyLevelStats();
		LevelList.instance.ScrollToLevel(bucketIdx, levelIdx, true, false);
		
		return true;
	}
	
	/// <summary>
	/// Re-applies the remembered indices of the current list, for example after a scene change or a
	/// switch of medal materials.
	/// </summary>
	public void RefreshSelection()
	{
		ChangeLevel(SelectedBucketIdx, SelectedLevelIdx);
	}
	
	public void RefreshSetBuckets()
	{
		SetCurrentBuckets(currentBuckets);
	}
	
	public void RefreshLastMedalAchieved()
	{
		LevelList.instance.RefreshLastMedalAchieved(SelectedBucketIdx, SelectedLevelIdx);
	}
	
	/// <summary>
	/// myBuckets[0] shares PrimaryController's user level list, so only LevelList needs rebuilding.
	/// The selected level is captured first and found again by name; otherwise the first level is
	/// chosen, when the list has one.
	/// </summary>
	public void RefreshMyLevelsIfNecessary()
	{
		if (IsMyBuckets)
		{
			LevelObject refreshedObject = SelectedLevelObject;
			LevelList.instance.SetBuckets(currentBuckets, false);
			if (refreshedObject != null)
			{
				FindAndChangeToLevel(refreshedObject.Name);
			}
			else if (currentBuckets[0].levelObjects.Count > 0)
			{
				FindAndChangeToLevel(currentBuckets[0].levelObjects[0].Name);
			}
			StartCoroutine(ShowMyLevels(false));
		}
	}
	
	/// <summary>
	/// Each call adds the offsets again, so a second Hide pushes children further away. Positions
	/// come back only through Show, which writes absolute values.
	/// </summary>
	public void Hide()
	{
		foreach(VectorTransformPair vtp in offScreenPositions)
		{
			vtp.t.localPosition += vtp.vec;
		}
		LevelList.instance.InputEnabled = false;
		LevelList.instance.Draw = false;
		bestRunRegion.Hide();
		nextMedalRegion.Hide();
		if (blackBarMaterial != null)
		{
			blackBarMaterial.color = Color.clear;
		}
	}
	
	/// <summary>
	/// Restores every recorded child position, lets LevelList draw its GUI, and reselects so the
	/// header and regions match the current list.
	/// </summary>
	public void Show()
	{
		foreach(VectorTransformPair vtp in onScreenPositions)
		{
			vtp.t.localPosition = vtp.vec;
		}
		LevelList.instance.ShowGUI();
		RefreshSelection();
	}
	
	/// <summary>
	/// Runs after a level is finished. A copy of the old score is compared with the freshly stored
	/// one to find new medals. Each new medal flies from above the screen into its slot, one every
	/// 1.1 s, then the next-medal icon pops in and bucket progress and unlock animations play.
	/// Controller grid input stays disabled until the end.
	/// </summary>
	public IEnumerator AnimateNewBestScores()
	{
		showEveryplay();
		
		animatingScores = true;
		LevelList.instance.InputEnabled = false;
		
		Vector3 medalRendererPosition = nextMedalT.position;
		// 105 along x matches where SceneDependentInitialization parks the screen in game levels,
		// so the fly-in start point lines up with it.
		Vector3 offset = new Vector3(105.0f, 0.0f, 0.0f);

		// Copied before QueryScore replaces selectedLevelScore with the score just saved, so both
		// old and new values can be compared.
		LevelScore oldScores = new LevelScore(selectedLevelScore);
		QueryScore();
		Dictionary<string, float> newBestScores = LevelScore.GetNewScoreDictionary(oldScores, selectedLevelScore);
		
		ControllerGrid.GlobalDisable = true;
		int numMedalsEarned = 0;
		for(int i=0; i<trophyCase.earnedMedalRenderers.Length; i++)
		{
			Renderer rend = trophyCase.earnedMedalRenderers[i];
			float val;
			// Only medals whose renderer name appears as a key in the dictionary returned by
			// GetNewScoreDictionary are animated.
			if(newBestScores.TryGetValue(rend.name, out val))
			{
				rend.enabled = true;
				rend.transform.position = medalRendererPosition;
				GameObject medal = rend.gameObject;
				iTween.MoveFrom(medal,iTween.Hash("position", new Vector3(-1f,5f,5f) + offset, "time", 0.4f));
				iTween.ScaleFrom(medal, iTween.Hash("x", 32, "z", 32, "time", 0.4f, "easetype", iTween.EaseType.easeOutQuad));
				StartCoroutine(nextMedalRegion.DelayedShowMedalEarnedText(earnedMedalText[i], 0.4f, true, 0.4f, 0.4f));
				iTween.PunchScale(medal, iTween.Hash("x", 20, "z", 20, "delay", 0.45f, "time", 0.5f));
				iTween.MoveTo(medal, iTween.Hash("position", trophyCase.earnedMedalPlaceholderTransforms[i].position, "time", 0.4f, "delay", 0.7f));
				// On 16:9 a fixed 12 by 14 size is used. Otherwise x is divided by the screen's
				// horizontal scale from Awake to undo the widening; for example, a scale of 1.25
				// gives 15 / 1.25 = 12.
				if (AspectRatios.GetAspectRatio() == AspectRatios.R16_9)
				{
					iTween.ScaleTo(medal, iTween.Hash("x", 12, "z", 14, "time", 0.4f, "delay", 0.7f));
				}
				else
				{
					iTween.ScaleTo(medal, iTween.Hash("x", 15.0f/transform.localScale.x, "z", 15, "time", 0.4f, "delay", 0.7f));
				}
				// Indexed by the number of medals earned so far in this run, so medalAudio needs
				// one clip per medal that can be earned at once.
				AudioManager.Singleton.Play(medalAudio[numMedalsEarned]);
				numMedalsEarned++;
				
				yield return new WaitForSeconds(1.1f);
			}
		}
		ApplyLevelStats();
		
		nextMedalRegion.Hide();
		
		nextMedalT.renderer.enabled = true;
		GameObject nextMedalGO = nextMedalT.gameObject;
		iTween.ScaleFrom(nextMedalGO, iTween.Hash("x", 0, "z", 0, "time", 0.25f, "easetype", iTween.EaseType.easeOutQuad));
		StartCoroutine(nextMedalRegion.DelayedShowNextMedalText(0.75f, SelectedLevelObject.Name));
		iTween.PunchScale(nextMedalGO, iTween.Hash("x", 20, "z", 20, "delay", 0.25f, "time", 1.0f));
		StartCoroutine(ResetScaleAfterTime(nextMedalGO.transform, 1.5f, new Vector3(20f, 1f, 20f)));
		
		// Progress only animates when a medal was earned on the game tab. Otherwise
		// bucketsUnlocked is cleared, so a value left from an earlier run cannot trigger the
		// unlock animation.
		if (numMedalsEarned > 0 && IsGameBuckets)
		{
			yield return StartCoroutine(BucketProgressAnimation());
		}
		else
		{
			bucketsUnlocked = false;
		}
		
		animatingScores = false;
		Time.timeScale = 1f;
		if (bucketsUnlocked)
		{
			yield return LevelList.instance.StartCoroutine(LevelList.instance.AnimateUnlockNewLevels());
		}
		LevelList.instance.InputEnabled = true;	
		
		showingLevelSelectTutorial = false;
		
		// GameController.levelObj is the level just played. After the Tutorial, the tutorial
		// prefab is spawned 3 units in front of the screen the first time. In that case
		// LevelSelectInputEnabled is left as it was, and in every other case it is re-enabled.
		if (GameController.levelObj.Name == "Tutorial")
		{
			bool levelSelectTutorialShown = PlayerPrefs.GetInt("levelSelectTutorialShown", 0) == 1;
			if (!levelSelectTutorialShown)
			{
				Vector3 pos = t.position - (t.forward * 3f);
				Instantiate(levelSelectTutorialPrefab, pos, t.localRotation);
				showingLevelSelectTutorial = true;
			}
			else
			{
				GUIController.sharedInstance.LevelSelectInputEnabled = true;
			}
		}
		else
		{
			GUIController.sharedInstance.LevelSelectInputEnabled = true;
			CheckIfShowRatingDialog();
		}
		
		playButtonGlowAnimation.Play();
		
		// Ads are only considered on the mobile platforms and only when Utilities.CanShowAd allows
		// them; the show time is recorded in real time.
		if (Platforms.IsiOS || Platforms.IsAndroid || Platforms.IsBB10 || Platforms.IsWP8)
		{
			if (Utilities.CanShowAd)
			{
				AdManager.Instance.ShowAd();
				lastAdShowTime = Time.realtimeSinceStartup;
			}
		}

		lastPlayedLevelName = GameController.levelObj.Name;

		ControllerGrid.GlobalDisable = false;
	}
	
	/// <summary>
	/// On mobile it lets the bubble check whether to appear. When the everyplayActive preference is
	/// on, it also plays back the last recording.
	/// </summary>
	private void showEveryplay()
	{
		if (Platforms.IsiOS || Platforms.IsAndroid || Platforms.IsBB10 || Platforms.IsWP8)
		{
			if (EveryplayBubble.singleton)
			{
				EveryplayBubble.singleton.CheckForBubble();
			}
		}
		
		if (PlayerPrefs.GetInt("everyplayActive") == 1)
		{
			ResearchManager.Instance.ReplayReviewed();
			EveryplayRecorder.Singleton.PlayLastRecording();
		}
	}

	/// <summary>
	/// The parameter t hides the cached field of the same name. Used to snap the next-medal icon
	/// back to a fixed scale once its punch tween has finished.
	/// </summary>
	public IEnumerator ResetScaleAfterTime(Transform t, float duration, Vector3 scale)
	{
		yield return new WaitForSeconds(duration);
		t.localScale = scale;
	}


	/// <summary>
	/// Fades the bars in using real time rather than scaled time, so it runs at the same speed
	/// whatever timeScale is. At 3 alpha per second it takes about a third of a second, then ends
	/// at opaque black.
	/// </summary>
	public IEnumerator BlackBars()
	{
		//BB fade in

		if (blackBarMaterial == null)
		{
			yield break;
		}
		
		float lastTime = Time.realtimeSinceStartup;
		Color blackBarColor = new Color(0.0f, 0.0f, 0.0f, 0.0f);
		
		while (true)
		{
			if (blackBarColor.a > 0.99f)
			{
				break;
			}
			blackBarColor.a += (Time.realtimeSinceStartup - lastTime) * 3.0f;
			blackBarMaterial.color = blackBarColor;
			lastTime = Time.realtimeSinceStartup;
			
			yield return null;
		}
		
		blackBarColor = Color.black;
		blackBarMaterial.color = blackBarColor;
	}
	
	/// <summary>
	/// Progress is measured between the unlock thresholds of the last unlocked and the next locked
	/// drawn bucket. For example, with thresholds 10 and 25 and 19 points, the target is (19 - 10)
	/// / 15 = 0.6. With 30 points the ratio is clamped to 1 and 5 points carry over past the full
	/// bar.
	/// </summary>
	IEnumerator BucketProgressAnimation()
	{
		float currentPercentage = bucketProgressBar.Percentage;
		Bucket lastUnlockedBucket = GetLastUnlockedBucket();
		Bucket nextLockedBucket = GetNextLockedBucket();
		
		// With no range to show, because all drawn buckets are unlocked or none are, the bar is
		// hidden and nothing animates.
		if (lastUnlockedBucket == null || nextLockedBucket == null)
		{
			bucketProgressBar.SetVisible(false);
			yield break;
		}

		int currentPlayerPoints = PlayerPrefs.GetInt("playerPoints", 0);
		int relativePoints = currentPlayerPoints - lastUnlockedBucket.pointsToUnlock;
		int relativePointsToUnlock = nextLockedBucket.pointsToUnlock - lastUnlockedBucket.pointsToUnlock;
		float newPercentage = (float)relativePoints / relativePointsToUnlock;
		int scoresAfterFull = 0;
		
		if (newPercentage > 1f)
		{
			newPercentage = 1f;
			scoresAfterFull = currentPlayerPoints - nextLockedBucket.pointsToUnlock;
		}
		
		yield return StartCoroutine(AnimateBucketProgressBar(currentPercentage, newPercentage, relativePointsToUnlock));
		
		// Unlocking happens only after the bar reaches its target, so the unlock effect follows
		// the fill.
		bucketsUnlocked = UnlockBuckets();
		if (bucketsUnlocked)
		{
			bucketProgressBar.StartCoroutine(bucketProgressBar.BucketUnlockedFX());
		}
		
		lastUnlockedBucket = GetLastUnlockedBucket();
		nextLockedBucket = GetNextLockedBucket();
		// The range is recomputed after unlocking. Carried-over points refill from zero over the
		// new range; for example, 5 over a new range of 15 fills to 0.333.
		if (lastUnlockedBucket != null && nextLockedBucket != null)
		{
			relativePoints = currentPlayerPoints - lastUnlockedBucket.pointsToUnlock;
			relativePointsToUnlock = nextLockedBucket.pointsToUnlock - lastUnlockedBucket.pointsToUnlock;
			
			if (scoresAfterFull != 0)
			{
				newPercentage = (float)scoresAfterFull / relativePointsToUnlock;
				// Started without yielding, so this coroutine and its caller carry on while the
				// second fill is still animating.
				StartCoroutine(AnimateBucketProgressBar(0f, newPercentage, relativePointsToUnlock));
			}
			else
			{
				bucketProgressBar.SetRatio(relativePoints, relativePointsToUnlock);
				float percentage = (float)relativePoints / relativePointsToUnlock;
				bucketProgressBar.SetPercentage(percentage);
			}
		}
		else
		{
			bucketProgressBar.SetVisible(false);
		}
	}
	
	/// <summary>
	/// Eases the bar with SmoothDamp over roughly 0.6 s of scaled time, so holding the mouse speeds
	/// it up. The ratio text changes only when the floored point count changes: with a goal of 15,
	/// 0.6 shows 9/15. It stops once it is within 0.01 below the target, and also right away when
	/// it starts above the target.
	/// </summary>
	IEnumerator AnimateBucketProgressBar(float currentPercentage, float targetPercentage, int pointGoal)
	{
		float tempPercentage = currentPercentage;
		float smoothTime = 0.6f;
		float percentageVelocity = 0f;
		int tempPlayerPoints = Mathf.FloorToInt(tempPercentage * pointGoal);
		while (true)
		{
			tempPercentage = Mathf.SmoothDamp(tempPercentage, targetPercentage, ref percentageVelocity, smoothTime);
			int newTempPlayerPoints = Mathf.FloorToInt(tempPercentage * pointGoal);
			if (newTempPlayerPoints != tempPlayerPoints)
			{
				bucketProgressBar.SetRatio(newTempPlayerPoints, pointGoal);
				tempPlayerPoints = newTempPlayerPoints;
			}
			bucketProgressBar.SetPercentage(tempPercentage);

			if (targetPercentage - tempPercentage < 0.01f)
			{
				newTempPlayerPoints = Mathf.FloorToInt(targetPercentage * pointGoal);
				bucketProgressBar.SetRatio(newTempPlayerPoints, pointGoal);
				break;
			}
			
			yield return null;
		}
	}
	
	/// <summary>
	/// Finds a child by name among the recorded on-screen positions and tweens it back to that
	/// local position, ignoring timeScale. Unknown names are logged and ignored.
	/// </summary>
	public void SlideIn(string transformName, float time)
	{
		VectorTransformPair vtpWanted = null;
		foreach(VectorTransformPair vtp in onScreenPositions)
		{
			if (vtp.t.name == transformName)
			{
				vtpWanted = vtp;
				break;
			}
		}
		if (vtpWanted == null)
		{
			Debug.Log("Couldn't find " + transformName + " to slide in");
			return;
		}
		iTween.MoveTo(vtpWanted.t.gameObject, iTween.Hash("position", vtpWanted.vec,
			                                          "time", time,
			                                          "ignoretimescale", true,
			                                          "islocal", true,
			                                          "easetype", iTween.EaseType.easeInOutCubic));
	}
	
	/// <summary>
	/// Tweens the TopBanner child up to local y 11.5, ignoring timeScale, and does nothing if no
	/// such child was recorded.
	/// </summary>
	public void SlideOutBanner(float time)
	{
		VectorTransformPair vtpWanted = null;
		foreach(VectorTransformPair vtp in onScreenPositions)
		{
			if (vtp.t.name == "TopBanner")
			{
				vtpWanted = vtp;
				break;
			}
		}
		if (vtpWanted != null)
		{
			iTween.MoveTo(vtpWanted.t.gameObject, iTween.Hash("y", 11.5f,
															  "time", time,
			                                          		  "ignoretimescale", true,
			                                          		  "islocal", true,
			                                          		  "easetype", iTween.EaseType.easeInOutCubic));
		}
	}
	
	/// <summary>
	/// Needs a child named LevelListBackground among the recorded positions, because pair is used
	/// without a null check. It slides the background in from 6 units right of its current position
	/// over 1 s, shaped by scrollerMoveCurve, then fades the list in.
	/// </summary>
	public IEnumerator MoveScroller()
	{
		VectorTransformPair pair = null;
		foreach(VectorTransformPair vtp in onScreenPositions)
		{
			if (vtp.t.name == "LevelListBackground")
			{
				pair = vtp;
				break;
			}
		}
		Transform scrollerBgT = pair.t;

		Vector3 startPos = scrollerBgT.localPosition;
		startPos.x += 6f;
		Vector3 scrollerBgStartingPos = startPos;
		Vector3 scrollerBgEndPos = pair.vec;
		float startTime = Time.time;
		float duration = 1f;
    	while (Time.time - startTime < duration)
        {
			float percentage = (Time.time - startTime) / duration;
			float point = scrollerMoveCurve.Evaluate(percentage);
			scrollerBgT.localPosition = Vector3.Lerp(scrollerBgStartingPos, scrollerBgEndPos, point);
    		yield return null;
    	}
		scrollerBgT.localPosition = scrollerBgEndPos;
		
		StartCoroutine(LevelList.instance.FadeIn());
		
		yield return null;
	}
	
	/// <summary>
	/// Redraws the header from SelectedLevelObject: name, description, designer line, leaderboard
	/// controls and delete button. With no level, all of these are hidden or blanked.
	/// </summary>
	public void UpdateHeaderSection()
	{
		string lvlName = string.Empty;
		string lvlDescription = string.Empty;
		if (SelectedLevelObject != null)
		{
			playLevelButton.active = true;
			
			// On the game tab with the option off, "Fuzzy" and "fuzzies" are swapped for "Baby"
			// and "babies". String.Replace is case-sensitive, so other capitalisations stay
			// unchanged.
			if (IsGameBuckets && !(Options.SnuggleEnabled))
			{
				lvlName = SelectedLevelObject.Name.Replace("Fuzzy", "Baby");
				lvlDescription = SelectedLevelObject.ShortDescription.Replace("fuzzies", "babies");
			}
			else
			{
				lvlName = SelectedLevelObject.Name;
				lvlDescription = SelectedLevelObject.ShortDescription;
			}
			
			if (IsGameBuckets)
			{
				// The designer area is shown for game levels only when the level has a non-empty
				// ContestWinner.
				designerParent.SetActiveRecursively(SelectedLevelObject.ContestWinner != string.Empty);
				designerHeaderText.text = "Guest Designer!";
				designerText.text = SelectedLevelObject.ContestWinner;
			}
			else
			{
				designerParent.SetActiveRecursively(true);
				designerHeaderText.text = "Designer";
				designerText.text = IsMyBuckets ? "You!" : SelectedLevelObject.Username;
			}
			
			// On iOS the leaderboard is enabled only for game levels that have a leaderboard name.
			// On Steam and WP8 it is enabled for any selected level. Other platforms leave the
			// button as it was.
			if (Platforms.IsiOS)
			{
				if (IsGameBuckets)
				{
					if (SelectedLevelObject.LeaderboardName == string.Empty)
					{
						if (leaderboardLevelStarParent)
						{
							leaderboardLevelStarParent.SetActiveRecursively(false);
						}
						
						if (leaderboardButton)
						{
							leaderboardButton.material = lbDeactivatedMat;
							leaderboardButton.GetComponent<Button>().buttonEnabled = false;
						}
					}
					else
					{
						leaderboardLevelStarParent.SetActiveRecursively(true);
						if (leaderboardButton)
						{
							leaderboardButton.material = lbActiveMat;
							leaderboardButton.GetComponent<Button>().buttonEnabled = true;
						}
					}
				}
				else
				{
					leaderboardLevelStarParent.SetActiveRecursively(false);
					if (leaderboardButton)
					{
						leaderboardButton.material = lbDeactivatedMat;
						leaderboardButton.GetComponent<Button>().buttonEnabled = false;
					}
				}
			}
			else if (Platforms.platform == Platform.Steam || Platforms.platform == Platform.WP8)
			{
				if (leaderboardButton)
				{
					leaderboardButton.material = lbActiveMat;
					leaderboardButton.GetComponent<Button>().buttonEnabled = true;
				}
			}
			
			// Deleting is offered only for unsubmitted levels on the My Levels tab, although
			// DeleteLevel also handles levels submitted with local changes.
			LevelObject.StatusType status = SelectedLevelObject.Status;
			bool unSubmitted = status == LevelObject.StatusType.Unsubmitted;
			deleteLevelButton.active = IsMyBuckets && unSubmitted;
			deleteLevelText.gameObject.active = IsMyBuckets && unSubmitted;
		}
		else
		{
			playLevelButton.active = false;
			playlevelButtonColliderGO.active = false;
			playButtonGlowRenderer.enabled = false;
			designerParent.SetActiveRecursively(false);
			deleteLevelButton.active = false;
			deleteLevelText.gameObject.active = false;
			
			if (leaderboardLevelStarParent != null)
			{
				leaderboardLevelStarParent.SetActiveRecursively(false);
			}
			
			if (leaderboardButton)
			{
				leaderboardButton.material = lbDeactivatedMat;
				leaderboardButton.GetComponent<Button>().buttonEnabled = false;
			}
		}
		levelNameText.text = lvlName;
		levelDescriptionText.text = lvlDescription;
	}
	
	/// <summary>
	/// SelectedLevelObject must be non-null here, since its name is read straight away. The
	/// placeholder "Only In Full Version!" level turns off the play button, and a best time of
	/// int.MaxValue means the level has never been finished.
	/// </summary>
	public void ApplyLevelStats()
	{
		if (SelectedLevelObject.Name == "Only In Full Version!")
		{
			playButtonGlowRenderer.enabled = false;
			playButtonGlowAnimation.Stop();
			playlevelButtonColliderGO.active = false;
			playLevelButton.active = false;
		}
		else
		{
			playButtonGlowRenderer.enabled = true;
			playButtonGlowAnimation.Play();
			playlevelButtonColliderGO.active = true;
			playLevelButton.active = true;
		}
		
		// The Tutorial shows no normal medals, only its own medal slot, which is lit once the
		// tutorialCompleted preference is 1.
		if (SelectedLevelObject.Name == "Tutorial")
		{
			trophyCase.Hide();
			trophyCase.tutorialShadowRenderer.enabled = true;
			if (PlayerPrefs.GetInt("tutorialCompleted", 0) == 1)
			{
				trophyCase.tutorialMedalRenderer.enabled = true;
			}
			else
			{
				trophyCase.tutorialMedalRenderer.enabled = false;
			}
		}
		else if (IsMyBuckets || SelectedLevelObject.Name == "Only In Full Version!")
		{
			trophyCase.Hide();
		}
		else
		{
			trophyCase.ShowMedals(selectedLevelScore);
		}
			
		if (IsMyBuckets)
		{
			nextMedalRegion.ShowCustomLevelType(SelectedLevelObject.LevelType);
		}
		else
		{
			nextMedalRegion.HandleNextMedal(SelectedLevelObject.Name);
		}
		
		if (IsMyBuckets || SelectedLevelObject.Name == "Tutorial")
		{
			bestRunRegion.Hide();
		}
		else if (SelectedLevelObject.Name == "Only In Full Version!")
		{
			bestRunRegion.ShowOnlyInFullVersion();
		}
		else if (selectedLevelScore.bestTime == int.MaxValue)
		{
			bestRunRegion.ShowLevelNotYetPlayed();
		}
		else
		{
			bestRunRegion.ShowBestRunData(selectedLevelScore.bestTime, selectedLevelScore.bestAliveCargo);
		}
		
		// Ratings appear for newest, top rated and search results, but not for saved levels, which
		// are not search buckets.
		if (IsSearchBuckets)
		{
			bestRunRegion.ShowLevelRating(SelectedLevelObject);
		}
	}
	
	/// <summary>
	/// Scores are stored in PlayerPrefs under "_level" plus the level name. A missing key gives an
	/// empty string to LevelScore, and the level's next medal is recalculated from the result.
	/// </summary>
	void QueryScore()
	{
		string scoreStr = PlayerPrefs.GetString("_level" + SelectedLevelObject.Name, string.Empty);
		selectedLevelScore = new LevelScore(scoreStr);
		SelectedLevelObject.CalculateNextMedal(selectedLevelScore);
	}
	
	/// <summary>
	/// Returns false when medal details do not apply: nothing selected, the Tutorial, the
	/// full-version placeholder, or a user-made level.
	/// </summary>
	public bool ShowMedalData(int medalIdx)
	{
		if (SelectedLevelObject == null)
		{
			return false;
		}
		
		if (SelectedLevelObject.Name == "Tutorial" || SelectedLevelObject.Name == "Only In Full Version!")
		{
			return false;
		}
		
		if (IsMyBuckets)
		{
			return false;
		}
		nextMedalRegion.ShowMedalData(medalIdx, selectedLevelScore, SelectedLevelObject);
		return true;
	}
	
	/// <summary>
	/// Redraws the next-medal panel only if it is currently showing some other medal.
	/// </summary>
	public void ShowNextMedalData()
	{
		if (nextMedalRegion.shownMedal != LevelSelect_NextMedalRegion.ShownMedal.NextMedal)
		{
			nextMedalRegion.HandleNextMedal(SelectedLevelObject.Name);
		}
	}
	
	/// <summary>
	/// Only portal levels can be rated. Picking the rating already given just clicks. Otherwise the
	/// first-time hint, which must exist in the scene, is hidden and the rating is passed to
	/// PrimaryController.
	/// </summary>
	public void RateLevel(int rating)
	{
		if (!IsLevelPortal)
		{
			return;
		}
		
		if (SelectedLevelObject == null)
		{
			return;
		}
		
		if (SelectedLevelObject.PlayerRating == rating)
		{
			AudioManager.Singleton.Play(clickSound);
			return;
		}
		
		PlayerPrefs.SetInt("hasSeenRatingArea", 1);
		GameObject.Find("firstTimeRatingText").renderer.enabled = false;
		
		AudioManager.Singleton.Play(clickSound);
		
		PrimaryController.Singleton.RateLevel(SelectedLevelObject, rating);
	}
	
	/// <summary>
	/// Only on the My Levels tab: opens the level style dialog instead of creating a level
	/// directly.
	/// </summary>
	public void CreateNewLevel()
	{
		if (!IsMyBuckets)
		{
			return;
		}
		
		GUIDialogs.Singleton.ShowLevelStyleDialog = true;
	}
	
	/// <summary>
	/// This relies on PrimaryController appending the new level to its user list, which
	/// myBuckets[0] shares, so the last index is the new level. A count change other than exactly
	/// one is only logged.
	/// </summary>
	public void CreateNewLevelFromSource(string sourceLevelName)
	{
		if(!IsMyBuckets)
		{
			Debug.Log("Error #666: Could not create new level from source because we're not in My Buckets. This shouldn't be possible, must fix!");
			return;
		}
		
		int sizeBefore = myBuckets[0].levelObjects.Count;
		
		PrimaryController.Singleton.CreateNewLevel(sourceLevelName);
		
		SetCurrentBuckets(myBuckets);
		ChangeLevel(0, myBuckets[0].levelObjects.Count-1);
		
		int diff = myBuckets[0].levelObjects.Count-sizeBefore;
		if(diff != 1)
		{
			Debug.Log("Error #123: After creating a new level from source, our new my level count isn't 1 higher than before. New count: "+myBuckets[0].levelObjects.Count+" old count: "+sizeBefore);
		}

        ResearchManager.Instance.LevelCreated();
	}
	
	/// <summary>
	/// Asks for confirmation, and DoDeleteLevel runs if the player agrees. Submitted levels only
	/// log an error and show no dialog.
	/// </summary>
	public void DeleteLevel()
	{
		if (!IsMyBuckets || SelectedLevelObject == null)
		{
			return;
		}
		
		if (SelectedLevelObject.Status == LevelObject.StatusType.Unsubmitted)
		{
			GUIDialogs.Singleton.EnableModalDialog("Delete?", "Are you sure you want to delete this level?", true, DoDeleteLevel, null);
		}
		else if (SelectedLevelObject.Status == LevelObject.StatusType.SubmittedWithLocalChanges)
		{
			GUIDialogs.Singleton.EnableModalDialog("Discard Changes?", "Are you sure you want to discard changes made since submitting?", true, DoDeleteLevel, null);
		}
		else if(SelectedLevelObject.Status == LevelObject.StatusType.Submitted)
		{
			Debug.LogError("Delete Level shouldn't be called if level's status is submitted");
		}
	}
	
	private void DoDeleteLevel()
	{
		// Keeps the same index unless the last level is deleted, then steps back one. With 3
		// levels, deleting index 2 selects index 1, and deleting index 0 selects the level that
		// shifts into 0. Deleting the only level gives -1, but then the list is empty and the else
		// branch clears the selection.
		int newIdx = SelectedLevelIdx < myBuckets[0].levelObjects.Count-1 ? SelectedLevelIdx : SelectedLevelIdx-1;
		
		bool delSuccess = false;
		// Status is read from PrimaryController's selected level, which ChangeLevel sets for user
		// levels.
		if(PrimaryController.Singleton.selectedLevel.Status == LevelObject.StatusType.SubmittedWithLocalChanges)
		{
			Debug.LogError("Whoa, that button should be unhittable since it should be hidden!");
		}
		else if (PrimaryController.Singleton.selectedLevel.Status == LevelObject.StatusType.Submitted)
		{
			Debug.LogError("Whoa, that button should be unhittable since it should be hidden!");
		}
		else
		{
			PrimaryController.Singleton.DeleteLocalLevel(SelectedLevelObject);
			delSuccess = true;
		}
		if(delSuccess)
		{
			if (myBuckets[0].levelObjects.Count > 0)
			{
				ChangeLevel(0, newIdx);
			}
			else
			{
				deleteLevelButton.active = false;
				deleteLevelText.gameObject.active = false;				
				SelectedLevelObject = null;
			}
		}
		
		StartCoroutine(ShowMyLevels(false));
	}
	
	/// <summary>
	/// Expects &lt;buckets&gt;&lt;bucket name unlock draw&gt;&lt;level
	/// name/&gt;...&lt;/bucket&gt;&lt;/buckets&gt;. Missing attributes leave the Bucket defaults,
	/// and draw is true only for the value 1. int.Parse throws on a non-numeric value, and each
	/// buckets element replaces gameBuckets with new Bucket objects.
	/// </summary>
	void LoadGameBuckets()
	{
		string path = Platforms.platform == Platform.DemoPack ? "BucketsDemo" : "Buckets";
		TextAsset asset = Resources.Load(path, typeof(TextAsset)) as TextAsset;
		MemoryStream stream = new MemoryStream(asset.bytes);
		XmlReader xmlReader = XmlReader.Create(stream);
		while (xmlReader.Read())
		{
			if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name.Equals("buckets"))
			{
				gameBuckets = new List<Bucket>(10);
				while (xmlReader.Read())
				{
					if (xmlReader.NodeType == XmlNodeType.EndElement && xmlReader.Name == "buckets")
					{
						break;
					}
					
					if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "bucket")
					{
						Bucket bucket = new Bucket();
						if (xmlReader.MoveToAttribute("name"))
						{
							bucket.name = xmlReader.Value;
						}
						if (xmlReader.MoveToAttribute("unlock"))
						{
							bucket.pointsToUnlock = int.Parse(xmlReader.Value);
						}
						if (xmlReader.MoveToAttribute("draw"))
						{
							bucket.drawInLevelList = (int.Parse(xmlReader.Value) == 1);
						}
						List<LevelObject> levels = new List<LevelObject>(5);
						while (xmlReader.Read())
						{
							if (xmlReader.NodeType == XmlNodeType.EndElement && xmlReader.Name == "bucket")
							{
								break;
							}
							
							if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "level")
							{
								if (xmlReader.MoveToAttribute("name"))
								{
									levels.Add(LevelLoader.LoadLevelFromResources(xmlReader.Value));
								}
							}
						}
						bucket.levelObjects = levels;
						gameBuckets.Add(bucket);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Scans the text line by line. On a DLCLevelPack start node, the DLCLevelPack constructor
	/// reads further lines from the same reader, so scanning resumes after whatever it has read.
	/// </summary>
	void LoadDLCLevels()
	{
		dlcLevelPackDictionary = new Dictionary<string, DLCLevelPack>(6);
		
		StringReader reader = new StringReader(dlcLevelPackTextAsset.text);
		string line = string.Empty;
		while ((line = reader.ReadLine()) != null)
		{
			if (line.Contains(VerySimpleXml.StartNode("DLCLevelPack")))
			{
				DLCLevelPack dlcLevelPack = new DLCLevelPack(reader);
				if (dlcLevelPackDictionary.ContainsKey(dlcLevelPack.name))
				{
					Debug.Log("DLC Level Pack Dictionary already contains " + dlcLevelPack.name);
				}
				else
				{
					dlcLevelPackDictionary.Add(dlcLevelPack.name, dlcLevelPack);
				}
			}
		}
		reader.Close();
	}
	
	/// <summary>
	/// Requires a bucket named exactly "DLC levels". It is hidden when no pack is owned. Otherwise
	/// its levels are replaced by every owned pack's levels, loaded from
	/// "DLC/&lt;pack&gt;/&lt;level&gt;" resource paths.
	/// </summary>
	public void CheckDLCOwnership()
	{
		Bucket dlcBucket = gameBuckets.Find(x => x.name == "DLC levels");
		
		if (dlcBucket == null)
		{
			Debug.LogError("DLC Levels bucket could not be found!");
			return;
		}
		
		List<DLCLevelPack> dlcLevelPacks = new List<DLCLevelPack>(dlcLevelPackDictionary.Values);
		List<DLCLevelPack> ownedPacks = dlcLevelPacks.FindAll(x => IsDLCOwned(x.appID));
		
		if (ownedPacks == null || ownedPacks.Count == 0)
		{
			dlcBucket.drawInLevelList = false;
			return;
		}
		dlcBucket.drawInLevelList = true;
		
		List<LevelObject> levels = new List<LevelObject>(5);
		foreach (DLCLevelPack levelPack in ownedPacks)
		{
			foreach (string level in levelPack.levels)
			{
				levels.Add(LevelLoader.LoadLevelFromResources("DLC/" + levelPack.name + "/" + level));
			}
		}
		
		dlcBucket.levelObjects = levels;
	}
	
	/// <summary>
	/// Only the two listed IDs map to purchase flags in PlayerPrefs; any other ID counts as not
	/// owned.
	/// </summary>
	public bool IsDLCOwned(int dlcID)
	{
		if (dlcID == 200730)
		{
			return PlayerPrefs.GetInt("dlcLevPack1Purchased") == 1;
		}
		else if (dlcID == 200731)
		{
			return PlayerPrefs.GetInt("dlcLevPack2Purchased") == 1;
		}
		return false;
	}
	
	/// <summary>
	/// Unlocks every locked bucket, hidden ones included, whose threshold is at or below the saved
	/// points. It never locks one again, and returns true only if something changed on this call.
	/// </summary>
	public bool UnlockBuckets()
	{
		bool unlockedNewBucket = false;
		int playerPoints = PlayerPrefs.GetInt("playerPoints", 0);
		foreach (Bucket bucket in gameBuckets)
		{
			if (bucket.locked && bucket.pointsToUnlock <= playerPoints)
			{
				bucket.locked = false;
				unlockedNewBucket = true;
			}
		}
		return unlockedNewBucket;
	}
	
	/// <summary>
	/// First drawn bucket that is still locked, in list order, or null when every drawn bucket is
	/// unlocked.
	/// </summary>
	public Bucket GetNextLockedBucket()
	{
		foreach (Bucket bucket in gameBuckets)
		{
			if (!bucket.drawInLevelList)
			{
				continue;
			}
			else if (bucket.locked)
			{
				return bucket;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Last drawn, unlocked bucket before the first drawn locked one; null if the first drawn
	/// bucket is locked.
	/// </summary>
	public Bucket GetLastUnlockedBucket()
	{
		Bucket lastUnlockedBucket = null;
		foreach (Bucket bucket in gameBuckets)
		{
			if (!bucket.drawInLevelList)
			{
				continue;
			}
			else if (bucket.locked)
			{
				break;
			}
			else
			{
				lastUnlockedBucket = bucket;
			}
		}
		return lastUnlockedBucket;
	}
	
	/// <summary>
	/// Counts hidden buckets too, so the result is an index into gameBuckets. For [A unlocked, B
	/// hidden, C locked] it returns 1; it is -1 when the first bucket is drawn and locked.
	/// </summary>
	public int GetLastUnlockedBucketIndex()
	{
		int idx = -1;
		foreach (Bucket bucket in gameBuckets)
		{
			if (!bucket.drawInLevelList)
			{
				idx++;
				continue;
			}
			else if (bucket.locked)
			{
				break;
			}
			else
			{
				idx++;
			}
		}
		
		return idx;
	}
	
	/// <summary>
	/// Repeats the loading steps from Awake, which replace gameBuckets with new objects, so
	/// currentBuckets is pointed at the new list. The current level is then found again by name.
	/// </summary>
	public void ForceReloadBuckets()
	{
		LoadGameBuckets();
		LoadDLCLevels();
		CheckDLCOwnership();
		UnlockBuckets();
		currentBuckets = gameBuckets;
		LevelList.instance.SetBuckets(currentBuckets, false);
		LevelList.instance.ScrollToLevel(SelectedBucketIdx, SelectedLevelIdx, true, false);
		
		if (SelectedLevelObject != null)
		{
			FindAndChangeToLevel(SelectedLevelObject.Name);
		}
	}
	
	/// <summary>
	/// Detaching first matters because DontDestroyOnLoad keeps only root objects, and in the menu
	/// this object is a child of LevelSelectScreen. Search results, and user levels with no data
	/// yet, are fetched first; LevelLoadSuccess or LevelLoadError continues from there.
	/// </summary>
	public void LoadLevel(string sceneName)
	{
		t.parent = null;
		if (IsSearchBuckets)
		{
			PrimaryController.Singleton.LoadLevelData(SelectedLevelObject);
			GUIDialogs.Singleton.EnableProgressDialog("Loading...", false, null);
			// Saved levels are not search buckets, so they fall through to the direct load below.
			sceneToLoadUponLevelLoadSuccess = "GameLevel";
		}
		else if (IsMyBuckets && SelectedLevelObject.Data == string.Empty)
		{
			PrimaryController.Singleton.LoadLevelData(SelectedLevelObject);
			GUIDialogs.Singleton.EnableProgressDialog("Loading...", false, null);
			sceneToLoadUponLevelLoadSuccess = "LevelEditorScene";
		}
		else
		{
			if (IsGameBuckets)
			{
				PlayerPrefs.SetString("LastPlayedGameLevel", SelectedLevelObject.Name);
			}
			
			GameController.levelObj = SelectedLevelObject;
			// Holding left Shift and left Ctrl opens the chosen level in the editor instead of the
			// requested scene.
			if (Input.GetKey(KeyCode.LeftShift) && Input.GetKey(KeyCode.LeftControl))
			{
				ApplicationEx.LoadLevel("LevelEditorScene", 0.25f);
			}
			else
			{
				ApplicationEx.LoadLevel(sceneName, 2f);
			}
		}
	}
	
	/// <summary>
	/// Undoes the loading state: input back on, launched menu objects removed, time resumed,
	/// progress dialog closed, then the error is shown.
	/// </summary>
	public void LevelLoadError(string error)
	{
		GUIController.sharedInstance.GenericInputEnabled = true;
		if (Utilities.IsMainMenu && MenuCarLauncher.singleton != null)
		{
			MenuCarLauncher.singleton.RemoveObjects();
		}
		TimeScaler.Resume();
		FadePlane.Singleton.AlphaLerpTime = 0.2f;
		GUIDialogs.Singleton.ShowProgressDialog = false;
		GUIDialogs.Singleton.EnableModalDialog("Error", error);
	}
	
	/// <summary>
	/// Only game level loads set switchToSavedLevel, so the level is reselected in the saved list
	/// when the scene loads.
	/// </summary>
	public void LevelLoadSuccess(LevelObject levelObj)
	{
		GUIDialogs.Singleton.ShowProgressDialog = false;
		if (sceneToLoadUponLevelLoadSuccess == "GameLevel")
		{
			switchToSavedLevel = levelObj.Name;
		}
		GameController.levelObj = levelObj;
		ApplicationEx.LoadLevel(sceneToLoadUponLevelLoadSuccess, 0.25f);
	}
	
	/// <summary>
	/// Case-insensitive comparison across every game bucket, hidden ones included.
	/// </summary>
	public bool GameLevelsContainName(string levelName)
	{
		if (gameBuckets == null)
		{
			return false;
		}
		
		foreach (Bucket bucket in gameBuckets)
		{
			if (bucket.levelObjects == null)
			{
				continue;
			}
			foreach (LevelObject levelObj in bucket.levelObjects)
			{
				if (levelObj.Name.Equals(levelName, System.StringComparison.InvariantCultureIgnoreCase))
				{
					return true;
				}
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// currentBuckets is assigned first because the Is* checks and the remembered index properties
	/// depend on it. The stored selection for that list is then re-applied, and the tabs, buttons
	/// and panels are switched to match.
	/// </summary>
	void SetCurrentBuckets(List<Bucket> buckets)
	{
		currentBuckets = buckets;
		LevelList.instance.SetBuckets(currentBuckets, IsLevelPortal);
		ChangeLevel(SelectedBucketIdx, SelectedLevelIdx);
		
		if (SelectedLevelObject == null)
		{
			trophyCase.Hide();
			bestRunRegion.Hide();
			nextMedalRegion.Hide();
		}
		else if (IsMyBuckets)
		{
			trophyCase.Hide();
			bestRunRegion.Hide();
		}
		
		gameLevelsTab.BringToBack();
		myLevelsTab.BringToBack();
		communityLevelsTab.BringToBack();
		
		if (IsGameBuckets)
		{
			gameLevelsTab.BringToFront();
		}
		else if (IsMyBuckets)
		{
			myLevelsTab.BringToFront();
		}
		else if (IsLevelPortal)
		{
			communityLevelsTab.BringToFront();
		}
		
		// The progress bar is shown only on the game tab and only while there is both an unlocked
		// and a locked drawn bucket to measure between.
		bucketProgressBar.SetVisible(IsGameBuckets && GetLastUnlockedBucket() != null && GetNextLockedBucket() != null);
		
		createNewLevelButton.active = IsMyBuckets;
		createNewLevelText.gameObject.active = IsMyBuckets;
		
		portalButtonsParent.SetActiveRecursively(IsLevelPortal);
		
		Button playLevelButtonButton = playlevelButtonColliderGO.GetComponent<Button>();
		playLevelButtonButton.action = IsMyBuckets ? "edit" : "play";
		playLevelButtonButton.materials = IsMyBuckets ? editButtonMaterials :  playButtonMaterials;
		playLevelButton.renderer.sharedMaterial = IsMyBuckets ? editButtonMaterials[0] : playButtonMaterials[0];
			
		// Empty-state panels look only at bucket 0, so the user and saved lists must keep a
		// non-null level list there.
		emptyMyLevelsParent.SetActiveRecursively(IsMyBuckets && currentBuckets[0].levelObjects.Count == 0);
		emptySavedLevelsParent.SetActiveRecursively(IsSavedBuckets && currentBuckets[0].levelObjects.Count == 0);
		
		searchTabBackground.active = false;

		noResultsFoundTextRenderer.enabled = false;
	}
	
	/// <summary>
	/// A direction of 1 fades the list in from 0 and -1 fades it out from 1, over 0.15 s. Input is
	/// off during the fade, the alpha is snapped to its end value, and input is turned back on in
	/// both directions.
	/// </summary>
	IEnumerator FadeLevelList(int direction)
	{
		LevelList.instance.InputEnabled = false;
		GUIController.sharedInstance.LevelSelectInputEnabled = false;
		float startTime = Time.time;
		float duration = 0.15f;
		
		LevelList.instance.Alpha = (direction == 1) ? 0 : 1;
    	while (Time.time - startTime < duration)
        {
			LevelList.instance.Alpha += Time.deltaTime * direction * (1f/duration);
    		yield return null;
    	}
		LevelList.instance.Alpha = (direction == 1) ? 1 : 0;
		LevelList.instance.InputEnabled = true;
		GUIController.sharedInstance.LevelSelectInputEnabled = true;
	}
	
	/// <summary>
	/// Fade out, swap to the game list while invisible, then fade back in.
	/// </summary>
	public IEnumerator ShowGameLevels()
	{
		yield return StartCoroutine(FadeLevelList(-1));
		
		SetCurrentBuckets(gameBuckets);
		
		yield return StartCoroutine(FadeLevelList(1));
	}
	
	public IEnumerator ShowMyLevels(bool fade)
	{
		//I keep myBuckets sync'ed to the PrimaryController.Singleton.completeUserLevelList, 
		//but if myBuckets doesn't exist yet because we haven't popped over here yet,
		//then generate myBuckets.
		PopulateMyLevels();
		
		if (fade) yield return StartCoroutine(FadeLevelList(-1));
		SetCurrentBuckets(myBuckets);
		if (fade) yield return StartCoroutine(FadeLevelList(1));
		
		ResearchManager.Instance.OpenLevelEditorTab();
	}
	
	/// <summary>
	/// Built once. Its bucket holds PrimaryController's user level list by reference, so levels
	/// added or deleted there appear without rebuilding.
	/// </summary>
	public void PopulateMyLevels()
	{
		if (myBuckets == null)
		{
			myBuckets = new List<Bucket>(1);
			Bucket generatedBucket = new Bucket();
			generatedBucket.locked = false;
			generatedBucket.name = "My Levels";
			generatedBucket.levelObjects = PrimaryController.Singleton.completeUserLevelList;
			myBuckets.Add(generatedBucket);
		}
	}
	
	/// <summary>
	/// The first visit opens the saved list. Later visits return to the last portal list, reloading
	/// newest or top rated from the server; search results are shown as they were left. The portal
	/// tutorial is spawned whenever levelPortalTutorialShown is still false.
	/// </summary>
	public IEnumerator ShowLevelPortal()
	{
		yield return StartCoroutine(FadeLevelList(-1));
		
		if (PortalBuckets == null)
		{
			yield return StartCoroutine(ShowSavedLevels(false));
			currentBuckets = PortalBuckets;
		}
		else
		{
			currentBuckets = PortalBuckets;
			if (IsNewestLevels)
			{
				InitializeSearchBuckets(newestLevelsName);
				PrimaryController.Singleton.LoadNewestList();
				GUIDialogs.Singleton.EnableProgressDialog("Loading...", false, null);
				waitingOnSearch = true;
			}
			else if (IsTopRatedLevels)
			{
				InitializeSearchBuckets(topRatedLevelsName);
				PrimaryController.Singleton.LoadTopRatedList();
				GUIDialogs.Singleton.EnableProgressDialog("Loading...", false, null);
				waitingOnSearch = true;
			}
			
			SetCurrentBuckets(PortalBuckets);
		}
		
		yield return StartCoroutine(FadeLevelList(1));
		
		if (!levelPortalTutorialShown)
		{
			Vector3 pos = t.position - (t.forward * 3f);
			Instantiate(levelPortalTutorialPrefab, pos, t.localRotation);
			LevelSelectNewIcon icon = FindObjectOfType(typeof(LevelSelectNewIcon)) as LevelSelectNewIcon;
			if (icon != null)
			{
				Destroy(icon.gameObject);
			}
		}
		ResearchManager.Instance.OpenCommunityLevelsTab();
	}
	
	/// <summary>
	/// Ignored while another request is pending. It empties the search bucket, points LevelList at
	/// the empty list and starts the request; SearchComplete later fills the bucket and makes the
	/// selection.
	/// </summary>
	public IEnumerator ShowNewestLevels(bool fade)
	{
		if (waitingOnSearch)
		{
			yield break;
		}
		
		if (fade) yield return StartCoroutine(FadeLevelList(-1));
		
		portalTabSelectionIndicator.Target = newestLevelsButtonT;
		searchTabBackground.active = false;
		emptySavedLevelsParent.SetActiveRecursively(false);
		noResultsFoundTextRenderer.enabled = false;
		
		InitializeSearchBuckets(newestLevelsName);
		
		PortalBuckets = searchBuckets;
		currentBuckets = PortalBuckets;
		
		LevelList.instance.SetBuckets(currentBuckets, true);
		
		PrimaryController.Singleton.LoadNewestList();
		GUIDialogs.Singleton.EnableProgressDialog("Loading...", false, null);
		waitingOnSearch = true;
		
		if (fade) yield return StartCoroutine(FadeLevelList(1));
	}
	
	/// <summary>
	/// Same flow as ShowNewestLevels for the top rated list, also ignored while a request is
	/// pending.
	/// </summary>
	public IEnumerator ShowTopRatedLevels(bool fade)
	{
		if (waitingOnSearch)
		{
			yield break;
		}
		
		if (fade) yield return StartCoroutine(FadeLevelList(-1));
		
		portalTabSelectionIndicator.Target = topRatedLevelsButtonT;
		searchTabBackground.active = false;
		emptySavedLevelsParent.SetActiveRecursively(false);
		noResultsFoundTextRenderer.enabled = false;
		
		InitializeSearchBuckets(topRatedLevelsName);
		
		PortalBuckets = searchBuckets;
		currentBuckets = searchBuckets;
		
		LevelList.instance.SetBuckets(currentBuckets, true);
		
		PrimaryController.Singleton.LoadTopRatedList();
		GUIDialogs.Singleton.EnableProgressDialog("Loading...", false, null);
		waitingOnSearch = true;
		
		if (fade) yield return StartCoroutine(FadeLevelList(1));
	}
	
	/// <summary>
	/// Saved levels are local, so no request is made. The empty panel is first set from the list
	/// that was current before, then SetCurrentBuckets recomputes it for the saved list.
	/// </summary>
	public IEnumerator ShowSavedLevels(bool fade)
	{
		if (waitingOnSearch)
		{
			yield break;
		}
		
		if (fade) yield return StartCoroutine(FadeLevelList(-1));
		
		PopulateSavedLevels();
		
		portalTabSelectionIndicator.Target = savedLevelsButtonT;
		noResultsFoundTextRenderer.enabled = false;
		emptySavedLevelsParent.SetActiveRecursively(IsSavedBuckets && currentBuckets[0].levelObjects.Count == 0);
		
		PortalBuckets = savedBuckets;
		SetCurrentBuckets(PortalBuckets);
		
		if (fade) yield return StartCoroutine(FadeLevelList(1));
	}
	
	/// <summary>
	/// Built once; its bucket holds PrimaryController's previously played list by reference.
	/// </summary>
	public void PopulateSavedLevels()
	{
		if (savedBuckets == null)
		{
			savedBuckets = new List<Bucket>(1);
			Bucket generatedBucket = new Bucket();
			generatedBucket.locked = false;
			generatedBucket.name = savedLevelsName;
			generatedBucket.levelObjects = PrimaryController.Singleton.prevPlayedLevelList;
			savedBuckets.Add(generatedBucket);
		}
	}
	
	/// <summary>
	/// Empties the search bucket and opens the search dialog. The request itself starts only when
	/// DoSearch is called with the entered text.
	/// </summary>
	public IEnumerator ShowSearchLevels(bool fade)
	{
		if (waitingOnSearch)
		{
			yield break;
		}
		
		if (fade) yield return StartCoroutine(FadeLevelList(-1));
		
		portalTabSelectionIndicator.Target = searchLevelsButtonT;
		
		searchTabBackground.active = true;
		emptySavedLevelsParent.SetActiveRecursively(false);
		noResultsFoundTextRenderer.enabled = false;
		
		InitializeSearchBuckets(searchLevelsName);
		
		PortalBuckets = searchBuckets;
		currentBuckets = PortalBuckets;
		
		LevelList.instance.SetBuckets(currentBuckets, true);
		
		GUIDialogs.Singleton.ShowSearchDialog = true;
		
		if (fade) yield return StartCoroutine(FadeLevelList(1));
	}
	
	public void DoSearch(string searchString)
	{
		PrimaryController.Singleton.SearchForList(searchString);
		GUIDialogs.Singleton.EnableProgressDialog("Loading...", false, null);
		waitingOnSearch = true;
	}
	
	/// <summary>
	/// When appending, the last bucket, the "Load 10 more" placeholder, receives the new levels and
	/// is renamed to their range. For example, 10 new levels making 20 in total gives "10 - 20",
	/// and a new placeholder is added; zero new levels gives "End of list". A fresh result instead
	/// replaces bucket 0 with a copy of the full list.
	/// </summary>
	public void SearchComplete(bool newLevelsAppended, int numLevelsAppended)
	{
		if (newLevelsAppended)
		{
			Bucket loadMoreBucket = searchBuckets[searchBuckets.Count-1]; //last bucket is the "Load 10 more" button
			
			loadMoreBucket.levelObjects = PrimaryController.Singleton.currLevelList.GetRange(
				PrimaryController.Singleton.currLevelList.Count-numLevelsAppended, numLevelsAppended);
			
			if(numLevelsAppended > 0)
			{
				loadMoreBucket.name = ((PrimaryController.Singleton.currLevelList.Count-numLevelsAppended)).ToString()+" - "+PrimaryController.Singleton.currLevelList.Count.ToString();
				Bucket newBucket = new Bucket();
				newBucket.name = loadMoreBucketName;
				newBucket.locked = false;
				searchBuckets.Add(newBucket);
			}
			else
			{
				loadMoreBucket.name = "End of list";
			}
		}
		else
		{
			searchBuckets[0].levelObjects = PrimaryController.Singleton.currLevelList.GetRange(0, PrimaryController.Singleton.currLevelList.Count);
			if (searchBuckets.Count == 1)
			{
				// Only newest and top rated lists get a placeholder for loading more; search
				// results never do.
				if (IsNewestLevels || IsTopRatedLevels)
				{
					Bucket loadMoreBucket = new Bucket();
					loadMoreBucket.name = loadMoreBucketName;
					loadMoreBucket.locked = false;
					searchBuckets.Add(loadMoreBucket);
				}
			}
		}
		
		LevelList.instance.SetBuckets(searchBuckets, true);
		// The remembered indices may not fit the new results, so the first level is tried next. If
		// that fails as well, the regions are hidden and the no-results text is shown.
		bool changeSuccess = ChangeLevel(SelectedBucketIdx, SelectedLevelIdx);
		if (!changeSuccess)
		{
			changeSuccess = ChangeLevel(0, 0);
			if (!changeSuccess)
			{
				trophyCase.Hide();
				nextMedalRegion.Hide();
				bestRunRegion.Hide();
				noResultsFoundTextRenderer.enabled = true;
			}
		}
		if (newLevelsAppended)
		{
			LevelList.instance.ScrollToMoreLevels();
		}
		
		GUIDialogs.Singleton.ShowProgressDialog = false;
		waitingOnSearch = false;
	}
	
	public void SearchFailed()
	{
		noResultsFoundTextRenderer.enabled = true;
		GUIDialogs.Singleton.ShowProgressDialog = false;
		GUIDialogs.Singleton.EnableModalDialog("Error", "Unable to connect to the Level Portal. This feature requires a network connection.");
		waitingOnSearch = false;
	}
	
	/// <summary>
	/// Goes back to the last non-search portal tab. If none was recorded yet, nothing happens.
	/// </summary>
	public void SearchDialogCanceled()
	{
		if (lastPortalBuckets == newestLevelsName)
		{
			StartCoroutine(ShowNewestLevels(true));
		}
		else if (lastPortalBuckets == topRatedLevelsName)
		{
			StartCoroutine(ShowTopRatedLevels(true));
		}
		else if (lastPortalBuckets == savedLevelsName)
		{
			StartCoroutine(ShowSavedLevels(true));
		}
	}
	
	/// <summary>
	/// The single search bucket is reused: renaming it switches which portal property is true. Its
	/// level list is cleared and any page or placeholder buckets after it are removed.
	/// SearchComplete assigns GetRange copies, so clearing never empties PrimaryController's own
	/// list.
	/// </summary>
	void InitializeSearchBuckets(string bucketName)
	{
		Bucket searchBucket = null;
		if (searchBuckets == null)
		{
			searchBuckets = new List<Bucket>(1);
			searchBucket = new Bucket();
			searchBucket.locked = false;
			searchBuckets.Add(searchBucket);
		}
		
		searchBucket = searchBuckets[0];
		searchBucket.name = bucketName;
		if (searchBucket.levelObjects == null)
		{
			searchBucket.levelObjects = new List<LevelObject>();
		}
		else
		{
			searchBucket.levelObjects.Clear();
		}
		if (searchBuckets.Count > 1)
		{
			searchBuckets.RemoveRange(1, searchBuckets.Count-1);
		}
	}

	
	public void LevelListInput()
	{
		LevelList.instance.ActivateInput();
	}
	
	/// <summary>
	/// Each extra bucket stands for one page of 10. With only the first page and the placeholder,
	/// Count is 2 and totalCount is 10; after one append, Count is 3 and totalCount is 20.
	/// </summary>
	public void BucketClicked(string bucketName)
	{
		if (bucketName == loadMoreBucketName)
		{
			int totalCount = 10 * (searchBuckets.Count - 1);
			if (IsNewestLevels)
			{
				PrimaryController.Singleton.LoadNewestList(totalCount);
			}
			else if (IsTopRatedLevels)
			{
				PrimaryController.Singleton.LoadTopRatedList(totalCount);
			}
			else
			{
				Debug.LogError("We somehow clicked on a \"Load 10 more\" bucket in " + ((currentBuckets != null && currentBuckets.Count > 0) ? currentBuckets[0].name : " *no current buckets*"));
				return;
			}
			GUIDialogs.Singleton.EnableProgressDialog("Loading...", false, null);
			waitingOnSearch = true;
		}
	}
	
	/// <summary>
	/// Decrements the counter on every call. A missing key reads as 0 and so becomes -1, and the
	/// alert only appears on iOS when the counter reaches exactly 0.
	/// </summary>
	private void CheckIfShowRatingDialog()
	{
		PlayerPrefs.SetInt("numTimesUntilShowRating", PlayerPrefs.GetInt("numTimesUntilShowRating")-1);
		if(PlayerPrefs.GetInt("numTimesUntilShowRating") == 0 && Platforms.IsiOS)
		{
			iPhoneUtilities.Singleton.ShowAlertOfType(1);
		}
	}
	
	/// <summary>
	/// Adds 99 player points, reloads and unlocks the buckets against the new total, then
	/// reinitialises the progress bar.
	/// </summary>
	public void UnlockAllLevels()
	{
		GameController.AddToPlayerPoints(99);
		Singleton.ForceReloadBuckets();
		Singleton.UnlockBuckets();
		Singleton.bucketProgressBar.Initialize();
		Debug.Log("All levels unlocked!");
	}
}
