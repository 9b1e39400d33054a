// Stand-in for the engine (UnityEngine), headless: Input reads keys, mouse buttons and axes that the host feeds
// (HoldKey, ReleaseKey, ReleaseAll, SetAxis); the state is sampled at the start of each frame, so Down edges are
// relative to the previous frame. KeyCode holds the engine's key numbers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		private static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
		private static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
		private static HashSet<KeyCode> s_Now = new HashSet<KeyCode>();
		private static HashSet<KeyCode> s_Previous = new HashSet<KeyCode>();

		public static void HoldKey(KeyCode key)
		{
			s_Held.Add(key);
		}

		public static void ReleaseKey(KeyCode key)
		{
			s_Held.Remove(key);
		}

		/// <summary>Releases every key and button and sets every axis back to 0.</summary>
		public static void ReleaseAll()
		{
			s_Held.Clear();
			s_Axes.Clear();
		}

		public static void SetAxis(string axisName, float value)
		{
			s_Axes[axisName] = value;
		}

		internal static void BeginFrame()
		{
			HashSet<KeyCode> previous = s_Previous;
			s_Previous = s_Now;
			previous.Clear();
			previous.UnionWith(s_Held);
			s_Now = previous;
		}

		internal static void Reset()
		{
			ReleaseAll();
			s_Now.Clear();
			s_Previous.Clear();
		}

		public static bool GetKey(KeyCode key)
		{
			return s_Now.Contains(key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return s_Now.Contains(key) && !s_Previous.Contains(key);
		}

		public static bool GetMouseButton(int button)
		{
			return GetKey(KeyCode.Mouse0 + button);
		}

		public static float GetAxis(string axisName)
		{
			float value;
			return s_Axes.TryGetValue(axisName, out value) ? value : 0f;
		}
	}

	public enum KeyCode
	{
		None = 0,
		Tab = 9,
		Space = 32,
		Alpha1 = 49,
		Alpha2 = 50,
		Alpha3 = 51,
		Alpha4 = 52,
		A = 97,
		B = 98,
		D = 100,
		E = 101,
		G = 103,
		M = 109,
		Q = 113,
		R = 114,
		S = 115,
		V = 118,
		W = 119,
		X = 120,
		Z = 122,
		LeftShift = 304,
		LeftControl = 306,
		Mouse0 = 323,
		Mouse1 = 324,
		Mouse2 = 325
	}
}
