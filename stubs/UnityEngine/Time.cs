// Stand-in for Unity's Time: game time advances by a fixed step per frame of the frame loop
// (PlayerLoop.FrameStep), scaled by timeScale; realtimeSinceStartup advances by the same step unscaled.
namespace UnityEngine
{
	public static class Time
	{
		internal static float currentTime;
		internal static float currentRealtime;
		internal static int currentFrame;
		static float scale = 1f;

		public static float time { get { return currentTime; } }

		public static float deltaTime { get { return PlayerLoop.FrameStep * scale; } }

		public static float realtimeSinceStartup { get { return currentRealtime; } }

		public static int frameCount { get { return currentFrame; } }

		public static float timeScale
		{
			get { return scale; }
			set { scale = value; }
		}

		public static float maximumDeltaTime { get { return 0.3333333f; } }

		internal static void Reset()
		{
			currentTime = 0f;
			currentRealtime = 0f;
			currentFrame = 0;
			scale = 1f;
		}
	}
}
