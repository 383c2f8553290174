/// <summary>
/// Starts crash reporting: registers the app with Bugly and hands it the unhandled exceptions.
/// </summary>
public static class BuglyInit
{
    private const string BUGLY_APP_ID = "YOUR_APP_ID";

    public static void Init()
    {
        BuglyAgent.InitWithAppId(BUGLY_APP_ID);
        BuglyAgent.EnableExceptionHandler();
    }
}
