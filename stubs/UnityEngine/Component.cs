// Stand-in for Unity's Component and Behaviour: a part of a GameObject. Component forwards the
// GameObject's lookups and messages; Behaviour adds the enabled flag, whose change calls
// OnEnable/OnDisable on an active object.
namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject ownerObject;
		internal bool awakeCalled;

		public GameObject gameObject { get { return ownerObject; } }

		public Transform transform { get { return (object)ownerObject == null ? null : ownerObject.transform; } }

		internal override string GetName() { return (object)ownerObject == null ? base.GetName() : ownerObject.name; }

		internal override void SetName(string value)
		{
			if ((object)ownerObject == null) base.SetName(value);
			else ownerObject.name = value;
		}

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }

		public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }

		public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }

		public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }

		public Animation animation { get { return GetComponent<Animation>(); } }

		public Camera camera { get { return GetComponent<Camera>(); } }

		public Collider collider { get { return GetComponent<Collider>(); } }

		public Collider2D collider2D { get { return GetComponent<Collider2D>(); } }

		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		public void SendMessage(string methodName) { gameObject.SendMessage(methodName); }

		public void SendMessage(string methodName, object value) { gameObject.SendMessage(methodName, value); }

		public void SendMessage(string methodName, object value, SendMessageOptions options) { gameObject.SendMessage(methodName, value, options); }
	}

	public class Behaviour : Component
	{
		internal bool isEnabled = true;
		internal bool enableCalled;

		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled == value) return;
				isEnabled = value;
				PlayerLoop.EnabledChanged(this);
			}
		}
	}
}
