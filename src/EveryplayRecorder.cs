/// <summary>
/// Wraps Everyplay video recording behind a singleton that survives scene loads and is created on
/// first access of Singleton. Every call except OpenEveryplay first checks the everyplayActive
/// preference and only logs when it is not 1. Static flags track whether a recording is running and
/// whether one has finished. As a result, a second start or a stop without a start only logs a
/// warning, and PlayLastRecording works only after a stop.
/// </summary>
public class EveryplayRecorder : UnityEngine.MonoBehaviour
{
	private static bool recordingDone;

	public static EveryplayRecorder singleton;

	private static bool recording;

	/// <summary>
	/// AddComponent runs Awake on the new component, which sets singleton, so the getter can return
	/// it within the same call.
	/// </summary>
	public static EveryplayRecorder Singleton
	{
		get
		{
			if (EveryplayRecorder.singleton == null)
			{
				UnityEngine.GameObject go = new UnityEngine.GameObject();
				go.name = "Temp EveryplayRecorder";
				go.AddComponent<EveryplayRecorder>();
			}
			return EveryplayRecorder.singleton;
		}
	}

	private void Awake()
	{
		EveryplayRecorder.singleton = this;
		// Keeps the temporary object, and with it the static state, across scene loads.
		UnityEngine.Object.DontDestroyOnLoad(this);
	}

	public void StartRecording()
	{
		if (UnityEngine.PlayerPrefs.GetInt("everyplayActive") == 1)
		{
			if (!EveryplayRecorder.recording)
			{
				Everyplay.SharedInstance.StartRecording();
				EveryplayRecorder.recording = true;
				EveryplayRecorder.recordingDone = false;
				UnityEngine.Debug.Log("Video recording STARTED");
			}
			else
			{
				UnityEngine.Debug.LogWarning("already recording, can't start again!");
			}
		}
		else
		{
			UnityEngine.Debug.Log("everplay is not active in player prefs");
		}
	}

	public void PauseRecording()
	{
		if (UnityEngine.PlayerPrefs.GetInt("everyplayActive") == 1)
		{
			// Pausing applies only to a running recording that is not already paused;
			// UnpauseRecording mirrors this.
			if (EveryplayRecorder.recording && !Everyplay.SharedInstance.IsPaused())
			{
				Everyplay.SharedInstance.PauseRecording();
			}
		}
		else
		{
			UnityEngine.Debug.Log("everplay is not active in player prefs");
		}
	}

	public void UnpauseRecording()
	{
		if (UnityEngine.PlayerPrefs.GetInt("everyplayActive") == 1)
		{
			if (EveryplayRecorder.recording && Everyplay.SharedInstance.IsPaused())
			{
				Everyplay.SharedInstance.ResumeRecording();
			}
		}
		else
		{
			UnityEngine.Debug.Log("everplay is not active in player prefs");
		}
	}

	public void StopRecording()
	{
		if (UnityEngine.PlayerPrefs.GetInt("everyplayActive") == 1)
		{
			if (EveryplayRecorder.recording)
			{
				Everyplay.SharedInstance.StopRecording();
				EveryplayRecorder.recording = false;
				EveryplayRecorder.recordingDone = true;
				UnityEngine.Debug.Log("Video recording STOPPED");
			}
			else
			{
				UnityEngine.Debug.LogWarning("currently not recording!");
			}
		}
		else
		{
			UnityEngine.Debug.Log("everplay is not active in player prefs");
		}
	}

	public void PlayLastRecording()
	{
		if (UnityEngine.PlayerPrefs.GetInt("everyplayActive") == 1)
		{
			// recordingDone is set only by StopRecording and cleared by StartRecording, so
			// playback needs a completed start-stop pair.
			if (EveryplayRecorder.recordingDone)
			{
				Everyplay.SharedInstance.PlayLastRecording();
			}
			else
			{
				UnityEngine.Debug.LogWarning("recordingDone false; logic thinks there is no video to play");
			}
		}
		else
		{
			UnityEngine.Debug.Log("everplay is not active in player prefs");
		}
	}

	public void AddMetadataDict(System.Collections.Generic.Dictionary<string, object> videoMetadata)
	{
		// Metadata is passed straight through whether or not a recording is running.
		if (UnityEngine.PlayerPrefs.GetInt("everyplayActive") == 1)
		{
			Everyplay.SharedInstance.SetMetadata(videoMetadata);
		}
		else
		{
			UnityEngine.Debug.Log("everplay is not active in player prefs");
		}
	}

	public void OpenEveryplay()
	{
		Everyplay.SharedInstance.Show();
	}
}
