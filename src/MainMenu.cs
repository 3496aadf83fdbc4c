/*
 * Runs the main menu scene. Awake restores music and option-toggle visuals and does per-platform
 * setup, and Start wires up the level-select grid and the snuggle-switch event. Update routes
 * controller, touch and Escape input based on the current screen, and DoButtonAction maps GUI
 * action strings to screen changes and to level-select, DLC-menu, leaderboard and URL calls. Music
 * fades, credits scrolling and the play/edit transitions run as coroutines, and scrollSpeed is
 * shared: Update writes it from input and ScrollCredits reads it. The static singleton is set in
 * Awake and cleared in OnDestroy, which also removes the event handler added in Start.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;


public class MainMenu : MenuController
{
	/// <summary>
	/// Credits scroll rate in world units per second. Update overwrites it every frame from input
	/// (1.2 idle, 6 with the mouse held, 9 with a touch beginning or moving).
	/// </summary>
	private float scrollSpeed = 1.2f;
	
	public GameObject levelSelectPrefab;
	
	public Renderer musicToggleRenderer;

	public Renderer gameCenterToggleRenderer;
	
	public GameObject gameCenterWord;
	
	public Material optionOn;
	
	public Material optionOff;

	public Material snugglePlushChar;
	
	public Material smuggleImmigrantChar;	

	public Material smuggleWord;

	public Material snuggleWord;

	public BackdropChooser backdropChooser;
	
	public MenuCarLauncher menuCarLauncher;
	
	/// <summary>
	/// Counts unlockBillTiller actions. The tenth press resets it to zero and unlocks every level,
	/// and the count is not saved between scenes.
	/// </summary>
	private int unlockBillTiller = 0;

	public static MainMenu singleton;

	/// <summary>
	/// Full music volume as set on the AudioSource before Awake may mute it. FadeMusic fades up to
	/// this level.
	/// </summary>
	private float musicVolume;

	public Transform scrollingCredits;

	public float topHeightScrollingCredits;

	public AudioClip clickClip;

	public VolumeSlider VolumeSliderWP8;

	private AudioSource music;

	public ControllerGrid MainMenuControllerGrid;

	public ControllerGrid LevelSelectControllerGrid;
	
	// Use this for initialization
	void Awake()
	{
		singleton = this;
		
		music = audio;
		// Read the volume before overwriting it, or a muted start would record zero and fades up
		// would stay silent.
		musicVolume = music.volume;
		
		music.volume = (Options.MusicEnabled == true ? musicVolume : 0);
		musicToggleRenderer.material = (Options.MusicEnabled == true ? optionOn : optionOff);
		
		audio.Play();
		
		// Only iOS shows the Game Center toggle state. Steam and BB10 remove the toggle and its
		// label, so SnuggleSwitchHandler must null-check them.
		if (Platforms.IsiOS) {
			gameCenterToggleRenderer.material = (Options.GameCenterEnabled == true ? optionOn : optionOff);
		} else if (Platforms.platform == Platform.Steam || Platforms.platform == Platform.BB10) {
			if (gameCenterToggleRenderer)
				Destroy(gameCenterToggleRenderer.gameObject);
			if (gameCenterWord)
				Destroy(gameCenterWord.gameObject);
		
			if (Platforms.platform == Platform.Steam || Platforms.platform == Platform.BB10) {
				// Re-stores achievements recorded in PlayerPrefs under each AchievementTypes name
				// with a value above zero. This lets Steam/BB10 catch up on achievements earned
				// before the store was reachable.
				string[] achievementTypes = System.Enum.GetNames(typeof(AchievementTypes));
				
				foreach (string achievement in achievementTypes) {
					if (PlayerPrefs.GetInt(achievement) > 0) {
						SteamworksManager.StoreAchievement(achievement);
					}
				}
			}
		}

		// Only a slow iOS device, or a device Everyplay reports as unsupported, turns the
		// everyplayActive pref off. Otherwise the pref is left as it was.
		if ((!Platforms.IsMobileSlow || !Platforms.IsiOS) && Everyplay.SharedInstance.IsSupported()) {
			Debug.Log ("setting everyplay active!");
		} else {
			Debug.Log ("setting everyplay inactive!");
			PlayerPrefs.SetInt("everyplayActive",0);
		}
	}
	
	void impactAvailable()
	{
		Debug.Log("<<< ImpactAvailable >>>");
	}

	IEnumerator Start()
	{
		// Taken in Start instead of Awake so that LevelSelect.Singleton has already been assigned;
		// Update dereferences this grid every frame.
		LevelSelectControllerGrid = LevelSelect.Singleton.GetComponent<ControllerGrid>();

		PersistentGameController.Singleton.SnuggleEvent += SnuggleSwitchHandler;

		if (Platforms.platform == Platform.Android) {
			// A one-time wipe on Android: the previousPrefsCleared flag defaults to 0, and writing
			// 1 after the clear stops it from running on later launches. Buckets are reloaded so
			// that level select reflects the cleared data.
			bool clearPreviousPrefs = PlayerPrefs.GetInt("previousPrefsCleared", 0) == 0;
			
			if (clearPreviousPrefs) {
				ClearAllPrefs.ClearPrefs();
				LevelSelect.Singleton.ForceReloadBuckets();
				PlayerPrefs.SetInt("previousPrefsCleared", 1);
			}
		}

		// A one-shot flag set elsewhere to return straight to level select. It is reset to 0 so
		// that the next menu load starts on the start screen.
		if (PlayerPrefs.GetInt("jumpToLevelSelect") == 1) {
			guiCtrl.GoToScreen("levelselect");
			PlayerPrefs.SetInt("jumpToLevelSelect", 0);
		}

		if (!Options.GameCenterAvailable && Platforms.IsiOS) {
			Destroy(gameCenterToggleRenderer.gameObject);
			Destroy(gameCenterWord);
		}

		// Sets the color on the shared material, so every renderer using that material turns
		// opaque black.
		if (GameObject.Find("barr") != null){
			GameObject.Find("barr").renderer.sharedMaterial.color = new Color(0f,0f,0f,1);
		}
		
		// Waits two frames before the coroutine ends.
		yield return null;
		yield return null;
	}
	
	IEnumerator CheckPromoType()
	{
		Debug.Log("Requesting PromoType...");
		
		WWW www = new WWW("http://lorvevellabs.com/files/serversidedata/PromoData.xml");
		
		yield return www;

		// Parses each promo element that has a platform attribute. Parse errors are logged so they
		// don't stop the coroutine.
		if (www.isDone && string.IsNullOrEmpty(www.error)) {
			try {
				TinyXmlReader xml = new TinyXmlReader(www.text);
				
				while (xml.Read())
				{
					if (xml.GetElementName() == "promo" && xml.HasAttribute("platform")) {
						string platform = xml.GetValueForAttribute("platform");
						string promotype = xml.GetValueForAttribute("promotype");
						string promovalue = xml.GetValueForAttribute("promovalue");
					}
				}
			} catch (Exception e) {
				Debug.LogError ("Promo ERROR: " + e.Message);
			}
		} else {
			Debug.Log ("CheckPromoType Error: " + www.error);
		}
		
	}

	/// <summary>
	/// Item index that FreeDCL_Success selects and buys in the DLC menu.
	/// </summary>
	int freeDCLIndex;
	bool freeDCLWaiting;
	DateTime freeDCLTime;

	/// <summary>
	/// Marks that the app may be leaving for the promo; OnApplicationPause checks the flag and
	/// timestamp on resume.
	/// </summary>
	void FreeDCL_Done() {
		freeDCLWaiting = true;
		freeDCLTime = DateTime.Now;
	}

	/// <summary>
	/// Clears the click callback first so the promo can't fire twice. FreePromoMode is on only
	/// around the dlcBuy action so that this one purchase is treated as the free promo.
	/// </summary>
	void FreeDCL_Success() {
		PlayHaven.PlayHavenManager.FreePromoClicked = null;

		Debug.Log ("YAHOOOO Free Promo Clicked!");
		guiCtrl.GoToScreen("levelselect");
		DoButtonAction ("dlcMenu");
		DLCMenu.singleton.currentItemSelected = freeDCLIndex;
		DLCMenu.singleton.MoveTowardItemInstant(freeDCLIndex);
		DLCMenu.singleton.FreePromoMode = true;
		try {
			DoButtonAction("dlcBuy");
		} catch {
			DLCMenu.singleton.FreePromoMode = false;
		}
		DLCMenu.singleton.FreePromoMode = false;
	}

	void OnApplicationPause(bool paused) {
		// Succeeds only on resume within 10 minutes of FreeDCL_Done. For example, resuming 9
		// minutes later opens the DLC item, while resuming after 11 minutes does nothing and
		// leaves freeDCLWaiting true.
		if (!paused && freeDCLWaiting && DateTime.Now <= freeDCLTime + TimeSpan.FromMinutes(10)) {
			freeDCLWaiting = false;
			FreeDCL_Success();
		}
	}
	
	void Update()
	{
		LevelSelectControllerGrid.OffsetZ = false;

		// At most one controller grid is active: the main grid on "start", the level-select grid
		// on "levelselect" while the DLC menu is closed, and neither on any other screen.
		if (guiCtrl.currentScreenName == "start") {
			MainMenuControllerGrid.disabled = false;
			LevelSelectControllerGrid.disabled = true;
		} else if (guiCtrl.currentScreenName == "levelselect") {
			MainMenuControllerGrid.disabled = true;

			// Cancels the LevelSelect scale for grid navigation; a localScale.x of 2 gives scaleX
			// 0.5.
			LevelSelectControllerGrid.scaleX = 1f / LevelSelect.Singleton.transform.localScale.x;
			if (!DLCMenu.singleton.menuOpen) {
				LevelSelectControllerGrid.disabled = false;
			} else {
				LevelSelectControllerGrid.disabled = true;
				// With the DLC menu open, the select button buys the highlighted item only if it
				// isn't already purchased.
				if (Input.GetButtonUp("JoystickMenuSelect")) {
					if (!DLCMenu.singleton.dlcItemList[DLCMenu.singleton.currentItemSelected].dlcPurchased) {
						DoButtonAction("dlcBuy");
					}
				}
			}
			if (Input.GetButtonUp("JoystickMenuBack")) {
				DoButtonAction("backtomenu");
			}
			
		} else if (guiCtrl.currentScreenName == "credits") {
			MainMenuControllerGrid.disabled = true;
			LevelSelectControllerGrid.disabled = true;
			
			if (Input.GetButtonUp("JoystickMenuBack")) {
				GUIController.sharedInstance.SimulateButtonAction("backtomenu");
			}
		} else {
			MainMenuControllerGrid.disabled = true;
			LevelSelectControllerGrid.disabled = true;
		}

		// When several touches are down, the last one in the array decides the speed.
		for (int i = 0; i < Input.touches.Length; i++) {
			Touch t1 = Input.GetTouch(i);

			if (t1.phase == TouchPhase.Began || t1.phase == TouchPhase.Moved) {
				scrollSpeed = 9f;
			} else {
				scrollSpeed = 1.2f;
			}
		}

		// The mouse is checked only when there are no touches, so a touch-driven speed isn't reset
		// by the mouse branch.
		if (Input.touches.Length == 0) {
			if (Input.GetMouseButton(0)) {
				scrollSpeed = 6f;
			} else {
				scrollSpeed = 1.2f;
			}
		}

		// Escape does nothing while a progress dialog shows. Otherwise it closes one dialog per
		// press in the order search, modal, level style, reset. With no dialog open, it closes an
		// open news banner or quits on "start" and goes back on "levelselect".
		if (InputEx.GetKeyDown(KeyCode.Escape)) {
			if (!GUIDialogs.Singleton.ShowProgressDialog ) {
				if (GUIDialogs.Singleton.ShowSearchDialog) {
					GUIDialogs.Singleton.ShowSearchDialog = false;
				} else if (GUIDialogs.Singleton.ShowModalDialog) {
					GUIDialogs.Singleton.ShowModalDialog = false;
				} else if (GUIDialogs.Singleton.ShowLevelStyleDialog) {
					GUIDialogs.Singleton.ShowLevelStyleDialog = false;
				} else if (GUIDialogs.Singleton.ShowResetDialog) {
					GUIDialogs.Singleton.ShowResetDialog = false;
				} else {
					if (GUIController.sharedInstance.currentScreenName == "start") {
						News news = FindObjectOfType(typeof(News)) as News;	//Check if news banner is open
						
						if (news != null && news.isOpen) {
							news.ToggleBanner();								//Close it (on Key Detection)
						} else {
							Debug.Log ("Qutting...");
							Application.Quit();
						}
					} else if (GUIController.sharedInstance.currentScreenName == "levelselect") {
						GUIController.sharedInstance.SimulateButtonAction("backtomenu");
					}
				}
			}
		}
	}
	
	public override void DoButtonAction(string action)
	{
		if(action == "credits") {
			guiCtrl.GoToScreen("credits");
			// Stops any running scroll by name before restarting, so two ScrollCredits coroutines
			// never move the credits at once.
			StopCoroutine("ScrollCredits");
			StartCredits();
		} else if (action == "story") {
			if (Options.SnuggleEnabled) {
				Utilities.OpenURLWithModalDialogOnStandalone("http://snuggletruck.example");
			} else {
				Utilities.OpenURLWithModalDialogOnStandalone("http://smuggletruck.example");
			}
		} else if (action == "unlockBillTiller") {
			unlockBillTiller++;
			// For example, the tenth action raises the count from 9 to 10, which passes the check.
			if (unlockBillTiller > 9) {
				unlockBillTiller = 0;
				LevelSelect.Singleton.UnlockAllLevels();
			}
		} else if (action == "lorvevellabs") {
			Utilities.OpenURLWithModalDialogOnStandalone("http://lorvevellabs.com");
		} else if (action == "lorvevellabsSupport") {
			Utilities.OpenURLWithModalDialogOnStandalone("http://getsatisfaction.com/lorvevel");    
		} else if (action == "legalimmigration") {
			guiCtrl.GoToScreen("legalimmigration");
		} else if(action == "startgame") {
			guiCtrl.GoToScreen("levelselect");
		} else if(action == "gotostart") {
			StopCoroutine("ScrollCredits");
			guiCtrl.GoToScreen("start");
		} else if(action == "backtomenu") {
			// With the DLC menu open, back only closes that menu and stays on level select.
			if (DLCMenu.singleton.menuOpen) {
				DLCMenu.singleton.StartCoroutine(DLCMenu.singleton.OpenDLCMenu(false));
				return;
			} else {
				StopCoroutine("ScrollCredits");
				guiCtrl.GoToScreen("start");
				backdropChooser.Refresh();
			}
		} else if(action == "dlcBuy") {
			DLCMenu.singleton.BuyButton();
		} else if(action == "dlcMenu") {
			DLCMenu.singleton.StartCoroutine(DLCMenu.singleton.OpenDLCMenu(true));
		} else if(action == "dlcRestore") {
			DLCMenu.singleton.RestorePurchases();
		} else if(action == "dlcItemToggle") {
			DLCMenu.singleton.ItemToggle();
		} else if(action == "gotoquit") {
			Application.Quit();
		} else if(action == "quit") {
			Application.Quit();
		} else if(action == "musicToggle") {
			ToggleMusic();
		} else if(action == "gameCenterToggle") {
			if (Platforms.IsiOS) {
				ToggleGameCenter();
			}
		} else if(action == "play") {
			StartCoroutine(PlayLevel());
		} else if(action == "edit") {
			StartCoroutine(EditLevel());
		} else if (action == "snuggletruck.com") {
			Utilities.OpenURLWithModalDialogOnStandalone("http://" + action);
		} else if (action == "lorvevellabs.com") {
			Utilities.OpenURLWithModalDialogOnStandalone("http://" + action);
		} 
		else if (action == "unlockbucket") {			
			// Grants 100 points and unlocks buckets only while the player has no points, so
			// repeated presses after the first grant do nothing.
			if (PlayerPrefs.GetInt("playerPoints", 0) == 0)
			{
				GameController.AddToPlayerPoints(100);
				LevelSelect.Singleton.UnlockBuckets();
				BucketProgressBar.Singleton.Initialize();
			}
		}
		else if (action == "resetgame") {
			// Call Reset
			
			if (Platforms.IsiOS) {
				iPhoneUtilities.Singleton.ShowAlertOfType(iPhoneUtilities.AlertType.ResetGame);
			} else {
				GUIDialogs.Singleton.ShowResetDialog = true;
			}
		} else if (action == "more_games") {
			AdManager.Instance.ShowMoreGames();
		}  else if (action.Contains("medal:")) {
			// Reads the number after the first colon; "medal:3" gives offset 6 and medal 3. A
			// non-numeric suffix throws from int.Parse.
			int firstNumOffset = action.IndexOf(':') + 1;
			int medalNum = int.Parse(action.Substring(firstNumOffset,action.Length - firstNumOffset));
			
			if (LevelSelect.Singleton.ShowMedalData(medalNum)) {
				AudioManager.Singleton.Play(clickClip);
			}
		} else if (action.StartsWith("rate")) {
			// Takes everything after the four-letter prefix; "rate4" gives rating 4.
			int rating = int.Parse(action.Substring(4,action.Length - 4));
			
			LevelSelect.Singleton.RateLevel(rating);
		} else if (action == "selectNothing") {
			LevelSelect.Singleton.ShowNextMedalData();
		} else if (action == "BMIcon") {
		} else if (action == "leaderboards") {
			if (Platforms.IsiOS) {
			} else if (Platforms.platform == Platform.Steam || Platforms.platform == Platform.BB10) {
				SteamLeaderboards.Singleton.ShowLeaderboard(LevelSelect.Singleton.SelectedLevelName);
			}
		} else if (action == "achievements") {
			if (Platforms.IsiOS) {
			} else if (Platforms.platform == Platform.Steam) {
				SteamLeaderboards.Singleton.ShowAchievements();
			} else if (Platforms.platform == Platform.BB10) {
				BB10Leaderboards.Singleton.ShowAchievements();
			}
		} else if (action == "GameLevels") {
			// Each bucket view starts only when it isn't already showing, which avoids reloading
			// the current list.
			if (!LevelSelect.Singleton.IsGameBuckets) {
				LevelSelect.Singleton.StartCoroutine(LevelSelect.Singleton.ShowGameLevels());
			}
		} else if (action == "MyLevels") {
			if (!LevelSelect.Singleton.IsMyBuckets) {
				LevelSelect.Singleton.StartCoroutine(LevelSelect.Singleton.ShowMyLevels(true));
			}
		} else if (action == "LevelPortal") {
			if (!LevelSelect.Singleton.IsLevelPortal) {
				LevelSelect.Singleton.StartCoroutine(LevelSelect.Singleton.ShowLevelPortal());
			}
		} else if (action == "NewestLevels") {
			// Newest, top-rated and search views pass the negation of their current state, so each
			// press switches that view.
			LevelSelect.Singleton.StartCoroutine(LevelSelect.Singleton.ShowNewestLevels(!LevelSelect.Singleton.IsNewestLevels));
		} else if (action == "TopRatedLevels") {
			LevelSelect.Singleton.StartCoroutine(LevelSelect.Singleton.ShowTopRatedLevels(!LevelSelect.Singleton.IsTopRatedLevels));
		} else if (action == "SavedLevels") {
			if (!LevelSelect.Singleton.IsSavedBuckets) {
				LevelSelect.Singleton.StartCoroutine(LevelSelect.Singleton.ShowSavedLevels(true));
			}
		} else if (action == "SearchLevels") {
			LevelSelect.Singleton.StartCoroutine(LevelSelect.Singleton.ShowSearchLevels(!LevelSelect.Singleton.IsSearchLevels));
		} else if (action == "NewLevel") {
			LevelSelect.Singleton.CreateNewLevel();
		} else if (action == "LevelListInput") {
			LevelSelect.Singleton.LevelListInput();
		} else if (action == "deleteLevel") {
			LevelSelect.Singleton.DeleteLevel();
		} else if (action == "newsTab") {
			News news = FindObjectOfType(typeof(News)) as News;
			
			if (news != null) {
				news.ToggleBanner();
			}
		} else if (action == "newsBanner") {
			News news = FindObjectOfType(typeof(News)) as News;
			
			if (news != null) {
				news.BannerClick();
			}
		} else if (action == "next10") {
			if (Platforms.platform == Platform.Steam || Platforms.platform == Platform.BB10) {
				SteamLeaderboards.Singleton.ShowNext10Scores();
			}
		} else if (action == "previous10") {
			if (Platforms.platform == Platform.Steam || Platforms.platform == Platform.BB10) {
				SteamLeaderboards.Singleton.ShowPrevious10Scores();
			}
		} else if (action == "nextAchievements") {
			if (Platforms.platform == Platform.Steam || Platforms.platform == Platform.BB10) {
				BB10Leaderboards.Singleton.ShowNextAchievements();
			}
		} else if (action == "prevAchievements") {
			if (Platforms.platform == Platform.Steam || Platforms.platform == Platform.BB10) {
				BB10Leaderboards.Singleton.ShowPreviousAchievements();
			}
		} else if (action == "closeLeaderboardDisplay") {
			if (Platforms.platform == Platform.Steam || Platforms.platform == Platform.BB10) {
				SteamLeaderboards.Singleton.CloseLeaderboardDisplay();
			}
		} else if (action == "closeAchievementDisplay") {
			if (Platforms.platform == Platform.Steam || Platforms.platform == Platform.BB10) {
				StartCoroutine(SteamLeaderboardDisplay.achievementInstance.Hide());
			}
		} else if (action == "toggleEveryplay") {
			LevelSelect.Singleton.EveryplaySwitchHandler();
		} else if (action == "toggleEveryplayBubble") {
			if (GameObject.Find("EveryplayBubble") != null) {
				GameObject bubble = GameObject.Find("EveryplayBubble");
				Destroy(bubble);
			}
		} else if (action == "openEveryplayDash") {
			EveryplayRecorder.Singleton.OpenEveryplay();
		}
	}
	
	/// <summary>
	/// Wipes all prefs, reloads buckets on the game-levels view with the Tutorial level selected,
	/// then rebuilds the progress bar from the cleared data.
	/// </summary>
	public void ResetGame()
	{
		ClearAllPrefs.ClearPrefs();
		
		LevelSelect.Singleton.levelPortalTutorialShown = false;
		LevelSelect.Singleton.ForceReloadBuckets();
		StartCoroutine(LevelSelect.Singleton.ShowGameLevels());
		
		LevelSelect.Singleton.FindAndChangeToLevel("Tutorial");
		
		
		BucketProgressBar.Singleton.Initialize();
	}
	
	void ToggleMusic()
	{
		if(Options.MusicEnabled == true) {
			Options.MusicEnabled = false;
			// The fade is started by name so StopCoroutine can cancel an opposite fade still
			// running; otherwise both would move the volume at once.
			StopCoroutine("FadeMusic");
			StartCoroutine("FadeMusic", false);
			musicToggleRenderer.material = (optionOff);
		} else {
			Options.MusicEnabled = true;
			StopCoroutine("FadeMusic");
			StartCoroutine("FadeMusic", true);
			musicToggleRenderer.material = (optionOn);
		}
	}
	
	void ToggleGameCenter()
	{
		// Does nothing when Game Center is unavailable, so the option and its material stay as
		// they were.
		if (Options.GameCenterAvailable) {
			if (Options.GameCenterEnabled == true) {
				Options.GameCenterEnabled = false;
				gameCenterToggleRenderer.material = (optionOff);
			} else {
				Options.GameCenterEnabled = true;
				gameCenterToggleRenderer.material = (optionOn);
			}
		}
	}

	/// <summary>
	/// Disables GUI input and starts the music fade and screen dim. It waits for the car throw
	/// animation to finish before loading GameLevel.
	/// </summary>
	public IEnumerator PlayLevel()
	{
		guiCtrl.GenericInputEnabled = false;
		StartCoroutine(FadeMusic(false));
		
		FadePlane.Singleton.TargetAlpha = 0.5f;
		FadePlane.Singleton.AlphaLerpTime = 0.02f;
		
		yield return StartCoroutine(menuCarLauncher.Throw());

		LevelSelect.Singleton.LoadLevel("GameLevel");
	}

	public IEnumerator EditLevel()
	{
		guiCtrl.GenericInputEnabled = false;
		StartCoroutine(FadeMusic(false));
		
		FadePlane.Singleton.TargetAlpha = 0.5f;
		FadePlane.Singleton.AlphaLerpTime = 0.02f;
		
		yield return StartCoroutine(menuCarLauncher.Throw());
		
		LevelSelect.Singleton.LoadLevel("LevelEditorScene");
	}
	
	/// <summary>
	/// Changes the volume by 1 per real second, using realtimeSinceStartup so that the timeScale
	/// has no effect. Fading up to a musicVolume of 0.8 from silence takes about 0.8 seconds.
	/// </summary>
	IEnumerator FadeMusic(bool up)
	{
		float lastTime = Time.realtimeSinceStartup;
		float endVolume = (up == true ? musicVolume : 0);
		
		while(true) {
			music.volume += (up == true ? 1 : -1) * (Time.realtimeSinceStartup - lastTime);
			lastTime = Time.realtimeSinceStartup;
			
			// Stops within 0.01 of the target, then snaps to the exact end volume. This ends the
			// loop even when the last step overshoots.
			if ((up == true && music.volume > musicVolume - 0.01f) || (up == false && music.volume < 0.01f)) {
				break;
			}
			
			yield return null;
		}
		
		music.volume = endVolume;
	}

	public void StartCredits()
	{
		StartCoroutine("ScrollCredits");
	}

	/// <summary>
	/// Resets the credits to y = -17 on each start. It then raises them every frame until they
	/// reach topHeightScrollingCredits and returns to the start screen; at 1.2 units per second, 12
	/// units take 10 seconds.
	/// </summary>
	IEnumerator ScrollCredits()
	{
		Vector3 newP = scrollingCredits.position;
		newP.y = -17f;
		scrollingCredits.position = newP;
		
		while(true) {
			if(scrollingCredits.position.y < topHeightScrollingCredits) {
				Vector3 newPos = scrollingCredits.position;
				newPos.y += scrollSpeed * Time.deltaTime;
				scrollingCredits.position = newPos;
			} else {
				guiCtrl.GoToScreen("start");
				yield break;
			}
			yield return 0;
		}
	}

	/// <summary>
	/// Outside iOS, the Game Center toggle and label are reused to show the snuggle or smuggle
	/// character and word. The null checks cover Steam/BB10, where Awake destroyed them.
	/// </summary>
	void SnuggleSwitchHandler()
	{
		if (Platforms.IsiOS) {
			return;
		}

		if (gameCenterToggleRenderer != null) {
			gameCenterToggleRenderer.material = (Options.SnuggleEnabled == true ? snugglePlushChar : smuggleImmigrantChar);
		}
		if (gameCenterWord != null) {
			gameCenterWord.renderer.material = (Options.SnuggleEnabled == true ? snuggleWord : smuggleWord);
		}
	}

	/// <summary>
	/// Clears the static reference and unsubscribes so the persistent controller doesn't call into
	/// a destroyed menu after a scene change.
	/// </summary>
	void OnDestroy() {
		singleton = null;
		if (PersistentGameController.singleton != null) {
			PersistentGameController.singleton.SnuggleEvent -= SnuggleSwitchHandler;
		}
	}
}
