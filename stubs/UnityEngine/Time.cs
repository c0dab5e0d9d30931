// Stand-in for Unity (UnityEngine): Time, game time advanced by Engine.Frame in fixed steps of 0.02 s.
namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; } = 0.02f;
		public static float fixedDeltaTime { get { return 0.02f; } }
	}
}
