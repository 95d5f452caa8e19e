using System;
using CalleriaSoft.UtilityLibrary;

public static class WebLog
{
    /// <summary>
    /// Appends the exception, with the page and method where given, to Log\WebLog.log in the application's folder.
    /// </summary>
    public static void writeLog(Exception ex, string page = null, string method = null)
    {
        Log.Append("WebLog", page + " " + method + " " + ex);
    }
}
