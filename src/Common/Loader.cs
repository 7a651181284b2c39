/// <summary>
/// Finishes main loading by loading the localization data.
/// </summary>
public static class Loader
{
	public static void FinishLoadingMain()
	{
		PPTech.Localization.Load();
	}
}
