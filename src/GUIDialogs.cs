/*
 * Draws every dialog of the game's menus with Unity's immediate-mode GUI from one persistent
 * singleton: search, level settings and submission, username choice, game reset, level style
 * choice, a spinning progress box, a message box with one or two buttons, and a box that shows a
 * URL. Each dialog has a show flag whose property setter calls CheckAnyDialogVisible, which
 * recomputes the shared AnyDialogVisible state, switches GUIController input and dims the screen
 * through FadePlane. OnGUI draws each visible dialog in a fixed order, so later ones lie on top,
 * and lower dialogs grey out their controls while a message or progress box is open. Callers open
 * dialogs through the Enable methods or the Show properties, and answers come back through
 * ModalResponse delegates or direct calls into PrimaryController, LevelSelect, LevelEditor and
 * MainMenu.
 */
using UnityEngine;
using System;
using System.Text.RegularExpressions;

public class GUIDialogs : MonoBehaviour
{	
	/// <summary>
	/// Title used for every validation message, for the URL dialog and for the browser hint.
	/// </summary>
	public const string defaultModalDialogLabel = "Attention!";	
	
	/// <summary>
	/// Identifiers passed to GUI.SetNextControlName before each text field, so Unity's GUI focus
	/// functions can refer to the fields by name.
	/// </summary>
	const string searchFieldControlName = "searchField";
	const string nameFieldControlName = "nameField";
	const string descriptionFieldControlName = "descriptionField";
	const string bronzeFieldControlName = "bronzeField";
	const string silverFieldControlName = "silverField";
	const string goldFieldControlName = "goldField";
	const string speedrunFieldControlName = "speedrunField";
	/// <summary>
	/// Appended to a medal name to build the error text, for example "Gold" plus this gives "Gold
	/// medal time should be a positive number."
	/// </summary>
	const string medalTimePositiveString = " medal time should be a positive number.";
	const string bronzeString = "Bronze";
	const string silverString = "Silver";
	const string goldString = "Gold";
	const string speedRunString = "Speed Run";
	
	/// <summary>
	/// Resources path of the prefab that Singleton instantiates when no instance exists in the
	/// scene.
	/// </summary>
	const string prefabPath = "GUIDialogs";
	
	public GUIStyle boxStyle;
	public Font retinaFontReplacement;
	
	// Stuff for modal dialog
	private string modalDialogText = string.Empty;
	private string modalDialogLabel = string.Empty;
	/// <summary>
	/// Height 170 leaves room for the buttons drawn at y 120 with height 30.
	/// </summary>
	private Vector2 modalDialogSize = new Vector2(270, 170);
	
	// Stuff for username dialog
	private string username = string.Empty;
	private string levelName = string.Empty;
	
	// Stuff for search dialog
	private string searchString = string.Empty;
	
	// Stuff for submit dialog
	private string levelDescription = string.Empty;
	/// <summary>
	/// Medal times are kept as text because they are edited in text fields; they only reach
	/// PrimaryController after IsMedalTimeStringValid accepts them.
	/// </summary>
	private string bronzeTime = "0";
	private string silverTime = "0";
	private string goldTime = "0";
	private string speedRunTime = "0";
	
	// Constant dialog sizes
	private Vector2 submitDialogSize = new Vector2(400, 200);
	private Vector2 searchDialogSize = new Vector2(300, 190);
	private Vector2 URLDialogSize = new Vector2(330, 250);
	private Vector2 levelStyleDialogSize = new Vector2(505, 220);
	private Vector2 usernameSelectionDialogSize = new Vector2(300, 120);
	private Vector2 resetDialogSize = new Vector2(250, 210);
	private Vector2 progressDialogSize = new Vector2(180, 110);
	
	// Style stuff
	private GUIStyle buttonStyle;
	private GUIStyle labelStyle;
	
	// Private members
	private bool modalChoice;
	
	// Dialog stuff
	public delegate void ModalResponse();
	/// <summary>
	/// Called when OK is pressed in the two-button mode; every EnableModalDialog call replaces it,
	/// and the short overload sets it to null.
	/// </summary>
	private ModalResponse modalSuccessMethod;
	/// <summary>
	/// Called when Cancel is pressed in the two-button mode, before the dialog closes.
	/// </summary>
	private ModalResponse modalDismissMethod;
	
	// Public properties to disable the controller when a dialog is enabled
	private bool anyDialogVisible;
	/// <summary>
	/// Cached value, recomputed only inside the Show setters; all code here changes the show flags
	/// through those setters, so it stays current.
	/// </summary>
	public bool AnyDialogVisible{ get { return anyDialogVisible; } }
	
	private bool showModalDialog;
	public bool ShowModalDialog
	{ 
		get { return showModalDialog; }
		set { showModalDialog = value; CheckAnyDialogVisible(); }
	}
	
	private bool showURLDialog;
	public bool ShowURLDialog
	{ 
		get { return showURLDialog; }
		set { showURLDialog = value; CheckAnyDialogVisible(); }
	}

	private bool showSubmitDialog;
	public bool ShowSubmitDialog
	{ 
		get { return showSubmitDialog; }
		set
		{ 
			// Opening the dialog copies the selected level's saved values into the edit buffers,
			// so each opening starts from stored data, for example a BronzeTime of 45 becomes the
			// text "45"; SmugglerTime fills the speed run field. Closing leaves the buffers as
			// they are.
			if (value == true)
			{
				levelName 				= PrimaryController.Singleton.selectedLevel.Name;
				levelDescription 	= PrimaryController.Singleton.selectedLevel.ShortDescription;
				bronzeTime 				= PrimaryController.Singleton.selectedLevel.BronzeTime.ToString();
				silverTime 				= PrimaryController.Singleton.selectedLevel.SilverTime.ToString();
				goldTime 				= PrimaryController.Singleton.selectedLevel.GoldTime.ToString();
				speedRunTime 			= PrimaryController.Singleton.selectedLevel.SmugglerTime.ToString();
			}

			showSubmitDialog = value;
			CheckAnyDialogVisible(); 
		}
	}

	private bool showSearchDialog;
	public bool ShowSearchDialog
	{ 
		get { return showSearchDialog; }
		set { showSearchDialog = value; CheckAnyDialogVisible(); }
	}

	private bool showProgressDialog;
	public bool ShowProgressDialog
	{ 
		get { return showProgressDialog; }
		// Resetting the timestamp on opening makes the first Update measure time from this moment,
		// so the spinner does not jump by the whole time the dialog was hidden.
		set { if (value) lastRealtimeSinceStartup = Time.realtimeSinceStartup; showProgressDialog = value; CheckAnyDialogVisible(); }
	}

	private string progressDialogLabel = string.Empty;
	private float lastRealtimeSinceStartup = 0f;
	/// <summary>
	/// When false, ProgressDialogGUI draws no Cancel button and ignores Escape.
	/// </summary>
	private bool showProgressCancelButton = false;

	private bool showLevelStyleDialog;
	public bool ShowLevelStyleDialog
	{ 
		get { return showLevelStyleDialog; }
		set { showLevelStyleDialog = value; CheckAnyDialogVisible(); }
	}
	
	private bool showUsernameSelectionDialog;
	public bool ShowUsernameSelectionDialog
	{ 
		get { return showUsernameSelectionDialog; }
		set { showUsernameSelectionDialog = value; CheckAnyDialogVisible(); }
	}
	
	private bool showResetDialog;
	public bool ShowResetDialog
	{
		get { return showResetDialog; }
		set { showResetDialog = value; CheckAnyDialogVisible(); }
	}
	
	public AudioClip clickSound;
	
	public Texture2D desertPreview;
	public Texture2D undergroundPreview;
	public Texture2D forestPreview;
	public Texture2D moonPreview;
	
	private string URLText = string.Empty;
	private string URLDialogMessage = string.Empty;
	
	// Singleton functions
	private static GUIDialogs singleton;
	public static GUIDialogs Singleton
	{
		get
		{
			// Lazy lookup: an instance already in the scene is used first; otherwise the prefab is
			// instantiated, and its Awake registers it as the singleton at once.
			if (singleton == null)
			{
				singleton = FindObjectOfType(typeof(GUIDialogs)) as GUIDialogs;
				
				if (singleton == null)
				{
					singleton = (Instantiate(Resources.Load(prefabPath, typeof(GameObject))) as GameObject).GetComponent<GUIDialogs>();
				}
			}
			
			return singleton;
		}
	}

	private float rotationSpeed = 90.0f;
	private float rotationValue = 0f;
	private ModalResponse progressDismissMethod;
	public Texture2D spinnerTexture;
	
	void Awake()
	{
		// The first instance is kept across scene loads; any later instance destroys its own
		// GameObject, so only one set of dialogs is ever drawn.
		if (singleton == null)
		{
			singleton = this;
			DontDestroyOnLoad(gameObject);
		}
		else if (singleton != this)
		{
			Destroy(gameObject);
			return;
		}		
	}
	
	// Initialization
	void Start()
	{
	}
	
	void Update()
	{
		if (this.ShowProgressDialog)
		{
			// realtimeSinceStartup is unaffected by Time.timeScale, so the spinner keeps turning
			// even when game time is paused; at 90 degrees per second, 0.5 s adds 45 degrees.
			float deltaTime = Time.realtimeSinceStartup - lastRealtimeSinceStartup;
			lastRealtimeSinceStartup = Time.realtimeSinceStartup;

			rotationValue += rotationSpeed * deltaTime;

			// Keeps the angle in range, for example 370 becomes 10.
			if (rotationValue > 360f)
			{
				rotationValue -= 360f;
			}
		}
	}
	
	// Main render call
	void OnGUI()
	{		
		// Dialogs drawn later appear on top, so the progress, message and URL boxes overlay any
		// dialog beneath them.
		if (ShowSearchDialog)
		{
			SearchDialogGUI();
		}
		
		if (ShowSubmitDialog)
		{
			SubmitDialogGUI();
		}
		
		if (ShowUsernameSelectionDialog)
		{
			UsernameSelectionDialogGUI();
		}

		if (ShowResetDialog)
		{
			ResetDialogGUI();
		}
		
		if (ShowLevelStyleDialog)
		{
			LevelStyleDialogGUI();
		}
		
		if (ShowProgressDialog)
		{
			ProgressDialogGUI();
		}

		if (ShowModalDialog)
		{
			ModalDialogGUI();
		}
		
		if (ShowURLDialog)
		{
			URLDialogGUI();
		}
	}
	
	private void CheckAnyDialogVisible()
	{
		// Combines all eight show flags, so the screen stays dimmed until the last dialog closes.
		anyDialogVisible = ShowModalDialog || ShowURLDialog || ShowSubmitDialog || ShowSearchDialog || ShowProgressDialog || ShowLevelStyleDialog || ShowUsernameSelectionDialog || ShowResetDialog;
		
		if (anyDialogVisible)
		{
			// While any dialog is open, GUIController input is switched off and the fade plane
			// dims to alpha 0.4; the cursor is shown here, and the else branch leaves it
			// unchanged.
			Screen.showCursor = true;
			GUIController.sharedInstance.GUIDialogsInputEnabled = false;
			FadePlane.Singleton.TargetAlpha = 0.4f;
		}
		else
		{
			GUIController.sharedInstance.GUIDialogsInputEnabled = true;
			FadePlane.Singleton.TargetAlpha = 0.0f;
		}
	}
	
	private void SubmitDialogGUI()
	{
		// The form is greyed out while a message, username or progress box is open; the saved
		// value is reapplied after each field so that every control uses the same state.
		GUI.enabled = !(ShowModalDialog || ShowUsernameSelectionDialog || ShowProgressDialog);
		bool originalEnabled = GUI.enabled;
		
		// Centers the dialog, for example a 1024 wide screen gives x = 512 − 200 = 312.
		Rect dialogRect = new Rect(ScreenEx.width / 2 - submitDialogSize.x / 2, ScreenEx.height / 2 - submitDialogSize.y / 2, submitDialogSize.x, submitDialogSize.y);
		GUI.BeginGroup(dialogRect);
		
		GUI.Box(new Rect(0, 0, submitDialogSize.x, submitDialogSize.y), string.Empty, boxStyle);
		
		string headerText = "Settings & Submission";
		// The header is centered by measuring its text with the label style; the rect width itself
		// stays fixed at 200.
		Vector2 headerTextSize = GUI.skin.label.CalcSize(new GUIContent(headerText));
		GUI.Label(new Rect(submitDialogSize.x / 2 - headerTextSize.x / 2, 10f, 200f, 20f), headerText);
		
		GUI.Label(new Rect(20f, 40f, 200f, 20f), "Level Name");
		
		// The name can only be edited while the level is unsubmitted; otherwise the stored name is
		// shown as a label, and levelName keeps the value copied when the dialog opened.
		if (PrimaryController.Singleton.selectedLevel.Status == LevelObject.StatusType.Unsubmitted)
		{
			GUI.SetNextControlName (nameFieldControlName);
			levelName = GUI.TextField(new Rect(135, 40, 246, 25), levelName);
			GUI.enabled = originalEnabled;
		}
		else
		{
			GUI.Label(new Rect(140, 40, 246, 20), PrimaryController.Singleton.selectedLevel.Name);
		}
		
		GUI.Label(new Rect(20f, 70f, 200f, 20f), "Level Description");
		GUI.SetNextControlName (descriptionFieldControlName);
		levelDescription = GUI.TextField(new Rect(135f, 70f, 246f, 25f), levelDescription);
		GUI.enabled = originalEnabled;
		
		GUI.Label(new Rect(20f, 100f, 200f, 20f), "Bronze Time");
		GUI.SetNextControlName (bronzeFieldControlName);
		bronzeTime = GUI.TextField(new Rect(135f, 100f, 40f, 25f), bronzeTime);
		GUI.enabled = originalEnabled;
		
		GUI.Label(new Rect(20f, 125f, 200f, 20f), "Silver Time");
		GUI.SetNextControlName (silverFieldControlName);
		silverTime = GUI.TextField(new Rect(135f, 125f, 40f, 25f), silverTime);
		GUI.enabled = originalEnabled;
		
		GUI.Label(new Rect(200f, 100f, 200f, 20f), "Gold Time");
		GUI.SetNextControlName (goldFieldControlName);
		goldTime = GUI.TextField(new Rect(315f, 100f, 40f, 25f), goldTime);
		GUI.enabled = originalEnabled;
		
		// Only the label text depends on Options.SnuggleEnabled; both variants edit speedRunTime.
		GUI.Label(new Rect(200f, 125f, 200f, 20f), Options.SnuggleEnabled ? "Speed Run Time" : "Smugglers Run");
		GUI.SetNextControlName (speedrunFieldControlName);
		speedRunTime = GUI.TextField(new Rect(315f, 125f, 40f, 25f), speedRunTime);
		GUI.enabled = originalEnabled;
		
		if (GUI.Button(new Rect(30f, 157f, 80f, 30f), "Cancel"))
		{
			CloseSubmitLevelDialog();
		}
		
		// Save closes the dialog only when validation passes; on failure a message box opens and,
		// from the next frame on, greys out this form.
		if (GUI.Button(new Rect(140f, 157f, 80f, 30f), "Save"))
		{
			if (TrySaveLevelSettings())
			{
				CloseSubmitLevelDialog();
			}
		}
		
		// Submit validates and saves first, then asks PrimaryController to submit the level; this
		// dialog is not closed here.
		if (GUI.Button(new Rect(250f, 157f, 120f, 30f), "Submit Level"))
		{
			AudioManager.Singleton.Play(clickSound);
			if (TrySaveLevelSettings())
			{
				PrimaryController.Singleton.SubmitLevel();
			}
		}
		
		GUI.enabled = originalEnabled;
		
		GUI.EndGroup();
	}
	
	private void SearchDialogGUI()
	{
		// Search controls are greyed out only while a message box is open.
		GUI.enabled = !ShowModalDialog;
		
		Rect dialogRect = new Rect(ScreenEx.width / 2 - searchDialogSize.x / 2, ScreenEx.height / 2 - searchDialogSize.y / 2, searchDialogSize.x, searchDialogSize.y);
		GUI.BeginGroup(dialogRect);
		
		GUI.Box(new Rect(0, 0, searchDialogSize.x, searchDialogSize.y), string.Empty, boxStyle);
		
		string headerText = "Search";
		Vector2 headerTextSize = GUI.skin.label.CalcSize(new GUIContent(headerText));
		GUI.Label(new Rect(searchDialogSize.x / 2 - headerTextSize.x / 2, 10, 200, 20), headerText);
		
		GUI.Label(new Rect(20f, 45f, 200f, 20f), "Level name or Author name");
		
		GUI.SetNextControlName (searchFieldControlName);
		searchString = GUI.TextField(new Rect(20f, 65f, 250f, 40f), searchString);

		if (GUI.Button(new Rect(20f, 135f, 100f, 40f), "Cancel"))
		{
			CancelSearch();
		}
		
		if (GUI.Button(new Rect(180f, 135f, 100f, 40f), "Search"))
		{
			DoSearch();
		}
		
		GUI.EndGroup();
		
		// Keys are read after the group ends, so Return, keypad Enter and Escape act wherever the
		// focus is.
		Event e = Event.current;
		
		if (e.type == EventType.KeyDown)
		{
			if (e.keyCode == KeyCode.Return || e.keyCode == KeyCode.KeypadEnter)
			{
				DoSearch();
			}
		}
		
		if ((e.type == EventType.KeyDown) && (EventEx.currentKeyCode == KeyCode.Escape))
		{
			CancelSearch();
		}
	}
	
	void CancelSearch()
	{
		ShowSearchDialog = false;
		LevelSelect.Singleton.SearchDialogCanceled();
		AudioManager.Singleton.Play(clickSound);
	}

	/// <summary>
	/// The search string goes to LevelSelect before CancelSearch closes the dialog, so LevelSelect
	/// gets DoSearch followed by SearchDialogCanceled, and a click sound plays.
	/// </summary>
	void DoSearch()
	{
		LevelSelect.Singleton.DoSearch(searchString);
		CancelSearch();
	}
	
	private void ModalDialogGUI()
	{
		// Forced on because dialogs drawn earlier in the same OnGUI pass may have left GUI.enabled
		// false.
		GUI.enabled = true;
		
		GUI.BeginGroup(new Rect((ScreenEx.width / 2) - (modalDialogSize.x / 2f), (ScreenEx.height / 2) - (modalDialogSize.y / 2f), modalDialogSize.x, modalDialogSize.y));
		GUI.Box(new Rect(0, 0, modalDialogSize.x, modalDialogSize.y), string.Empty, boxStyle);
		Vector2 modalDialogLabelSize = GUI.skin.label.CalcSize(new GUIContent(modalDialogLabel));
		GUI.Label(new Rect((modalDialogSize.x / 2f) - (modalDialogLabelSize.x / 2f),  10f, 100f, 20f), modalDialogLabel);
		
		GUI.Label(new Rect(40f, 45f, modalDialogSize.x - 80, 90f), modalDialogText);
		
		// With modalChoice set, Cancel and OK each run their delegate and then close; otherwise a
		// single OK only closes.
		if (modalChoice)
		{
			if (GUI.Button(new Rect(40f, 120f, 80f, 30f), "Cancel"))
			{
				// The delegate runs before DismissModal, so a delegate that opens another message
				// box will have it hidden by the following DismissModal.
				if (modalDismissMethod != null)
				{
					modalDismissMethod();
				}
				
				DismissModal();
			}
			
			if (GUI.Button(new Rect((150f), 120f, 80f, 30f), "OK"))
			{
				if (modalSuccessMethod != null)
				{
					modalSuccessMethod();
				}
				
				DismissModal();
			}
		}
		else
		{
			// Centers the single button, 270 / 2 − 40 = 95.
			if (GUI.Button(new Rect((modalDialogSize.x / 2) - (80f / 2), 120f, 80f, 30f), "OK"))
			{
				DismissModal();
			}
		}
		
		GUI.EndGroup();
	}
	
	private void ProgressDialogGUI()
	{
		GUI.enabled = true;
		
		GUI.BeginGroup(new Rect((ScreenEx.width / 2) - (progressDialogSize.x / 2f), (ScreenEx.height / 2) - (progressDialogSize.y / 2f), progressDialogSize.x, progressDialogSize.y));
		GUI.Box(new Rect(0, 0, progressDialogSize.x, progressDialogSize.y), string.Empty, boxStyle);
		Vector2 modalDialogLabelSize = GUI.skin.label.CalcSize(new GUIContent(progressDialogLabel));
		GUI.Label(new Rect(progressDialogSize.x / 2 - modalDialogLabelSize.x / 2, 10, 180, 25), progressDialogLabel);
		
		// The matrix is saved, rotated about the dialog center (90, 55 in group coordinates) to
		// draw the 32 by 32 spinner, then restored so the Cancel button is not rotated.
		Matrix4x4 tMatrix = GUI.matrix;
		GUIUtility.RotateAroundPivot(rotationValue, new Vector2(progressDialogSize.x / 2f, progressDialogSize.y / 2f));
		GUI.DrawTexture(new Rect(progressDialogSize.x / 2f - 16, progressDialogSize.y / 2f - 16, 32, 32), spinnerTexture, ScaleMode.ScaleToFit, true, 1f);
		GUI.matrix = tMatrix;
		
		if (showProgressCancelButton)
		{
			// Escape, read through InputEx, has the same effect as the button: the dismiss
			// delegate runs first, then the dialog closes.
			if (GUI.Button(new Rect(20, 70, 100, 25), "Cancel") || InputEx.GetKeyDown(KeyCode.Escape))
			{
				if (progressDismissMethod != null)
				{
					progressDismissMethod();
				}
				
				CancelProgressDialog();
			}
		}
		
		GUI.EndGroup();
	}
	
	private void URLDialogGUI()
	{
		GUI.enabled = true;
		
		GUI.BeginGroup(new Rect((ScreenEx.width / 2) - (URLDialogSize.x / 2f), (ScreenEx.height / 2) - (URLDialogSize.y / 2f), URLDialogSize.x, URLDialogSize.y));
		GUI.Box(new Rect(0, 0, URLDialogSize.x, URLDialogSize.y), string.Empty, boxStyle);
		// This dialog always uses the default title, whatever label a caller used elsewhere.
		string tempModalDialogLabel = defaultModalDialogLabel;
		Vector2 modalDialogLabelSize = GUI.skin.label.CalcSize(new GUIContent(tempModalDialogLabel));
		GUI.Label(new Rect((URLDialogSize.x / 2f) - (modalDialogLabelSize.x / 2f),  10f, 100f, 20f), tempModalDialogLabel);
		
		// The returned text is discarded, so URLText is redrawn unchanged every frame.
		GUI.TextArea(new Rect(40f, 130f, 250f, 50f), URLText);
		GUI.Label(new Rect(30f, 45f, URLDialogSize.x - 60, 120f), URLDialogMessage);
		
		if (GUI.Button(new Rect(120f, 200f, 80f, 30f), "OK"))
		{
			ShowURLDialog = false;
		}
		
		GUI.EndGroup();
	}
	
	private void ResetDialogGUI()
	{
		GUI.enabled = true;
		
		// Group and box are 20 shorter than resetDialogSize.y, that is 190 high, while the
		// vertical centering still uses the full 210.
		GUI.BeginGroup (new Rect(ScreenEx.width / 2 - resetDialogSize.x / 2, ScreenEx.height / 2 - resetDialogSize.y / 2, resetDialogSize.x, resetDialogSize.y - 20));
		GUI.Box(new Rect(0, 0, resetDialogSize.x, resetDialogSize.y - 20), string.Empty, boxStyle);
		GUI.Label(new Rect (59, 20, 190, 50), "Reset all game data?");

		if (GUI.Button (new Rect (25, 80, 200, 30), "Reset"))
		{
			// ResetGame runs before the dialog is hidden, and before the click sound.
			MainMenu.singleton.ResetGame();
			AudioManager.Singleton.Play(clickSound);
			ShowResetDialog = false;
		}
		
		if (GUI.Button (new Rect (25, 120, 200, 30), "Cancel"))
		{
			AudioManager.Singleton.Play(clickSound);
			ShowResetDialog = false;
		}
		
		GUI.EndGroup();		
	}
	
	private void LevelStyleDialogGUI()
	{
		Vector2 tempLevelStyleDialogSize = levelStyleDialogSize;
		float scaleFactor = 1.0f;
		Matrix4x4 tMatrix = GUI.matrix;
		
		// On WP8 the whole GUI is scaled by the ratio of screen diagonal to the 800 by 480
		// diagonal and shifted back; for 1280 by 768 the ratio is about 1492.7 / 933.0 ≈ 1.6,
		// giving offsets of −384 and −230.4.
		if (Platforms.IsWP8)
		{
			Vector2 screen = new Vector2(ScreenEx.width, ScreenEx.height);
			
			Vector3 scale = Vector3.one*(screen.magnitude/new Vector2(800,480).magnitude);
			GUI.matrix = Matrix4x4.TRS(-new Vector3(800*(scale.x-1)*0.8f, 480*(scale.y-1)*0.8f, 0), Quaternion.identity, scale);
			tempLevelStyleDialogSize *= scaleFactor;
		}
		
		// Set after the matrix change and before the group, so these buttons stay clickable
		// whatever earlier dialogs set.
		GUI.enabled = true;

		GUI.BeginGroup (new Rect(ScreenEx.width / 2 - tempLevelStyleDialogSize.x / 2, ScreenEx.height / 2 - tempLevelStyleDialogSize.y / 2, tempLevelStyleDialogSize.x, tempLevelStyleDialogSize.y));

		GUI.Box(new Rect(0, 0, tempLevelStyleDialogSize.x, tempLevelStyleDialogSize.y), string.Empty, boxStyle);
		
		string headerText = "Choose your level style";
		Vector2 headerTextSize = GUI.skin.label.CalcSize(new GUIContent(headerText));
		GUI.Label(new Rect(tempLevelStyleDialogSize.x / 2 - headerTextSize.x / 2, 10, tempLevelStyleDialogSize.x - 60, 90), headerText);
		
		bool isShowAllMapsEnabled = false;

		if (!isShowAllMapsEnabled)
		{
			GUI.Label(new Rect(70, 165, tempLevelStyleDialogSize.x - 60, 90), "Desert");
			GUI.Label(new Rect(215, 165, tempLevelStyleDialogSize.x - 60, 90), "Underground");
			GUI.Label(new Rect(390, 165, tempLevelStyleDialogSize.x - 60, 90), "Forest");
			
			// Each preview button creates a new level from its named source, plays the click and
			// closes the dialog.
			if (GUI.Button(new Rect(30f, 35, 128f, 128f), desertPreview))
			{
				LevelSelect.Singleton.CreateNewLevelFromSource("DesertSource");
				AudioManager.Singleton.Play(clickSound);
				ShowLevelStyleDialog = false;
			}
			
			if (GUI.Button(new Rect(188f, 35, 128f, 128f), undergroundPreview))
			{
				LevelSelect.Singleton.CreateNewLevelFromSource("UndergroundSource");
				AudioManager.Singleton.Play(clickSound);
				ShowLevelStyleDialog = false;
			}
			
			if (GUI.Button(new Rect(345f, 35, 128f, 128f), forestPreview))
			{
				LevelSelect.Singleton.CreateNewLevelFromSource("ForestSource");
				AudioManager.Singleton.Play(clickSound);
				ShowLevelStyleDialog = false;
			}		
			
			if (GUI.Button(new Rect(220f, 190f, 64f, 24f), "Cancel"))
			{
				AudioManager.Singleton.Play(clickSound);
				ShowLevelStyleDialog = false;
			}
		}
		
		GUI.EndGroup();
		// Restores the matrix saved on entry so later dialogs are drawn unscaled.
		GUI.matrix = tMatrix;
	}
	
	private void UsernameSelectionDialogGUI()
	{
		// Greyed out while a message or progress box is open, for example while TryChooseUsername
		// shows its progress.
		GUI.enabled = !(ShowModalDialog || ShowProgressDialog);
		
		Rect dialogRect = new Rect((ScreenEx.width / 2) - (usernameSelectionDialogSize.x / 2), (ScreenEx.height / 2) - (usernameSelectionDialogSize.y / 2), usernameSelectionDialogSize.x, usernameSelectionDialogSize.y);
		GUI.BeginGroup(dialogRect);
		
		GUI.Box(new Rect(0, 0, usernameSelectionDialogSize.x, usernameSelectionDialogSize.y), string.Empty, boxStyle);
		
		string headerText = "Choose your username";
		Vector2 headerTextSize = GUI.skin.label.CalcSize(new GUIContent(headerText));
		GUI.Label(new Rect(usernameSelectionDialogSize.x / 2 - headerTextSize.x / 2, 10f, 200f, 20f), headerText);
		username = GUI.TextField(new Rect(40, 40, usernameSelectionDialogSize.x * 0.75f, 20), username);
		// Sanitized on every frame, so a disallowed character disappears as soon as it is typed.
		username = SanitizeUsername(username);
		
		if (GUI.Button(new Rect(60, 80, 80, 30), "Cancel"))
		{
			ShowUsernameSelectionDialog = false;
			PrimaryController.Singleton.UsernameSelectionDialogCanceled();
			AudioManager.Singleton.Play(clickSound);
		}
		
		if (GUI.Button(new Rect(160, 80, 80, 30), "Save"))
		{
			if (!IsUsernameValid(username))
			{
				// The length check fails here and the text stays in the field, so the user can
				// correct it.
				GUIDialogs.Singleton.EnableModalDialog("Attention", "Please choose a username that has at least 3 characters and less than 14 characters.");
				AudioManager.Singleton.Play(clickSound);
			}
			else
			{
				PrimaryController.Singleton.TryChooseUsername(username);
				AudioManager.Singleton.Play(clickSound);
			}
		}
		
		GUI.EndGroup();
	}
	
	private bool IsUsernameValid(string username)
	{
		// Accepts lengths 3 to 14 inclusive: "abc" passes, a 15-character name fails.
		if (username.Length < 3 || username.Length > 14)
		{
			return false;
		}
		
		return true;
	}
	
	private string SanitizeUsername(string user)
	{
		string _illegalCharacters = "<>=%&^# ";
		// Builds a character class from the escaped list, so each listed character, including
		// space, is removed; "a b#c" becomes "abc".
		Regex r = new Regex(string.Format("[{0}]", Regex.Escape(_illegalCharacters)));
		return r.Replace(user, string.Empty);
	}
	
	/// <summary>
	/// Checks run in a fixed order and stop at the first failure, which opens a message box and
	/// returns false; only when all pass are the buffers written to PrimaryController and the level
	/// saved.
	/// </summary>
	private bool TrySaveLevelSettings()
	{
		LevelObject level = PrimaryController.Singleton.selectedLevel;

		Debug.Log ("YAHOO");
		if (level.UserID == "-1")
		{
			EnableModalDialog(defaultModalDialogLabel, "Level's ID is -1. This is a serious issue, please contact the developers.");
			return false;
		}
		else if (level.Status == LevelObject.StatusType.Unsubmitted)
		{
			// Name clashes are checked only for unsubmitted levels. The second check is skipped
			// when the name is unchanged, so a level is not reported as clashing with itself.
			if (LevelSelect.Singleton.GameLevelsContainName(levelName))
			{
				EnableModalDialog(defaultModalDialogLabel, "A game level by the name " + levelName + " already exists.");
				return false;
			}
			
			if ((level.Name != levelName) && PrimaryController.Singleton.UserLevelsContainName(levelName))
			{
				EnableModalDialog(defaultModalDialogLabel, "You already have a level by the name " + levelName);
				return false;
			}
		}
		
		if (levelName == string.Empty)
		{
			EnableModalDialog(defaultModalDialogLabel, "Level name can not be empty.");
			return false;
		}
		
		// Lower-cased before the test, so "Level(3)" is rejected as well.
		if (levelName.ToLower().StartsWith("level("))
		{
			EnableModalDialog(defaultModalDialogLabel, "Level name shouldn't start with \"level(\".");
			return false;
		}
		
		// At most 17 characters pass.
		if (levelName.Length >= 18)
		{
			EnableModalDialog(defaultModalDialogLabel, "Level name should be less than 18 characters.");
			return false;
		}
		
		if (levelDescription == string.Empty)
		{
			EnableModalDialog(defaultModalDialogLabel, "Please enter a valid level description.");
			return false;
		}

		if (level.Data == string.Empty)
		{
			EnableModalDialog(defaultModalDialogLabel, "Level data is empty. Please contact the developers!");
			return false;
		}
		
		// The level must carry exactly five medals before any medal time is checked.
		if (level.Medals.Count != 5)
		{
			EnableModalDialog(defaultModalDialogLabel, "The number of medals for this level is not five. Please contact the developers!");
			return false;
		}
		
		if (!IsMedalTimeStringValid(bronzeTime))
		{
			EnableModalDialog(defaultModalDialogLabel, bronzeString + medalTimePositiveString);
			return false;
		}
		
		if (!IsMedalTimeStringValid(silverTime))
		{
			EnableModalDialog(defaultModalDialogLabel, silverString + medalTimePositiveString);
			return false;
		}
		
		if (!IsMedalTimeStringValid(goldTime))
		{
			EnableModalDialog(defaultModalDialogLabel, goldString + medalTimePositiveString);
			return false;
		}
		
		if (!IsMedalTimeStringValid(speedRunTime))
		{
			EnableModalDialog(defaultModalDialogLabel, speedRunString + medalTimePositiveString);
			return false;
		}
		
		// Medal times are handed over as the validated strings, not as numbers.
		PrimaryController.Singleton.EditName = levelName;
		PrimaryController.Singleton.EditShortDescription = levelDescription;
		PrimaryController.Singleton.EditMedalBronzeTime = bronzeTime;
		PrimaryController.Singleton.EditMedalSilverTime = silverTime;
		PrimaryController.Singleton.EditMedalGoldTime = goldTime;
		PrimaryController.Singleton.EditMedalSmugglersRunTime = speedRunTime;

		// Runs only after every check above has passed.
		LevelEditor.singleton.SaveLevel();
		
		return true;
	}
	
	private bool IsMedalTimeStringValid(string medalString)
	{
		int result = 0;
		
		// Only whole numbers above zero pass: "30" passes; "0", "-5", "1.5" and "abc" fail.
		if (int.TryParse(medalString, out result))
		{
			return result > 0;
		}
		
		return false;
	}
	
	private void DismissModal()
	{
		ShowModalDialog = false;
		AudioManager.Singleton.Play(clickSound);
	}
	
	private void CloseSubmitLevelDialog()
	{
		ShowSubmitDialog = false;
		AudioManager.Singleton.Play(clickSound);
	}
	
	private void CancelProgressDialog()
	{
		ShowProgressDialog = false;
		AudioManager.Singleton.Play(clickSound);
	}
	
	public void EnableProgressDialog(string dialogLabel)
	{
		// No Cancel button and no delegate, so this progress box closes only when a caller sets
		// ShowProgressDialog to false.
		EnableProgressDialog(dialogLabel, false, null);
	}
	
	/// <summary>
	/// Label, delegate and button choice are stored before the flag is set, so the first OnGUI draw
	/// uses them.
	/// </summary>
	public void EnableProgressDialog(string dialogLabel, bool _showProgressCancelButton, ModalResponse dismissDelegate)
	{
		progressDialogLabel = dialogLabel;
		progressDismissMethod = dismissDelegate;
		showProgressCancelButton = _showProgressCancelButton;
		
		ShowProgressDialog = true;
	}
	
	public void EnableModalDialog(string dialogLabel, string dialogText)
	{
		EnableModalDialog(dialogLabel, dialogText, false, null, null);
	}
	
	/// <summary>
	/// Setting the flag runs CheckAnyDialogVisible but draws nothing, so the text and label
	/// assigned after it are in place before the next OnGUI.
	/// </summary>
	public void EnableModalDialog(string dialogLabel, string dialogText, bool choice, ModalResponse successDelegate, ModalResponse dismissDelegate)
	{
		modalChoice = choice;
		modalSuccessMethod = successDelegate;
		modalDismissMethod = dismissDelegate;
		
		ShowModalDialog = true;
		
		modalDialogText = dialogText;
		modalDialogLabel = dialogLabel;
	}
	
	/// <summary>
	/// The flag is set before the text, which is harmless because nothing is drawn until the next
	/// OnGUI.
	/// </summary>
	public void EnableURLDialog(string _URLText, string _URLDialogMessage)
	{
		ShowURLDialog = true;
		
		URLText = _URLText;
		URLDialogMessage = _URLDialogMessage;
	}
	
	public void EnableUsernameSelectionDialog()
	{
		ShowUsernameSelectionDialog = true;
	}
	
	// Takes care of displaying a warning for safari users
	void WarnAboutSafari(string inString)
	{
		// Shows a one-button message box with the default title.
		EnableModalDialog(GUIDialogs.defaultModalDialogLabel, "Mac users should play this game in Safari for best performance.");
	}
}
