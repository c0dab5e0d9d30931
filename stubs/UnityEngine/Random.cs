// Stand-in for Unity (UnityEngine): Random, one generator that tests can seed.
namespace UnityEngine
{
	public static class Random
	{
		static System.Random rng = new System.Random();

		public static void InitState(int seed) { rng = new System.Random(seed); }

		// 0..1, both ends included
		public static float value { get { return rng.Next(0, 16777217) / 16777216f; } }

		// min..max, both ends included
		public static float Range(float min, float max) { return min + (max - min) * value; }

		// min..max-1; min when max <= min
		public static int Range(int min, int max) { return max > min ? rng.Next(min, max) : min; }
	}
}
