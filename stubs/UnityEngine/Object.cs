// Stand-in for Unity's UnityEngine.Object: the base of every engine object. Keeps the name, answers
// "== null" and "if (obj)" as false once the object is destroyed, and holds the static Destroy,
// Instantiate (a deep copy, see Cloner.cs), DontDestroyOnLoad and FindObject(s)OfType.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSave = 4, NotEditable = 8, HideAndDontSave = 13 }

	public class Object
	{
		internal bool isDestroyed;
		string objectName = "";

		public string name
		{
			get { return GetName(); }
			set { SetName(value); }
		}

		internal virtual string GetName() { return objectName; }
		internal virtual void SetName(string value) { objectName = value; }

		public HideFlags hideFlags { get; set; }

		internal Object ShallowCopy()
		{
			Object copy = (Object)MemberwiseClone();
			copy.isDestroyed = false;
			return copy;
		}

		internal static bool IsNull(Object obj)
		{
			return (object)obj == null || obj.isDestroyed;
		}

		public static implicit operator bool(Object obj) { return !IsNull(obj); }

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = IsNull(a), bNull = IsNull(b);
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public override bool Equals(object other)
		{
			Object otherObject = other as Object;
			if ((object)otherObject == null && other != null) return false;
			return this == otherObject;
		}

		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		/// <summary>Destroyed at the end of the current frame (see PlayerLoop).</summary>
		public static void Destroy(Object obj) { PlayerLoop.DestroyLater(obj, 0f); }

		public static void Destroy(Object obj, float delay) { PlayerLoop.DestroyLater(obj, delay); }

		public static void DestroyImmediate(Object obj) { PlayerLoop.DestroyNow(obj); }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject gameObject = target as GameObject;
			Component component = target as Component;
			if ((object)component != null) gameObject = component.gameObject;
			if ((object)gameObject != null) gameObject.transform.root.gameObject.dontDestroyOnLoad = true;
		}

		public static Object Instantiate(Object original) { return Cloner.Clone(original); }

		public static Object FindObjectOfType(Type type)
		{
			Object[] found = FindObjectsOfType(type);
			return found.Length > 0 ? found[0] : null;
		}

		/// <summary>Components (or GameObjects) of the type on active objects of the scene.</summary>
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject gameObject in PlayerLoop.LiveObjects())
			{
				if (!gameObject.activeInHierarchy) continue;
				if (type.IsInstanceOfType(gameObject)) found.Add(gameObject);
				foreach (Component component in gameObject.components)
					if (type.IsInstanceOfType(component)) found.Add(component);
			}
			return found.ToArray();
		}
	}
}
