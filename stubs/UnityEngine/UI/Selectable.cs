// Stands in for the Unity engine (UnityEngine.UI.Selectable, SpriteState, Button, Toggle, Scrollbar): controls keep their
// state; a press reaches a button through its onClick event (Invoke), as the start's taps do.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[Serializable]
	public struct SpriteState
	{
		public Sprite pressedSprite { get; set; }
		public Sprite disabledSprite { get; set; }
	}

	public class Selectable : UIBehaviour
	{
		// The control last selected; there is no event system here, so nothing else reads it.
		internal static Selectable current;

		[SerializeField] private bool m_Interactable = true;
		[SerializeField] private SpriteState m_SpriteState;
		[NonSerialized] private Image m_Image;

		public bool interactable
		{
			get { return m_Interactable; }
			set { m_Interactable = value; }
		}

		public SpriteState spriteState
		{
			get { return m_SpriteState; }
			set { m_SpriteState = value; }
		}

		// The image that shows the control: the one on its own game object, as the editor sets it up.
		public Image image
		{
			get
			{
				if (m_Image == null)
				{
					m_Image = GetComponent<Image>();
					if (m_Image == null)
						m_Image = gameObject.AddComponent<Image>();
				}
				return m_Image;
			}
			set { m_Image = value; }
		}

		public virtual void Select()
		{
			current = this;
		}
	}

	public class Button : Selectable
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent
		{
		}

		// Listeners added at run time belong to this button alone, so a copy starts with none.
		[NonSerialized] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick
		{
			get { return m_OnClick; }
			set { m_OnClick = value; }
		}
	}

	public class Toggle : Selectable
	{
		[SerializeField] private bool m_IsOn;

		public bool isOn
		{
			get { return m_IsOn; }
			set { m_IsOn = value; }
		}
	}

	public class Scrollbar : Selectable
	{
		[SerializeField] private float m_Value;

		// Kept between 0 and 1.
		public float value
		{
			get { return m_Value; }
			set { m_Value = Mathf.Clamp01(value); }
		}
	}
}
