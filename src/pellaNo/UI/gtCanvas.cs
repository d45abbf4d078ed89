using UnityEngine;

namespace pellaNo.UI
{
	/// <summary>
	/// UI object over a UnityEngine.Canvas. A canvas marked keepOnSceneChange survives scene loads.
	/// </summary>
	[RequireComponent(typeof(Canvas))]
	public class gtCanvas : gtUIObject
	{
		private Canvas m_canvas;
		private bool m_keepOnSceneChange;

		public Canvas canvas
		{
			get
			{
				if (m_canvas == null)
				{
					m_canvas = GetComponent<Canvas>();
					if (m_canvas == null)
					{
						m_canvas = gameObject.AddComponent<Canvas>();
					}
				}

				return m_canvas;
			}
		}

		public bool keepOnSceneChange
		{
			get { return m_keepOnSceneChange; }
			set
			{
				m_keepOnSceneChange = value;
				if (m_keepOnSceneChange)
				{
					DontDestroyOnLoad(gameObject);
				}
			}
		}

		/// <summary>
		/// The size of the canvas: the screen for a screen overlay canvas, else its rectangle.
		/// </summary>
		public override Vector2 Dimensions
		{
			get
			{
				if (canvas.renderMode == RenderMode.ScreenSpaceOverlay)
				{
					return new Vector2(Screen.width, Screen.height);
				}
				return base.Dimensions;
			}
			set { base.Dimensions = value; }
		}

		public int SortingOrder
		{
			get { return canvas.sortingOrder; }
			set { canvas.sortingOrder = value; }
		}

		public string SortingLayerName
		{
			get { return canvas.sortingLayerName; }
			set { canvas.sortingLayerName = value; }
		}

		/// <summary>
		/// Makes a new object holding a canvas in the given render mode, not yet started.
		/// </summary>
		public static gtCanvas CreateUICanvas(string name = "UICanvas", RenderMode renderMode = RenderMode.WorldSpace)
		{
			GameObject canvasObject = new GameObject(name, typeof(Canvas), typeof(gtCanvas));
			gtCanvas uiCanvas = canvasObject.GetComponent<gtCanvas>();
			uiCanvas.canvas.renderMode = renderMode;
			return uiCanvas;
		}
	}
}
