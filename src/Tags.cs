/// <summary>
/// Tag names set in the project's tag list.
/// </summary>
public static class Tags
{
	public const string Ground = "Ground";
	public const string Walls = "Walls";
	public const string AIWalls = "AIWalls";
	public const string Player = "Player";
}
