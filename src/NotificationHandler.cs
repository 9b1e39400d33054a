using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Yes/no questions to the player. Instance is null unless the scene has one. Answer runs the oldest pending
/// notification's yes or no action.
/// </summary>
public class NotificationHandler : MonoBehaviour
{
	public enum NotificationType
	{
		YesNo,
	}

	private class Notification
	{
		public string Text;
		public Action Yes;
		public Action No;
	}

	private readonly List<Notification> m_Pending = new List<Notification>();

	public static NotificationHandler Instance { get; private set; }

	// The oldest unanswered notification's text, or null.
	public string PendingText
	{
		get
		{
			return m_Pending.Count > 0 ? m_Pending[0].Text : null;
		}
	}

	public int PendingCount
	{
		get
		{
			return m_Pending.Count;
		}
	}

	public void AddNotification(string text, NotificationType type, Action yes, Action no)
	{
		Notification notification = new Notification();
		notification.Text = text;
		notification.Yes = yes;
		notification.No = no;
		m_Pending.Add(notification);
		Debug.Log("Notification (" + type + "): " + text);
	}

	public void Answer(bool yes)
	{
		if (m_Pending.Count == 0)
		{
			return;
		}
		Notification notification = m_Pending[0];
		m_Pending.RemoveAt(0);
		Action action = yes ? notification.Yes : notification.No;
		if (action != null)
		{
			action();
		}
	}

	private void Awake()
	{
		Instance = this;
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}
}
