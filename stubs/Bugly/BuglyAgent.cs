// Stand-in for the Bugly crash-reporting agent (BuglyAgent): once enabled, every unhandled exception
// is kept in Reports and written to the log instead of being sent to the crash server.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class BuglyAgent
{
    /// <summary>The exceptions reported since the handler was enabled, oldest first.</summary>
    public static readonly List<string> Reports = new List<string>();

    private static string appId;
    private static bool handlerEnabled;

    public static void InitWithAppId(string id)
    {
        appId = id;
        Debug.Log("[Bugly] init " + appId);
    }

    public static void EnableExceptionHandler()
    {
        if (handlerEnabled)
        {
            return;
        }
        handlerEnabled = true;
        AppDomain.CurrentDomain.UnhandledException += delegate(object sender, UnhandledExceptionEventArgs e)
        {
            string report = "[Bugly] " + appId + " " + e.ExceptionObject;
            Reports.Add(report);
            Debug.LogError(report);
        };
    }
}
