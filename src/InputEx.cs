using UnityEngine;

// Keyboard input that can be switched off, so that keys such as Escape do nothing while a
// scene is loading (ApplicationEx turns it off before a load and back on after it).
public static class InputEx
{
	public static bool Enabled = true;
	
	public static bool GetKeyDown(KeyCode key)
	{
		return Enabled && Input.GetKeyDown(key);
	}
}
