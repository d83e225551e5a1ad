// Stand-in for the Unity engine (UnityEngine): game time, driven by the stand-in's frame loop.
namespace UnityEngine
{
	public static class Time
	{
		static float scale = 1f;
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static float fixedDeltaTime = Engine.FrameTime;
		public static float timeScale
		{
			get { return scale; }
			set { scale = value; }
		}

		internal static void Advance(float seconds)
		{
			deltaTime = seconds * scale;
			time += deltaTime;
			realtimeSinceStartup += seconds;
		}

		internal static void Reset()
		{
			scale = 1f;
			time = deltaTime = realtimeSinceStartup = 0f;
		}
	}
}
