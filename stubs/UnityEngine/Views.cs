// Stand-in for what Unity's prefabs hold. A view is a JSON file "<path>.view" under the Resources root
// that Resources.Load builds into an asset GameObject, as a loaded prefab (format: name, active, tag,
// layer (a number or a name), position, scale, components [{ "type": full type name, field: value, ... }], children [...]).
// Serialized references to components that a view leaves out get a new child carrying that component,
// as the prefab would hold one; FillEmptyReferences does the same for objects made in code. An asset that is
// no GameObject is a JSON file "<path>.asset" ({ "type": full type name, field: value, ... }).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace UnityEngine
{
	public static partial class Resources
	{
		static readonly JsonDocumentOptions viewOptions = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };

		/// <summary>
		/// Builds the file "path.view", or answers null when there is none. Its objects are assets (no Awake
		/// until Instantiate), each hung under its parent before its components are added; then the fields
		/// are set from the file and the references it leaves out are filled. A field set to null stays null.
		/// A view naming an unknown type, field, object or asset throws, naming the file.
		/// </summary>
		static Object LoadView(string path)
		{
			string file = Find(path + ".view");
			if (!File.Exists(file)) return null;
			try
			{
				using (JsonDocument document = JsonDocument.Parse(File.ReadAllText(file), viewOptions))
				{
					List<KeyValuePair<Component, JsonElement>> components = new List<KeyValuePair<Component, JsonElement>>();
					GameObject root = BuildObject(document.RootElement, null, Path.GetFileName(path), file, components);
					// Already loaded while its fields are set, so a view that refers back to this one gets this object.
					loaded[path] = root;
					List<List<FieldInfo>> named = new List<List<FieldInfo>>();
					foreach (KeyValuePair<Component, JsonElement> pair in components) named.Add(SetFields(pair.Key, pair.Value, root, file));
					for (int i = 0; i < components.Count; i++) Fill(components[i].Key, components[i].Key, new List<Type>(), named[i]);
					return root;
				}
			}
			catch (Exception exception)
			{
				loaded.Remove(path);
				if (exception is InvalidDataException) throw;
				throw new InvalidDataException("View " + file + ": " + exception.Message, exception);
			}
		}

		/// <summary>
		/// Builds the file "path.asset", or answers null when there is none: an asset that is no GameObject (a
		/// sprite asset, ...), as JSON { "type": its full type name, field: value, ... } with the values as in a view.
		/// </summary>
		static Object LoadAsset(string path)
		{
			string file = Find(path + ".asset");
			if (!File.Exists(file)) return null;
			using (JsonDocument document = JsonDocument.Parse(File.ReadAllText(file), viewOptions))
			{
				JsonElement typeName;
				Type type = document.RootElement.TryGetProperty("type", out typeName) ? FindType(typeName.GetString()) : null;
				if (type == null || !typeof(Object).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type)) throw Bad(file, "no asset type");
				Object asset = (Object)NewValue(type);
				foreach (JsonProperty property in document.RootElement.EnumerateObject())
					if (property.Name != "type")
					{
						FieldInfo field = FindField(type, property.Name, file);
						field.SetValue(asset, ToValue(property.Value, field.FieldType, null, file + ": " + property.Name));
					}
				asset.name = Path.GetFileName(path);
				return asset;
			}
		}

		static GameObject BuildObject(JsonElement element, Transform parent, string defaultName, string file, List<KeyValuePair<Component, JsonElement>> components)
		{
			JsonElement name;
			GameObject gameObject = NewAssetObject(element.TryGetProperty("name", out name) ? name.GetString() : defaultName);
			if ((object)parent != null) gameObject.transform.SetParent(parent, false);
			foreach (JsonProperty property in element.EnumerateObject())
				switch (property.Name)
				{
					case "name": break;
					case "active": gameObject.SetActive(property.Value.GetBoolean()); break;
					case "tag": gameObject.tag = property.Value.GetString(); break;
					case "layer": gameObject.layer = property.Value.ValueKind == JsonValueKind.String ? LayerMask.NameToLayer(property.Value.GetString()) : property.Value.GetInt32(); break;
					case "position": gameObject.transform.localPosition = (Vector3)ToValue(property.Value, typeof(Vector3), null, file + ": position"); break;
					case "scale": gameObject.transform.localScale = (Vector3)ToValue(property.Value, typeof(Vector3), null, file + ": scale"); break;
					case "components":
						foreach (JsonElement entry in property.Value.EnumerateArray())
							components.Add(new KeyValuePair<Component, JsonElement>(gameObject.AddComponent(ComponentType(entry, file)), entry));
						break;
					case "children":
						foreach (JsonElement child in property.Value.EnumerateArray()) BuildObject(child, gameObject.transform, "GameObject", file, components);
						break;
					default: throw Bad(file, "unknown key \"" + property.Name + "\" on object " + gameObject.name);
				}
			return gameObject;
		}

		static Type ComponentType(JsonElement entry, string file)
		{
			JsonElement typeName;
			if (!entry.TryGetProperty("type", out typeName)) throw Bad(file, "a component without \"type\"");
			Type type = FindType(typeName.GetString());
			if (type == null)
			{
				// The game's assembly is loaded on first use of one of its types; a view may come first.
				try { Assembly.Load("Telreto"); }
				catch (FileNotFoundException) { }
				type = FindType(typeName.GetString());
			}
			if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
				throw Bad(file, "no component type " + typeName.GetString());
			return type;
		}

		static Type FindType(string fullName)
		{
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type type = assembly.GetType(fullName);
				if (type != null) return type;
			}
			return null;
		}

		/// <summary>Sets the component's fields named in the entry (a field itself named type as "$type"); answers those fields.</summary>
		static List<FieldInfo> SetFields(Component component, JsonElement entry, GameObject root, string file)
		{
			List<FieldInfo> named = new List<FieldInfo>();
			foreach (JsonProperty property in entry.EnumerateObject())
			{
				if (property.Name == "type") continue;
				string where = file + ": " + component.GetType().FullName + "." + property.Name;
				FieldInfo field = FindField(component.GetType(), property.Name == "$type" ? "type" : property.Name, where);
				field.SetValue(component, ToValue(property.Value, field.FieldType, root, where));
				named.Add(field);
			}
			return named;
		}

		/// <summary>A serialized field (see Cloner.Fields) by name; an engine component's property by its backing field.</summary>
		static FieldInfo FindField(Type type, string name, string where)
		{
			foreach (FieldInfo field in Cloner.Fields(type))
				if (field.Name == name || field.Name == "<" + name + ">k__BackingField") return field;
			throw Bad(where, "no serialized field " + name + " in " + type.FullName);
		}

		/// <summary>
		/// The JSON value as the type: numbers, booleans, strings, enums by name, arrays to T[] or List&lt;T&gt;,
		/// an array to a struct's fields in order (Vector3, Color...), an object to a [Serializable] class
		/// or struct by field name, a string to a reference to an object of the view or (with "@") an asset.
		/// </summary>
		static object ToValue(JsonElement value, Type type, GameObject root, string where)
		{
			if (value.ValueKind == JsonValueKind.Null) return type.IsValueType ? Activator.CreateInstance(type) : null;
			if (!Cloner.IsSerializable(type)) throw Bad(where, "a " + type.FullName + " is not serialized");
			try
			{
				if (typeof(Object).IsAssignableFrom(type)) return Reference(value.GetString(), type, root, where);
				if (type == typeof(string)) return value.GetString();
				if (type == typeof(bool)) return value.GetBoolean();
				if (type.IsEnum) return value.ValueKind == JsonValueKind.String ? Enum.Parse(type, value.GetString()) : Enum.ToObject(type, value.GetInt64());
				if (type.IsPrimitive) return Convert.ChangeType(value.GetDecimal(), type, CultureInfo.InvariantCulture);
				if (type.IsArray || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
				{
					Type elementType = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
					IList list = type.IsArray ? Array.CreateInstance(elementType, value.GetArrayLength()) : (IList)Activator.CreateInstance(type);
					int index = 0;
					foreach (JsonElement item in value.EnumerateArray())
					{
						object converted = ToValue(item, elementType, root, where + "[" + index + "]");
						if (type.IsArray) list[index] = converted;
						else list.Add(converted);
						index++;
					}
					return list;
				}
				object result = NewValue(type);
				if (value.ValueKind == JsonValueKind.Array)
				{
					List<FieldInfo> fields = new List<FieldInfo>(type.GetFields(BindingFlags.Instance | BindingFlags.Public));
					fields.Sort(delegate(FieldInfo a, FieldInfo b) { return a.MetadataToken.CompareTo(b.MetadataToken); });
					int index = 0;
					foreach (JsonElement item in value.EnumerateArray())
					{
						fields[index].SetValue(result, ToValue(item, fields[index].FieldType, root, where));
						index++;
					}
				}
				else
					foreach (JsonProperty property in value.EnumerateObject())
					{
						FieldInfo field = FindField(type, property.Name, where);
						field.SetValue(result, ToValue(property.Value, field.FieldType, root, where + "." + property.Name));
					}
				return result;
			}
			catch (Exception exception)
			{
				if (exception is InvalidDataException) throw;
				throw Bad(where, value.GetRawText() + " is no " + type.FullName + " (" + exception.Message + ")");
			}
		}

		/// <summary>"." the view's root, "a/b" a descendant, "@path" Resources.Load(path); a component of the type on that object.</summary>
		static Object Reference(string text, Type type, GameObject root, string where)
		{
			Object target;
			if (text.StartsWith("@"))
			{
				target = Load(text.Substring(1));
				if ((object)target == null) throw Bad(where, "no asset " + text.Substring(1) + " under " + Root);
			}
			else
			{
				Transform found = text == "." ? root.transform : root.transform.Find(text);
				if ((object)found == null) throw Bad(where, "no object " + text + " in the view");
				target = found.gameObject;
			}
			if (type.IsInstanceOfType(target)) return target;
			GameObject gameObject = target as GameObject;
			Component component = (object)gameObject != null && typeof(Component).IsAssignableFrom(type) ? gameObject.GetComponent(type) : null;
			if ((object)component == null) throw Bad(where, text + " holds no " + type.FullName);
			return component;
		}

		/// <summary>A new value of a struct or [Serializable] class: made by its parameterless constructor, if it has one.</summary>
		static object NewValue(Type type)
		{
			if (type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
				return Activator.CreateInstance(type, true);
			return RuntimeHelpers.GetUninitializedObject(type);
		}

		static Exception Bad(string where, string problem) { return new InvalidDataException("View " + where + ": " + problem); }

		/// <summary>
		/// Gives every serialized field of a component type (or GameObject) that is null a new child object,
		/// named after the field, carrying a component of that type; the new components are filled the same
		/// way, except for a type already on that path. A null [Serializable] class field gets a new instance
		/// (as Unity's loading gives one) whose fields are filled the same way, with children on the component.
		/// A null array or list gets an empty one. Abstract types and interfaces are left alone. On a scene object the new children are
		/// awoken once filled, if their parent is active.
		/// </summary>
		public static void FillEmptyReferences(Component component) { Fill(component, component, new List<Type>(), new List<FieldInfo>()); }

		/// <summary>Fills the holder's fields (the component itself or one of its [Serializable] class values) except those named.</summary>
		static void Fill(object holder, Component component, List<Type> path, List<FieldInfo> named)
		{
			path.Add(holder.GetType());
			foreach (FieldInfo field in Cloner.Fields(holder.GetType()))
			{
				Type type = field.FieldType;
				object current = field.GetValue(holder);
				if (path.Contains(type) || named.Contains(field) && current == null) continue;
				bool list = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
				if (current == null && (type.IsArray || list) && Cloner.IsSerializable(type))
				{
					field.SetValue(holder, type.IsArray ? Array.CreateInstance(type.GetElementType(), 0) : Activator.CreateInstance(type));
					continue;
				}
				if (type.IsClass && !type.IsArray && type != typeof(string) && !typeof(Object).IsAssignableFrom(type)
					&& !list && Cloner.IsSerializable(type))
				{
					if (current == null)
					{
						current = NewValue(type);
						field.SetValue(holder, current);
					}
					Fill(current, component, path, new List<FieldInfo>());
					continue;
				}
				bool fillable = type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) && !type.IsAbstract
					&& type != typeof(Component) && type != typeof(Behaviour) && type != typeof(MonoBehaviour);
				if (!fillable || !Object.IsNull((Object)current)) continue;
				GameObject child = new GameObject(field.Name, component.gameObject.isAsset);
				child.isActiveSelf = false;
				child.transform.SetParent(component.transform, false);
				Object value = child;
				if (type == typeof(Transform)) value = child.transform;
				else if (type != typeof(GameObject))
				{
					Component added = child.AddComponent(type);
					Fill(added, added, path, new List<FieldInfo>());
					value = added;
				}
				field.SetValue(holder, value);
				child.SetActive(true);
			}
			path.RemoveAt(path.Count - 1);
		}
	}
}
