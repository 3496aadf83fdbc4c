using UnityEngine;

// Changes the game's time scale; the physics step shrinks with it so slow motion stays smooth.
public static class TimeScaler
{
	// The physics step at normal speed.
	public static float defaultFixedTimeScale = 0.025f;
	
	public static void Pause()
	{
		ChangeTimeScale(0f);
	}
	
	public static void Resume()
	{
		ChangeTimeScale(1f);
	}
	
	public static void ChangeTimeScale(float scale)
	{
		Time.timeScale = Mathf.Max(0f, scale);
		Time.fixedDeltaTime = defaultFixedTimeScale * Time.timeScale;
	}
}
