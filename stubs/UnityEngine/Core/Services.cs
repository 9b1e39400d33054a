// Stand-in for the engine (UnityEngine), headless: the clock (Time), Application, Debug (console log kept in a list),
// PlayerPrefs (in memory), Ping (sends nothing) and Cursor (plain settings).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Time
	{
		internal static double s_Time;
		internal static double s_UnscaledTime;
		internal static double s_FixedTime;
		private static float s_DeltaTime;
		private static float s_UnscaledDeltaTime;
		private static bool s_InFixedStep;
		private static int s_FrameCount;
		private const float s_FixedDeltaTime = 0.02f;

		/// <summary>Scaled frame time; inside FixedUpdate and physics it is fixedDeltaTime, as in the engine.</summary>
		public static float deltaTime
		{
			get { return s_InFixedStep ? s_FixedDeltaTime : s_DeltaTime; }
		}

		public static float time
		{
			get { return (float)(s_InFixedStep ? s_FixedTime : s_Time); }
		}

		public static float unscaledTime
		{
			get { return (float)s_UnscaledTime; }
		}

		public static float unscaledDeltaTime
		{
			get { return s_UnscaledDeltaTime; }
		}

		public static float fixedDeltaTime
		{
			get { return s_FixedDeltaTime; }
		}

		public static int frameCount
		{
			get { return s_FrameCount; }
		}

		internal static void BeginFrame(float unscaledDelta)
		{
			s_FrameCount++;
			s_UnscaledDeltaTime = unscaledDelta;
			s_DeltaTime = unscaledDelta;
			s_UnscaledTime += unscaledDelta;
			s_Time += s_DeltaTime;
		}

		internal static void BeginFixedStep()
		{
			s_FixedTime += s_FixedDeltaTime;
			s_InFixedStep = true;
		}

		internal static void EndFixedStep()
		{
			s_InFixedStep = false;
		}

		internal static void Reset()
		{
			s_Time = s_UnscaledTime = s_FixedTime = 0;
			s_DeltaTime = s_UnscaledDeltaTime = 0f;
			s_InFixedStep = false;
			s_FrameCount = 0;
		}
	}

	public static class Application
	{
		public static bool isEditor
		{
			get { return false; }
		}

		/// <summary>Set by Quit(); the host reads it (OnApplicationQuit is sent after the frame, or at once between frames).</summary>
		public static bool QuitRequested { get; internal set; }

		public static string loadedLevelName
		{
			get { return SceneManagement.SceneManager.GetActiveScene().name; }
		}

		public static void Quit()
		{
			QuitRequested = true;
			if (!EngineHost.s_InFrame)
			{
				EngineHost.Quit();
			}
		}
	}

	/// <summary>Writes to the console and keeps every line in Messages (warnings prefixed "Warning: ", errors "Error: ").</summary>
	public static class Debug
	{
		public static readonly List<string> Messages = new List<string>();

		private static void Write(string prefix, object message)
		{
			string text = prefix + (message == null ? "Null" : message.ToString());
			Messages.Add(text);
			Console.WriteLine(text);
		}

		public static void Log(object message)
		{
			Write(string.Empty, message);
		}

		public static void LogWarning(object message)
		{
			Write("Warning: ", message);
		}

		public static void LogError(object message)
		{
			Write("Error: ", message);
		}

		public static void LogError(object message, Object context)
		{
			Write("Error: ", message);
		}

		// Nothing is drawn headless; the calls are accepted.
		public static void DrawLine(Vector3 start, Vector3 end, Color color = default(Color), float duration = 0f, bool depthTest = true)
		{
		}
	}

	public static class PlayerPrefs
	{
		private static readonly Dictionary<string, object> s_Values = new Dictionary<string, object>();

		private static T Get<T>(string key, T defaultValue)
		{
			object value;
			return s_Values.TryGetValue(key, out value) && value is T ? (T)value : defaultValue;
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			return Get(key, defaultValue);
		}

		public static string GetString(string key, string defaultValue = "")
		{
			return Get(key, defaultValue);
		}

		public static void SetInt(string key, int value)
		{
			s_Values[key] = value;
		}

		public static void SetString(string key, string value)
		{
			s_Values[key] = value;
		}

		public static bool HasKey(string key)
		{
			return s_Values.ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			s_Values.Remove(key);
		}

		public static void DeleteAll()
		{
			s_Values.Clear();
		}

		// The values live in memory only; there is nothing to write.
		public static void Save()
		{
		}
	}

	/// <summary>Sends nothing: done on the frame after it was made, with a time of 0 ms.</summary>
	public sealed class Ping
	{
		private readonly int m_Frame;

		public Ping(string address)
		{
			m_Frame = Time.frameCount;
		}

		public bool isDone
		{
			get { return Time.frameCount > m_Frame; }
		}

		public int time
		{
			get { return isDone ? 0 : -1; }
		}

		public void DestroyPing()
		{
		}
	}

	public enum CursorLockMode
	{
		None = 0,
		Locked = 1
	}

	public static class Cursor
	{
		public static CursorLockMode lockState { get; set; }

		public static bool visible { get; set; } = true;
	}
}
