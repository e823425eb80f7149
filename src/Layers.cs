/// <summary>
/// Layer numbers set in the project's layer list; callers make masks with 1 << layer.
/// </summary>
public static class Layers
{
	public const int Ground = 8;
	public const int HigherGround = 9;
	public const int SkidCollision = 10;
	public const int Walls = 11;
}
