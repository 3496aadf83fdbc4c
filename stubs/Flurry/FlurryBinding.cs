// Stand-in for the Flurry analytics plugin (FlurryBinding): nothing is sent. Each call (session,
// event with its parameters) is kept in calls and written to the log.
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

	public static void logEvent(string eventName)
	{
		Record("logEvent " + eventName);
	}

	public static void logEventWithParameters(string eventName, Dictionary<string, string> parameters)
	{
		var pairs = new List<string>();
		foreach (KeyValuePair<string, string> p in parameters)
			pairs.Add(p.Key + "=" + p.Value);
		Record("logEvent " + eventName + " {" + string.Join(", ", pairs) + "}");
	}

	static void Record(string call)
	{
		calls.Add(call);
		Debug.Log("Flurry: " + call);
	}
}
