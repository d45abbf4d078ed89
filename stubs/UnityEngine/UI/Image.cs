// Stands in for the Unity engine (UnityEngine.UI.Image, UnityEngine.UI.RawImage): images hold their sprite or texture,
// colour and fill; nothing is drawn.
namespace UnityEngine.UI
{
	public class Image : MaskableGraphic
	{
		public enum Type
		{
			Simple = 0,
			Sliced = 1,
			Tiled = 2,
			Filled = 3
		}

		public enum FillMethod
		{
			Horizontal = 0,
			Vertical = 1,
			Radial90 = 2,
			Radial180 = 3,
			Radial360 = 4
		}

		[SerializeField] private Sprite m_Sprite;
		[SerializeField] private Type m_Type = Type.Simple;
		[SerializeField] private FillMethod m_FillMethod = FillMethod.Radial360;
		[SerializeField] private float m_FillAmount = 1f;
		[System.NonSerialized] private Sprite m_OverrideSprite;

		public Sprite sprite
		{
			get { return m_Sprite; }
			set
			{
				if (m_Sprite == value)
					return;
				m_Sprite = value;
				SetAllDirty();
			}
		}

		// Shown in place of the sprite while set.
		public Sprite overrideSprite
		{
			get { return m_OverrideSprite != null ? m_OverrideSprite : m_Sprite; }
			set
			{
				m_OverrideSprite = value;
				SetAllDirty();
			}
		}

		public Type type
		{
			get { return m_Type; }
			set
			{
				m_Type = value;
				SetVerticesDirty();
			}
		}

		public FillMethod fillMethod
		{
			get { return m_FillMethod; }
			set
			{
				m_FillMethod = value;
				SetVerticesDirty();
			}
		}

		// Kept between 0 and 1.
		public float fillAmount
		{
			get { return m_FillAmount; }
			set
			{
				m_FillAmount = Mathf.Clamp01(value);
				SetVerticesDirty();
			}
		}

		// The rectangle takes the sprite's size in pixels.
		public override void SetNativeSize()
		{
			Sprite shown = overrideSprite;
			RectTransform rt = rectTransform;
			if (shown == null || rt == null)
				return;
			rt.m_AnchorMax = rt.m_AnchorMin;
			rt.sizeDelta = new Vector2(shown.rect.width, shown.rect.height);
			SetAllDirty();
		}
	}

	public class RawImage : MaskableGraphic
	{
		[SerializeField] private Texture m_Texture;

		public Texture texture
		{
			get { return m_Texture; }
			set
			{
				if (m_Texture == value)
					return;
				m_Texture = value;
				SetMaterialDirty();
			}
		}

		// The rectangle takes the texture's size in pixels.
		public override void SetNativeSize()
		{
			RectTransform rt = rectTransform;
			if (m_Texture == null || rt == null)
				return;
			rt.m_AnchorMax = rt.m_AnchorMin;
			rt.sizeDelta = new Vector2(m_Texture.width, m_Texture.height);
			SetAllDirty();
		}
	}
}
