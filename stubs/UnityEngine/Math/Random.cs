// Stand-in for Unity's Random (UnityEngine): real math (seedable pseudo-random numbers).
namespace UnityEngine
{
	public static class Random
	{
		static System.Random rng = new System.Random();
		static int currentSeed;

		public static int seed
		{
			get { return currentSeed; }
			set
			{
				currentSeed = value;
				rng = new System.Random(value);
			}
		}

		// [0, 1] inclusive.
		public static float value { get { return (float)(rng.Next(0, 16777217) / 16777216.0); } }

		// Float range: max inclusive.
		public static float Range(float min, float max) { return min + (max - min) * value; }

		// Int range: max exclusive (when max < min: in (max, min]); returns min when equal.
		public static int Range(int min, int max)
		{
			if (min < max) return rng.Next(min, max);
			if (min > max) return min - rng.Next(0, min - max);
			return min;
		}
	}
}
