using System.Text.Json;

/// <summary>
/// Tuning values from the "GameData" title data, a JSON object such as
/// {"MaxDailyGems": 5, "MaxDailyGemsVIP": 10}. The account (with today's collected gems) loads before
/// the title data, so the fields start at those values.
/// </summary>
public static class Constant
{
	public static int MaxDailyGems = 5;
	public static int MaxDailyGemsVIP = 10;

	public static void Import(string data)
	{
		using (JsonDocument doc = JsonDocument.Parse(data))
		{
			MaxDailyGems = doc.RootElement.GetProperty("MaxDailyGems").GetInt32();
			MaxDailyGemsVIP = doc.RootElement.GetProperty("MaxDailyGemsVIP").GetInt32();
		}
	}
}
