using UnityEngine;
using UnityEngine.UI;
using pellaNo.Manager;
using pellaNo.Objects;

namespace pellaNo.UI
{
	/// <summary>
	/// UI object over a UnityEngine.UI.Text; its alpha and colour are the text's. The text held
	/// when the object starts is kept as its default, which ResetText puts back.
	/// </summary>
	[RequireComponent(typeof(Text))]
	public class gtUIText : gtUIObject
	{
		private Text m_text;
		private string m_defaultText = string.Empty;

		public Text text
		{
			get
			{
				if (m_text == null)
				{
					m_text = GetComponent<Text>();
					if (m_text == null)
					{
						m_text = gameObject.AddComponent<Text>();
					}
				}

				return m_text;
			}
		}

		public override float Alpha
		{
			get { return text.color.a; }
			set
			{
				Color colour = text.color;
				colour.a = value;
				text.color = colour;
			}
		}

		public override Color Colour
		{
			get { return text.color; }
			set { text.color = value; }
		}

		protected override void Init()
		{
			base.Init();

			if (text.text != null)
			{
				m_defaultText = text.text;
			}
		}

		public void SetText(string newText)
		{
			text.text = newText;
		}

		/// <summary>
		/// Puts the default text back. With updateText the default is looked up again in the
		/// localization table first, so a changed language shows.
		/// </summary>
		public void ResetText(bool updateText)
		{
			if (updateText && gtScriptableObject<gtLocalizationManager>.Exists())
			{
				text.text = gtScriptableObject<gtLocalizationManager>.Instance.GetLocalizedString(m_defaultText);
			}
			else
			{
				text.text = m_defaultText;
			}
		}
	}
}
