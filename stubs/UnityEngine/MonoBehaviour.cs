// Stand-in for Unity's engine API (headless): UnityEngine.MonoBehaviour and coroutines (Coroutine,
// YieldInstruction, WaitForSeconds) run by the stand-in's frame loop on the simulated clock.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		/// <summary>Runs the routine up to its first yield, then once a frame; it stops when the object is deactivated or destroyed.</summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!gameObject.activeInHierarchy)
			{
				Console.Error.WriteLine("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			return Host.Start(routine, this);
		}
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_seconds;
		public WaitForSeconds(float seconds) { m_seconds = seconds; }
	}

	/// <summary>A running routine: a stack of enumerators (nested ones on top), resumed once a frame.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		internal MonoBehaviour m_owner;
		internal bool m_done;
		internal double m_wakeAt;
		internal Coroutine m_waitFor;
		internal int m_frame;

		/// <summary>Runs the routine until it yields or ends (then m_done).</summary>
		internal void Step()
		{
			m_frame = Host.frame;
			m_waitFor = null;
			while (!m_done)
			{
				IEnumerator top = m_stack.Peek();
				if (!top.MoveNext())
				{
					m_stack.Pop();
					if (m_stack.Count == 0) break;
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator) { m_stack.Push((IEnumerator)y); continue; }
				if (y is WaitForSeconds) m_wakeAt = Host.s_time + ((WaitForSeconds)y).m_seconds - 1e-5;
				else if (y is Coroutine) m_waitFor = (Coroutine)y;
				return;
			}
			m_done = true;
		}

		internal bool Ready
		{
			get { return Host.frame > m_frame && Host.s_time >= m_wakeAt && (m_waitFor == null || m_waitFor.m_done); }
		}
	}
}
