// Stand-in for the engine (UnityEngine), headless: Camera, Terrain and ParticleSystem as plain data (nothing is drawn).
using System;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		private float m_FieldOfView = 60f;

		private float m_NearClipPlane = 0.3f;

		private float m_FarClipPlane = 1000f;

		private float m_Depth;

		/// <summary>The first enabled camera on an active object, or null.</summary>
		public static Camera main
		{
			get
			{
				foreach (Camera camera in Object.FindObjectsOfType<Camera>())
				{
					if (camera.enabled && camera.gameObject.activeInHierarchy)
					{
						return camera;
					}
				}
				return null;
			}
		}

		/// <summary>Vertical field of view in degrees.</summary>
		public float fieldOfView
		{
			get { return m_FieldOfView; }
			set { m_FieldOfView = value; }
		}

		public float nearClipPlane
		{
			get { return m_NearClipPlane; }
			set { m_NearClipPlane = value; }
		}

		public float farClipPlane
		{
			get { return m_FarClipPlane; }
			set { m_FarClipPlane = value; }
		}

		public float depth
		{
			get { return m_Depth; }
			set { m_Depth = value; }
		}
	}

	public class Terrain : Behaviour
	{
		/// <summary>The first enabled terrain on an active object, or null.</summary>
		public static Terrain activeTerrain
		{
			get
			{
				foreach (Terrain terrain in Object.FindObjectsOfType<Terrain>())
				{
					if (terrain.enabled && terrain.gameObject.activeInHierarchy)
					{
						return terrain;
					}
				}
				return null;
			}
		}
	}

	/// <summary>Plays and emits without drawing; particleCount counts the particles emitted since the last Clear.</summary>
	public class ParticleSystem : Component
	{
		private bool m_IsPlaying;

		private bool m_IsPaused;

		private int m_ParticleCount;

		public bool isPlaying { get { return m_IsPlaying; } }

		public bool isPaused { get { return m_IsPaused; } }

		public int particleCount { get { return m_ParticleCount; } }

		public void Play()
		{
			Play(true);
		}

		public void Play(bool withChildren)
		{
			foreach (ParticleSystem system in Affected(withChildren))
			{
				system.m_IsPlaying = true;
				system.m_IsPaused = false;
			}
		}

		public void Stop()
		{
			Stop(true);
		}

		public void Stop(bool withChildren)
		{
			foreach (ParticleSystem system in Affected(withChildren))
			{
				system.m_IsPlaying = false;
				system.m_IsPaused = false;
			}
		}

		public void Pause()
		{
			Pause(true);
		}

		public void Pause(bool withChildren)
		{
			foreach (ParticleSystem system in Affected(withChildren))
			{
				if (system.m_IsPlaying)
				{
					system.m_IsPlaying = false;
					system.m_IsPaused = true;
				}
			}
		}

		public void Clear()
		{
			Clear(true);
		}

		public void Clear(bool withChildren)
		{
			foreach (ParticleSystem system in Affected(withChildren))
			{
				system.m_ParticleCount = 0;
			}
		}

		public void Emit(int count)
		{
			if (count > 0)
			{
				m_ParticleCount += count;
			}
		}

		private ParticleSystem[] Affected(bool withChildren)
		{
			if (withChildren)
			{
				return gameObject.GetComponentsInChildren<ParticleSystem>(true);
			}
			return new ParticleSystem[] { this };
		}
	}
}
