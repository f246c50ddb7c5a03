// Stand-in for Unity's player loop, shaped for a console host: the scene's live objects, the
// lifecycle calls (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy, called by name
// through reflection), coroutines, Invoke, destruction at the end of the frame and level loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class PlayerLoop
	{
		/// <summary>Seconds of game time per frame (before timeScale).</summary>
		public static float FrameStep = 1f / 30f;

		class Invocation
		{
			public MonoBehaviour owner;
			public string methodName;
			public float time;
			public bool cancelled;
		}

		class PendingDestroy
		{
			public Object target;
			public float time;
		}

		static readonly List<GameObject> liveObjects = new List<GameObject>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Invocation> invocations = new List<Invocation>();
		static readonly List<PendingDestroy> pendingDestroys = new List<PendingDestroy>();
		static readonly List<AsyncOperation> levelOperations = new List<AsyncOperation>();
		static string pendingLevel;
		static readonly Dictionary<Type, Dictionary<string, List<MethodInfo>>> methodsByType = new Dictionary<Type, Dictionary<string, List<MethodInfo>>>();

		/// <summary>
		/// One frame: time advances, then Start (first frame of a component), trigger contacts, Update, Invoke calls,
		/// coroutines, LateUpdate, WaitForEndOfFrame coroutines, destruction, and a requested level load.
		/// Web requests in flight (WWW) are waited for first.
		/// </summary>
		public static void RunFrame()
		{
			WWW.WaitForRequests();
			Time.currentFrame++;
			Time.currentTime += Time.deltaTime;
			// Unlike Unity, where realtimeSinceStartup follows the wall clock, real time here
			// grows only by the fixed FrameStep each frame and by what PassRealtime adds.
			Time.currentRealtime += FrameStep;

			foreach (MonoBehaviour behaviour in RunningBehaviours())
				if (!behaviour.startCalled && IsRunning(behaviour))
				{
					behaviour.startCalled = true;
					Call(behaviour, "Start");
				}
			Physics2D.StepContacts();
			// Unity's loop also calls FixedUpdate at fixed intervals before Update. This frame has
			// no such pass, so a FixedUpdate method is never called from RunFrame.
			foreach (MonoBehaviour behaviour in RunningBehaviours())
				if (behaviour.startCalled && IsRunning(behaviour)) Call(behaviour, "Update");
			foreach (Invocation invocation in invocations.ToArray())
			{
				if (invocation.cancelled || invocation.time > Time.time) continue;
				invocation.cancelled = true;
				if (!invocation.owner.isDestroyed) CallMethod(invocation.owner, invocation.methodName, null, true);
			}
			invocations.RemoveAll(delegate(Invocation invocation) { return invocation.cancelled || invocation.owner.isDestroyed; });
			// Again while one is ready, so a routine waiting for one that just finished goes on this frame.
			for (bool stepped = true; stepped; )
			{
				stepped = false;
				foreach (Coroutine coroutine in coroutines.ToArray())
					if (IsReady(coroutine))
					{
						Step(coroutine);
						stepped = true;
					}
			}
			foreach (MonoBehaviour behaviour in RunningBehaviours())
				if (behaviour.startCalled && IsRunning(behaviour)) Call(behaviour, "LateUpdate");
			foreach (Coroutine coroutine in coroutines.ToArray())
				if (coroutine.atEndOfFrame && !coroutine.isFinished) Step(coroutine);
			coroutines.RemoveAll(delegate(Coroutine coroutine) { return coroutine.isFinished; });

			while (true)
			{
				PendingDestroy due = pendingDestroys.Find(delegate(PendingDestroy pending) { return pending.time <= Time.time; });
				if (due == null) break;
				pendingDestroys.Remove(due);
				DestroyNow(due.target);
			}
			if (pendingLevel != null) LoadLevel();
		}

		/// <summary>The time the app spent in the background: realtimeSinceStartup goes on, as on a phone.</summary>
		public static void PassRealtime(float seconds)
		{
			Time.currentRealtime += seconds;
		}

		public static void RunFrames(int count)
		{
			for (int i = 0; i < count; i++) RunFrame();
		}

		/// <summary>For tests: destroys every object (with their OnDisable/OnDestroy), drops all pending work and resets time.</summary>
		public static void Reset()
		{
			foreach (GameObject gameObject in LiveObjects())
				if ((object)gameObject.transform.parent == null) DestroyNow(gameObject);
			liveObjects.Clear();
			coroutines.Clear();
			invocations.Clear();
			pendingDestroys.Clear();
			levelOperations.Clear();
			pendingLevel = null;
			Application.loadedLevelName = "";
			Time.Reset();
			Resources.Reset();
		}

		internal static GameObject[] LiveObjects() { return liveObjects.ToArray(); }

		internal static void Register(GameObject gameObject) { liveObjects.Add(gameObject); }

		/// <summary>Takes an object and its children out of the scene (they become part of an asset).</summary>
		internal static void MakeAsset(GameObject gameObject)
		{
			gameObject.isAsset = true;
			liveObjects.Remove(gameObject);
			foreach (Transform child in gameObject.transform.children) MakeAsset(child.gameObject);
		}

		static List<MonoBehaviour> RunningBehaviours()
		{
			List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
			foreach (GameObject gameObject in liveObjects)
				if (gameObject.IsRunning)
					foreach (Component component in gameObject.components)
						if (component is MonoBehaviour) behaviours.Add((MonoBehaviour)component);
			return behaviours;
		}

		static bool IsRunning(MonoBehaviour behaviour)
		{
			return !behaviour.isDestroyed && behaviour.isEnabled && behaviour.awakeCalled && behaviour.gameObject.IsRunning;
		}

		// ---- activation ----

		internal static void ActiveStateChanged(GameObject gameObject, bool wasRunning)
		{
			bool running = gameObject.IsRunning;
			if (running == wasRunning) return;
			if (running) Activate(gameObject);
			else Deactivate(gameObject);
		}

		static void Activate(GameObject gameObject)
		{
			foreach (Component component in gameObject.components.ToArray())
				if (gameObject.IsRunning) AwakeAndEnable(component);
			foreach (Transform child in gameObject.transform.children.ToArray())
				if (child.gameObject.IsRunning) Activate(child.gameObject);
		}

		static void Deactivate(GameObject gameObject)
		{
			foreach (Component component in gameObject.components.ToArray())
			{
				MonoBehaviour behaviour = component as MonoBehaviour;
				if ((object)behaviour == null) continue;
				Disable(behaviour);
				StopCoroutines(behaviour, null, null);
			}
			foreach (Transform child in gameObject.transform.children.ToArray())
				if (child.gameObject.isActiveSelf) Deactivate(child.gameObject);
		}

		/// <summary>Awake once, then OnEnable if enabled; for a component of a running object.</summary>
		internal static void AwakeAndEnable(Component component)
		{
			MonoBehaviour behaviour = component as MonoBehaviour;
			if ((object)behaviour == null || behaviour.isDestroyed) return;
			if (!behaviour.awakeCalled)
			{
				behaviour.awakeCalled = true;
				Call(behaviour, "Awake");
			}
			if (behaviour.isEnabled && !behaviour.enableCalled && !behaviour.isDestroyed && behaviour.gameObject.IsRunning)
			{
				behaviour.enableCalled = true;
				Call(behaviour, "OnEnable");
			}
		}

		static void Disable(MonoBehaviour behaviour)
		{
			if (!behaviour.enableCalled) return;
			behaviour.enableCalled = false;
			Call(behaviour, "OnDisable");
		}

		internal static void EnabledChanged(Behaviour component)
		{
			MonoBehaviour behaviour = component as MonoBehaviour;
			if ((object)behaviour == null || !behaviour.awakeCalled || !behaviour.gameObject.IsRunning) return;
			if (!behaviour.isEnabled) Disable(behaviour);
			else if (!behaviour.enableCalled)
			{
				behaviour.enableCalled = true;
				Call(behaviour, "OnEnable");
			}
		}

		// ---- destruction ----

		internal static void DestroyLater(Object target, float delay)
		{
			if (Object.IsNull(target)) return;
			PendingDestroy pending = new PendingDestroy();
			pending.target = target;
			pending.time = Time.time + delay;
			pendingDestroys.Add(pending);
		}

		/// <summary>OnDisable and OnDestroy, then the object (with its children) counts as null.</summary>
		internal static void DestroyNow(Object target)
		{
			if (Object.IsNull(target)) return;
			GameObject gameObject = target as GameObject;
			Component component = target as Component;
			if ((object)gameObject != null)
			{
				if (gameObject.IsRunning) Deactivate(gameObject);
				DestroyTree(gameObject);
				Transform parent = gameObject.transform.parent;
				if ((object)parent != null) parent.children.Remove(gameObject.transform);
			}
			else if (component is Transform)
			{
				Debug.LogError("Can't destroy Transform component of '" + component.name + "'.");
			}
			else if ((object)component != null)
			{
				MonoBehaviour behaviour = component as MonoBehaviour;
				if ((object)behaviour != null)
				{
					Disable(behaviour);
					if (behaviour.awakeCalled) Call(behaviour, "OnDestroy");
					StopCoroutines(behaviour, null, null);
				}
				component.isDestroyed = true;
				if ((object)component.gameObject != null) component.gameObject.components.Remove(component);
			}
			else
			{
				target.isDestroyed = true;
			}
		}

		/// <summary>Every OnDestroy of the tree runs before any of its objects counts as destroyed, as in Unity.</summary>
		static void DestroyTree(GameObject gameObject)
		{
			CallOnDestroy(gameObject);
			MarkDestroyed(gameObject);
		}

		static void CallOnDestroy(GameObject gameObject)
		{
			foreach (Component component in gameObject.components.ToArray())
			{
				MonoBehaviour behaviour = component as MonoBehaviour;
				if ((object)behaviour != null && behaviour.awakeCalled && !behaviour.isDestroyed)
				{
					Call(behaviour, "OnDestroy");
					StopCoroutines(behaviour, null, null);
				}
			}
			foreach (Transform child in gameObject.transform.children.ToArray()) CallOnDestroy(child.gameObject);
		}

		static void MarkDestroyed(GameObject gameObject)
		{
			foreach (Component component in gameObject.components.ToArray()) component.isDestroyed = true;
			foreach (Transform child in gameObject.transform.children.ToArray()) MarkDestroyed(child.gameObject);
			gameObject.isDestroyed = true;
			liveObjects.Remove(gameObject);
		}

		// ---- levels ----

		internal static void RequestLevel(string name, AsyncOperation operation)
		{
			pendingLevel = name;
			if (operation != null) levelOperations.Add(operation);
		}

		/// <summary>Destroys the root objects not kept by DontDestroyOnLoad, then lets the host's Application.SceneLoader build the level.</summary>
		static void LoadLevel()
		{
			string name = pendingLevel;
			pendingLevel = null;
			foreach (GameObject gameObject in LiveObjects())
				if ((object)gameObject.transform.parent == null && !gameObject.dontDestroyOnLoad) DestroyNow(gameObject);
			Application.loadedLevelName = name;
			if (Application.SceneLoader != null)
			{
				try { Application.SceneLoader(name); }
				catch (Exception exception) { Debug.LogException(exception); }
			}
			foreach (GameObject gameObject in LiveObjects())
				if (gameObject.IsRunning) SendMessageTo(gameObject, "OnLevelWasLoaded", null);
			foreach (AsyncOperation operation in levelOperations) operation.isDone = true;
			levelOperations.Clear();
		}

		internal static void ApplicationQuitting()
		{
			foreach (GameObject gameObject in LiveObjects())
				if (gameObject.IsRunning) SendMessageTo(gameObject, "OnApplicationQuit", null);
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if ((object)owner.gameObject == null || !owner.gameObject.IsRunning)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine coroutine = new Coroutine();
			coroutine.owner = owner;
			coroutine.routine = routine;
			coroutine.methodName = methodName;
			coroutines.Add(coroutine);
			Step(coroutine);
			return coroutine;
		}

		static bool IsReady(Coroutine coroutine)
		{
			if (coroutine.isFinished || coroutine.atEndOfFrame) return false;
			if (Time.frameCount < coroutine.resumeFrame || Time.time < coroutine.resumeTime) return false;
			if (coroutine.waitFor is Coroutine) return ((Coroutine)coroutine.waitFor).isFinished;
			if (coroutine.waitFor is AsyncOperation) return ((AsyncOperation)coroutine.waitFor).isDone;
			if (coroutine.waitFor is WWW) return ((WWW)coroutine.waitFor).isDone;
			return true;
		}

		/// <summary>Runs the routine to its next yield and notes what it waits for.</summary>
		static void Step(Coroutine coroutine)
		{
			coroutine.atEndOfFrame = false;
			coroutine.waitFor = null;
			coroutine.resumeTime = 0f;
			bool more;
			try { more = coroutine.routine.MoveNext(); }
			catch (Exception exception)
			{
				Debug.LogException(exception);
				more = false;
			}
			if (!more || coroutine.isFinished)
			{
				coroutine.isFinished = true;
				return;
			}
			object yielded = coroutine.routine.Current;
			coroutine.resumeFrame = Time.frameCount + 1;
			if (yielded is WaitForSeconds) coroutine.resumeTime = Time.time + ((WaitForSeconds)yielded).seconds;
			else if (yielded is WaitForEndOfFrame) coroutine.atEndOfFrame = true;
			else if (yielded is IEnumerator) coroutine.waitFor = StartCoroutine(coroutine.owner, (IEnumerator)yielded, null);
			else coroutine.waitFor = yielded;
		}

		internal static void StopCoroutines(MonoBehaviour owner, string methodName, IEnumerator routine)
		{
			foreach (Coroutine coroutine in coroutines)
				if (ReferenceEquals(coroutine.owner, owner)
					&& (methodName == null || coroutine.methodName == methodName)
					&& (routine == null || ReferenceEquals(coroutine.routine, routine)))
					coroutine.isFinished = true;
		}

		// ---- Invoke ----

		internal static void AddInvoke(MonoBehaviour owner, string methodName, float delay)
		{
			Invocation invocation = new Invocation();
			invocation.owner = owner;
			invocation.methodName = methodName;
			invocation.time = Time.time + delay;
			invocations.Add(invocation);
		}

		internal static void CancelInvoke(MonoBehaviour owner, string methodName)
		{
			foreach (Invocation invocation in invocations)
				if (ReferenceEquals(invocation.owner, owner) && (methodName == null || invocation.methodName == methodName))
					invocation.cancelled = true;
		}

		internal static bool IsInvoking(MonoBehaviour owner, string methodName)
		{
			return invocations.Exists(delegate(Invocation invocation)
			{
				return !invocation.cancelled && ReferenceEquals(invocation.owner, owner) && invocation.methodName == methodName;
			});
		}

		// ---- calling methods by name ----

		/// <summary>A lifecycle method without parameters; a Start that returns IEnumerator runs as a coroutine.</summary>
		static void Call(MonoBehaviour behaviour, string methodName)
		{
			List<MethodInfo> methods = Methods(behaviour.GetType(), methodName);
			if (methods == null) return;
			MethodInfo method = methods.Find(delegate(MethodInfo candidate) { return candidate.GetParameters().Length == 0; });
			if (method == null) return;
			IEnumerator routine = Invoke(behaviour, method, new object[0]) as IEnumerator;
			if (routine != null) StartCoroutine(behaviour, routine, methodName);
		}

		/// <summary>
		/// Calls the method of that name with the value when it takes one parameter, or without it.
		/// Answers the method's result; null when there is no such method.
		/// </summary>
		internal static object CallMethod(MonoBehaviour behaviour, string methodName, object value, bool logMissing)
		{
			List<MethodInfo> methods = Methods(behaviour.GetType(), methodName);
			if (methods == null)
			{
				if (logMissing) Debug.LogError("Trying to call method " + behaviour.GetType().Name + "." + methodName + " which does not exist.");
				return null;
			}
			MethodInfo withoutValue = methods.Find(delegate(MethodInfo candidate) { return candidate.GetParameters().Length == 0; });
			MethodInfo withValue = methods.Find(delegate(MethodInfo candidate)
			{
				ParameterInfo[] parameters = candidate.GetParameters();
				return parameters.Length == 1 && (value == null || parameters[0].ParameterType.IsInstanceOfType(value));
			});
			MethodInfo method = value != null ? withValue ?? withoutValue : withoutValue ?? withValue;
			if (method == null)
			{
				Debug.LogError("Failed to call function " + methodName + " of class " + behaviour.GetType().Name + " with a " + value.GetType().Name + ".");
				return null;
			}
			ParameterInfo[] found = method.GetParameters();
			object argument = value;
			if (found.Length == 1 && argument == null && found[0].ParameterType.IsValueType) argument = Activator.CreateInstance(found[0].ParameterType);
			return Invoke(behaviour, method, found.Length == 0 ? new object[0] : new object[] { argument });
		}

		/// <summary>SendMessage: every MonoBehaviour of the object that has the method gets the call.</summary>
		internal static bool SendMessageTo(GameObject gameObject, string methodName, object value)
		{
			bool received = false;
			foreach (Component component in gameObject.components.ToArray())
			{
				MonoBehaviour behaviour = component as MonoBehaviour;
				if ((object)behaviour == null || behaviour.isDestroyed || Methods(behaviour.GetType(), methodName) == null) continue;
				received = true;
				CallMethod(behaviour, methodName, value, false);
			}
			return received;
		}

		static object Invoke(MonoBehaviour behaviour, MethodInfo method, object[] arguments)
		{
			try { return method.Invoke(behaviour, arguments); }
			catch (TargetInvocationException exception)
			{
				Debug.LogException(exception.InnerException);
				return null;
			}
			catch (ArgumentException exception)
			{
				Debug.LogException(exception);
				return null;
			}
		}

		/// <summary>Instance methods with at most one parameter, by name, of the type and its bases up to MonoBehaviour (most derived first).</summary>
		static List<MethodInfo> Methods(Type type, string methodName)
		{
			Dictionary<string, List<MethodInfo>> methods;
			if (!methodsByType.TryGetValue(type, out methods))
			{
				methods = new Dictionary<string, List<MethodInfo>>();
				for (Type current = type; current != null && current != typeof(MonoBehaviour); current = current.BaseType)
					foreach (MethodInfo method in current.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (method.IsGenericMethodDefinition || method.GetParameters().Length > 1) continue;
						List<MethodInfo> named;
						if (!methods.TryGetValue(method.Name, out named)) methods[method.Name] = named = new List<MethodInfo>();
						if (!named.Exists(delegate(MethodInfo known) { return known.GetBaseDefinition() == method.GetBaseDefinition(); })) named.Add(method);
					}
				methodsByType[type] = methods;
			}
			List<MethodInfo> result;
			return methods.TryGetValue(methodName, out result) ? result : null;
		}
	}
}
