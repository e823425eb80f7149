// Stand-in for EasyMobile's GameServices (Game Center / Google Play Games, a sign-in and device
// service): achievements and leaderboards are only recorded here, for tests to read.
using System.Collections.Generic;

namespace EasyMobile
{
	public static class GameServices
	{
		public static readonly List<string> UnlockedAchievements = new List<string>();
		public static readonly List<(string leaderboardName, long score)> ReportedScores = new List<(string, long)>();
		public static int AchievementsUIShown;
		public static int LeaderboardUIShown;

		public static void UnlockAchievement(string achievementName)
		{
			UnlockedAchievements.Add(achievementName);
		}

		public static void ReportScore(long score, string leaderboardName)
		{
			ReportedScores.Add((leaderboardName, score));
		}

		public static void ShowAchievementsUI()
		{
			AchievementsUIShown++;
		}

		public static void ShowLeaderboardUI()
		{
			LeaderboardUIShown++;
		}
	}
}
