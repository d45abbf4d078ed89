// Stands in for the Unity engine (UnityEngine.UI.InputField): holds its text and tells its listeners when it changes.
// No keyboard is here: the start types through UnityEngine.StandIn.DeviceInput, one character at a time, as a player would.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class InputField : Selectable
	{
		[Serializable]
		public class OnChangeEvent : UnityEvent<string>
		{
		}

		[Serializable]
		public class SubmitEvent : UnityEvent<string>
		{
		}

		public delegate char OnValidateInput(string text, int charIndex, char addedChar);

		[SerializeField] private string m_Text = string.Empty;
		[SerializeField] private int m_CharacterLimit;
		[NonSerialized] private OnChangeEvent m_OnValueChange = new OnChangeEvent();
		[NonSerialized] private SubmitEvent m_OnEndEdit = new SubmitEvent();
		[NonSerialized] private OnValidateInput m_OnValidateInput;
		[NonSerialized] private bool m_Focused;

		public OnChangeEvent onValueChange { get { return m_OnValueChange; } set { m_OnValueChange = value; } }
		public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
		public OnValidateInput onValidateInput { get { return m_OnValidateInput; } set { m_OnValidateInput = value; } }

		// 0 means no limit; a longer text is cut to it.
		public int characterLimit
		{
			get { return m_CharacterLimit; }
			set
			{
				m_CharacterLimit = Math.Max(0, value);
				if (m_CharacterLimit > 0 && m_Text.Length > m_CharacterLimit)
					text = m_Text.Substring(0, m_CharacterLimit);
			}
		}

		public string text
		{
			get { return m_Text; }
			set
			{
				string newText = value ?? string.Empty;
				if (m_CharacterLimit > 0 && newText.Length > m_CharacterLimit)
					newText = newText.Substring(0, m_CharacterLimit);
				if (m_Text == newText)
					return;
				m_Text = newText;
				m_OnValueChange.Invoke(m_Text);
			}
		}

		// Opens the field for typing (the on-screen keyboard, on a phone).
		public void ActivateInputField()
		{
			m_Focused = true;
		}

		// The player types into the field (the start's typing): it is emptied, each character goes through
		// onValidateInput and the character limit as it is typed (each change to onValueChange), then the editing
		// ends (onEndEdit).
		internal void Type(string typed)
		{
			m_Focused = true;
			text = string.Empty;
			foreach (char c in typed)
			{
				char added = m_OnValidateInput != null ? m_OnValidateInput(m_Text, m_Text.Length, c) : c;
				if (added != '\0')
					text = m_Text + added;
			}
			m_Focused = false;
			m_OnEndEdit.Invoke(m_Text);
		}
	}
}
