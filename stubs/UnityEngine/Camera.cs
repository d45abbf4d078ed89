// Stands in for the Unity engine (UnityEngine.Camera, UnityEngine.RectTransformUtility): cameras keep their settings,
// draw nothing, and map between the screen and the world as an orthographic camera does.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		// The scenes' cameras show the screen pixel for pixel: half the screen height above and below the centre.
		private float m_OrthographicSize = Screen.height / 2f;

		public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
		public int cullingMask { get; set; } = -1;
		public RenderTexture targetTexture { get; set; }

		// The enabled camera tagged "MainCamera" on an active object.
		public static Camera main
		{
			get
			{
				foreach (Camera camera in FindObjectsOfType<Camera>())
				{
					if (camera.enabled && camera.gameObject.activeInHierarchy && camera.gameObject.tag == "MainCamera")
						return camera;
				}
				return null;
			}
		}

		private float PixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
		private float PixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

		public float aspect { get { return PixelHeight > 0f ? PixelWidth / PixelHeight : 1f; } }

		// Nothing is drawn here; a target texture keeps what it had.
		public void Render()
		{
		}

		// x and y in pixels from the lower left corner; z is the distance in front of the camera.
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			return new Vector3(
				(local.x / (m_OrthographicSize * aspect) + 1f) * PixelWidth / 2f,
				(local.y / m_OrthographicSize + 1f) * PixelHeight / 2f,
				local.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector3 local = new Vector3(
				(position.x / (PixelWidth / 2f) - 1f) * m_OrthographicSize * aspect,
				(position.y / (PixelHeight / 2f) - 1f) * m_OrthographicSize,
				position.z);
			return transform.position + transform.rotation * local;
		}

		// Starts on the camera's plane and runs the way the camera looks.
		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, 0f));
			return new Ray(origin, transform.rotation * Vector3.forward);
		}
	}

	public static class RectTransformUtility
	{
		// With no camera the canvas lies on the screen, so world and screen agree.
		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
		{
			if (cam == null)
				return new Vector2(worldPoint.x, worldPoint.y);
			return cam.WorldToScreenPoint(worldPoint);
		}
	}
}
