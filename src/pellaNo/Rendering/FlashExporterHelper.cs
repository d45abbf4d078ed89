using UnityEngine;

namespace pellaNo.Rendering
{
	/// <summary>
	/// Editor side of the FlashScene import: keeps the mesh just generated for a scene as the
	/// scene's mesh asset, named by the given path (the scene's name when the path is empty).
	/// </summary>
	public static class FlashExporterHelper
	{
		public static void CreateMeshAsset(FlashScene flashScene, string localPath)
		{
			Mesh mesh = flashScene.GetSharedMesh();
			if (mesh == null)
			{
				return;
			}

			mesh.name = string.IsNullOrEmpty(localPath) ? flashScene.gameObject.name : localPath;
			flashScene.meshAsset = mesh;
		}
	}
}
