using UnityEngine;

/// <summary>
/// A segment from a to b on the ground plane (x, z). angle is the heading of a to b in degrees,
/// 0 to 360, measured like a transform's yaw: 0 along +z, 90 along +x.
/// </summary>
public class LineSegment2D
{
	public readonly Vector2 a;
	public readonly Vector2 b;
	public readonly Vector2 BANorm;
	public readonly float Distance;
	public readonly float angle;

	public LineSegment2D(Vector2 a, Vector2 b)
	{
		this.a = a;
		this.b = b;
		Distance = (b - a).magnitude;
		BANorm = (b - a).normalized;
		angle = Mathf.Repeat(Mathf.Atan2(BANorm.x, BANorm.y) * Mathf.Rad2Deg, 360);
	}
}
