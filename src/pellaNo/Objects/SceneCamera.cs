using UnityEngine;
using pellaNo.Manager;
using pellaNo.Rendering;

namespace pellaNo.Objects
{
	/// <summary>
	/// Drives the camera it sits on across the current location's main scene. The player drags the
	/// view sideways unless constrainX holds it; PanCameraTo moves it to a point over a time. The
	/// zoom is a value kept for the callers. isMoving is true on every frame the camera moves,
	/// which is when scenes redraw their parallax layers.
	/// </summary>
	[RequireComponent(typeof(Camera))]
	public class SceneCamera : MonoBehaviour
	{
		public enum Alignments
		{
			MIDDLE_LEFT,
			MIDDLE_CENTER,
		}

		public bool constrainX;
		public bool isMoving;

		private float zoom;

		private bool isPanning;
		private Vector3 panStart;
		private Vector3 panTarget;
		private float panDuration;
		private float panTime;

		private float zoomStart;
		private float zoomTarget;
		private bool isZooming;

		private bool isDragging;
		private Vector3 lastDragPosition;

		public float GetZoom()
		{
			return zoom;
		}

		public void SetZoom(float newZoom)
		{
			zoom = newZoom;
			isZooming = false;
		}

		/// <summary>
		/// Moves the camera to the target over the duration in seconds; a duration of 0 or less
		/// moves it at once. A new pan replaces one still running.
		/// </summary>
		public void PanCameraTo(Vector3 target, float duration = 0.0f)
		{
			isZooming = false;
			StartPan(target, duration);
		}

		/// <summary>
		/// Pans like PanCameraTo and moves the zoom to the given value over the same time.
		/// </summary>
		public void PanCameraToAndZoom(Vector3 target, float newZoom, float duration)
		{
			zoomStart = zoom;
			zoomTarget = newZoom;
			isZooming = true;
			StartPan(target, duration);
		}

		/// <summary>
		/// The camera position that centres the view on the marker. A marker on a parallax layer
		/// moves by its parallax times the scene's parallax base, and the base itself depends on
		/// the camera x, so the x is solved for the spot where camera and marker meet. The camera
		/// keeps its own y and z.
		/// </summary>
		public Vector3 GetParallaxedMarkerPosition(Marker marker, FlashScene scene)
		{
			Vector3 position = new Vector3(marker.transform.position.x, transform.position.y, transform.position.z);

			if (scene == null || scene.GetSceneData() == null)
			{
				return position;
			}

			float parallax = 0.0f;
			SSceneFrame[] frames = scene.GetSceneData().GetCurrentTransforms();
			if (frames != null)
			{
				for (int i = 0; i < frames.Length; ++i)
				{
					if (frames[i] != null && frames[i].spriteId == marker.spriteID)
					{
						parallax = frames[i].parallax;
						break;
					}
				}
			}

			// CalcParallaxPos(0, p, b) is the parallax offset p * b, or 0 for a scene that ignores
			// parallax.
			float baseNow = scene.CalcParallaxBase();
			float offsetNow = scene.CalcParallaxPos(0.0f, parallax, baseNow);
			if (offsetNow == 0.0f && scene.CalcParallaxPos(0.0f, parallax, 1.0f) == 0.0f)
			{
				return position;
			}

			// base = k - cameraX, with k fixed by the scene; the marker shows at x0 + p * (k - cx),
			// which equals cx when cx = (x0 + p * k) / (1 + p).
			float withoutParallax = marker.transform.position.x - offsetNow;
			float k = baseNow + transform.position.x;
			position.x = (withoutParallax + parallax * k) / (1.0f + parallax);

			return position;
		}

		private void StartPan(Vector3 target, float duration)
		{
			panStart = transform.position;
			panTarget = target;
			panDuration = duration;
			panTime = 0.0f;
			isPanning = true;
		}

		void Update()
		{
			Vector3 before = transform.position;
			float zoomBefore = zoom;

			if (isPanning)
			{
				UpdatePan();
			}
			else
			{
				UpdateDrag();
			}

			Vector3 after = transform.position;
			isMoving = after.x != before.x || after.y != before.y || after.z != before.z || zoom != zoomBefore;
		}

		private void UpdatePan()
		{
			panTime += Time.deltaTime;
			float progress = panDuration > 0.0f ? Mathf.Min(panTime / panDuration, 1.0f) : 1.0f;

			transform.position = panStart + (panTarget - panStart) * progress;
			if (isZooming)
			{
				zoom = zoomStart + (zoomTarget - zoomStart) * progress;
			}

			if (progress >= 1.0f)
			{
				isPanning = false;
				isZooming = false;
			}
		}

		/// <summary>
		/// While a press lasts, the camera follows the pointer sideways, kept inside the main
		/// scene's bounds.
		/// </summary>
		private void UpdateDrag()
		{
			if (Input.GetMouseButtonDown(0))
			{
				isDragging = true;
				lastDragPosition = Input.mousePosition;
			}

			if (Input.GetMouseButtonUp(0))
			{
				isDragging = false;
			}

			if (!isDragging || constrainX)
			{
				return;
			}

			Vector3 pointer = Input.mousePosition;
			float deltaX = pointer.x - lastDragPosition.x;
			lastDragPosition = pointer;

			if (deltaX == 0.0f)
			{
				return;
			}

			Vector3 position = transform.position;
			position.x -= deltaX;

			if (gtGameManager.currentLocation != null && gtGameManager.currentLocation.mainScene != null)
			{
				Bounds bounds = gtGameManager.currentLocation.mainScene.GetBounds();
				float halfView = Screen.width / 2.0f;
				float minX = bounds.max.x - bounds.size.x + halfView;
				float maxX = bounds.max.x - halfView;
				if (minX > maxX)
				{
					// A scene narrower than the screen keeps the camera on its centre.
					position.x = bounds.max.x - bounds.size.x / 2.0f;
				}
				else
				{
					position.x = Mathf.Max(minX, Mathf.Min(maxX, position.x));
				}
			}

			transform.position = position;
		}
	}
}
