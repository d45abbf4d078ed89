/*
 * Turns touches over this UI element into scrollbar changes: one finger drags the left-right and
 * up-down bars, and a two-finger pinch moves the zoom bar.
 */
using UnityEngine;
using UnityEngine.UI;

namespace veldeRex.DebugTool
{
	public class DebugTool_AvatarInputController : MonoBehaviour
	{

		public Scrollbar lrScrollBar;
		public Scrollbar udScrollBar;
		public Scrollbar zoomScrollBar;

		public float slideSensitivity = 1.0f;
		public float zoomSensitivity = 1.0f;

		RectTransform rect;
		/// <summary>
		/// Finger separation from the previous pinch frame; zero means no baseline yet.
		/// </summary>
		Vector2 distance = Vector2.zero;


		void Awake ()
		{
			rect = GetComponent<RectTransform> ();
		}
	
		// Update is called once per frame
		void Update ()
		{

			// Pos in rect
			Vector2 pos = new Vector2 (Input.mousePosition.x, Input.mousePosition.y) - rect.anchoredPosition;

			if (Input.touchCount > 0) {

				// Touches outside the rect are ignored and leave distance unchanged.
				if (!rect.rect.Contains (pos)) {
					return;
				}

				if (Input.touchCount == 1) {

					lrScrollBar.value -= Input.GetTouch (0).deltaPosition.x * slideSensitivity;
					udScrollBar.value += Input.GetTouch (0).deltaPosition.y * slideSensitivity;

				} else if (Input.touchCount == 2) {

					// The first pinch frame only records a baseline, so the zoom bar doesn't jump.
					if (distance == Vector2.zero) {
						distance = Input.GetTouch (0).position - Input.GetTouch (1).position;
					} else {
						Vector2 d = Input.GetTouch (0).position - Input.GetTouch (1).position;

						// For example, a separation growing from 100 to 110 with sensitivity 1
						// adds 10 to the zoom value.
						zoomScrollBar.value += ((d.magnitude - distance.magnitude) * zoomSensitivity);
						distance = d;
					}

					return;
				}
			}

			// A frame with no touches or one touch clears the baseline.
			distance = Vector2.zero;
		}
	}
}
