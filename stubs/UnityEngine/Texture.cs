// Stands in for the Unity engine (UnityEngine.Texture, Texture2D, RenderTexture): blank art that keeps its size and pixels.
// Nothing is drawn here: a render target holds blank pixels, and image files are read only for their size.
using System;

namespace UnityEngine
{
	public class Texture : Object
	{
		public virtual int width { get { return 0; } set { } }
		public virtual int height { get { return 0; } set { } }
	}

	public class Texture2D : Texture
	{
		private int m_Width;
		private int m_Height;
		private TextureFormat m_Format;
		private Color[] pixels;

		public Texture2D(int width, int height)
			: this(width, height, TextureFormat.RGBA32, true)
		{
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			Resize(width, height, format);
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear)
			: this(width, height, format, mipmap)
		{
		}

		public override int width { get { return m_Width; } set { } }
		public override int height { get { return m_Height; } set { } }
		public TextureFormat format { get { return m_Format; } }

		private void Resize(int width, int height, TextureFormat format)
		{
			m_Width = Math.Max(width, 0);
			m_Height = Math.Max(height, 0);
			m_Format = format;
			pixels = new Color[m_Width * m_Height];
		}

		// Takes the size from a PNG or JPEG file; the pixels stay blank, since nothing is shown.
		// Data that is neither leaves the texture as it was and answers false.
		public bool LoadImage(byte[] data)
		{
			int w, h;
			if (ImageFiles.TryReadPngSize(data, out w, out h))
			{
				Resize(w, h, TextureFormat.RGBA32);
				return true;
			}
			if (ImageFiles.TryReadJpegSize(data, out w, out h))
			{
				Resize(w, h, TextureFormat.RGB24);
				return true;
			}
			return false;
		}

		public byte[] EncodeToJPG()
		{
			return ImageFiles.EncodeJpeg(pixels, m_Width, m_Height);
		}

		// Uploads to the graphics card in the engine; here the pixels are already where they are read.
		public void Apply()
		{
		}

		public void Apply(bool updateMipmaps, bool makeNoLongerReadable)
		{
		}

		public Color[] GetPixels(int miplevel)
		{
			return (Color[])pixels.Clone();
		}

		public void SetPixels(Color[] colors, int miplevel)
		{
			if (colors == null || colors.Length != pixels.Length)
				throw new ArgumentException("Array size must be at least width*height");
			Array.Copy(colors, pixels, pixels.Length);
		}

		public Color GetPixel(int x, int y)
		{
			if (m_Width == 0 || m_Height == 0)
				return Color.clear;
			x = ((x % m_Width) + m_Width) % m_Width;
			y = ((y % m_Height) + m_Height) % m_Height;
			return pixels[y * m_Width + x];
		}

		// Samples between the four nearest pixels at normalized coordinates; the texture repeats.
		public Color GetPixelBilinear(float u, float v)
		{
			float fx = u * m_Width - 0.5f;
			float fy = v * m_Height - 0.5f;
			int x0 = (int)Math.Floor(fx);
			int y0 = (int)Math.Floor(fy);
			float tx = fx - x0;
			float ty = fy - y0;
			Color bottom = GetPixel(x0, y0) * (1f - tx) + GetPixel(x0 + 1, y0) * tx;
			Color top = GetPixel(x0, y0 + 1) * (1f - tx) + GetPixel(x0 + 1, y0 + 1) * tx;
			return bottom * (1f - ty) + top * ty;
		}

		// Copies a block of the active render target (or of the screen) into this texture; rows count from the bottom.
		public void ReadPixels(Rect source, int destX, int destY)
		{
			RenderTexture target = RenderTexture.active;
			int srcWidth = target != null ? target.width : Screen.width;
			int srcHeight = target != null ? target.height : Screen.height;
			int sx = (int)source.x, sy = (int)source.y;
			int w = (int)source.width, h = (int)source.height;
			for (int y = 0; y < h; y++)
			{
				for (int x = 0; x < w; x++)
				{
					int fromX = sx + x, fromY = sy + y, toX = destX + x, toY = destY + y;
					if (fromX < 0 || fromY < 0 || fromX >= srcWidth || fromY >= srcHeight)
						continue;
					if (toX < 0 || toY < 0 || toX >= m_Width || toY >= m_Height)
						continue;
					pixels[toY * m_Width + toX] = target != null ? target.GetPixel(fromX, fromY) : Color.black;
				}
			}
		}
	}

	public class RenderTexture : Texture
	{
		private readonly int m_Width;
		private readonly int m_Height;
		private readonly Color[] pixels;

		public RenderTexture(int width, int height, int depth)
		{
			m_Width = width;
			m_Height = height;
			pixels = new Color[Math.Max(width, 0) * Math.Max(height, 0)];
		}

		public static RenderTexture active { get; set; }

		public override int width { get { return m_Width; } set { } }
		public override int height { get { return m_Height; } set { } }

		// What a camera drew into it: nothing is drawn here, so it stays as made.
		internal Color GetPixel(int x, int y)
		{
			return pixels[y * m_Width + x];
		}
	}
}
