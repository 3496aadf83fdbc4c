// Stand-in for Unity's YieldInstruction, Coroutine, WaitForSeconds, WaitForFixedUpdate and AsyncOperation (UnityEngine):
// what a coroutine may yield; Engine resumes it (see Engine.Coroutines.cs).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string method;
		internal bool done;
		internal Engine.Wait wait;
		internal double until;
		internal int stamp;
		internal object on;
		internal System.Reflection.PropertyInfo isDone;
		internal List<Coroutine> waiters;

		internal Coroutine() { }
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForFixedUpdate : YieldInstruction { }

	// A scene load started by Application.LoadLevelAsync; done once the scene is built (at the end of the frame).
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}
}
