// Stand-in for the text package (TMPro): text components holding their string, and the dropdown with the value
// semantics the menu relies on. Nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
	public class TMP_Text : MonoBehaviour
	{
		[SerializeField] protected string m_text = string.Empty;

		public virtual string text
		{
			get { return m_text; }
			set { m_text = value; }
		}
	}

	// Screen-space text (canvas labels).
	public class TextMeshProUGUI : TMP_Text
	{
	}

	// World-space text.
	public class TextMeshPro : TMP_Text
	{
	}

	public class TMP_Dropdown : Selectable
	{
		[Serializable]
		public class OptionData
		{
			[SerializeField] private string m_Text;

			public OptionData(string text)
			{
				m_Text = text;
			}

			public string text
			{
				get { return m_Text; }
			}
		}

		[Serializable]
		public class DropdownEvent : UnityEvent<int>
		{
		}

		[SerializeField] private RectTransform m_Template;
		[SerializeField] private List<OptionData> m_Options = new List<OptionData>();
		[SerializeField] private int m_Value;
		[SerializeField] private DropdownEvent m_OnValueChanged = new DropdownEvent();

		public RectTransform template
		{
			get { return m_Template; }
			set { m_Template = value; }
		}

		public List<OptionData> options
		{
			get { return m_Options; }
		}

		public DropdownEvent onValueChanged
		{
			get { return m_OnValueChanged; }
		}

		// Setting does nothing when equal or when there are no options; otherwise clamps, refreshes and fires
		// onValueChanged with the clamped value (even if that equals the old one).
		public int value
		{
			get { return m_Value; }
			set
			{
				if (value == m_Value || m_Options.Count == 0)
				{
					return;
				}
				m_Value = Mathf.Clamp(value, 0, m_Options.Count - 1);
				RefreshShownValue();
				m_OnValueChanged.Invoke(m_Value);
			}
		}

		// There is no caption label here, so there is nothing to refresh.
		public void RefreshShownValue()
		{
		}

		public void AddOptions(List<string> options)
		{
			for (int i = 0; i < options.Count; i++)
			{
				m_Options.Add(new OptionData(options[i]));
			}
			RefreshShownValue();
		}

		public void ClearOptions()
		{
			m_Options.Clear();
			m_Value = 0;
			RefreshShownValue();
		}
	}
}
