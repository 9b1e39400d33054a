using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows one message at a time; others wait in order. Close (the OK button) runs the shown message's onClosed and
/// shows the next one.
/// </summary>
public class UIMessageBox
{
	private readonly Queue<KeyValuePair<string, Action>> m_Queue = new Queue<KeyValuePair<string, Action>>();
	private Action m_OnClosed;

	// The message shown now, or null.
	public string CurrentMessage { get; private set; }

	// Messages waiting behind the shown one.
	public int QueuedCount
	{
		get
		{
			return m_Queue.Count;
		}
	}

	public void QueueMessage(string message, Action onClosed = null)
	{
		m_Queue.Enqueue(new KeyValuePair<string, Action>(message, onClosed));
		if (CurrentMessage == null)
		{
			ShowNext();
		}
	}

	public void Close()
	{
		if (CurrentMessage == null)
		{
			return;
		}
		Action onClosed = m_OnClosed;
		CurrentMessage = null;
		m_OnClosed = null;
		ShowNext();
		if (onClosed != null)
		{
			onClosed();
		}
	}

	private void ShowNext()
	{
		if (m_Queue.Count == 0)
		{
			return;
		}
		KeyValuePair<string, Action> next = m_Queue.Dequeue();
		CurrentMessage = next.Key;
		m_OnClosed = next.Value;
		Debug.Log("Message box: " + next.Key);
	}
}
