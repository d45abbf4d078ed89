using UnityEngine;

namespace pellaNo.Manager
{
	/// <summary>
	/// Finds the game's cameras: Main is the scene's main camera, Hud the camera on the UI layer
	/// (the layer HUD scenes are moved to), or the main camera when no camera is on that layer.
	/// The HUD camera is looked up again once the one found has been destroyed.
	/// </summary>
	public static class gtCameraManager
	{
		private static Camera hudCamera;

		public static Camera Main
		{
			get { return Camera.main; }
		}

		public static Camera Hud
		{
			get
			{
				if (hudCamera == null)
				{
					int uiLayer = LayerMask.NameToLayer("UI");
					Camera[] cameras = Object.FindObjectsOfType<Camera>();
					for (int i = 0; i < cameras.Length; ++i)
					{
						if (cameras[i].gameObject.layer == uiLayer)
						{
							hudCamera = cameras[i];
							break;
						}
					}
				}

				if (hudCamera == null)
				{
					return Camera.main;
				}

				return hudCamera;
			}
		}
	}
}
