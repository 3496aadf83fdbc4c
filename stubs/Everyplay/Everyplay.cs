// Stand-in for the Everyplay SDK (gameplay video recording and sharing): no video is recorded.
// It keeps the recording state (recording, paused, a finished recording and its metadata) and
// writes to the log what the SDK would show.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Everyplay
{
	static Everyplay sharedInstance;
	bool recording, paused, hasRecording;
	Dictionary<string, object> metadata = new Dictionary<string, object>();

	[System.Runtime.CompilerServices.ModuleInitializer]
	internal static void Init()
	{
		Engine.WorldReset += () => sharedInstance = null;
	}

	public static Everyplay SharedInstance
	{
		get
		{
			if (sharedInstance == null)
				sharedInstance = new Everyplay();
			return sharedInstance;
		}
	}

	public bool IsSupported()
	{
		return true;
	}

	public void StartRecording()
	{
		recording = true;
		paused = false;
		metadata = new Dictionary<string, object>();
		Debug.Log("Everyplay: recording started");
	}

	public bool IsPaused()
	{
		return paused;
	}

	public void PauseRecording()
	{
		if (recording)
			paused = true;
	}

	public void ResumeRecording()
	{
		paused = false;
	}

	public void StopRecording()
	{
		if (!recording)
			return;
		recording = false;
		paused = false;
		hasRecording = true;
		Debug.Log("Everyplay: recording stopped");
	}

	public void SetMetadata(Dictionary<string, object> data)
	{
		foreach (KeyValuePair<string, object> pair in data)
			metadata[pair.Key] = pair.Value;
	}

	public void PlayLastRecording()
	{
		if (!hasRecording)
		{
			Debug.Log("Everyplay: no recording to play");
			return;
		}
		Debug.Log("Everyplay: playing last recording {" + string.Join(", ", metadata.Select(p => p.Key + "=" + p.Value).ToArray()) + "}");
	}

	public void Show()
	{
		Debug.Log("Everyplay: showing the Everyplay community");
	}
}
