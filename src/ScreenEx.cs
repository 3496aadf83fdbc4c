using UnityEngine;

// The screen size the GUI is laid out in, in pixels.
public static class ScreenEx
{
	public static int width
	{
		get { return Screen.width; }
	}
	
	public static int height
	{
		get { return Screen.height; }
	}
}
