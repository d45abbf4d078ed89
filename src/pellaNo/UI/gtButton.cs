using UnityEngine;
using UnityEngine.UI;

namespace pellaNo.UI
{
	/// <summary>
	/// UI object over a UnityEngine.UI.Button. A click on the button raises a touch Up and then a
	/// touch Click event on this object, so handlers added with AddCallback for either type run.
	/// </summary>
	[RequireComponent(typeof(Button))]
	public class gtButton : gtUIObject
	{
		private Button m_button;

		public Button button
		{
			get
			{
				if (m_button == null)
				{
					m_button = GetComponent<Button>();
					if (m_button == null)
					{
						m_button = gameObject.AddComponent<Button>();
					}
				}

				return m_button;
			}
		}

		/// <summary>
		/// Makes a started copy of the given button prefab.
		/// </summary>
		public static gtButton CreateUIButton(gtButton prefab)
		{
			gtButton newButton = Instantiate(prefab);
			newButton.Start();
			return newButton;
		}

		protected override void Init()
		{
			base.Init();

			button.onClick.AddListener(OnClick);
		}

		/// <summary>
		/// The button's click handler.
		/// </summary>
		public void OnClick()
		{
			Raise(new gtTouchEvent(ETouchEvent_Type.Up, Vector3.zero, gameObject));
			Raise(new gtTouchEvent(ETouchEvent_Type.Click, Vector3.zero, gameObject));
		}
	}
}
