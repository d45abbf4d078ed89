// Stands in for the Unity engine (UnityEngine.Sprite): blank art, a part of a texture.
namespace UnityEngine
{
	public class Sprite : Object
	{
		private Texture2D m_Texture;
		private Rect m_Rect;
		private Vector2 m_Pivot;

		public Texture2D texture { get { return m_Texture; } }
		public Rect rect { get { return m_Rect; } }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			Sprite sprite = new Sprite();
			sprite.m_Texture = texture;
			sprite.m_Rect = rect;
			sprite.m_Pivot = pivot;
			return sprite;
		}
	}
}
