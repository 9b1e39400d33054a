// Stand-in for the engine (UnityEngine), headless: Camera, Terrain and ParticleSystem as plain data (nothing is drawn).
using System;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
	}

	public class Terrain : Behaviour
	{
	}

	/// <summary>Emits without drawing; particleCount counts the particles emitted.</summary>
	public class ParticleSystem : Component
	{
		private int m_ParticleCount;

		public int particleCount { get { return m_ParticleCount; } }

		/// <summary>Nothing is drawn, so playing changes nothing visible here.</summary>
		public void Play()
		{
		}

		public void Emit(int count)
		{
			if (count > 0)
			{
				m_ParticleCount += count;
			}
		}
	}
}
