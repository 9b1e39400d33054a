// Stand-in for the engine (UnityEngine), headless: Color and Gradient.
using System;

namespace UnityEngine
{
	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color red { get { return new Color(1f, 0f, 0f, 1f); } }
	}

	// Only passed around (a bullet trail's colours); nothing is drawn.
	public class Gradient
	{
	}
}
