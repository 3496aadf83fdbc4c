/// <summary>
/// Shows a HUD marker for an immigrant that has gone above the top of the main camera's view. Each
/// frame Update creates the marker on first need and slides it along the HUD camera's top edge to
/// follow the immigrant's horizontal screen position. When the immigrant comes back into view or
/// dies, the marker is destroyed and tracking stops.
/// </summary>
public class BabyIndicator : UnityEngine.MonoBehaviour
{
	public UnityEngine.GameObject babyIndicator;

	private Immigrant immigrant;

	private UnityEngine.Camera hudCamera;

	private UnityEngine.Camera mainCam;

	private UnityEngine.GameObject bi;

	public UnityEngine.Material indicatorBaby;

	public UnityEngine.Material indicatorSnuggle;

	public UnityEngine.Material indicatorBrony;

	public bool trackBaby;

	private void Awake()
	{
		this.hudCamera = UnityEngine.GameObject.Find("/HUD/HUDCamera").GetComponent<UnityEngine.Camera>();
		this.mainCam = UnityEngine.Camera.main;
		this.immigrant = base.GetComponent<Immigrant>();
	}

	private void Start()
	{
		if (Utilities.IsLevelEditor)
		{
			LevelEditor.singleton.LevelEditorModeChanged += HandleLevelEditorModeChanged;
		}
	}

	/// <summary>
	/// Entering edit mode removes the marker and this component, leaving the immigrant itself
	/// alone.
	/// </summary>
	private void HandleLevelEditorModeChanged(bool editModeEntered)
	{
		if (editModeEntered)
		{
			if (this.bi != null)
			{
				UnityEngine.Object.Destroy(this.bi);
			}
			UnityEngine.Object.Destroy(this);
		}
	}

	private void OnDestroy()
	{
		if (Utilities.IsLevelEditor && LevelEditor.singleton != null)
		{
			LevelEditor.singleton.LevelEditorModeChanged -= HandleLevelEditorModeChanged;
		}
	}

	/// <summary>
	/// Material follows the same rule as the baby: the brony preference first, then the snuggle
	/// option, then the plain indicator.
	/// </summary>
	private void CreateBabyIndicator()
	{
		this.trackBaby = true;
		this.bi = UnityEngine.Object.Instantiate(this.babyIndicator) as UnityEngine.GameObject;
		if (UnityEngine.PlayerPrefs.GetInt("enabledDlcCharactersBrony") == 1)
		{
			this.bi.renderer.material = this.indicatorBrony;
		}
		else if (Options.SnuggleEnabled)
		{
			this.bi.renderer.material = this.indicatorSnuggle;
		}
		else
		{
			this.bi.renderer.material = this.indicatorBaby;
		}
	}

	private void Update()
	{
		// A viewport y above 1 means the object is above the top of the main camera's view.
		if (this.mainCam.WorldToViewportPoint(base.transform.position).y > 1f)
		{
			if (this.bi == null)
			{
				this.CreateBabyIndicator();
			}
			if (this.trackBaby && this.bi != null)
			{
				this.bi.renderer.enabled = true;
				float x = this.mainCam.WorldToViewportPoint(base.transform.position).x;
				// The HUD's horizontal axis is world z. Interpolating between the z values at the
				// HUD viewport's top-left and top-right corners by the main-camera viewport x puts
				// the marker over the immigrant; x = 0.25 places it a quarter of the way from the
				// left.
				float leftZ = this.hudCamera.ViewportToWorldPoint(new UnityEngine.Vector3(0f, 1f, 0f)).z;
				float rightZ = this.hudCamera.ViewportToWorldPoint(new UnityEngine.Vector3(1f, 1f, 0f)).z;
				UnityEngine.Vector3 position = this.bi.transform.position;
				position.z = UnityEngine.Mathf.Lerp(leftZ, rightZ, x);
				this.bi.transform.position = position;
			}
		}
		else if (this.bi != null)
		{
			// Back on screen, the marker is destroyed and cleared, so a later exit above the view
			// creates a new one.
			UnityEngine.Object.Destroy(this.bi);
			this.bi = null;
			this.trackBaby = false;
		}
		// A dead immigrant loses its marker wherever it is on screen.
		if (!this.immigrant.alive)
		{
			if (this.bi)
			{
				UnityEngine.Object.Destroy(this.bi);
			}
			this.trackBaby = false;
		}
	}
}
