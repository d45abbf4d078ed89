using UnityEngine;

/// <summary>
/// Cubic Hermite curves.
/// </summary>
public static class HermiteCalculator
{
	/// <summary>
	/// Point at t (0 to 1) of the curve from startPoint to endPoint that leaves with startVector
	/// and arrives with endVector. t 0 gives startPoint and t 1 gives endPoint.
	/// </summary>
	public static Vector3 GetPointByHermite(Vector3 startPoint, Vector3 endPoint, Vector3 startVector, Vector3 endVector, float t)
	{
		float t2 = t * t;
		float t3 = t2 * t;
		float h00 = 2f * t3 - 3f * t2 + 1f;
		float h10 = t3 - 2f * t2 + t;
		float h01 = -2f * t3 + 3f * t2;
		float h11 = t3 - t2;
		return startPoint * h00 + startVector * h10 + endPoint * h01 + endVector * h11;
	}
}
