// Stand-in for Unity's Time (UnityEngine): simulated; each frame is 1/60 s of real time, deltaTime and time follow
// timeScale, realtimeSinceStartup does not; inside FixedUpdate, deltaTime is fixedDeltaTime and time the fixed time.
namespace UnityEngine
{
	public static class Time
	{
		public static float time { get { return (float)(Engine.inFixed ? Engine.fixedTime : Engine.time); } }
		public static float deltaTime { get { return Engine.inFixed ? Engine.fixedDeltaTime : Engine.deltaTime; } }
		public static float realtimeSinceStartup { get { return (float)Engine.realtime; } }
		public static float timeScale { get { return Engine.timeScale; } set { Engine.timeScale = value < 0f ? 0f : value; } }
		public static float fixedDeltaTime { get { return Engine.fixedDeltaTime; } set { Engine.fixedDeltaTime = value; } }
	}
}
