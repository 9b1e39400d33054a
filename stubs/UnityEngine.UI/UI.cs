// Stand-in for the engine's UI package (UnityEngine.UI): the selectable widgets the menu uses, as plain data.
// Nothing is drawn; the host "clicks" a button by calling button.onClick.Invoke().
using System;
using UnityEngine;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Selectable : MonoBehaviour
	{
		[SerializeField] private bool m_Interactable = true;

		public bool interactable
		{
			get { return m_Interactable; }
			set { m_Interactable = value; }
		}
	}

	public class Button : Selectable
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent
		{
		}

		[SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick
		{
			get { return m_OnClick; }
		}
	}

	// Only its enabled flag (from Behaviour) is used.
	public class Image : MonoBehaviour
	{
	}

	public class InputField : Selectable
	{
		[SerializeField] private string m_Text = string.Empty;

		public string text
		{
			get { return m_Text; }
			set { m_Text = value ?? string.Empty; }
		}
	}
}
