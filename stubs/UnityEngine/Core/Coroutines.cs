// Stand-in for the engine (UnityEngine), headless: coroutines and the yield instructions. A coroutine runs at once up to
// its first yield; the loop resumes it: null and WaitForSeconds after Update (never in the frame it yielded),
// WaitForEndOfFrame at the frame's end, a yielded IEnumerator runs as a sub-coroutine, a yielded Coroutine is waited for.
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
		internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal bool m_Done;
		internal object m_Wait;
		internal int m_WaitFrame;
		internal double m_WaitUntil;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			m_Owner = owner;
			m_Routine = routine;
			m_Stack.Push(routine);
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

		public static void Stop(MonoBehaviour owner, IEnumerator routine)
		{
			foreach (Coroutine c in s_All)
			{
				if (c.m_Owner == owner && (routine == null || c.m_Routine == routine))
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
			if (endOfFrame)
			{
				return false;
			}
			if (wait is Coroutine)
			{
				return ((Coroutine)wait).m_Done;
			}
			if (Time.frameCount <= c.m_WaitFrame)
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
			while (!c.m_Done)
			{
				IEnumerator top = c.m_Stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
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
					c.m_Stack.Pop();
					c.m_Done = c.m_Stack.Count == 0;
					continue;
				}
				object wait = top.Current;
				if (wait is IEnumerator)
				{
					c.m_Stack.Push((IEnumerator)wait);
					continue;
				}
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
				return;
			}
		}
	}
}
