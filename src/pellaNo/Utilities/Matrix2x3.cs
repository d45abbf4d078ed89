using System;
using UnityEngine;

namespace pellaNo.Utilities
{
	/// <summary>
	/// A 2D affine transform stored as three columns: Cx and Cy are the images of the x and y
	/// axes and Cw the translation, so a point p maps to Cx * p.x + Cy * p.y + Cw. A product
	/// a * b applies b first, then a.
	/// </summary>
	[Serializable]
	public struct Matrix2x3
	{
		public Vector2 Cx;
		public Vector2 Cy;
		public Vector2 Cw;

		public static Matrix2x3 identity
		{
			get { return Create(1.0f, 0.0f, 0.0f, 1.0f); }
		}

		public static Matrix2x3 zero
		{
			get { return Create(0.0f, 0.0f, 0.0f, 0.0f); }
		}

		/// <summary>
		/// Mirrors both axes.
		/// </summary>
		public static Matrix2x3 inverse
		{
			get { return Create(-1.0f, 0.0f, 0.0f, -1.0f); }
		}

		/// <summary>
		/// Mirrors the x axis.
		/// </summary>
		public static Matrix2x3 inverseX
		{
			get { return Create(-1.0f, 0.0f, 0.0f, 1.0f); }
		}

		/// <summary>
		/// Mirrors the y axis.
		/// </summary>
		public static Matrix2x3 inverseY
		{
			get { return Create(1.0f, 0.0f, 0.0f, -1.0f); }
		}

		private static Matrix2x3 Create(float xx, float xy, float yx, float yy)
		{
			Matrix2x3 matrix = new Matrix2x3();
			matrix.Cx = new Vector2(xx, xy);
			matrix.Cy = new Vector2(yx, yy);
			matrix.Cw = new Vector2(0.0f, 0.0f);
			return matrix;
		}

		/// <summary>
		/// result = a * b. The inputs are copies, so result may be one of the matrices passed.
		/// </summary>
		public static void Matrix2x3Multiply(ref Matrix2x3 result, Matrix2x3 a, Matrix2x3 b)
		{
			float cxx = a.Cx.x * b.Cx.x + a.Cy.x * b.Cx.y;
			float cxy = a.Cx.y * b.Cx.x + a.Cy.y * b.Cx.y;
			float cyx = a.Cx.x * b.Cy.x + a.Cy.x * b.Cy.y;
			float cyy = a.Cx.y * b.Cy.x + a.Cy.y * b.Cy.y;
			float cwx = a.Cx.x * b.Cw.x + a.Cy.x * b.Cw.y + a.Cw.x;
			float cwy = a.Cx.y * b.Cw.x + a.Cy.y * b.Cw.y + a.Cw.y;

			result.Cx = new Vector2(cxx, cxy);
			result.Cy = new Vector2(cyx, cyy);
			result.Cw = new Vector2(cwx, cwy);
		}

		/// <summary>
		/// result = m * v, the point v moved by the transform.
		/// </summary>
		public static void Vector2Multiply(ref Vector2 result, Matrix2x3 m, Vector2 v)
		{
			float x = m.Cx.x * v.x + m.Cy.x * v.y + m.Cw.x;
			float y = m.Cx.y * v.x + m.Cy.y * v.y + m.Cw.y;
			result = new Vector2(x, y);
		}

		public static Matrix2x3 operator *(Matrix2x3 a, Matrix2x3 b)
		{
			Matrix2x3 result = new Matrix2x3();
			Matrix2x3Multiply(ref result, a, b);
			return result;
		}

		public static Vector2 operator *(Matrix2x3 m, Vector2 v)
		{
			Vector2 result = new Vector2(0.0f, 0.0f);
			Vector2Multiply(ref result, m, v);
			return result;
		}

		public static bool operator ==(Matrix2x3 a, Matrix2x3 b)
		{
			return a.Cx.x == b.Cx.x && a.Cx.y == b.Cx.y
				&& a.Cy.x == b.Cy.x && a.Cy.y == b.Cy.y
				&& a.Cw.x == b.Cw.x && a.Cw.y == b.Cw.y;
		}

		public static bool operator !=(Matrix2x3 a, Matrix2x3 b)
		{
			return !(a == b);
		}

		public override bool Equals(object obj)
		{
			return obj is Matrix2x3 && this == (Matrix2x3)obj;
		}

		public override int GetHashCode()
		{
			return Cx.x.GetHashCode() ^ (Cx.y.GetHashCode() << 2) ^ (Cy.x.GetHashCode() << 4)
				^ (Cy.y.GetHashCode() << 6) ^ (Cw.x.GetHashCode() << 8) ^ (Cw.y.GetHashCode() << 10);
		}
	}
}
