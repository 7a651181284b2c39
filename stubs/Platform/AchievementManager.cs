// Stands in for the platform's achievement service: it only records the ids reported.
using System.Collections.Generic;

public static class AchievementManager
{
	public static readonly List<string> reported = new List<string>();

	public static void ReportAchievement(string id)
	{
		reported.Add(id);
	}
}
