// Stand-in for what Unity's Instantiate does: a deep copy of a GameObject with its children and
// components. Component fields are copied as Unity serializes them: public or [SerializeField]
// fields (not static, readonly or [NonSerialized]) of serializable types; the engine's own component
// classes have all their fields copied. References to objects inside the copied hierarchy point at
// their copies; arrays, List<T> and [Serializable] classes are copied, not shared. Views (Views.cs)
// set and fill the same fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	static class Cloner
	{
		static readonly Dictionary<Type, List<FieldInfo>> fieldsByType = new Dictionary<Type, List<FieldInfo>>();

		/// <summary>
		/// The copy is a new root object named like the original plus "(Clone)", at the original's world
		/// position and rotation; it is awoken (Awake/OnEnable) once complete, if active.
		/// </summary>
		internal static Object Clone(Object original)
		{
			if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject;
			if ((object)source == null && original is Component) source = ((Component)original).gameObject;
			if ((object)source == null)
			{
				Object copy = original.ShallowCopy();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<Object, Object> copies = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject root = CopyTree(source, null, copies);
			root.name = source.name + "(Clone)";
			root.transform.localPosition = source.transform.position;
			root.transform.localRotation = source.transform.rotation;
			foreach (KeyValuePair<Object, Object> pair in copies)
				if (pair.Key is Component && !(pair.Key is Transform))
					foreach (FieldInfo field in Fields(pair.Key.GetType()))
						field.SetValue(pair.Value, CopyValue(field.GetValue(pair.Key), copies, 0));
			foreach (Object copy in copies.Values)
				if (copy is GameObject)
				{
					((GameObject)copy).isAsset = false;
					PlayerLoop.Register((GameObject)copy);
				}
			PlayerLoop.ActiveStateChanged(root, false);
			return copies[original];
		}

		static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> copies)
		{
			GameObject copy = new GameObject(source.name, true);
			copy.isActiveSelf = source.isActiveSelf;
			copy.layer = source.layer;
			copy.tag = source.tag;
			copies[source] = copy;
			copies[source.transform] = copy.transform;
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localRotation = source.transform.localRotation;
			copy.transform.localScale = source.transform.localScale;
			copy.transform.AttachCopy(parent);
			foreach (Component component in source.components)
			{
				if (component is Transform || component.isDestroyed) continue;
				Component componentCopy = (Component)Activator.CreateInstance(component.GetType(), true);
				componentCopy.ownerObject = copy;
				if (component is Behaviour) ((Behaviour)componentCopy).isEnabled = ((Behaviour)component).isEnabled;
				copy.components.Add(componentCopy);
				copies[component] = componentCopy;
			}
			foreach (Transform child in source.transform.children) CopyTree(child.gameObject, copy.transform, copies);
			return copy;
		}

		static object CopyValue(object value, Dictionary<Object, Object> copies, int depth)
		{
			if (value == null) return null;
			Object engineObject = value as Object;
			if ((object)engineObject != null)
			{
				Object copy;
				return copies.TryGetValue(engineObject, out copy) ? copy : value;
			}
			Type type = value.GetType();
			if (type.IsValueType || value is string) return value;
			Array array = value as Array;
			if (array != null && array.Rank == 1)
			{
				Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), copies, depth + 1), i);
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value) copy.Add(CopyValue(item, copies, depth + 1));
				return copy;
			}
			if (depth < 8 && IsSerializable(type))
			{
				object copy = RuntimeHelpers.GetUninitializedObject(type);
				foreach (FieldInfo field in Fields(type)) field.SetValue(copy, CopyValue(field.GetValue(value), copies, depth + 1));
				return copy;
			}
			return value;
		}

		/// <summary>The fields a copy takes over, from the type down to (not including) the engine's base classes.</summary>
		internal static List<FieldInfo> Fields(Type type)
		{
			List<FieldInfo> fields;
			if (fieldsByType.TryGetValue(type, out fields)) return fields;
			fields = new List<FieldInfo>();
			for (Type current = type; current != null && current != typeof(object) && current != typeof(Object)
				&& current != typeof(Component) && current != typeof(Behaviour) && current != typeof(MonoBehaviour); current = current.BaseType)
				foreach (FieldInfo field in current.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (field.IsInitOnly) continue;
					if (current.Assembly == typeof(Object).Assembly && typeof(Component).IsAssignableFrom(current)) fields.Add(field);
					else if (!field.IsDefined(typeof(NonSerializedAttribute), false) && (field.IsPublic || field.IsDefined(typeof(SerializeField), false)) && IsSerializable(field.FieldType))
						fields.Add(field);
				}
			fieldsByType[type] = fields;
			return fields;
		}

		internal static bool IsSerializable(Type type)
		{
			if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type)) return true;
			if (type.IsArray) return type.GetArrayRank() == 1 && IsSerializable(type.GetElementType());
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(type.GetGenericArguments()[0]);
			if (type.Namespace != null && type.Namespace.StartsWith("System")) return false;
			if (typeof(Delegate).IsAssignableFrom(type) || type.IsInterface || type.IsAbstract) return false;
			return type.IsDefined(typeof(SerializableAttribute), false);
		}
	}
}
