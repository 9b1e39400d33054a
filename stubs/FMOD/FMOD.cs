// Stand-in for the FMOD sound library (FMOD, FMOD.Studio, FMODUnity): a silent sound device. Event instances keep their
// state (playback state, timeline position advancing with engine time while playing, parameters, 3D attributes) so
// callers and tests can read it back. Nothing is heard.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FMOD
{
	public enum RESULT
	{
		OK = 0,
		ERR_INVALID_HANDLE = 30,
	}

	public struct VECTOR
	{
		public float x;
		public float y;
		public float z;
	}

	public struct ATTRIBUTES_3D
	{
		public VECTOR position;
		public VECTOR velocity;
		public VECTOR forward;
		public VECTOR up;
	}
}

namespace FMOD.Studio
{
	// PLAYING is 0, as in the library, so `new PLAYBACK_STATE()` reads as PLAYING.
	public enum PLAYBACK_STATE
	{
		PLAYING = 0,
		STOPPED = 2,
	}

	public enum STOP_MODE
	{
		IMMEDIATE = 1,
	}

	// A handle: copies share one instance; the default handle is invalid.
	public struct EventInstance
	{
		internal sealed class State
		{
			public string Path;
			public bool Playing;
			// Position in ms at time Since (engine Time.time); while playing it advances with engine time.
			public int Position;
			public float Since;
			public Dictionary<string, float> Parameters = new Dictionary<string, float>();
			public ATTRIBUTES_3D Attributes;
			public bool Released;

			public int CurrentPosition()
			{
				if (!Playing)
				{
					return Position;
				}
				return Position + (int)((Time.time - Since) * 1000f);
			}
		}

		private State m_State;

		internal EventInstance(State state)
		{
			m_State = state;
		}

		// Stand-in only: the event path the instance was created from (for tests).
		public string Path
		{
			get { return m_State == null ? null : m_State.Path; }
		}

		public bool isValid()
		{
			return m_State != null && !m_State.Released;
		}

		// Starts from the current timeline position (0 after a stop unless set since).
		public RESULT start()
		{
			if (!isValid())
			{
				return RESULT.ERR_INVALID_HANDLE;
			}
			m_State.Position = m_State.CurrentPosition();
			m_State.Since = Time.time;
			m_State.Playing = true;
			return RESULT.OK;
		}

		// A stopped event starts over from the beginning next time.
		public RESULT stop(STOP_MODE mode)
		{
			if (!isValid())
			{
				return RESULT.ERR_INVALID_HANDLE;
			}
			m_State.Playing = false;
			m_State.Position = 0;
			return RESULT.OK;
		}

		// Frees the instance: no handle to it is valid afterwards.
		public RESULT release()
		{
			if (!isValid())
			{
				return RESULT.ERR_INVALID_HANDLE;
			}
			m_State.Released = true;
			return RESULT.OK;
		}

		public RESULT getPlaybackState(ref PLAYBACK_STATE state)
		{
			if (!isValid())
			{
				return RESULT.ERR_INVALID_HANDLE;
			}
			state = m_State.Playing ? PLAYBACK_STATE.PLAYING : PLAYBACK_STATE.STOPPED;
			return RESULT.OK;
		}

		public RESULT setTimelinePosition(int position)
		{
			if (!isValid())
			{
				return RESULT.ERR_INVALID_HANDLE;
			}
			m_State.Position = position;
			m_State.Since = Time.time;
			return RESULT.OK;
		}

		public RESULT getTimelinePosition(out int position)
		{
			if (!isValid())
			{
				position = 0;
				return RESULT.ERR_INVALID_HANDLE;
			}
			position = m_State.CurrentPosition();
			return RESULT.OK;
		}

		public RESULT setParameterValue(string name, float value)
		{
			if (!isValid())
			{
				return RESULT.ERR_INVALID_HANDLE;
			}
			m_State.Parameters[name] = value;
			return RESULT.OK;
		}

		public RESULT getParameterValue(string name, out float value)
		{
			value = 0f;
			if (!isValid())
			{
				return RESULT.ERR_INVALID_HANDLE;
			}
			m_State.Parameters.TryGetValue(name, out value);
			return RESULT.OK;
		}

		public RESULT set3DAttributes(ATTRIBUTES_3D attributes)
		{
			if (!isValid())
			{
				return RESULT.ERR_INVALID_HANDLE;
			}
			m_State.Attributes = attributes;
			return RESULT.OK;
		}

		public RESULT get3DAttributes(out ATTRIBUTES_3D attributes)
		{
			if (!isValid())
			{
				attributes = new ATTRIBUTES_3D();
				return RESULT.ERR_INVALID_HANDLE;
			}
			attributes = m_State.Attributes;
			return RESULT.OK;
		}
	}
}

namespace FMODUnity
{
	public static class RuntimeManager
	{
		private static readonly List<FMOD.Studio.EventInstance> s_Instances = new List<FMOD.Studio.EventInstance>();
		private static readonly List<(string Path, Vector3 Position)> s_PlayedOneShots = new List<(string Path, Vector3 Position)>();

		static RuntimeManager()
		{
			EngineHost.OnReset += () =>
			{
				s_Instances.Clear();
				s_PlayedOneShots.Clear();
			};
		}

		// Stand-in only: every one-shot played since the last EngineHost.Reset, in order (for tests).
		public static List<(string Path, Vector3 Position)> PlayedOneShots
		{
			get { return s_PlayedOneShots; }
		}

		// Fire and forget: the sound is only recorded.
		public static void PlayOneShot(string path, Vector3 position = new Vector3())
		{
			s_PlayedOneShots.Add((path, position));
		}

		// Stand-in only: every instance created since the last EngineHost.Reset, in creation order (for tests).
		public static List<FMOD.Studio.EventInstance> Instances
		{
			get { return s_Instances; }
		}

		public static FMOD.Studio.EventInstance CreateInstance(string path)
		{
			FMOD.Studio.EventInstance.State state = new FMOD.Studio.EventInstance.State();
			state.Path = path;
			state.Since = Time.time;
			FMOD.Studio.EventInstance instance = new FMOD.Studio.EventInstance(state);
			s_Instances.Add(instance);
			return instance;
		}
	}

	// The listener sits on the player camera; only its enabled flag is used.
	public class StudioListener : MonoBehaviour
	{
	}

	public static class RuntimeUtils
	{
		public static FMOD.VECTOR ToFMODVector(this Vector3 vec)
		{
			FMOD.VECTOR result;
			result.x = vec.x;
			result.y = vec.y;
			result.z = vec.z;
			return result;
		}

		// Position only; forward and up are the world axes, velocity zero.
		public static FMOD.ATTRIBUTES_3D To3DAttributes(this Vector3 pos)
		{
			FMOD.ATTRIBUTES_3D attributes = new FMOD.ATTRIBUTES_3D();
			attributes.position = pos.ToFMODVector();
			attributes.forward = Vector3.forward.ToFMODVector();
			attributes.up = Vector3.up.ToFMODVector();
			return attributes;
		}
	}
}
