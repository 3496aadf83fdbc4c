using UnityEngine;

// The key of the current GUI event, gated like InputEx: KeyCode.None while input is switched off.
public static class EventEx
{
	public static KeyCode currentKeyCode
	{
		get { return InputEx.Enabled ? Event.current.keyCode : KeyCode.None; }
	}
}
