public static class AchievementHelper
{
	public static void ReportSeaEvent()
	{
		AchievementManager.ReportAchievement("sea_event");
	}
}
