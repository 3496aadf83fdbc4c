// Stand-in for Unity's Debug (UnityEngine): the log goes to the error stream.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) { Console.Error.WriteLine(Text(message)); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + Text(message)); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + Text(message)); }
		static string Text(object message) { return message == null ? "Null" : message.ToString(); }
	}
}
