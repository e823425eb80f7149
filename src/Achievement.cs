using EasyMobile;

/// <summary>
/// Achievement and leaderboard ids, and the calls that send them to the platform's game services.
/// </summary>
public static class Achievement
{
	public const string CAPABLE_CRUSHER = "CAPABLE_CRUSHER";
	public const string CITY_CRUISER = "CITY_CRUISER";
	public const string COMMA_CLUB = "COMMA_CLUB";
	public const string COOL_COLLECTOR = "COOL_COLLECTOR";
	public const string LEADERBOARD_CARS = "LEADERBOARD_CARS";
	public const string LEADERBOARD_SCORE = "LEADERBOARD_SCORE";

	public static void Give(string id)
	{
		GameServices.UnlockAchievement(id);
	}

	public static void Score(string id, int score)
	{
		GameServices.ReportScore(score, id);
	}

	/// <summary>
	/// True opens the achievements screen, false the leaderboards.
	/// </summary>
	public static void Show(bool achievements)
	{
		if (achievements)
		{
			GameServices.ShowAchievementsUI();
		}
		else
		{
			GameServices.ShowLeaderboardUI();
		}
	}
}
