using System;
using System.IO;

public static class WebLog
{
    /// <summary>
    /// Appends the exception, with the page and method where given, to Log\WebLog.log in the application's folder.
    /// </summary>
    public static void writeLog(Exception ex, string page = null, string method = null)
    {
        string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log");
        Directory.CreateDirectory(folder);
        File.AppendAllText(Path.Combine(folder, "WebLog.log"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + page + " " + method + " " + ex + Environment.NewLine);
    }
}
