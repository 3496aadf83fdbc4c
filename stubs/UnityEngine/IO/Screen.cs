// Stand-in for Unity's Screen and SystemInfo (UnityEngine): a 1024x768 desktop window unless the host calls
// Screen.SetResolution; the cursor flag is stored; SystemInfo describes this machine.
namespace UnityEngine
{
	public static class Screen
	{
		static int w = 1024, h = 768;

		public static int width { get { return w; } }
		public static int height { get { return h; } }
		public static bool showCursor = true;

		public static void SetResolution(int width, int height, bool fullscreen) { w = width; h = height; }

		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void Init()
		{
			Engine.WorldReset += () => { w = 1024; h = 768; showCursor = true; };
		}
	}

	public static class SystemInfo
	{
		public static string operatingSystem { get { return System.Runtime.InteropServices.RuntimeInformation.OSDescription; } }
		public static string deviceModel { get { return "PC"; } }
	}
}
