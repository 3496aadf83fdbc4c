using UnityEngine;

public class Flag : MonoBehaviour {

    public Transform flagT;
    public Renderer flagPoleRenderer;

    public FireworkSpawner fireworkSpawner;
    public Transform maxFlagHeightTransform;

    // these values will be calculated at run time
    private float flagTop;
    private float flagBottom;
    
    // the flag start location is saved because we dynamically update the flag
    // when it is moved in the level editor to an appropriate position.
    private Vector3 flagStartingLocalPosition;

	void Awake() {
        CalculateFlagBounds();
        flagStartingLocalPosition = flagT.localPosition;
	}

    void Start()
    {
        if (Utilities.IsLevelEditor)
        {
            LevelEditor.singleton.LevelEditorModeChanged += HandleLevelEditorModeChanged;
        }
    }

    void HandleLevelEditorModeChanged(bool editModeEntered)
    {
        if(editModeEntered)
        {
            flagT.localPosition = flagStartingLocalPosition;
        }
    }

    void OnDestroy()
    {
        if (Utilities.IsLevelEditor && LevelEditor.singleton != null)
        {
            LevelEditor.singleton.LevelEditorModeChanged -= HandleLevelEditorModeChanged;
        }
    }

    void CalculateFlagBounds()
    {
        flagTop = flagPoleRenderer.bounds.max.y;
        flagBottom = flagPoleRenderer.bounds.min.y;
    }

	void OnTriggerEnter(Collider aCollider) {
		
		if(!GameController.singleton.gameEventsEnabled) {
			return;
		}
		
        // this is the info appropriate for when you you the top of the flag
        if (aCollider.gameObject.layer == Layers.carLayer) {
            GameController.singleton.EndGame();

            // update flag height calculations if player decided to change the level size in the
            // level editor.
            if (Utilities.IsLevelEditor)
            {
                CalculateFlagBounds();
            }
            StartCoroutine(fireworkSpawner.SpawnFireworks(HeightPercent(aCollider.transform.position.y)));

            // this variable is useful so that we clamp the flag height at the top of the flag instead of
            // moving it beyond to the max. ex.
            // in cases when the car is higher than the flag it moves up a little but doesn't
            // look unrealistic.
            float hitHeight;
            if(aCollider.transform.position.y > flagTop) {
                hitHeight = flagTop;
            } else {
                hitHeight = aCollider.transform.position.y;
            }

            // tell flag to raise based on hit height of colliding object.
            RaiseFlag(hitHeight);
        }
	}

    // Required height of collision to reach flag
    public void RaiseFlag(float hitHeight) {
		
        float raiseHeight = Mathf.Min(hitHeight + 2, maxFlagHeightTransform.position.y );

        Vector3 newPosition = new Vector3(flagT.position.x, raiseHeight, flagT.position.z);

        iTween.MoveTo(flagT.gameObject, iTween.Hash("position", newPosition, "time", 2f, "ignoretimescale", true));
	}

    float HeightPercent(float yHeight)
    {
        return (yHeight - flagBottom) / (flagTop - flagBottom);
    }
}
