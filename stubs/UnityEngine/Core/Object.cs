// Stand-in for the engine (UnityEngine), headless: the base Object with the engine's "fake null" (a destroyed object
// equals null and converts to false), Instantiate (a deep copy of an object tree), Destroy and the object lookups.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Object
	{
		internal string m_Name = string.Empty;
		internal bool m_Destroyed;

		public string name
		{
			get { return GetName(); }
			set { SetName(value); }
		}

		internal virtual string GetName()
		{
			return m_Name;
		}

		internal virtual void SetName(string value)
		{
			m_Name = value;
		}

		internal Object ShallowCopy()
		{
			return (Object)MemberwiseClone();
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		public override bool Equals(object other)
		{
			if (other == null)
			{
				return m_Destroyed;
			}
			return ReferenceEquals(this, other);
		}

		public override int GetHashCode()
		{
			return RuntimeHelpers.GetHashCode(this);
		}

		private static bool IsNull(Object o)
		{
			return ReferenceEquals(o, null) || o.m_Destroyed;
		}

		public static implicit operator bool(Object o)
		{
			return !IsNull(o);
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = IsNull(a);
			bool bNull = IsNull(b);
			if (aNull || bNull)
			{
				return aNull && bNull;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Cloner.Clone(original, null, false, Vector3.zero, Quaternion.identity);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Cloner.Clone(original, null, true, position, rotation);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
		{
			return (T)Cloner.Clone(original, parent, true, position, rotation);
		}

		/// <summary>Destroys the object at the end of the current frame (of the next frame when called between frames).</summary>
		public static void Destroy(Object obj)
		{
			EngineHost.ScheduleDestroy(obj);
		}

		public static void DestroyImmediate(Object obj)
		{
			EngineHost.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if (go == null && target is Component)
			{
				go = ((Component)target).gameObject;
			}
			if (go != null)
			{
				go.transform.root.gameObject.m_DontDestroyOnLoad = true;
			}
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> result = new List<T>();
			foreach (Object o in EngineHost.FindLive(typeof(T), false))
			{
				result.Add((T)o);
			}
			return result.ToArray();
		}

		public static Object FindObjectOfType(Type type)
		{
			List<Object> found = EngineHost.FindLive(type, true);
			return found.Count > 0 ? found[0] : null;
		}
	}

	/// <summary>Instantiate: copies a GameObject tree with all its components' fields, remapping references into the tree.</summary>
	internal static class Cloner
	{
		private const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		public static Object Clone(Object original, Transform parent, bool hasPose, Vector3 position, Quaternion rotation)
		{
			if (ReferenceEquals(original, null) || original.m_Destroyed)
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject source = original as GameObject;
			if (source == null && original is Component)
			{
				source = ((Component)original).gameObject;
			}
			if (source == null)
			{
				// Any other Object is copied member by member, so its reference fields, such as
				// lists, stay shared with the original; the engine copies such an object through
				// serialization instead.
				Object plain = original.ShallowCopy();
				plain.m_Name = original.m_Name + "(Clone)";
				return plain;
			}
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<Component> sources = new List<Component>();
			GameObject root = CopyTree(source, null, map, sources);
			root.m_Name = source.m_Name + "(Clone)";
			foreach (Component c in sources)
			{
				CopyFields(c, map[c], c.GetType(), map);
			}

			Transform t = root.transform;
			Transform from = source.transform;
			if (parent != null)
			{
				t.m_Parent = parent;
				parent.m_Children.Add(t);
			}
			if (hasPose)
			{
				t.position = position;
				t.rotation = rotation;
			}
			else if (parent == null)
			{
				t.position = from.position;
				t.rotation = from.rotation;
			}
			EngineHost.ActivateTree(root);
			return (Object)map[original];
		}

		private static GameObject CopyTree(GameObject src, Transform parent, Dictionary<object, object> map, List<Component> sources)
		{
			GameObject go = new GameObject(src.m_Name, src.transform is RectTransform);
			map[src] = go;
			go.m_Layer = src.m_Layer;
			go.m_ActiveSelf = src.m_ActiveSelf;
			Transform t = go.transform;
			map[src.transform] = t;
			t.m_LocalPosition = src.transform.m_LocalPosition;
			t.m_LocalRotation = src.transform.m_LocalRotation;
			t.m_LocalScale = src.transform.m_LocalScale;
			if (t is RectTransform)
			{
				sources.Add(src.transform);
			}
			if (parent != null)
			{
				t.m_Parent = parent;
				parent.m_Children.Add(t);
			}
			foreach (Component c in src.m_Components)
			{
				if (c is Transform)
				{
					continue;
				}
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				if (c is Behaviour)
				{
					((Behaviour)copy).m_Enabled = ((Behaviour)c).m_Enabled;
				}
				go.Attach(copy);
				map[c] = copy;
				sources.Add(c);
			}
			foreach (Transform child in src.transform.m_Children)
			{
				CopyTree(child.gameObject, t, map, sources);
			}
			return go;
		}

		/// <summary>What the engine's serializer does for every script and asset it makes: a serialized field (public or
		/// [SerializeField]) of a string, array, List or [Serializable] class type is never null.</summary>
		internal static void FillSerialized(object target, int depth)
		{
			for (Type t = target.GetType(); depth < 8 && t != null && t != typeof(object) && !IsEngineBookkeeping(t); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(Fields))
				{
					if (f.IsInitOnly || f.IsNotSerialized || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) || f.GetValue(target) != null)
					{
						continue;
					}
					Type type = f.FieldType;
					if (type == typeof(string))
					{
						f.SetValue(target, string.Empty);
					}
					else if (type.IsArray && type.GetArrayRank() == 1)
					{
						f.SetValue(target, Array.CreateInstance(type.GetElementType(), 0));
					}
					else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
					{
						f.SetValue(target, Activator.CreateInstance(type));
					}
					else if (IsPlainSerializable(type) && !type.IsAbstract && !type.ContainsGenericParameters)
					{
						object value = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
							? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
						FillSerialized(value, depth + 1);
						f.SetValue(target, value);
					}
				}
			}
		}

		private static bool IsPlainSerializable(Type type)
		{
			return type.IsClass && !typeof(Object).IsAssignableFrom(type) && !typeof(Delegate).IsAssignableFrom(type)
				&& type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(object).Assembly;
		}

		private static bool IsEngineBookkeeping(Type t)
		{
			return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform);
		}

		/// <summary>
		/// Every field of each declared type is copied, private ones without SerializeField and
		/// NonSerialized ones too. The engine copies only serialized fields, so in Unity a clone's
		/// non-serialized fields keep their initial values.
		/// </summary>
		private static void CopyFields(object src, object dst, Type type, Dictionary<object, object> map)
		{
			for (Type t = type; t != null && t != typeof(object) && !IsEngineBookkeeping(t); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(Fields))
				{
					f.SetValue(dst, Remap(f.GetValue(src), map));
				}
			}
		}

		private static object Remap(object value, Dictionary<object, object> map)
		{
			if (value == null)
			{
				return null;
			}
			object mapped;
			if (map.TryGetValue(value, out mapped))
			{
				return mapped;
			}
			Type type = value.GetType();
			if (value is Object || value is string || type.IsValueType)
			{
				return value;
			}
			if (value is Delegate)
			{
				return RemapDelegate((Delegate)value, map);
			}
			if (value is Array)
			{
				Array array = (Array)((Array)value).Clone();
				map[value] = array;
				if (array.Rank == 1 && !type.GetElementType().IsValueType)
				{
					for (int i = 0; i < array.Length; i++)
					{
						array.SetValue(Remap(array.GetValue(i), map), i);
					}
				}
				return array;
			}
			// A List is rebuilt item by item, so each element is remapped into the copied tree in
			// the same way.
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(type);
				map[value] = list;
				foreach (object item in (IList)value)
				{
					list.Add(Remap(item, map));
				}
				return list;
			}
			// An object reached through two fields becomes one shared copy here, because the map
			// returns the copy made first. The engine serializes such classes by value, so each
			// field gets its own copy.
			if (IsPlainSerializable(type))
			{
				object copy = RuntimeHelpers.GetUninitializedObject(type);
				map[value] = copy;
				CopyFields(value, copy, type, map);
				return copy;
			}
			return value;
		}

		// A listener bound to an object of the copied tree is bound to its copy (like the engine's persistent listeners).
		private static Delegate RemapDelegate(Delegate value, Dictionary<object, object> map)
		{
			Delegate result = null;
			// Listeners added at runtime with AddListener sit in a private List of delegates,
			// which this copy keeps and rebinds. Unity drops runtime listeners on Instantiate, so
			// there a clone's UnityEvent has none.
			foreach (Delegate part in value.GetInvocationList())
			{
				object target;
				Delegate next = part;
				if (part.Target != null && map.TryGetValue(part.Target, out target))
				{
					next = Delegate.CreateDelegate(part.GetType(), target, part.Method);
				}
				result = Delegate.Combine(result, next);
			}
			return result;
		}
	}
}
