// Stand-in for Unity's Input: no device, so no key, button or axis is ever pressed; the touches
// array can be set by a host or test.
namespace UnityEngine
{
	public enum KeyCode { None = 0, Space = 32, Alpha1 = 49, Alpha2 = 50, UpArrow = 273, RightArrow = 275 }

	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public Vector2 deltaPosition;
		public float deltaTime;
		public TouchPhase phase;
	}

	public static class Input
	{
		public static Touch[] touches = new Touch[0];

		public static bool GetKeyDown(KeyCode key) { return false; }

		public static bool GetMouseButtonDown(int button) { return false; }

		public static float GetAxis(string axisName) { return 0f; }

		public static float GetAxisRaw(string axisName) { return 0f; }
	}
}
