// Stand-in for the engine (UnityEngine), headless: Input reads keys, mouse buttons and axes that the host feeds
// (HoldKey, ReleaseKey, ReleaseAll, SetAxis); the state is sampled at the start of each frame, so Down/Up edges are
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

		// ---- host side ----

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

		// ---- script side ----

		public static bool GetKey(KeyCode key)
		{
			return s_Now.Contains(key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return s_Now.Contains(key) && !s_Previous.Contains(key);
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return !s_Now.Contains(key) && s_Previous.Contains(key);
		}

		public static bool GetMouseButton(int button)
		{
			return GetKey(KeyCode.Mouse0 + button);
		}

		public static bool GetMouseButtonDown(int button)
		{
			return GetKeyDown(KeyCode.Mouse0 + button);
		}

		public static bool GetMouseButtonUp(int button)
		{
			return GetKeyUp(KeyCode.Mouse0 + button);
		}

		public static float GetAxis(string axisName)
		{
			float value;
			return s_Axes.TryGetValue(axisName, out value) ? value : 0f;
		}

		public static float GetAxisRaw(string axisName)
		{
			return GetAxis(axisName);
		}
	}

	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Tab = 9,
		Return = 13,
		Pause = 19,
		Escape = 27,
		Space = 32,
		Alpha0 = 48,
		Alpha1 = 49,
		Alpha2 = 50,
		Alpha3 = 51,
		Alpha4 = 52,
		Alpha5 = 53,
		Alpha6 = 54,
		Alpha7 = 55,
		Alpha8 = 56,
		Alpha9 = 57,
		A = 97,
		B = 98,
		C = 99,
		D = 100,
		E = 101,
		F = 102,
		G = 103,
		H = 104,
		I = 105,
		J = 106,
		K = 107,
		L = 108,
		M = 109,
		N = 110,
		O = 111,
		P = 112,
		Q = 113,
		R = 114,
		S = 115,
		T = 116,
		U = 117,
		V = 118,
		W = 119,
		X = 120,
		Y = 121,
		Z = 122,
		Delete = 127,
		Keypad0 = 256,
		Keypad1 = 257,
		Keypad2 = 258,
		Keypad3 = 259,
		Keypad4 = 260,
		Keypad5 = 261,
		Keypad6 = 262,
		Keypad7 = 263,
		Keypad8 = 264,
		Keypad9 = 265,
		KeypadEnter = 271,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276,
		Insert = 277,
		Home = 278,
		End = 279,
		PageUp = 280,
		PageDown = 281,
		F1 = 282,
		F2 = 283,
		F3 = 284,
		F4 = 285,
		F5 = 286,
		F6 = 287,
		F7 = 288,
		F8 = 289,
		F9 = 290,
		F10 = 291,
		F11 = 292,
		F12 = 293,
		CapsLock = 301,
		RightShift = 303,
		LeftShift = 304,
		RightControl = 305,
		LeftControl = 306,
		RightAlt = 307,
		LeftAlt = 308,
		Mouse0 = 323,
		Mouse1 = 324,
		Mouse2 = 325,
		Mouse3 = 326,
		Mouse4 = 327,
		Mouse5 = 328,
		Mouse6 = 329
	}
}
