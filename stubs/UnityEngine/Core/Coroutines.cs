// Stand-in for the engine (UnityEngine), headless: coroutines and the yield instructions. A coroutine runs at once up to
// its first yield; the loop resumes it: null and WaitForSeconds after Update (never in the frame it yielded),
// WaitForEndOfFrame at the frame's end.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour m_Owner;
		internal readonly IEnumerator m_Routine;
		internal bool m_Done;
		internal object m_Wait;
		internal int m_WaitFrame;
		internal double m_WaitUntil;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			m_Owner = owner;
			m_Routine = routine;
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;

		public WaitForSeconds(float seconds)
		{
			m_Seconds = seconds;
		}
	}

	public sealed class WaitForSecondsRealtime : YieldInstruction
	{
		internal readonly float m_Seconds;

		public WaitForSecondsRealtime(float time)
		{
			m_Seconds = time;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	internal static class Coroutines
	{
		private static readonly List<Coroutine> s_All = new List<Coroutine>();

		public static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine c = new Coroutine(owner, routine);
			s_All.Add(c);
			Step(c);
			return c;
		}

		/// <summary>Stops every coroutine of the owner.</summary>
		public static void Stop(MonoBehaviour owner)
		{
			foreach (Coroutine c in s_All)
			{
				if (c.m_Owner == owner)
				{
					c.m_Done = true;
				}
			}
		}

		public static void Clear()
		{
			s_All.Clear();
		}

		/// <summary>Resumes the waiting coroutines whose wait is over: the Update phase, or the end-of-frame phase.</summary>
		public static void Tick(bool endOfFrame)
		{
			foreach (Coroutine c in s_All.ToArray())
			{
				if (c.m_Done)
				{
					continue;
				}
				if (c.m_Owner.m_Destroyed || !c.m_Owner.m_GameObject.Running)
				{
					c.m_Done = true;
				}
				else if (Ready(c, endOfFrame))
				{
					Step(c);
				}
			}
			s_All.RemoveAll(c => c.m_Done);
		}

		private static bool Ready(Coroutine c, bool endOfFrame)
		{
			object wait = c.m_Wait;
			if (wait is WaitForEndOfFrame)
			{
				return endOfFrame;
			}
			if (endOfFrame || Time.frameCount <= c.m_WaitFrame)
			{
				return false;
			}
			if (wait is WaitForSeconds)
			{
				return Time.s_Time >= c.m_WaitUntil;
			}
			if (wait is WaitForSecondsRealtime)
			{
				return Time.s_UnscaledTime >= c.m_WaitUntil;
			}
			return true;
		}

		private static void Step(Coroutine c)
		{
			bool more;
			try
			{
				more = c.m_Routine.MoveNext();
			}
			catch (Exception e)
			{
				c.m_Done = true;
				EngineHost.Report(e, c.m_Owner);
				return;
			}
			if (c.m_Done)
			{
				return;
			}
			if (!more)
			{
				c.m_Done = true;
				return;
			}
			object wait = c.m_Routine.Current;
			c.m_Wait = wait;
			c.m_WaitFrame = Time.frameCount;
			if (wait is WaitForSeconds)
			{
				c.m_WaitUntil = Time.s_Time + ((WaitForSeconds)wait).m_Seconds;
			}
			else if (wait is WaitForSecondsRealtime)
			{
				c.m_WaitUntil = Time.s_UnscaledTime + ((WaitForSecondsRealtime)wait).m_Seconds;
			}
		}
	}
}
