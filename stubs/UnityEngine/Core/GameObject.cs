// Stand-in for the engine (UnityEngine), headless: GameObject (a node of the scene graph holding components), the
// component lookups and SendMessage.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions
	{
		DontRequireReceiver = 1
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal Transform m_Transform;
		internal bool m_ActiveSelf = true;
		internal int m_Layer;
		internal bool m_IsPrefabRoot;
		internal bool m_DontDestroyOnLoad;

		public GameObject() : this("New Game Object", false)
		{
		}

		public GameObject(string name, params Type[] components) : this(name, Array.IndexOf(components, typeof(RectTransform)) >= 0)
		{
			foreach (Type type in components)
			{
				if (!typeof(Transform).IsAssignableFrom(type))
				{
					AddComponent(type);
				}
			}
		}

		internal GameObject(string name, bool rectTransform)
		{
			m_Name = name;
			m_Transform = rectTransform ? new RectTransform() : new Transform();
			Attach(m_Transform);
			EngineHost.s_Objects.Add(this);
		}

		public Transform transform
		{
			get { return m_Transform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public int layer
		{
			get { return m_Layer; }
			// Any int is accepted here, while Unity reports an error for a layer outside 0 to 31.
			set { m_Layer = value; }
		}

		public bool activeSelf
		{
			get { return m_ActiveSelf; }
		}

		public bool activeInHierarchy
		{
			get { return m_ActiveSelf && (m_Transform.m_Parent == null || m_Transform.m_Parent.gameObject.activeInHierarchy); }
		}

		/// <summary>In the running scene: not destroyed and not part of a prefab made by EngineHost.CreatePrefab.</summary>
		internal bool IsLive
		{
			get { return !m_Destroyed && !m_Transform.root.gameObject.m_IsPrefabRoot; }
		}

		internal bool Running
		{
			get { return IsLive && activeInHierarchy; }
		}

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value)
			{
				return;
			}
			bool was = Running;
			m_ActiveSelf = value;
			EngineHost.RunningChanged(this, was);
		}

		internal void Attach(Component c)
		{
			c.m_GameObject = this;
			m_Components.Add(c);
			if (c is MonoBehaviour)
			{
				EngineHost.s_Behaviours.Add((MonoBehaviour)c);
			}
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			if (componentType == typeof(RectTransform))
			{
				return m_Transform is RectTransform ? m_Transform : m_Transform.BecomeRect();
			}
			Component c = (Component)Activator.CreateInstance(componentType, true);
			Cloner.FillSerialized(c, 0);
			Attach(c);
			if (Running)
			{
				EngineHost.Activate(c);
			}
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in m_Components)
			{
				if (c is T)
				{
					return (T)(object)c;
				}
			}
			return default(T);
		}

		public T[] GetComponents<T>()
		{
			List<T> result = new List<T>();
			CollectOwn(result);
			return result.ToArray();
		}

		private void CollectOwn<T>(List<T> result)
		{
			foreach (Component c in m_Components)
			{
				if (c is T)
				{
					result.Add((T)(object)c);
				}
			}
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy)
			{
				return default(T);
			}
			T own = GetComponent<T>();
			if (own != null)
			{
				return own;
			}
			foreach (Transform child in m_Transform.m_Children)
			{
				T found = child.gameObject.GetComponentInChildren<T>(includeInactive);
				if (found != null)
				{
					return found;
				}
			}
			return default(T);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> result = new List<T>();
			CollectInChildren(result, includeInactive);
			return result.ToArray();
		}

		private void CollectInChildren<T>(List<T> result, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy)
			{
				return;
			}
			CollectOwn(result);
			foreach (Transform child in m_Transform.m_Children)
			{
				child.gameObject.CollectInChildren(result, includeInactive);
			}
		}

		public T GetComponentInParent<T>(bool includeInactive)
		{
			for (Transform t = m_Transform; t != null; t = t.m_Parent)
			{
				if (includeInactive || t.gameObject.activeInHierarchy)
				{
					T found = t.gameObject.GetComponent<T>();
					if (found != null)
					{
						return found;
					}
				}
			}
			return default(T);
		}

		/// <summary>Calls the method of that name (any visibility, 0 or 1 parameter) on every enabled MonoBehaviour of this object.</summary>
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			// No check is made on whether this GameObject is active in the hierarchy, so an
			// inactive object still runs the method; the engine sends no messages to inactive
			// objects.
			foreach (Component c in m_Components.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b == null || !b.m_Enabled || b.m_Destroyed)
				{
					continue;
				}
				MethodInfo m = Messages.FindWithArgument(b.GetType(), methodName, value);
				if (m != null)
				{
					EngineHost.Call(b, m, m.GetParameters().Length == 0 ? null : new object[] { value });
				}
			}
		}
	}
}
