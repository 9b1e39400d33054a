using System.Collections.Generic;

namespace Photon.Include
{
	/// <summary>
	/// A first-in, first-out queue that may be filled from one thread and drained from another.
	/// </summary>
	public class ThreadSafeQueue<T>
	{
		private readonly Queue<T> m_Queue = new Queue<T>();
		private readonly object m_Lock = new object();

		public void Enque(T item)
		{
			lock (m_Lock)
			{
				m_Queue.Enqueue(item);
			}
		}

		/// <summary>
		/// Takes the oldest item; false when the queue is empty.
		/// </summary>
		public bool TryDeque(out T item)
		{
			lock (m_Lock)
			{
				if (m_Queue.Count == 0)
				{
					item = default(T);
					return false;
				}
				item = m_Queue.Dequeue();
				return true;
			}
		}
	}
}
