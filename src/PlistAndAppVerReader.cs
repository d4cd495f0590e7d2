/// <summary>
/// The version of the app, as the stores know it.
/// </summary>
public static class PlistAndAppVerReader
{
	const string appVersion = "1.0";

	public static string GetAppVersion()
	{
		return appVersion;
	}
}
