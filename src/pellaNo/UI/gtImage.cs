/*
 * Finds or adds an Image on first use and routes the base class's alpha and colour through that
 * image's colour, so fades and tints act on the image itself.
 */
using UnityEngine;
using UnityEngine.UI;

namespace pellaNo.UI
{
	/// <summary>
	/// UI object over a UnityEngine.UI.Image; its alpha and colour are the image's.
	/// </summary>
	[RequireComponent(typeof(Image))]
	public class gtImage : gtUIObject
	{
		private Image m_image;

		public Image image
		{
			get
			{
				if (m_image == null)
				{
					m_image = GetComponent<Image>();
					if (m_image == null)
					{
						m_image = gameObject.AddComponent<Image>();
					}
				}

				return m_image;
			}
		}

		public override float Alpha
		{
			get { return image.color.a; }
			set
			{
				// Color is a struct, so it is copied, changed and assigned back for the new alpha
				// to reach the image.
				Color colour = image.color;
				colour.a = value;
				image.color = colour;
			}
		}

		public override Color Colour
		{
			get { return image.color; }
			set { image.color = value; }
		}
	}
}
