/*
 * Moves a truck marker along a HUD bar as the car advances in z relative to the level length. It
 * also places one marker per baby at that baby's proportional spot on the bar. The bar runs from
 * the renderer's max z to its min z, inset 0.5 at each end, so zero progress sits at the max end.
 * The bar is built when a game level starts; in the level editor it is cleared on entering edit
 * mode and rebuilt on leaving it.
 */
using UnityEngine;

public class LevelProgress : MonoBehaviour {

    public static LevelProgress singleton;

    [HideInInspector]
    public float levelProgress;
    float updateTime = 0.1f;

    /// <summary>
    /// Stays at float.MaxValue until a level length is read, which keeps progress near 0.
    /// </summary>
    float levelLength = float.MaxValue;
    
    public Transform truckPlane;
    public Transform car;
    float barBeginEndOffset = 0.5f;
    float barBegin;
    float barEnd;

    float lastUpdateTime;

    public Renderer progressRenderer;
    public GameObject babyHUDPrefab;
    public Vector3 babyMarkerOffset;

    void Awake()
    {
        singleton = this;
    }

    void Start() {
        if (Utilities.IsGameLevel) {
            GenerateProgressBar();
        }

        if (Utilities.IsLevelEditor) {
            LevelEditor.singleton.LevelEditorModeChanged += HandleLevelEditorModeChanged;
        }
    }

    void HandleLevelEditorModeChanged(bool editModeEntered) {
        if (editModeEntered) {
            ClearProgressBar();
        } else {
            GenerateProgressBar();
        }
    }

    void OnDestroy() {
        if (Utilities.IsLevelEditor && LevelEditor.singleton != null) {
            LevelEditor.singleton.LevelEditorModeChanged -= HandleLevelEditorModeChanged;
        }
    }

    public void UpdateLevelLength() {
        levelLength = GameController.level.LevelLength;
    }

    public void GenerateProgressBar() {
        if (GameController.level == null) {
            return;
        }
        levelLength = GameController.level.LevelLength;
        // Example: bounds z from 0 to 10 give barBegin 9.5 and barEnd 0.5.
        barBegin = progressRenderer.bounds.max.z - barBeginEndOffset;
        barEnd = progressRenderer.bounds.min.z + barBeginEndOffset;
        Vector3 changingPos = transform.position;
        changingPos.z = barBegin;
        changingPos.y = this.truckPlane.position.y;
        changingPos.x -= 1;
        this.truckPlane.position = changingPos;

        this.truckPlane.renderer.enabled = true;

        if (GameController.level.babies != null && GameController.level.babies.Count > 0) {
            for (int i = 0; i < GameController.level.babies.Count; i++) {
                Vector3 pos = transform.position;
                pos += babyMarkerOffset;
                // Example: a baby at z 50 in a level of length 200 gives 0.25, Lerp(9.5, 0.5,
                // 0.25) = 7.25, and after the extra offset the marker sits at 6.75.
                float babyPos = GameController.level.babies[i].position.z / levelLength;
                pos.z = Mathf.Lerp(barBegin, barEnd, babyPos) - barBeginEndOffset;

                GameObject babyHUD = Instantiate(babyHUDPrefab, pos, babyHUDPrefab.transform.rotation) as GameObject;
                // Markers are parented here so ClearProgressBar can find them; it matches child
                // names containing "baby", so the prefab name must keep that text.
                babyHUD.transform.parent = transform;
            }
        }
    }

    public void ClearProgressBar() {
        for (int i=0;i<transform.childCount;i++) {
            Transform t = transform.GetChild(i);
            if (t.name.Contains("baby")) {
                Destroy(t.gameObject);
            }
        }
    }

    void Update() {
        if (GameController.level == null || car == null) {
            return;
        }
        
        // Updates at most every 0.1 s. lastUpdateTime is moved back by the overshoot (0.13 s
        // elapsed sets it to now minus 0.03) so the interval does not drift.
        float timeDiff = Time.time - lastUpdateTime;
        if (timeDiff < updateTime) {
            return;
        }
        lastUpdateTime = Time.time - (timeDiff - updateTime);
        
        Vector3 changingPos = truckPlane.position;
            
        // Mathf.Lerp clamps its factor to 0..1, so the marker stops at the bar ends even when the
        // car is behind the start or past the level length.
        levelProgress = car.position.z / levelLength;
        changingPos.z = Mathf.Lerp(barBegin, barEnd, levelProgress);
        
        truckPlane.position = changingPos;
    }
}
