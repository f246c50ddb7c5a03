// Stand-in for Unity's GameObject: a named object holding a Transform and components, with its own
// active flag. Adding a component to an active object calls its Awake and OnEnable at once; turning
// an object on or off calls OnEnable/OnDisable down its children (see PlayerLoop).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool isActiveSelf = true;
		internal bool dontDestroyOnLoad;
		/// <summary>An asset (a loaded view, see Resources.NewAssetObject) is outside the scene: no lifecycle, not found.</summary>
		internal bool isAsset;
		Transform ownTransform;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, false) { }

		internal GameObject(string name, bool asAsset)
		{
			this.name = name;
			isAsset = asAsset;
			ownTransform = new Transform();
			ownTransform.ownerObject = this;
			components.Add(ownTransform);
			if (!asAsset) PlayerLoop.Register(this);
		}

		public Transform transform { get { return ownTransform; } }

		public GameObject gameObject { get { return this; } }

		public int layer { get; set; }

		public string tag = "Untagged";

		public bool activeSelf { get { return isActiveSelf; } }

		public bool activeInHierarchy
		{
			get { return isActiveSelf && ((object)ownTransform.parent == null || ownTransform.parent.gameObject.activeInHierarchy); }
		}

		public bool active
		{
			get { return activeInHierarchy; }
			set { SetActive(value); }
		}

		/// <summary>True while the object takes part in the frame loop (in the scene, not destroyed, active).</summary>
		internal bool IsRunning { get { return !isAsset && !isDestroyed && activeInHierarchy; } }

		public void SetActive(bool value)
		{
			if (isActiveSelf == value) return;
			bool wasRunning = IsRunning;
			isActiveSelf = value;
			PlayerLoop.ActiveStateChanged(this, wasRunning);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(require.m_Type0) == null) AddComponent(require.m_Type0);
			Component component = (Component)Activator.CreateInstance(type, true);
			component.ownerObject = this;
			components.Add(component);
			if (IsRunning) PlayerLoop.AwakeAndEnable(component);
			return component;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component component in components)
				if (type.IsInstanceOfType(component) && !component.isDestroyed) return component;
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> found = new List<T>();
			foreach (Component component in components)
				if (component is T && !component.isDestroyed) found.Add((T)(object)component);
			return found.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			T[] found = GetComponentsInChildren<T>(false);
			return found.Length > 0 ? found[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		/// <summary>Depth first over this object and its children; inactive objects only when asked.</summary>
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> found = new List<T>();
			CollectInChildren(this, includeInactive, found);
			return found.ToArray();
		}

		static void CollectInChildren<T>(GameObject gameObject, bool includeInactive, List<T> found)
		{
			if (!includeInactive && !gameObject.activeInHierarchy) return;
			foreach (Component component in gameObject.components)
				if (component is T && !component.isDestroyed) found.Add((T)(object)component);
			foreach (Transform child in gameObject.transform.children.ToArray())
				CollectInChildren(child.gameObject, includeInactive, found);
		}

		public Collider collider { get { return GetComponent<Collider>(); } }

		/// <summary>Calls the method of that name on every MonoBehaviour of this object (by reflection).</summary>
		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }

		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }

		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!PlayerLoop.SendMessageTo(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }

		public void BroadcastMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Broadcast(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		static bool Broadcast(GameObject gameObject, string methodName, object value)
		{
			if (!gameObject.activeInHierarchy) return false;
			bool received = PlayerLoop.SendMessageTo(gameObject, methodName, value);
			foreach (Transform child in gameObject.transform.children.ToArray())
				received |= Broadcast(child.gameObject, methodName, value);
			return received;
		}

		/// <summary>An active object of the scene by name, or by path "a/b" (a leading "/" means a root object).</summary>
		public static GameObject Find(string name)
		{
			string[] parts = name.TrimStart('/').Split('/');
			bool fromRoot = name.StartsWith("/");
			foreach (GameObject gameObject in PlayerLoop.LiveObjects())
			{
				if (!gameObject.activeInHierarchy || gameObject.name != parts[parts.Length - 1]) continue;
				Transform current = gameObject.transform;
				int index = parts.Length - 1;
				while (index > 0 && (object)current.parent != null && current.parent.name == parts[index - 1])
				{
					current = current.parent;
					index--;
				}
				if (index == 0 && (!fromRoot || (object)current.parent == null)) return gameObject;
			}
			return null;
		}
	}
}
