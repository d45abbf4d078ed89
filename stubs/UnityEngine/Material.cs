// Stands in for the Unity engine (UnityEngine.Material): blank art that keeps the values set on it.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		private readonly Dictionary<string, float> floats = new Dictionary<string, float>();

		public Material()
		{
			renderQueue = 2000;
		}

		// A copy with the same texture and values, as a renderer makes when its own material is asked for.
		public Material(Material source)
		{
			mainTexture = source.mainTexture;
			renderQueue = source.renderQueue;
			foreach (KeyValuePair<string, float> pair in source.floats)
				floats[pair.Key] = pair.Value;
		}

		public Texture mainTexture { get; set; }
		public int renderQueue { get; set; }

		public void SetFloat(string propertyName, float value)
		{
			floats[propertyName] = value;
		}
	}
}
