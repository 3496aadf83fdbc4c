// Stand-in for the Flurry analytics plugin (FlurryBinding): nothing is sent. Each call is kept
// in calls and written to the log.
using System.Collections.Generic;
using UnityEngine;

public static class FlurryBinding
{
	public static readonly List<string> calls = new List<string>();

	[System.Runtime.CompilerServices.ModuleInitializer]
	internal static void Init()
	{
		Engine.WorldReset += () => calls.Clear();
	}

	public static void startSession(string apiKey)
	{
		Record("startSession " + apiKey);
	}

	public static void setSessionReportsOnCloseEnabled(bool enabled)
	{
		Record("setSessionReportsOnCloseEnabled " + enabled);
	}

	public static void setSessionReportsOnPauseEnabled(bool enabled)
	{
		Record("setSessionReportsOnPauseEnabled " + enabled);
	}

	static void Record(string call)
	{
		calls.Add(call);
		Debug.Log("Flurry: " + call);
	}
}
