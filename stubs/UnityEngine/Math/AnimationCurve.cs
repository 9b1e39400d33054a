// Stand-in for the engine (UnityEngine), headless: AnimationCurve and Keyframe (hermite curves, clamped at both ends).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Keyframe
	{
		public float time;
		public float value;
		public float inTangent;
		public float outTangent;

		public Keyframe(float time, float value)
		{
			this.time = time;
			this.value = value;
			inTangent = 0f;
			outTangent = 0f;
		}

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time;
			this.value = value;
			this.inTangent = inTangent;
			this.outTangent = outTangent;
		}
	}

	public class AnimationCurve
	{
		private List<Keyframe> m_keys = new List<Keyframe>();

		public AnimationCurve()
		{
		}

		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = keys;
		}

		/// <summary>A copy of the keys, sorted by time; assigning replaces them all.</summary>
		public Keyframe[] keys
		{
			get { return m_keys.ToArray(); }
			set
			{
				m_keys = new List<Keyframe>(value);
				m_keys.Sort((p, q) => p.time.CompareTo(q.time));
			}
		}

		public int length { get { return m_keys.Count; } }

		public Keyframe this[int index] { get { return m_keys[index]; } }

		/// <summary>A straight line from (timeStart, valueStart) to (timeEnd, valueEnd).</summary>
		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			if (timeStart == timeEnd)
			{
				return new AnimationCurve(new Keyframe(timeStart, valueStart));
			}
			float slope = (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, slope), new Keyframe(timeEnd, valueEnd, slope, 0f));
		}

		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			if (timeStart == timeEnd)
			{
				return new AnimationCurve(new Keyframe(timeStart, valueStart));
			}
			return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
		}

		public static AnimationCurve Constant(float timeStart, float timeEnd, float value)
		{
			return new AnimationCurve(new Keyframe(timeStart, value), new Keyframe(timeEnd, value));
		}

		/// <summary>Adds a key with a smooth tangent taken from its neighbours; -1 if a key already has that time.</summary>
		public int AddKey(float time, float value)
		{
			int index = AddKey(new Keyframe(time, value));
			if (index < 0 || m_keys.Count < 2)
			{
				return index;
			}
			Keyframe prev = m_keys[Math.Max(index - 1, 0)];
			Keyframe next = m_keys[Math.Min(index + 1, m_keys.Count - 1)];
			float tangent = next.time != prev.time ? (next.value - prev.value) / (next.time - prev.time) : 0f;
			Keyframe key = m_keys[index];
			key.inTangent = tangent;
			key.outTangent = tangent;
			m_keys[index] = key;
			return index;
		}

		public int AddKey(Keyframe key)
		{
			int index = 0;
			while (index < m_keys.Count && m_keys[index].time < key.time)
			{
				index++;
			}
			if (index < m_keys.Count && m_keys[index].time == key.time)
			{
				return -1;
			}
			m_keys.Insert(index, key);
			return index;
		}

		/// <summary>The curve's value at time; before the first key and after the last it holds their values.</summary>
		public float Evaluate(float time)
		{
			int n = m_keys.Count;
			if (n == 0)
			{
				return 0f;
			}
			if (time <= m_keys[0].time)
			{
				return m_keys[0].value;
			}
			if (time >= m_keys[n - 1].time)
			{
				return m_keys[n - 1].value;
			}
			int i = 1;
			while (m_keys[i].time < time)
			{
				i++;
			}
			Keyframe k0 = m_keys[i - 1];
			Keyframe k1 = m_keys[i];
			float dt = k1.time - k0.time;
			if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
			{
				return k0.value;
			}
			float s = (time - k0.time) / dt;
			float s2 = s * s;
			float s3 = s2 * s;
			float h00 = 2f * s3 - 3f * s2 + 1f;
			float h10 = s3 - 2f * s2 + s;
			float h01 = -2f * s3 + 3f * s2;
			float h11 = s3 - s2;
			return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
		}
	}
}
