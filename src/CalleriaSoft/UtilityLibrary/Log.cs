/*
 * Appends timestamped lines to one log file per name, in a Log folder under the application's base
 * directory. The enum names the files, and WriteErrorLog passes that name to the shared Append.
 */
using System;
using System.IO;

namespace CalleriaSoft.UtilityLibrary
{
    public class Log
    {
        public enum LogFileName
        {
            ProductDownload,
            ItemPicking,
            PrescriptionUpload
        }

        /// <summary>
        /// Appends a dated line to Log\&lt;name&gt;.log in the application's folder.
        /// </summary>
        public void WriteErrorLog(LogFileName logFileName, string message)
        {
            Append(logFileName.ToString(), message);
        }

        internal static void Append(string name, string message)
        {
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log");
            // CreateDirectory does nothing when the folder already exists, so every call can
            // create it on demand.
            Directory.CreateDirectory(folder);
            File.AppendAllText(Path.Combine(folder, name + ".log"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + message + Environment.NewLine);
        }
    }
}
