using UnityEngine;

public static class Curve
{
	/// <summary>
	/// Method so that the curve can be implemented both with and without control points.
	/// </summary>
	public static Vector3 CalculateBezier(Vector3 p0, Vector3 p1, Vector3 cp0, Vector3 cp1, float t)
	{
		float iT = 1f - t;

		return iT * iT * iT * p0 + 3f * iT * iT * t * cp0 + 3f * iT * t * t * cp1 + t * t * t * p1;
	}
	public static Vector2 CalculateBezier(Vector3 p0, Vector3 p1, Vector3 cp0, float t)
	{
		float iT = 1f - t;

		return iT * iT * p0 + 2f * iT * t * cp0 + t * t * p1;
	}
}
