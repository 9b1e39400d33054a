// Stand-in for the engine (UnityEngine), headless: the player loop the host drives (EngineHost), the object registry,
// message delivery, deferred destroys, scene loading and prefabs.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class EngineHost
	{
		private sealed class SceneEntry
		{
			public string Name;
			public int BuildIndex;
			public Action Build;
		}

		/// <summary>Exceptions thrown by messages and coroutines: caught, logged with Debug.LogError, and kept here.</summary>
		public static readonly List<Exception> Exceptions = new List<Exception>();

		/// <summary>Raised by Reset so other static state holding engine objects can clear itself.</summary>
		public static event Action OnReset;

		internal static readonly List<GameObject> s_Objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		internal static bool s_InFrame;
		private static readonly List<Object> s_PendingDestroys = new List<Object>();
		private static readonly List<SceneEntry> s_Scenes = new List<SceneEntry>();
		private static List<MonoBehaviour> s_DeferredAwake;
		private static bool s_LoadingScene;
		private static bool s_HasPendingScene;
		private static string s_PendingSceneName;
		private static int s_PendingSceneIndex;
		private static double s_FixedAccumulator;
		private static bool s_QuitSent;

		/// <summary>One frame: Start for new scripts, fixed steps (FixedUpdate + physics), Start, Update, coroutines,
		/// LateUpdate, end-of-frame coroutines, destroys, then a pending scene load and a requested quit.</summary>
		public static void RunFrame(float deltaTime)
		{
			s_InFrame = true;
			try
			{
				Time.BeginFrame(deltaTime);
				Input.BeginFrame();
				StartPass();
				s_FixedAccumulator += Time.deltaTime;
				// Unlike the engine, no maximum delta time caps the fixed steps in one frame, so a
				// long frame runs them all: RunFrame(1f) runs 50 steps of 0.02. The 1e-6 slack
				// lets a 0.02 frame run its step even when float rounding leaves the accumulator
				// just below fixedDeltaTime.
				while (s_FixedAccumulator >= Time.fixedDeltaTime - 1e-6)
				{
					s_FixedAccumulator -= Time.fixedDeltaTime;
					Time.BeginFixedStep();
					try
					{
						MessagePass("FixedUpdate");
						Physics.Simulate(Time.fixedDeltaTime);
					}
					finally
					{
						Time.EndFixedStep();
					}
				}
				StartPass();
				MessagePass("Update");
				Coroutines.Tick(false);
				MessagePass("LateUpdate");
				Coroutines.Tick(true);
				ProcessDestroys();
			}
			finally
			{
				s_InFrame = false;
			}
			LoadPendingScene();
			if (Application.QuitRequested && !s_QuitSent)
			{
				Quit();
			}
		}

		public static void RunFrames(int count, float deltaTime = 1f / 60f)
		{
			for (int i = 0; i < count; i++)
			{
				RunFrame(deltaTime);
			}
		}

		public static void RunFor(float seconds, float deltaTime = 1f / 60f)
		{
			RunFrames((int)Math.Ceiling(seconds / deltaTime - 1e-4), deltaTime);
		}

		/// <summary>Sends OnApplicationQuit to every running script (also done after a frame in which Application.Quit was called).</summary>
		public static void Quit()
		{
			s_QuitSent = true;
			foreach (MonoBehaviour b in s_Behaviours.ToArray())
			{
				if (!b.m_Destroyed && b.m_Awoken && b.m_GameObject.Running)
				{
					Send(b, "OnApplicationQuit");
				}
			}
		}

		/// <summary>Destroys everything (scene, kept objects, prefabs) and clears the clock, input, PlayerPrefs, scenes,
		/// physics, logs and exceptions; then calls the SubsystemRegistration [RuntimeInitializeOnLoadMethod] methods and
		/// raises OnReset.</summary>
		public static void Reset()
		{
			foreach (GameObject go in s_Objects.ToArray())
			{
				if (go.m_Transform.m_Parent == null)
				{
					DestroyNow(go);
				}
			}
			s_Objects.Clear();
			s_Behaviours.Clear();
			s_PendingDestroys.Clear();
			s_Scenes.Clear();
			Coroutines.Clear();
			s_DeferredAwake = null;
			s_LoadingScene = false;
			s_HasPendingScene = false;
			s_FixedAccumulator = 0;
			s_QuitSent = false;
			Time.Reset();
			Input.Reset();
			PlayerPrefs.DeleteAll();
			Application.QuitRequested = false;
			Cursor.lockState = CursorLockMode.None;
			Cursor.visible = true;
			SceneManager.s_Active = new Scene(string.Empty, -1);
			Physics.ResetState();
			RunSubsystemRegistration();
			if (OnReset != null)
			{
				OnReset();
			}
			Exceptions.Clear();
			Debug.Messages.Clear();
		}

		/// <summary>Like the engine at start-up: calls each static, parameterless method marked
		/// [RuntimeInitializeOnLoadMethod(SubsystemRegistration)] in the loaded assemblies that use the engine (one not yet
		/// loaded still has its statics at their defaults).</summary>
		private static void RunSubsystemRegistration()
		{
			string engine = typeof(EngineHost).Assembly.GetName().Name;
			BindingFlags statics = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (assembly.IsDynamic || !Array.Exists(assembly.GetReferencedAssemblies(), a => a.Name == engine))
				{
					continue;
				}
				foreach (Type type in assembly.GetTypes())
				{
					foreach (MethodInfo m in type.GetMethods(statics))
					{
						RuntimeInitializeOnLoadMethodAttribute a = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
						if (a != null && a.loadType == RuntimeInitializeLoadType.SubsystemRegistration && m.GetParameters().Length == 0)
						{
							m.Invoke(null, null);
						}
					}
				}
			}
		}

		public static void RegisterScene(string name, int buildIndex, Action build)
		{
			s_Scenes.Add(new SceneEntry { Name = name, BuildIndex = buildIndex, Build = build });
		}

		/// <summary>A GameObject outside the scene: no messages, not found by FindObjectOfType, kept over scene loads.
		/// Children parented under it are prefab parts too.</summary>
		public static GameObject CreatePrefab(string name)
		{
			GameObject go = new GameObject(name);
			go.m_IsPrefabRoot = true;
			return go;
		}

		internal static void Send(MonoBehaviour b, string message)
		{
			MethodInfo m = Messages.Find(b.GetType(), message);
			if (m != null)
			{
				Call(b, m, null);
			}
		}

		internal static void Call(MonoBehaviour b, MethodInfo m, object[] args)
		{
			try
			{
				m.Invoke(b, args);
			}
			catch (TargetInvocationException e)
			{
				Report(e.InnerException ?? e, b);
			}
		}

		internal static void Report(Exception e, Object context)
		{
			Exceptions.Add(e);
			Debug.LogError(e, context);
		}

		private static void StartPass()
		{
			foreach (MonoBehaviour b in s_Behaviours.ToArray())
			{
				if (!b.m_Started && b.m_Awoken && b.m_Enabled && !b.m_Destroyed && b.m_GameObject.Running)
				{
					b.m_Started = true;
					Send(b, "Start");
				}
			}
		}

		private static void MessagePass(string message)
		{
			foreach (MonoBehaviour b in s_Behaviours.ToArray())
			{
				if (b.m_Started && b.m_Enabled && !b.m_Destroyed && b.m_GameObject.Running)
				{
					Send(b, message);
				}
			}
		}

		/// <summary>Awake (once) and OnEnable for a script whose object is running; deferred while a scene builder runs.</summary>
		internal static void Activate(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b == null)
			{
				return;
			}
			if (s_DeferredAwake != null)
			{
				s_DeferredAwake.Add(b);
				return;
			}
			if (!b.m_Awoken && !b.m_Destroyed && b.m_GameObject.Running)
			{
				b.m_Awoken = true;
				Send(b, "Awake");
			}
			if (b.m_Awoken && b.m_Enabled && !b.m_OnEnableCalled && !b.m_Destroyed && b.m_GameObject.Running)
			{
				b.m_OnEnableCalled = true;
				Send(b, "OnEnable");
			}
		}

		internal static void SetEnabledState(MonoBehaviour b, bool enabled)
		{
			if (enabled && !b.m_OnEnableCalled)
			{
				b.m_OnEnableCalled = true;
				Send(b, "OnEnable");
			}
			else if (!enabled && b.m_OnEnableCalled)
			{
				b.m_OnEnableCalled = false;
				Send(b, "OnDisable");
			}
		}

		/// <summary>After SetActive or SetParent: activates or deactivates the subtree if its running state changed.</summary>
		internal static void RunningChanged(GameObject go, bool was)
		{
			bool now = go.Running;
			if (was != now)
			{
				Propagate(go, now);
			}
		}

		internal static void ActivateTree(GameObject root)
		{
			if (root.Running)
			{
				Propagate(root, true);
			}
		}

		private static void Propagate(GameObject go, bool on)
		{
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (on)
				{
					Activate(c);
				}
				else if (b != null)
				{
					SetEnabledState(b, false);
					Coroutines.Stop(b);
				}
			}
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
			{
				if (child.gameObject.m_ActiveSelf)
				{
					Propagate(child.gameObject, on);
				}
			}
		}

		internal static List<Object> FindLive(Type type, bool firstOnly)
		{
			List<Object> result = new List<Object>();
			foreach (GameObject go in s_Objects)
			{
				if (!go.Running)
				{
					continue;
				}
				if (type.IsInstanceOfType(go))
				{
					result.Add(go);
				}
				foreach (Component c in go.m_Components)
				{
					if (type.IsInstanceOfType(c))
					{
						result.Add(c);
					}
				}
				if (firstOnly && result.Count > 0)
				{
					break;
				}
			}
			return result;
		}

		internal static void ScheduleDestroy(Object obj)
		{
			if (!ReferenceEquals(obj, null) && !obj.m_Destroyed)
			{
				s_PendingDestroys.Add(obj);
			}
		}

		private static void ProcessDestroys()
		{
			while (s_PendingDestroys.Count > 0)
			{
				Object pending = s_PendingDestroys[0];
				s_PendingDestroys.RemoveAt(0);
				DestroyNow(pending);
			}
			s_Behaviours.RemoveAll(b => b.m_Destroyed);
		}

		internal static void DestroyNow(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.m_Destroyed)
			{
				return;
			}
			GameObject go = obj as GameObject;
			Component component = obj as Component;
			if (go != null)
			{
				Transform t = go.m_Transform;
				if (t.m_Parent != null)
				{
					t.m_Parent.m_Children.Remove(t);
					t.m_Parent = null;
				}
				DestroyTree(go);
			}
			else if (component is Transform)
			{
				Debug.LogError("Destroying the transform component is not permitted. Destroy the game object instead.", component);
			}
			else if (component != null)
			{
				DestroyComponent(component);
				component.m_GameObject.m_Components.Remove(component);
			}
			else
			{
				obj.m_Destroyed = true;
			}
		}

		private static void DestroyTree(GameObject go)
		{
			foreach (Component c in go.m_Components.ToArray())
			{
				DestroyComponent(c);
			}
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
			{
				DestroyTree(child.gameObject);
			}
			go.m_Destroyed = true;
			s_Objects.Remove(go);
		}

		private static void DestroyComponent(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null)
			{
				SetEnabledState(b, false);
				if (b.m_Awoken)
				{
					Send(b, "OnDestroy");
				}
				Coroutines.Stop(b);
			}
			c.m_Destroyed = true;
		}

		internal static void RequestScene(string name, int buildIndex)
		{
			s_HasPendingScene = true;
			s_PendingSceneName = name;
			s_PendingSceneIndex = buildIndex;
			if (!s_InFrame && !s_LoadingScene)
			{
				LoadPendingScene();
			}
		}

		private static void LoadPendingScene()
		{
			while (s_HasPendingScene)
			{
				s_HasPendingScene = false;
				s_LoadingScene = true;
				try
				{
					LoadSceneNow(s_PendingSceneName, s_PendingSceneIndex);
				}
				finally
				{
					s_LoadingScene = false;
				}
			}
		}

		private static void LoadSceneNow(string name, int buildIndex)
		{
			SceneEntry entry = s_Scenes.Find(s => name != null ? s.Name == name : s.BuildIndex == buildIndex);
			foreach (GameObject go in s_Objects.ToArray())
			{
				if (go.m_Transform.m_Parent == null && !go.m_DontDestroyOnLoad && go.IsLive)
				{
					DestroyNow(go);
				}
			}
			s_Behaviours.RemoveAll(b => b.m_Destroyed);
			// A scene with no registered builder still replaces the current one here: its roots
			// are already destroyed, and an empty scene becomes active with a warning. The engine
			// instead logs an error and keeps the current scene.
			if (entry == null)
			{
				SceneManager.s_Active = new Scene(name ?? string.Empty, buildIndex);
				Debug.LogWarning("Scene '" + (name ?? buildIndex.ToString()) + "' has no registered builder: loaded an empty scene.");
				return;
			}
			SceneManager.s_Active = new Scene(entry.Name, entry.BuildIndex);
			// Like the engine, which loads a scene's data before any Awake: scripts added by the builder wake when it returns.
			List<MonoBehaviour> deferred = new List<MonoBehaviour>();
			s_DeferredAwake = deferred;
			try
			{
				entry.Build();
			}
			finally
			{
				s_DeferredAwake = null;
			}
			foreach (MonoBehaviour b in deferred)
			{
				Activate(b);
			}
		}
	}
}
