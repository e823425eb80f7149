using System.Text.Json;

/// <summary>
/// Tuning values from the "GameData" title data, a JSON object such as
/// {"MaxDailyGems": 5, "MaxDailyGemsVIP": 10}.
/// </summary>
public static class Constant
{
	public static int MaxDailyGems;
	public static int MaxDailyGemsVIP;

	public static void Import(string data)
	{
		using (JsonDocument doc = JsonDocument.Parse(data))
		{
			MaxDailyGems = doc.RootElement.GetProperty("MaxDailyGems").GetInt32();
			MaxDailyGemsVIP = doc.RootElement.GetProperty("MaxDailyGemsVIP").GetInt32();
		}
	}
}
