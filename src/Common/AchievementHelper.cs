public static class AchievementHelper
{
	public static void ReportSeaEvent()
	{
		throw new System.NotImplementedException();
	}
}
