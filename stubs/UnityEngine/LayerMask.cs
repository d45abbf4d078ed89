// Stands in for the Unity engine (UnityEngine.LayerMask, UnityEngine.Resolution): plain values.
namespace UnityEngine
{
	public struct LayerMask
	{
		// The engine's built-in layers; the project defines no others that the code names.
		private static readonly string[] builtInLayers = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };

		private int m_Mask;

		public int value { get { return m_Mask; } set { m_Mask = value; } }

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }

		public static int NameToLayer(string layerName)
		{
			for (int i = 0; i < builtInLayers.Length; i++)
			{
				if (builtInLayers[i] != null && builtInLayers[i] == layerName)
					return i;
			}
			return -1;
		}
	}

	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
	}
}
