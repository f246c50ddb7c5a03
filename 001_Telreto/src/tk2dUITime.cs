/*
 * Keeps a UI frame time that ignores Time.timeScale; Init seeds it, and Update must run once per
 * frame to refresh deltaTime.
 */
using UnityEngine;

public static class tk2dUITime 
{
	static double lastRealTime = 0;
	/// <summary>
	/// Holds 1/60 second until Init or Update first runs.
	/// </summary>
	static float _deltaTime = 0.016666668f;
	
	public static float deltaTime { get { return _deltaTime; } }
	public static void Init() {
		lastRealTime = Time.realtimeSinceStartup;
		_deltaTime = Time.maximumDeltaTime; // fallback value
	}
	
	public static void Update() {
		float realtimeNow = Time.realtimeSinceStartup;
		// When time is paused, it measures real elapsed time capped at 1/15 s, so a 0.5 s hitch
		// yields about 0.0667.
		if (Time.timeScale < 0.001f) {
			_deltaTime = Mathf.Min(1.0f / 15, (float)(realtimeNow - lastRealTime));
		}
		else {
			// Dividing by timeScale undoes the scaling, so at a scale of 0.5 a delta of 0.01 s
			// becomes 0.02.
			_deltaTime = Time.deltaTime / Time.timeScale;
		}
		lastRealTime = realtimeNow;
	}
}
