// Stand-in for Unity's Application and RuntimePlatform (UnityEngine): a desktop player; scene loads happen at the end of
// the frame (Engine); Quit ends the host's run; OpenURL prints the address; dataPath and persistentDataPath are the data
// folder (GAME_DATA_DIR).
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, WP8Player, BB10Player }

	public static class Application
	{
		public static RuntimePlatform platform { get { return RuntimePlatform.WindowsPlayer; } }
		public static bool isEditor { get { return false; } }
		public static int targetFrameRate { get; set; } = -1;
		public static string dataPath { get { return Folder(); } }
		public static string persistentDataPath { get { return Folder(); } }
		public static int loadedLevel { get { return Engine.loadedLevel; } }
		public static string loadedLevelName { get { return Engine.loadedLevelName; } }

		static string Folder()
		{
			Directory.CreateDirectory(Engine.DataFolder);
			return Engine.DataFolder;
		}

		public static void LoadLevel(string name) { Engine.RequestLoad(name, null); }

		public static void LoadLevel(int index)
		{
			if (index >= 0 && index < Engine.SceneNames.Count) Engine.RequestLoad(Engine.SceneNames[index], null);
			else Debug.LogError("Level " + index + " couldn't be loaded because it has not been added to the build settings.");
		}

		public static AsyncOperation LoadLevelAsync(string name)
		{
			var op = new AsyncOperation();
			Engine.RequestLoad(name, op);
			return op;
		}

		public static void Quit() { Engine.QuitRequested = true; }
		public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
	}
}
