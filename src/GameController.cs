/*
 * Runs one play session of a scene, in either a game level or the level editor. Awake picks or
 * loads the static level, builds it, applies its theme, and sets music and gravity by level type.
 * It then computes the fall-death height and hooks the Steam overlay. Update handles
 * controller-grid enabling, pause toggling, dialog dismissal, restart and cursor hiding each
 * frame, while DoButtonAction routes menu button strings to game, level-select, DLC, leaderboard
 * and recording actions. EndGame saves the best score to PlayerPrefs and chains coroutines that
 * slow time, fade audio and slide in the level-select screen, or return to edit mode in the
 * editor.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Collections;
using System;

public class GameController : MenuController
{
    /// <summary>
    /// Static, so it survives scene loads; other code can set it before this scene starts, and
    /// Awake loads a default from Resources when it is still null.
    /// </summary>
    public static LevelObject levelObj;
    /// <summary>
    /// Built from levelObj by CreateLevelFromLevelObject and read by LowestGroundPieceBottomHeight,
    /// so it must be rebuilt whenever levelObj changes.
    /// </summary>
    public static Level level;

    public Rigidbody carRb;

    public AudioClip victorySound;

    public AudioSource carAudio;
    public AudioClip drumAnticipation;
    public AudioClip babyCatchSound;
    public AudioSource musicAudio;

    public AudioClip[] desertMusicClips;
    public AudioClip[] undergroundMusicClips;
    public AudioClip[] forestMusicClips;
    public AudioClip[] moonMusicClips;
    public LevelTimer levelTimer;

    public TruckCamera gameCamScript;


    /// <summary>
    /// Set by RecalculateDeathHeight to the lowest ground bottom minus deathHeightOffset; for
    /// example, a lowest bottom of -40 gives -50.
    /// </summary>
    [HideInInspector]
    public float deathHeight;
    float deathHeightOffset = 10f;

    GameGUIController gameGUICtrl;

    /// <summary>
    /// Changed only by PauseGame and ResumeGame; Update uses it to decide whether Escape pauses or
    /// resumes and whether PauseGrid is active.
    /// </summary>
    bool gamePaused = false;
    /// <summary>
    /// This flag and pauseAllowed are always switched together by ToggleGameEventsAndPausing.
    /// </summary>
    [HideInInspector]
    public bool gameEventsEnabled = true;

    [HideInInspector]
    public bool pauseAllowed = true;
    /// <summary>
    /// Cleared when the end-of-level sequence starts, so pressing R can no longer reload the scene
    /// mid-animation.
    /// </summary>
    bool restartAllowed = true;

    public Animation bottomHUDAnimation;
    public Animation topHUDAnimation;

    public AudioClip menuMusicClip;
    public AudioClip clickClip;

    public DirtDecoSpawner uDecoSpawner;
    public LevelThemeManager levelThemeManager;


    /// <summary>
    /// Best score saved before this run, read in Awake; after the run it is compared with the newly
    /// saved score so only newly earned medals are hidden and then animated.
    /// </summary>
    private LevelScore startingLevelScore;
    public static GameController singleton;

    /// <summary>
    /// Mouse position and still time from the previous frame drive the Steam cursor auto-hide in
    /// Update.
    /// </summary>
    private Vector2 lastMousePosition;
    private float timeStationary;

    /// <summary>
    /// These two are filled by SaveStats and read later by SlowTimeAndStopCamera when the score is
    /// reported, so SaveStats must run first.
    /// </summary>
    private string leaderboardName = string.Empty;
    private int bestTime;

    public ControllerGrid PauseGrid;
    public ControllerGrid FlipGameOverGrid;
    /// <summary>
    /// LevelSelectControllerGrid is overwritten in Start with the grid on LevelSelect, so any
    /// inspector value is replaced.
    /// </summary>
    public ControllerGrid MainMenuControllerGrid;
    public ControllerGrid LevelSelectControllerGrid;
    

    /// <summary>
    /// Raised at the very start of EndGame, before game events and pausing are switched off.
    /// </summary>
    public event GameEndHandler GameEndEvent;
    public delegate void GameEndHandler();

    /// <summary>
    /// Scans each ground tile's children whose tag contains "front" and returns the lowest bottom
    /// edge found. The result starts at 0, so it is never above 0: a level whose lowest front sits
    /// at y=5 still returns 0. A null level also returns 0.
    /// </summary>
    public float LowestGroundPieceBottomHeight
    {
        get
        {
            float result = 0;
            if (level != null)
            {
                foreach (GameObject g in level.groundTiles)
                {
                    List<GameObject> fronts = Utilities.GetChildrenWithTagContains(g.transform, "front");
                    foreach (GameObject front in fronts)
                    {
                        // In game levels the renderer bounds give the true bottom. Elsewhere the
                        // transform position minus 30 is used as the estimate.
                        float bottom = Utilities.IsGameLevel ?front.renderer.bounds.min.y:front.transform.position.y-30f;
                        if (bottom < result)
                        {
                            result = bottom;
                        }
                    }
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Sets the singleton, resolves which level to play, builds and themes it, and starts music,
    /// recording and Steam overlay listening. The level must be built before the theme and death
    /// height, since both read it.
    /// </summary>
    void Awake()
    {
        // A duplicate only logs a warning; the newest instance still replaces the singleton.
        if (singleton != null)
        {
            Debug.LogWarning("There are more than one GameController instances in the scene. Fix this by removing all but one.");
        }
        singleton = this;

        gameGUICtrl = guiCtrl as GameGUIController;

        // Time.timeScale persists across scene loads, and the end sequence can leave it at 0, so
        // time is restored before anything runs.
        TimeScaler.Resume();

        GUIController.sharedInstance.GenericInputEnabled = true;

        if (levelObj == null)
        {
            // With no level chosen, game levels fall back to a fixed level. The editor uses a moon
            // source in the Unity editor and a desert source in player builds.
            if (Utilities.IsGameLevel)
            {
                Debug.LogWarning("Loading default TAKE IT EASY scene!");
                levelObj = LevelLoader.LoadLevelFromResources("Take It Easy");

            }
            else
            {
                Debug.LogWarning("Loading default LevelEditor scene!");
                if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor)
                {
                    levelObj = LevelLoader.LoadLevelFromResources("MoonSource");
                }
                else
                {
                    levelObj = LevelLoader.LoadLevelFromResources("DesertSource");
                }
                // Records the fallback as the selected level, so other scripts see the same level
                // that is being built.
                PrimaryController.Singleton.selectedLevel = levelObj;
                
            }
        }
        else
        {
            if (Utilities.IsGameLevel)
            {
                // Play tracking happens only when a level was handed in from outside, not for a
                // fallback level.
                ResearchManager.Instance.PlayLevel(levelObj.Name);
            }
        }
        CreateLevelFromLevelObject();

        //Set level theme
        levelThemeManager.ApplyLevelTheme();

        RecalculateDeathHeight();

        // Underground decoration is placed at load; HandleLevelEditorModeChanged clears and
        // replaces it when switching modes.
        SpawnUnderGroundDeco(true);
        // Each type picks a random clip from its array; Random.Range with ints excludes the max,
        // so three clips give an index of 0 to 2. Moon gets gravity of -2 and the other three
        // types -12. A type matching none of these leaves the clip and gravity as they were.
        if (levelObj.LevelType == LevelObject.LevelTypes.desert)
        {
            //Desert
            musicAudio.clip = desertMusicClips[UnityEngine.Random.Range(0, desertMusicClips.Length)];
            Physics.gravity = new Vector3(0f, -12f, 0f);
        }
        else if (levelObj.LevelType == LevelObject.LevelTypes.underground)
        {
            musicAudio.clip = undergroundMusicClips[UnityEngine.Random.Range(0, undergroundMusicClips.Length)];
            Physics.gravity = new Vector3(0f, -12f, 0f);
        }
        else if (levelObj.LevelType == LevelObject.LevelTypes.forest)
        {
            musicAudio.clip = forestMusicClips[UnityEngine.Random.Range(0, forestMusicClips.Length)];
            Physics.gravity = new Vector3(0f, -12f, 0f);
        }
        else if (levelObj.LevelType == LevelObject.LevelTypes.moon)
        {
            musicAudio.clip = moonMusicClips[UnityEngine.Random.Range(0, moonMusicClips.Length)];
            Physics.gravity = new Vector3(0f, -2f, 0f);
        }
        if (Options.MusicEnabled)
        {
            musicAudio.Play();
        }
        



        // Reads the saved best before the run starts; an empty string is passed when no save
        // exists.
        string levelScoreString = PlayerPrefs.GetString("_level" + levelObj.Name, string.Empty);
        startingLevelScore = new LevelScore(levelScoreString);

        if (Utilities.IsGameLevel)
        {
            // Game levels hide the cursor and start recording for the whole run. PauseGame, death
            // and the end sequence show the cursor again.
            Screen.showCursor = false;

            Debug.Log("Start of game. PrefKeys.everyplayActive is: " + PlayerPrefs.GetInt("everyplayActive"));
            EveryplayRecorder.Singleton.StartRecording();
        }

        if (Platforms.platform == Platform.Steam && Steamworks.SteamInterface != null)
        {
            // Paired with the removal in OnDestroy, so the handler does not outlive this object.
            Steamworks.SteamInterface.Friends.GameOverlayActivated += GameOverlay_v2;
        }
    }

    /// <summary>
    /// Runs after every Awake, so the singletons it reaches are set up by then. The mode-change
    /// handler is subscribed before the editor is initialized and switched into edit mode.
    /// </summary>
    void Start()
    {
        if (Utilities.IsLevelEditor)
        {
            LevelEditor.singleton.LevelEditorModeChanged += HandleLevelEditorModeChanged;
        }

        BoxColliderCreator.singleton.GenerateColliders();

        if (GameObject.Find("barr") != null)
        {
            // Changing the shared material makes every object using it fully transparent, not just
            // this one.
            GameObject.Find("barr").renderer.sharedMaterial.color = new Color(0f, 0f, 0f, 0f);
        }
        LevelSelectControllerGrid = LevelSelect.Singleton.GetComponent<ControllerGrid>();
        if (Utilities.IsLevelEditor)
        {
            LevelEditor.singleton.Initialize();
            LevelEditorCam.singleton.Initialize();
            LevelEditor.singleton.ChangeLevelEditorMode(true);
        }

    }
    /// <summary>
    /// Static, so it can be called without an instance; it replaces the current level each time it
    /// runs.
    /// </summary>
    public static Level CreateLevelFromLevelObject()
    {
        level = new Level(levelObj);
        return level;
    }
	
	
	
    /// <summary>
    /// Entering edit mode turns off game events and pausing, clears decoration, restores time,
    /// stops music, shows the cursor, and disables the game camera and this component, which stops
    /// Update. Leaving edit mode reverses each of these and recomputes the death height from the
    /// current ground.
    /// </summary>
    void HandleLevelEditorModeChanged(bool editModeEntered)
    {
        ToggleGameEventsAndPausing(!editModeEntered);
        SpawnUnderGroundDeco(!editModeEntered);
        guiCtrl.GenericInputEnabled = true;
        if (editModeEntered)
        {
            TimeScaler.Resume();
            musicAudio.Stop();
        }
        else
        {
            RecalculateDeathHeight();
            if (Options.MusicEnabled)
            {
                musicAudio.Play();
            }
        }
        Screen.showCursor = editModeEntered;
        gameCamScript.enabled = !editModeEntered;
        this.enabled = !editModeEntered;
    }

	
    /// <summary>
    /// Unsubscribes both events and clears the singleton, so a later scene's Awake does not warn
    /// about a duplicate.
    /// </summary>
    void OnDestroy()
    {
        if (Utilities.IsLevelEditor && LevelEditor.singleton != null)
        {
            LevelEditor.singleton.LevelEditorModeChanged -= HandleLevelEditorModeChanged;
        }

        if (Platforms.platform == Platform.Steam && Steamworks.SteamInterface != null)
        {
            Steamworks.SteamInterface.Friends.GameOverlayActivated -= GameOverlay_v2;
        }

        singleton = null;
    }

    /// <summary>
    /// Opening the overlay pauses only when the game is not already paused and pausing is allowed.
    /// </summary>
    void GameOverlay(bool overlayActive)
    {
        if (overlayActive && !gamePaused && pauseAllowed)
        {
            PauseGame();
        }
    }

    //version of game overlay that fits the latest steam APIs
    void GameOverlay_v2(ManagedSteam.CallbackStructures.GameOverlayActivated value)
    {
        if (value.Active && !gamePaused && pauseAllowed)
        {
            PauseGame();
        }
    }
    /// <summary>
    /// The Unity null check also covers a destroyed spawner. In that case only a log is written,
    /// and no items are placed or cleared.
    /// </summary>
    public void SpawnUnderGroundDeco(bool spawn)
    {
        if (!uDecoSpawner)
        {
            Debug.Log("uDecoSpawner is null");
            return;
        }
        if (spawn)
        {
            uDecoSpawner.PlaceItems();
        }
        else
        {
            uDecoSpawner.ClearItems();
        }
    }
    /// <summary>
    /// Call again whenever the ground tiles change, because deathHeight is not updated on its own.
    /// </summary>
    public void RecalculateDeathHeight()
    {
        deathHeight = LowestGroundPieceBottomHeight - deathHeightOffset;
    }

    void Update()
    {


        // These grid settings are reapplied every frame, not just once.
        LevelSelectControllerGrid.Game = this;
        LevelSelectControllerGrid.OffsetZ = true;

        if (guiCtrl.currentScreenName == "levelselect")
        {
            // Cancels the LevelSelect horizontal scale; for example, a scale of 2 gives 0.5.
            LevelSelectControllerGrid.scaleX = 1f / LevelSelect.Singleton.transform.localScale.x;
            if (!DLCMenu.singleton.menuOpen)
            {
                LevelSelectControllerGrid.disabled = false;
            }
            else
            {
                LevelSelectControllerGrid.disabled = true;
                // While the DLC menu is open, the level-select grid is off, and the joystick
                // select button buys the highlighted item only if it is not already purchased.
                if (Input.GetButtonUp("JoystickMenuSelect"))
                {
                    if (!DLCMenu.singleton.dlcItemList[DLCMenu.singleton.currentItemSelected].dlcPurchased)
                    {
                        DoButtonAction("dlcBuy");
                    }
                }
                
            }
            if (Input.GetButtonUp("JoystickMenuBack"))
            {
                DoButtonAction("backtomenu");
            }

            
        }
        else
        {
            LevelSelectControllerGrid.disabled = true;
        }

        PauseGrid.disabled = !gamePaused;

        // The flip/game-over grid is active only when pausing is not allowed, the game is not
        // paused, level select is inactive and the DLC menu is closed, which matches the death and
        // end screens.
        FlipGameOverGrid.disabled = pauseAllowed || gamePaused || !LevelSelectControllerGrid.disabled || DLCMenu.singleton.menuOpen;

        // Works while pausing is allowed, or while already paused so that a second press can
        // resume. In the editor it returns to edit mode instead of pausing.
        if((InputEx.GetKeyDown(KeyCode.Escape) || Input.GetButtonDown("JoystickStartButton")) && (pauseAllowed || gamePaused))
        {
            if (Utilities.IsLevelEditor)
            {
                LevelEditor.singleton.ChangeLevelEditorMode(true);
            }
            else
            {
                if (InputEx.Enabled)
                {
                    if (gamePaused)
                    {
                        ResumeGame();
                    }
                    else
                    {
                        PauseGame();
                    }
                }
            }
        }

        // The same Escape press also closes the first open dialog in this priority order. A
        // progress dialog cannot be dismissed. With no dialog open, the start screen quits the
        // application and level select goes back to the menu.
        if (InputEx.GetKeyDown(KeyCode.Escape))
        {
            if (GUIDialogs.Singleton.ShowProgressDialog)
            {
            }
            else if (GUIDialogs.Singleton.ShowModalDialog)
            {
                GUIDialogs.Singleton.ShowModalDialog = false;
            }
            else if (GUIDialogs.Singleton.ShowSearchDialog)
            {
                GUIDialogs.Singleton.ShowSearchDialog = false;
            }
            else if (GUIDialogs.Singleton.ShowLevelStyleDialog)
            {
                GUIDialogs.Singleton.ShowLevelStyleDialog = false;
            }
            else if (GUIDialogs.Singleton.ShowResetDialog)
            {
                GUIDialogs.Singleton.ShowResetDialog = false;
            }
            else if (GUIController.sharedInstance.currentScreenName == "start")
            {
                Application.Quit();
            }
            else if(GUIController.sharedInstance.currentScreenName == "levelselect")
            {
                GUIController.sharedInstance.SimulateButtonAction("backtomenu");
            }
        }	
		
		
        // Restart works only in game levels and is blocked once LevelSelectAnimation has cleared
        // restartAllowed.
        if (Input.GetKeyUp(KeyCode.R) && restartAllowed && Utilities.IsGameLevel)
        {
            RestartLevel();
        }

        // On Steam, a mouse move of more than 0.1 pixels shows the cursor. Otherwise still time
        // builds up, and after more than 1.5 seconds the cursor is hidden and the counter reset.
        if(Platforms.platform == Platform.Steam && gameEventsEnabled)
        {
            float mouseImpulse = Vector2.Distance(Input.mousePosition, lastMousePosition);
            if(mouseImpulse > 0.1f)
            {
                Screen.showCursor = true;
            }
            else
            {
                timeStationary += Time.deltaTime;
                if(timeStationary > 1.5f)
                {
                    Screen.showCursor = false;
                    timeStationary = 0;
                }
            }
        }
        // Updated every frame, even when the auto-hide branch is skipped, so the next distance is
        // always measured from the previous frame.
        lastMousePosition = Input.mousePosition;
    }

    /// <summary>
    /// Matches the action string against each case in order, and the first match wins. Unknown
    /// strings do nothing. Prefix cases like "medal:" and "rate" come after the exact matches.
    /// </summary>
    public override void DoButtonAction(string action)
    {
        if (action == "resume")
        {
            ResumeGame();
        }
        else if (action == "restart")
        {
            RestartLevel();
        }
        else if (action == "backtomenu")
        {
            // Back closes an open DLC menu first, and leaves for the main menu only when it is
            // closed.
            if (DLCMenu.singleton.menuOpen)
            {
                DLCMenu.singleton.StartCoroutine(DLCMenu.singleton.OpenDLCMenu(false));
            }
            else
            {
                BackToMenu();
            }
        }
        else if(action == "dlcBuy")
        {
            DLCMenu.singleton.BuyButton();
        }
        else if (action == "backtolevelselect")
        {
            BackToLevelSelect();
        }
        else if (action == "pause")
        {
            if (Utilities.IsLevelEditor)
            {
                LevelEditor.singleton.ChangeLevelEditorMode(true);
            }
            else
            {
                // A button pause obeys the same pauseAllowed and InputEx.Enabled gates as the
                // Escape key.
                if (pauseAllowed && InputEx.Enabled)
                {
                    PauseGame();
                }
            }
        }
        else if (action == "duplicate")
        {
            LevelEditor.singleton.DuplicateSelected();
        }
        else if (action == "levelSettings")
        {
            GUIDialogs.Singleton.ShowSubmitDialog = true;
        }
        else if (action == "play")
        {
            LevelSelect.Singleton.LoadLevel("GameLevel");
        }
        else if (action == "dlcMenu")
        {
            DLCMenu.singleton.StartCoroutine(DLCMenu.singleton.OpenDLCMenu(true));
        }
        else if (action == "dlcRestore")
        {
            DLCMenu.singleton.RestorePurchases();
        }
        else if (action == "dlcItemToggle")
        {
            DLCMenu.singleton.ItemToggle();
        }
        else if (action == "edit")
        {
            LevelSelect.Singleton.LoadLevel("LevelEditorScene");
        }
        else if (action.Contains("medal:"))
        {
            //medal:0
            int pos = action.IndexOf(':') + 1;
            // Takes the digits after the colon; for example, "medal:2" gives pos 6 and the value
            // 2. A non-numeric suffix makes int.Parse throw.
            int val = int.Parse(action.Substring(pos, action.Length - pos));
            // The click sound plays only when ShowMedalData reports that it showed something.
            if (LevelSelect.Singleton.ShowMedalData(val))
            {
                AudioManager.Singleton.Play(clickClip);
            }
        }
        else if (action.StartsWith("rate"))
        {
            // Drops the four-letter prefix, so "rate4" gives 4; as with medals, a non-numeric
            // suffix makes int.Parse throw.
            int rating = int.Parse(action.Substring(4, action.Length - 4));
            LevelSelect.Singleton.RateLevel(rating);
        }
        else if (action == "selectNothing")
        {
            LevelSelect.Singleton.ShowNextMedalData();
        }
        else if (action == "leaderboards")
        {
            if (Platforms.IsiOS)
            {
            }
            else if (Platforms.platform == Platform.Steam || Platforms.platform == Platform.BlackBerry)
            {
                // BlackBerry uses the same SteamLeaderboards display as Steam for leaderboards,
                // but a separate object for achievements.
                SteamLeaderboards.Singleton.ShowLeaderboard(LevelSelect.Singleton.SelectedLevelName);
            }
        }
        else if (action == "achievements")
        {
            if (Platforms.IsiOS)
            {
            }
            else if (Platforms.platform == Platform.Steam)
            {
                SteamLeaderboards.Singleton.ShowAchievements();
            }
            else if (Platforms.platform == Platform.BlackBerry)
            {
                BB10Leaderboards.Singleton.ShowAchievements();
            }
        }
        else if (action == "GameLevels")
        {
            // The bucket tabs start their coroutine only when that view is not already showing.
            // Newest, top rated and search instead pass the negated current flag, so they toggle.
            if (LevelSelect.Singleton.IsGameBuckets == false)
            {
                LevelSelect.Singleton.StartCoroutine(LevelSelect.Singleton.ShowGameLevels());
            }
        }
        else if (action == "MyLevels")
        {
            if (LevelSelect.Singleton.IsMyBuckets == false)
            {
                LevelSelect.Singleton.StartCoroutine(LevelSelect.Singleton.ShowMyLevels(true));
            }
        }
        else if (action == "LevelPortal")
        {
            if (LevelSelect.Singleton.IsLevelPortal == false)
            {
                LevelSelect.Singleton.StartCoroutine(LevelSelect.Singleton.ShowLevelPortal());
            }
        }
        else if (action == "NewestLevels")
        {
            LevelSelect.Singleton.StartCoroutine(LevelSelect.Singleton.ShowNewestLevels(!LevelSelect.Singleton.IsNewestLevels));
        }
        else if (action == "TopRatedLevels")
        {
            LevelSelect.Singleton.StartCoroutine(LevelSelect.Singleton.ShowTopRatedLevels(!LevelSelect.Singleton.IsTopRatedLevels));
        }
        else if (action == "SavedLevels")
        {
            if (LevelSelect.Singleton.IsSavedBuckets == false)
            {
                LevelSelect.Singleton.StartCoroutine(LevelSelect.Singleton.ShowSavedLevels(true));
            }
        }
        else if (action == "SearchLevels")
        {
            LevelSelect.Singleton.StartCoroutine(LevelSelect.Singleton.ShowSearchLevels(!LevelSelect.Singleton.IsSearchLevels));
        }
        else if (action == "NewLevel")
        {
            LevelSelect.Singleton.CreateNewLevel();
        }
        else if (action == "LevelListInput")
        {
            LevelSelect.Singleton.LevelListInput();
        }
        else if (action == "deleteLevel")
        {
            LevelSelect.Singleton.DeleteLevel();
        }

        else if (action == "next10")
        {
            // Paging and close actions run only on Steam and BlackBerry; on other platforms they
            // do nothing.
            if (Platforms.platform == Platform.Steam || Platforms.platform == Platform.BlackBerry)
            {
                SteamLeaderboards.Singleton.ShowNext10Scores();
            }
        }
        else if (action == "previous10")
        {
            if (Platforms.platform == Platform.Steam || Platforms.platform == Platform.BlackBerry)
            {
                SteamLeaderboards.Singleton.ShowPrevious10Scores();
            }
        }
        else if (action == "nextAchievements")
        {
            if (Platforms.platform == Platform.Steam || Platforms.platform == Platform.BlackBerry)
            {
                BB10Leaderboards.Singleton.ShowNextAchievements();
            }
        }
        else if (action == "prevAchievements")
        {
            if (Platforms.platform == Platform.Steam || Platforms.platform == Platform.BlackBerry)
            {
                BB10Leaderboards.Singleton.ShowPreviousAchievements ();
            }
        }
        else if (action == "closeLeaderboardDisplay")
        {
            if (Platforms.platform == Platform.Steam || Platforms.platform == Platform.BlackBerry)
            {
                SteamLeaderboards.Singleton.CloseLeaderboardDisplay();
            }
        }
        else if (action == "closeAchievementDisplay")
        {
            if (Platforms.platform == Platform.Steam || Platforms.platform == Platform.BlackBerry)
            {
                StartCoroutine(SteamLeaderboardDisplay.achievementInstance.Hide());
            }

        }
        else if (action == "reviewRecording")
        {
            //This option will still technically exist even if Everyplay is turned off.  This is because you used to be able to toggle the recording on/off within a level,
            //and a player may have one level open, but decide to turn recording off while at the target in that level.  In this situation, they would still have the option 
            //to review their recording.  If this happens, we can tell them that their last level would have been recorded, but Everyplay is off currently.
            if (PlayerPrefs.GetInt("everyplayActive") == 1)
            {
                ResearchManager.Instance.ReplayReviewed();
                EveryplayRecorder.Singleton.PlayLastRecording();
            }
            else
            {
                Debug.Log("Everyplay is not active! This button shouldnt be here and this message should never happen.");
            }
        }
        else if (action == "toggleEveryplay")
        {
            LevelSelect.Singleton.EveryplaySwitchHandler();
        }
        else if (action == "toggleEveryplayBubble")
        {
            // Only the first object named EveryplayBubble is destroyed.
            if (GameObject.Find("EveryplayBubble") != null)
            {
                GameObject target = GameObject.Find("EveryplayBubble");
                GameObject.Destroy(target);
            }
        }
        else if (action == "openEveryplayDash")
        {
            EveryplayRecorder.Singleton.OpenEveryplay();
        }
    }

    /// <summary>
    /// Packs the level name, current timer value and number of caught immigrants into a dictionary
    /// and attaches it to the recording. Call it before StopRecording, as ShowDeathMenu and EndGame
    /// do.
    /// </summary>
    private void GenerateEveryplayMetadataGame()
    {
        Dictionary<string, object> stats = new Dictionary<string, object>();

        Debug.Log("adding, as level_name, " + LevelSelect.Singleton.SelectedLevelName);
        stats.Add("level_name", LevelSelect.Singleton.SelectedLevelName);
        Debug.Log("adding, as time, " + levelTimer.CurrentTime);
        stats.Add("time", levelTimer.CurrentTime);
        Debug.Log("adding, as passengers_saved, " + ImmigrantManager.Singleton.CaughtImmigrantCount);
        stats.Add("passengers_saved", ImmigrantManager.Singleton.CaughtImmigrantCount);
        EveryplayRecorder.Singleton.AddMetadataDict(stats);
    }

    /// <summary>
    /// Time is restored before the menu hides and the flags are reset, and the cursor is hidden
    /// again for play.
    /// </summary>
    void ResumeGame()
    {
        EveryplayRecorder.Singleton.UnpauseRecording();
        TimeScaler.Resume();
        gameGUICtrl.ShowPauseMenu(false);
        FadePlane.Singleton.TargetAlpha = 0.0f;
        ToggleGameEventsAndPausing(true);
        Screen.showCursor = false;
        gamePaused = false;
    }

    /// <summary>
    /// The paused flag is set first and time is frozen last, after the menu, the 0.7 fade and the
    /// cursor are shown.
    /// </summary>
    void PauseGame()
    {
        EveryplayRecorder.Singleton.PauseRecording();
        gamePaused = true;
        ToggleGameEventsAndPausing(false);
        gameGUICtrl.ShowPauseMenu(true);
        FadePlane.Singleton.TargetAlpha = 0.7f;
        Screen.showCursor = true;
        TimeScaler.Pause();
    }

    /// <summary>
    /// Backgrounding the app pauses the game even when pauseAllowed is false, unlike the overlay
    /// and Escape paths.
    /// </summary>
    void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            if (!gamePaused)
            {
                PauseGame();
            }
        }
        
    }

    /// <summary>
    /// Time is restored so the reloaded scene does not start frozen. The current scene index is
    /// then reloaded with 2.0 as the second argument, where the menu loads pass 0.25.
    /// </summary>
    private void RestartLevel()
    {
        TimeScaler.Resume();
        int levelIndex = Application.loadedLevel;
        ApplicationEx.LoadLevel(levelIndex, 2.0f);
    }

    void BackToMenu()
    {
        EveryplayRecorder.Singleton.StopRecording();
        TimeScaler.Resume();
        ApplicationEx.LoadLevel("MainMenu", 0.25f);
    }
    
    void BackToLevelSelect()
    {
        EveryplayRecorder.Singleton.StopRecording();
        TimeScaler.Resume();
        //This sets a PlayerPrefs, and when freeMainMenu plays, if that prefs amount is 1, it sends the player to the level select part of main menu.
        PlayerPrefs.SetInt("jumpToLevelSelect", 1);
        ApplicationEx.LoadLevel("MainMenu", 0.25f);
    }

    /// <summary>
    /// In game levels, recording stops after its metadata is added, and the death menu shows over a
    /// 0.7 fade. Time drops to 0.1 so the scene keeps moving slowly behind the menu. In the editor,
    /// it simply returns to edit mode.
    /// </summary>
    public void ShowDeathMenu()
    {
        ToggleGameEventsAndPausing(false);
        if (Utilities.IsGameLevel)
        {
            GenerateEveryplayMetadataGame();
            EveryplayRecorder.Singleton.StopRecording();

            gameGUICtrl.ShowDeathMenu(true);
            FadePlane.Singleton.TargetAlpha = 0.7f;
            Time.timeScale = 0.1f;
            Screen.showCursor = true;
        }
        else if (Utilities.IsLevelEditor)
        {
            LevelEditor.singleton.ChangeLevelEditorMode(true);
        }
    }

    /// <summary>
    /// Game events and pausing are always set to the same value; nothing in this class sets them
    /// apart.
    /// </summary>
    public void ToggleGameEventsAndPausing(bool _enabled)
    {
        gameEventsEnabled = _enabled;
        pauseAllowed = _enabled;
    }

    /// <summary>
    /// Uses real time, so the fade keeps going while timeScale is 0. Volume drops by 0.1 per real
    /// second until below 0.01, which takes about ten seconds from full. The menu clip is then
    /// swapped in and starts after five seconds. It is raised at the same rate, and the volume is
    /// set to exactly 1 at the end.
    /// </summary>
    public IEnumerator FadeToMenuMusic()
    {
        float lastTime = Time.realtimeSinceStartup;
        while (true)
        {
            if (musicAudio.volume < 0.01f)
            {
                break;
            }

            // A per-frame real-time difference keeps the fade rate the same at any frame rate.
            musicAudio.volume -= (Time.realtimeSinceStartup - lastTime) * 0.1f;
            lastTime = Time.realtimeSinceStartup;
            yield return null;
        }
        musicAudio.volume = 0;
        musicAudio.clip = menuMusicClip;
        // WaitForSeconds uses scaled time, unlike the fades around it.
        yield return new WaitForSeconds(5f);
        musicAudio.Play();
        lastTime = Time.realtimeSinceStartup;
        while (true)
        {
            if (musicAudio.volume > 1f)
            {
                break;
            }

            musicAudio.volume += (Time.realtimeSinceStartup - lastTime) * 0.1f;
            lastTime = Time.realtimeSinceStartup;
            yield return null;
        }
        musicAudio.volume = 1f;
    }

    /// <summary>
    /// Raises GameEndEvent, stops input events, plays the victory sound and stops the timer. Game
    /// levels then save stats before starting the level-select sequence, because that sequence
    /// reports the score that SaveStats prepares. The editor only disables input and slows time.
    /// </summary>
    public void EndGame()
    {
        if(GameEndEvent != null)
        {
            GameEndEvent();
        }
        ToggleGameEventsAndPausing(false);
        AudioManager.Singleton.Play(victorySound);

        levelTimer.StopTimer(false);
        if (Utilities.IsGameLevel)
        {
            if (Options.MusicEnabled)
            {
                StartCoroutine(FadeToMenuMusic());
            }
            GenerateEveryplayMetadataGame();
            SaveStats();
            guiCtrl.LevelSelectInputEnabled = false;
            StartCoroutine(LevelSelectAnimation());
        }
        else
        {
            guiCtrl.GenericInputEnabled = false;
            StartCoroutine(SlowTime());
        }
    }
    
    /// <summary>
    /// Waits until SlowTime has frozen time, then detaches the camera and reports bestTime to
    /// leaderboardName, both set by SaveStats. Achievements are saved on Steam or BlackBerry, and
    /// after 0.2 real seconds time is restored.
    /// </summary>
    IEnumerator SlowTimeAndStopCamera()
    {
        yield return StartCoroutine(SlowTime());
        gameCamScript.target = null;
        if (Platforms.IsiOS)
        {
        }
        else if (Platforms.platform == Platform.Steam)
        {
            SteamLeaderboards.Singleton.ReportScore(bestTime, leaderboardName);
            SaveAchievements();
        }
        else if (Platforms.platform == Platform.BlackBerry)
        {
            BB10Leaderboards.Singleton.ReportScore(bestTime, leaderboardName);
            SaveAchievements();
        }

        yield return StartCoroutine(Utilities.WaitForRealtime(0.2f));
        TimeScaler.Resume();
    }
 
    /// <summary>
    /// Runs the end sequence on a fixed timeline: the HUD animates, and after 0.5 seconds recording
    /// stops and the top banner slides in. After 2.8 more, the centre area slides in. After 0.75
    /// more, the trophy case and bottom banner slide in. After 2.0 more, the car and immigrants are
    /// removed and level select takes over.
    /// </summary>
    IEnumerator LevelSelectAnimation()
    {
        restartAllowed = false;
        // These run alongside this coroutine and are not awaited, so time slowing and volume
        // lowering overlap with the UI timeline.
        StartCoroutine(SlowTimeAndStopCamera());
        StartCoroutine(LowerVolume());
        topHUDAnimation.Play();
        StartCoroutine(DelayedAnimateButtomHUD());

        yield return StartCoroutine(Utilities.WaitForFakeRealtime(0.5f));
        EveryplayRecorder.Singleton.StopRecording();
        LevelSelect.Singleton.SlideIn("TopBanner", 1.0f);

        yield return StartCoroutine(Utilities.WaitForFakeRealtime(2.8f));
        StartCoroutine(LevelSelect.Singleton.BlackBars());
        LevelSelect.Singleton.SlideIn("CenterArea", 1.0f);

        yield return StartCoroutine(Utilities.WaitForFakeRealtime(0.75f));
        // Reads back the score that SaveStats just wrote and compares it with the score from the
        // start of the run, so only medals earned in this run are hidden for the reveal animation.
        string pref = PlayerPrefs.GetString("_level" + LevelSelect.Singleton.SelectedLevelName, string.Empty);
        LevelScore levelScore = new LevelScore(pref);
        LevelSelect_TrophyCase.singleton.HideAchievedMedals(startingLevelScore, levelScore);
        LevelSelect.Singleton.SlideIn("TrophyCase", 1.0f);
        LevelSelect.Singleton.SlideIn("BottomBanner", 1.0f);
        StartCoroutine(LevelSelect.Singleton.MoveScroller());
        Screen.showCursor = true;

        yield return StartCoroutine(Utilities.WaitForFakeRealtime(2.0f));
        Destroy(carRb.gameObject);
        Destroy(ImmigrantManager.Singleton.gameObject);
        // With the main camera off, the HUD camera adds the fade-plane layer to its mask by OR,
        // keeping its other layers. Layer n adds bit 1<<n, so layer 8 adds 256.
        Camera.main.enabled = false;
        Camera hudCamera = GameObject.Find("/HUD/HUDCamera").GetComponent<Camera>();
        hudCamera.cullingMask |= (1 << Layers.fadePlaneLayer);


        GUIController.sharedInstance.currentScreenName = "levelselect";
        // Setting the screen name first makes Update treat input as level-select input while the
        // new best scores animate.
        yield return LevelSelect.Singleton.StartCoroutine(LevelSelect.Singleton.AnimateNewBestScores());
    }

    /// <summary>
    /// WaitForSeconds counts scaled time, so this delay stretches while SlowTime is lowering
    /// timeScale.
    /// </summary>
    IEnumerator DelayedAnimateButtomHUD()
    {
        yield return new WaitForSeconds(1.5f);
        bottomHUDAnimation.Play();
    }

    /// <summary>
    /// Builds a score from this run, copies it, and merges in any better values from the stored
    /// best, so the saved best never gets worse. Merits come from the difference between the old
    /// and new best and are given only for game-bucket levels.
    /// </summary>
    private void SaveStats()
    {

        LevelScore endGameScore = new LevelScore(levelObj, levelTimer.CurrentTimeInMilliseconds, ImmigrantManager.Singleton.CaughtImmigrantCount);
        LevelScore newBestScore = new LevelScore(endGameScore);

        string levelScoreString = PlayerPrefs.GetString("_level" + levelObj.Name, string.Empty);
        LevelScore oldBestScore = new LevelScore(levelScoreString);

        newBestScore.AmendWithBetterScores(oldBestScore);

        if (LevelSelect.Singleton.IsGameBuckets)
        {
            int meritReward = LevelScore.CalculateNewMerits(oldBestScore, newBestScore);
            AddToPlayerPoints(meritReward);
        }

        PlayerPrefs.SetString("_level" + levelObj.Name, newBestScore.ToPrefString());

        //Seems a little hacky to do here
        if (levelObj.Name == "Tutorial")
        {
            PlayerPrefs.SetInt("tutorialCompleted", 1);
            PlayerPrefs.SetInt("everyplayActive", 0);
        }


        levelObj.RefreshLastMedalAchieved();
        LevelSelect.Singleton.RefreshLastMedalAchieved();

        // Uses the merged best time, not this run's time, so the leaderboard gets the best time
        // stored so far.
        bestTime = newBestScore.bestTime;
        if (Platforms.IsiOS)
        {
            // iOS reports to the level's LeaderboardName, while Steam and BlackBerry use the level
            // name itself.
            leaderboardName = levelObj.LeaderboardName;
        }
        else if (Platforms.platform == Platform.Steam || Platforms.platform == Platform.BlackBerry)
        {
            leaderboardName = levelObj.Name;
        }
    }

    /// <summary>
    /// Pending achievement IDs are stored as one '%'-separated string; for example, "a%%b" splits
    /// to "a", "", "b", and the empty entries are removed. On Steam and BlackBerry, each remaining
    /// ID is stored and both pending keys are cleared.
    /// </summary>
    private void SaveAchievements()
    {
        // Splitting an empty or missing preference gives a single empty entry, which the loop
        // below removes, so the count then becomes 0.
        string[] achievementIDs = PlayerPrefs.GetString("gcAchievementDelayID").Split('%');
        
        //filter harmlesss, but results from splitting an empty string
        List<string> achievementIDList = new List<string>(achievementIDs);
        //iterating backwards to avoid skipping values during removal.
        for(int i = achievementIDList.Count - 1; i > -1; i--)
        {
            if(achievementIDList[i] == string.Empty)
            {
                achievementIDList.RemoveAt(i);
            }
        }
        achievementIDs = achievementIDList.ToArray();

        if (achievementIDs.Length > 0)
        {
            if (Platforms.IsiOS)
            {
            }
            else if(Platforms.platform == Platform.Steam || Platforms.platform == Platform.BlackBerry)
            {
                int count = achievementIDs.Length;
                for (int i = 0; i < count; i++)
                {
                    SteamworksManager.StoreAchievement(achievementIDs[i]);
                }
                PlayerPrefs.SetString("gcAchievementDelayID", string.Empty);
                PlayerPrefs.SetString("gcAchievementDelayVal", string.Empty);
            }
        }
    }

    /// <summary>
    /// Clears the pending achievement keys only when the report succeeded, so failed IDs stay
    /// stored.
    /// </summary>
    private void HandleAchievementsReported(bool successful)
    {
        Debug.Log("HandleAchievementsReported - successful: " + successful);
        if (successful)
        {
            PlayerPrefs.SetString("gcAchievementDelayID", string.Empty);
            PlayerPrefs.SetString("gcAchievementDelayVal", string.Empty);
        }
    }

    /// <summary>
    /// Lowers car and music volume together by 1 per real second until the car volume reaches 0,
    /// about one second from full. The loop checks only the car source.
    /// </summary>
    IEnumerator LowerVolume()
    {
        float lastTime = Time.realtimeSinceStartup;
        while (carAudio.volume > 0f)
        {
            float delta = Time.realtimeSinceStartup - lastTime;
            lastTime = Time.realtimeSinceStartup;
            carAudio.volume -= delta;
            musicAudio.volume -= delta;
            yield return null;
        }
    }

    /// <summary>
    /// Raises src by speedMod per real second until it reaches 0.95; for example, from 0 with
    /// speedMod 0.5 it takes about 1.9 seconds. It never lowers the volume, and it does not set the
    /// final value exactly.
    /// </summary>
    public IEnumerator RaiseVolume(AudioSource src, float speedMod)
    {
        float lastTime = Time.realtimeSinceStartup;
        while (src.volume < 0.95f)
        {

            float delta = Time.realtimeSinceStartup - lastTime;
            lastTime = Time.realtimeSinceStartup;
            src.volume += delta * speedMod;
            yield return null;
        }
    }

    IEnumerator SlowTime()
    {
        while (Time.timeScale > 0.01f)
        {
            // default divided by (1/timeScale) equals default times timeScale; for example, 0.02
            // at a scale of 0.5 gives 0.01. This keeps the number of physics steps per real second
            // the same as time slows.
            Time.fixedDeltaTime = Mathf.Approximately(0f, Time.timeScale) ? 0f : TimeScaler.defaultFixedTimeScale / (1f / Time.timeScale);
            // Time.deltaTime is scaled, so each step shrinks as timeScale falls and the slowdown
            // eases out toward the 0.01 cutoff.
            Time.timeScale -= 2f * Time.deltaTime;

            
            yield return null;
        }
        // The editor restores time and waits one frame before returning to edit mode. Game levels
        // instead freeze time fully, and SlowTimeAndStopCamera restores it later.
        if(Utilities.IsLevelEditor)
        {
            TimeScaler.Resume();
            yield return null;
            LevelEditor.singleton.ChangeLevelEditorMode(true);
        }
        else
        {
            Time.timeScale = 0;
            Time.fixedDeltaTime = 0;
        }

    }

    /// <summary>
    /// Adds points to the stored total and checks the new total against 50, 100 and 206. Each
    /// threshold reached is earned again on every call; for example, 45 plus 10 gives 55 and earns
    /// only the first. Negative points lower the stored total.
    /// </summary>
    public static void AddToPlayerPoints(int points)
    {
        int preMeritCount = PlayerPrefs.GetInt("playerPoints", 0);
        PlayerPrefs.SetInt("playerPoints", preMeritCount + points);
        if (preMeritCount + points >= 50)
        {
            Achievement.singleton.EarnAchievement(AchievementTypes.medals50Achievement, 1);
        }
        if (preMeritCount + points >= 100)
        {
            Achievement.singleton.EarnAchievement(AchievementTypes.medals100Achievement, 1);
        }
        if (preMeritCount + points >= 206)
        {
            Achievement.singleton.EarnAchievement(AchievementTypes.medalsAllAchievement, 1);
        }
    }
}
