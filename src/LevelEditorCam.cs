/*
 * Drives the main camera in the level editor, using X as the zoom distance and Y/Z as the pan
 * plane. Awake picks a pan sensitivity and start position by platform, and Start subscribes to the
 * editor's mode-change event, which enables the component and tweens the camera to that start
 * position. Initialize must run after level load to cache the camera; until then Update and OnGUI
 * return early. Two-finger pinch zooms in Update, a held mouse button or single touch pans, and
 * the scroll wheel zooms in OnGUI.
 */
using UnityEngine;

public class LevelEditorCam : MonoBehaviour {
	private Camera cam;
	private GameObject camGO;
	private Transform camT;

	public float smoothTime;

	public Vector3 offset;

	public Vector2 camZoomDistExtents;
	public float camZoomSpeed;

	public float camZoomSpeediOS;

	public bool invertPanDirection;

	public float gizmoScaleModifier;

	private float camPanSensitivity;

	private Vector3 startPos;
	private Vector3 startPosPC = new Vector3(265.5339F, 10.5F, 45.55174F);
	private Vector3 startPosiPhone = new Vector3(100F, 13.5F, 26.1F);
	private Vector3 startPosiPad = new Vector3(141.4F, 13.8F, 30.6F);

	private Vector2 lastMousePos;
	private Vector2 mouseDelta;

	private float lastFingersDistance;
	private float fingerDistDelta;

	private bool movementAllowed;
	private bool zoomEnabled;
	private bool zooming;

	public static LevelEditorCam singleton;


	void Awake() {
		singleton = this;
		if (Platforms.platform == Platform.iPhone4Inch) {
			camPanSensitivity = 0.25F;
		}
		else if (Platforms.platform == Platform.iPhone) {
			camPanSensitivity = 0.35F;
		}
		else {
			camPanSensitivity = 0.15F;
		}
		if (Platforms.platform == Platform.iPhone || Platforms.platform == Platform.iPhone4Inch || Platforms.platform == Platform.iPhone6) {
			startPos = startPosiPhone;
		}
		if (Platforms.platform == Platform.iPad) {
			startPos = startPosiPad;
		}
		// Runs after the iOS checks, so any non-iOS platform ends with the PC start position.
		if (!Platforms.IsiOS) {
			startPos = startPosPC;
		}
		if (Platforms.IsiOS) {
			camZoomDistExtents = new Vector2(35, 350);
		}
	}


	// Use this for initialization
	void Start() {
		lastMousePos = Input.mousePosition;

		LevelEditor.singleton.LevelEditorModeChanged += HandleLevelEditorModeChanged;
	}

	/// <summary>
	/// This is called when the level has loaded.
	/// </summary>
	public void Initialize() {
		cam = Camera.main;

		// Clears the fade plane's layer bit so this camera stops rendering that layer.
		cam.cullingMask &= ~(1 << Layers.fadePlaneLayer);

		camGO = cam.gameObject;
		camT = cam.transform;
	}

	void HandleLevelEditorModeChanged(bool editModeEntered) {
		enabled = editModeEntered;

		TogglePanZoom(editModeEntered, editModeEntered);

		if (editModeEntered) {
			iTween.MoveTo(camGO, startPos, 0.8F);
		}
	}

	void OnDestroy() {
		if (Utilities.IsLevelEditor && LevelEditor.singleton != null) {
			LevelEditor.singleton.LevelEditorModeChanged -= HandleLevelEditorModeChanged;
		}
	}

	// Update is called once per frame
	void Update() {
		if (cam == null) {
			return;
		}

		// Recomputed every frame, so panning stops while the editor is in another state or the
		// press started on the HUD.
		movementAllowed = LevelEditor.singleton.enabled && LevelEditor.singleton.state == LevelEditor.States.none && !LevelEditor.singleton.downClickedOnHUD;

		if (Input.touchCount == 2 && movementAllowed) {
			zooming = true;

			// Resets the baseline when either finger lands, so the first pinch frame yields a zero
			// delta.
			if (Input.touches[0].phase == TouchPhase.Began || Input.touches[1].phase == TouchPhase.Began) {
				lastFingersDistance = Vector3.Distance(Input.touches[0].position, Input.touches[1].position);
			}


			Vector3 f0 = Input.touches[0].position;
			Vector3 f1 = Input.touches[1].position;

			float dist = Vector3.Distance(f0, f1);

			// Spreading fingers gives a negative delta, e.g. 200 to 220 px gives -20, which lowers
			// X by 20 times camZoomSpeediOS.
			fingerDistDelta = (lastFingersDistance - dist);

			Vector3 pos = camT.position;

			pos.x += fingerDistDelta * camZoomSpeediOS;

			pos.x = Mathf.Clamp(pos.x, camZoomDistExtents.x, camZoomDistExtents.y);

			camT.position = pos;
			lastFingersDistance = dist;
		}
		else {
			if (zooming) {
				// Resyncs the pointer after a pinch so the remaining finger does not cause a pan
				// jump.
				lastMousePos = Input.mousePosition;

				zooming = false;
			}

			if (movementAllowed && Input.GetMouseButton(0)) {
				if (Input.GetMouseButtonDown(0)) {
					lastMousePos = Input.mousePosition;
				}


				// Last minus current, so moving the pointer right gives a negative X; the
				// non-inverted path negates it.
				mouseDelta = lastMousePos - (Vector2)Input.mousePosition;

				if (invertPanDirection) {
					DragCamera(mouseDelta);
				}
				else {
					DragCamera(-mouseDelta);
				}
			}

			if (Input.GetMouseButtonUp(0)) {
				movementAllowed = false;
			}

			lastMousePos = Input.mousePosition;
		}
	}

	void DragCamera(Vector2 delta) {
		Vector3 pos = camT.position;

		pos.x = 0;
		// Pan scales with zoom distance: at X=100, sensitivity 0.15 and delta.y 10, Y moves by
		// -0.3.
		pos.y = -delta.y * camPanSensitivity * (camT.position.x * .002f);
		pos.z = -delta.x * camPanSensitivity * (camT.position.x * .002f);

		camT.position += pos;

		pos = camT.position;
		// Keeps the camera within the pan bounds, Z 0 to 5400 and Y ±275.
		pos.z = Mathf.Clamp(pos.z, 0, 5400);
		pos.y = Mathf.Clamp(pos.y, -275f, 275f);
		camT.position = pos;
	}

	void OnGUI() {
		if (cam == null) {
			return;
		}

		var curEvent = Event.current;

		if (zoomEnabled && curEvent != null && curEvent.type == EventType.ScrollWheel) {
			Vector3 pos = camT.position;

			pos.x += curEvent.delta.y * camZoomSpeed;

			pos.x = Mathf.Clamp(pos.x, camZoomDistExtents.x, camZoomDistExtents.y);
			camT.position = pos;
		}
	}

	public void TogglePanZoom(bool _panEnabled, bool _zoomEnabled) {
		movementAllowed = _panEnabled;
		zoomEnabled = _zoomEnabled;
	}
}
