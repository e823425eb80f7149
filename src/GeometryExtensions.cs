using UnityEngine;

public static class GeometryExtensions
{
	/// <summary>
	/// The point of the segment a-b nearest to p.
	/// </summary>
	public static Vector2 ClosestPointOnLine(Vector2 a, Vector2 b, Vector2 p)
	{
		Vector2 ab = b - a;
		float length = ab.magnitude;
		if (length == 0)
			return a;
		return ClosestPointOnLine(a, b, ab / length, length, p);
	}

	/// <summary>
	/// The same with the segment's unit direction (a to b) and length worked out beforehand.
	/// </summary>
	public static Vector2 ClosestPointOnLine(Vector2 a, Vector2 b, Vector2 direction, float length, Vector2 p)
	{
		float t = Vector2.Dot(p - a, direction);
		if (t <= 0)
			return a;
		if (t >= length)
			return b;
		return a + direction * t;
	}
}
