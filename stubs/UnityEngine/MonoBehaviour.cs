// Stand-in for Unity's MonoBehaviour and its coroutine and invoke scheduling. The frame loop
// (PlayerLoop) calls Awake, OnEnable, Start, Update, LateUpdate, OnDisable and OnDestroy by name,
// resumes coroutines and fires Invoke calls.
using System;
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool startCalled;

		/// <summary>Runs the routine up to its first yield now; the frame loop resumes it later.</summary>
		public Coroutine StartCoroutine(IEnumerator routine) { return PlayerLoop.StartCoroutine(this, routine, null); }

		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

		public Coroutine StartCoroutine(string methodName, object value)
		{
			IEnumerator routine = PlayerLoop.CallMethod(this, methodName, value, true) as IEnumerator;
			if (routine == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return PlayerLoop.StartCoroutine(this, routine, methodName);
		}

		public void StopCoroutine(string methodName) { PlayerLoop.StopCoroutines(this, methodName, null); }

		public void StopCoroutine(IEnumerator routine) { PlayerLoop.StopCoroutines(this, null, routine); }

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null) routine.isFinished = true;
		}

		public void StopAllCoroutines() { PlayerLoop.StopCoroutines(this, null, null); }

		public void Invoke(string methodName, float time) { PlayerLoop.AddInvoke(this, methodName, time); }

		public void CancelInvoke() { PlayerLoop.CancelInvoke(this, null); }

		public void CancelInvoke(string methodName) { PlayerLoop.CancelInvoke(this, methodName); }

		public bool IsInvoking(string methodName) { return PlayerLoop.IsInvoking(this, methodName); }
	}

	/// <summary>Base of what a coroutine may yield to wait.</summary>
	public class YieldInstruction { }

	/// <summary>A started coroutine; yielding it waits until it has finished.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal bool isFinished;
		// What the routine waits for before it is resumed.
		internal int resumeFrame;
		internal float resumeTime;
		internal bool atEndOfFrame;
		internal object waitFor;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	/// <summary>The progress of a LoadLevelAsync; done once the level has been loaded.</summary>
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }

		public float progress { get { return isDone ? 1f : 0f; } }
	}
}
