/*
 * Runs a race clock as Time.time minus a start time and writes it to a text mesh as
 * minutes:seconds:hundredths, about 25 times a second. StartTimer and StopTimer turn the clock on
 * and off, either restarting the start time or zeroing the display, and AddStartTime shifts the
 * start. In the level editor, entering edit mode zeroes the clock and leaving it restarts it from
 * zero.
 */
using UnityEngine;

public class LevelTimer : MonoBehaviour {

	public static LevelTimer singleton;

	bool clockRunning;
	float updateTime = 0.04f;
	float currentTime;
	float lastUpdateTime;
	float startTime;

	public TextMesh clockText;
	string separator = ":";
	string timeFormat = "00";

	public float CurrentTime {
		get { return currentTime; }
	}

	public int CurrentTimeInMilliseconds {
		// Returns whole hundredths of a second, for example 12.345 s gives 1234.
		get { return Mathf.FloorToInt(currentTime * 100f); }
	}
	
	void Awake () {
		if (singleton == null) {
			singleton = this;
		}
		if (clockRunning) {
			startTime = Time.time;
		}
	}


	void Start() {
		if (Utilities.IsLevelEditor) {
			LevelEditor.singleton.LevelEditorModeChanged += HandleLevelEditorModeChanged;
		}
	}

	void HandleLevelEditorModeChanged(bool editModeEntered) {
		if (editModeEntered) {
			StopTimer(true);
		} else {
			StartTimer(true);
		}
	}

	void OnDestroy() {
		if (Utilities.IsLevelEditor && LevelEditor.singleton != null) {
			LevelEditor.singleton.LevelEditorModeChanged -= HandleLevelEditorModeChanged;
		}
	}

	public void StartTimer (bool resetStartTime) {
		clockRunning = true;
		if (resetStartTime) {
			startTime = Time.time;
		}
	}

	public void AddStartTime(float myTime) {
		// Adding to the start time lowers the shown time, so passing 2 takes two seconds off the
		// clock.
		startTime += myTime;
	}

	public void StopTimer (bool resetTime) {
		clockRunning = false;
		if (resetTime) {
			currentTime = 0;
			clockText.text = "00:00:00";
		} else {
			currentTime = Time.time - startTime;
			// Example: 75.456 s gives minutes 1, seconds 15 and 0.456 × 100 floored to 45, shown
			// as "01:15:45".
			int minutes = Mathf.FloorToInt(currentTime / 60F);
			int seconds = Mathf.FloorToInt(currentTime - minutes * 60);
			int milliseconds = Mathf.FloorToInt((currentTime - minutes * 60 - seconds) * 100f);
			clockText.text = minutes.ToString(timeFormat) + separator + seconds.ToString(timeFormat) + separator + milliseconds.ToString(timeFormat);
		}
	}

	void Update () {
		if (!clockRunning) {
			// While stopped, lastUpdateTime tracks the current time, so the first tick after
			// starting waits a full interval.
			lastUpdateTime = Time.time;
			return;
		}
			
		float timeDiff = Time.time - lastUpdateTime;
		if (timeDiff < updateTime) {
			return;
		}
		// Moves back by the overshoot so ticks stay on a 0.04 s grid instead of drifting later
		// each frame.
		lastUpdateTime = Time.time - (timeDiff - updateTime);

		currentTime = Time.time - startTime;
		int minutes = Mathf.FloorToInt(currentTime / 60F);
		int seconds = Mathf.FloorToInt(currentTime - minutes * 60);
		int milliseconds = Mathf.FloorToInt((currentTime - minutes * 60 - seconds) * 100f);
		clockText.text = minutes.ToString(timeFormat) + separator + seconds.ToString(timeFormat) + separator + milliseconds.ToString(timeFormat);
	}
}
