/*
 * Carries out administrative actions by writing commands into batch and SQL script files with
 * fixed names in the current directory. It runs each batch through a hidden cmd.exe and waits for
 * it to finish. IIS and Windows services are started, stopped or restarted according to a
 * systemAPI.serviceAction value. A local SQL Server database is switched between single-user and
 * multi-user mode through osql. Each run overwrites the files written by the previous call of the
 * same method. Task separately checks whether a process with a given name is running.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Calleria.Tools.Common
{
    static class SYSBatFileExecute
    {
        /// <summary>
        /// Wraps a value in double quotes for a batch file line. Embedded quotes are removed so the
        /// value cannot close the quoted argument early, and % is doubled so cmd does not expand
        /// variables. Null becomes an empty quoted string. For example, ab"c%d becomes "abc%%d".
        /// </summary>
        private static string QuoteArg(string value)
        {
            return "\"" + (value ?? "").Replace("\"", "").Replace("%", "%%") + "\"";
        }

        public static void IISService(systemAPI.serviceAction actionFor)
        {
            string BatFileName = Directory.GetCurrentDirectory() + "\\garbevanIISStartStop.bat";
            StreamWriter writer = File.CreateText(BatFileName);

            // A restart writes a single iisreset here. The stop/start chain below matches neither
            // branch for restart, so nothing else is added.
            if (actionFor == systemAPI.serviceAction.restart)
            {
                writer.WriteLine("iisreset");
            }
            if (actionFor == systemAPI.serviceAction.stop)
            {
                writer.WriteLine("iisreset /stop");
            }
            else if (actionFor == systemAPI.serviceAction.start)
            {
                writer.WriteLine("iisreset");
            }
            writer.Flush();
            writer.Close();

            ProcessStartInfo processInfo;
            processInfo = new ProcessStartInfo("cmd.exe", "/c " + "\"" + BatFileName + "\"");
            processInfo.CreateNoWindow = true;
            processInfo.UseShellExecute = false;
            Process proc = Process.Start(processInfo);
            // Blocks until the batch has finished. The process exit code is not read.
            proc.WaitForExit();
            proc.Close();
        }
        public static void WindowsService(string ServiceName , systemAPI.serviceAction actionFor)
        {
            string BatFileName = Directory.GetCurrentDirectory() + "\\garbevanWindowsService.bat";
            StreamWriter writer = File.CreateText(BatFileName);

            // Restart stops and then starts the service in one batch run, so NET START runs only
            // after NET STOP returns.
            if (actionFor == systemAPI.serviceAction.restart)
            {
                writer.WriteLine("NET STOP " + QuoteArg(ServiceName));
                writer.WriteLine("NET START " + QuoteArg(ServiceName));
            }
            if (actionFor == systemAPI.serviceAction.stop)
            {
                writer.WriteLine("NET STOP " + QuoteArg(ServiceName));
            }
            else if (actionFor == systemAPI.serviceAction.start)
            {
                writer.WriteLine("NET START " + QuoteArg(ServiceName));
            }
            writer.Flush();
            writer.Close();

            ProcessStartInfo processInfo;
            processInfo = new ProcessStartInfo("cmd.exe", "/c " + "\"" + BatFileName + "\"");
            processInfo.CreateNoWindow = true;
            processInfo.UseShellExecute = false;
            Process proc = Process.Start(processInfo);
            proc.WaitForExit();
            proc.Close();
        }
        public static void SQLUserAccess(string SQLInstanceName, string SQLUser, string SQLPassword, string UserAccesDatabaseName, Boolean SwitchToSingleUser)
        {
            string SQLOutputFileName = Directory.GetCurrentDirectory() + "\\garbevanSQLOutput.txt";
            string BatFileName = Directory.GetCurrentDirectory() + "\\garbevanSQLUserAccess.bat";
            string SQLFileName = Directory.GetCurrentDirectory() + "\\garbevanSQLUserAccess.sql";
            string terminalCommand = "";

            string serverName = "localhost";
            // SQLInstanceName must not be null. A blank name targets the default instance at
            // localhost; otherwise, for example, "SQLEXPRESS" gives localhost\SQLEXPRESS.
            if (SQLInstanceName.Trim().Length > 0)
            {
                serverName = serverName + "\\" + SQLInstanceName;
            }
            // -P with no value makes osql take the password from OSQLPASSWORD, set for cmd below, so that it is
            // neither in the batch file nor on a command line.
            terminalCommand = "osql -U " + QuoteArg(SQLUser) + " -S " + QuoteArg(serverName);
            terminalCommand = terminalCommand + " -i " + "\"" + SQLFileName + "\"" + " -o " + "\"" + SQLOutputFileName + "\"" + " -P";

            StreamWriter writer;
            writer = File.CreateText(BatFileName);
            writer.WriteLine(terminalCommand);
            writer.Flush();
            writer.Close();

            // UserAccesDatabaseName must not be null. The name is upper-cased, wrapped in
            // brackets, and any ] is doubled, so sales]x becomes [SALES]]X].
            string databaseName = "[" + UserAccesDatabaseName.ToUpper().Replace("]", "]]") + "]";

            writer = File.CreateText(SQLFileName);
            writer.WriteLine("USE MASTER");
            writer.WriteLine("GO");
            if (SwitchToSingleUser)
            {
                writer.WriteLine("ALTER DATABASE " + databaseName + " SET SINGLE_USER");
                writer.WriteLine("GO");
            }
            else
            {
                writer.WriteLine("ALTER DATABASE " + databaseName + " SET MULTI_USER");
                writer.WriteLine("GO");
            }
            writer.Flush();
            writer.Close();

            ProcessStartInfo processInfo;
            processInfo = new ProcessStartInfo("cmd.exe", "/c " + "\"" + BatFileName + "\"");
            processInfo.CreateNoWindow = true;
            processInfo.UseShellExecute = false;
            // The variable is set only in the child process environment. A null password becomes
            // empty.
            processInfo.EnvironmentVariables["OSQLPASSWORD"] = SQLPassword ?? "";
            Process proc = Process.Start(processInfo);
            proc.WaitForExit();
            proc.Close();
        }
    }

    public class Task
    {
        public bool taskList(string processName)
        {
            try
            {
                bool processFound;
                processFound = false;
                Process[] processlist = Process.GetProcesses();

                // Compares names exactly and case-sensitively against Process.ProcessName, which
                // carries no file extension. Any exception while listing processes yields false.
                Process p = processlist.Where(item => item.ProcessName == processName)
                                .FirstOrDefault();

                if (p != null)
                {
                    processFound = true;
                }

                return processFound;
            }
            catch
            {
                return false;
            }
        }
    }

    public static class systemAPI
    {
        public enum serviceAction
        {
            start,
            stop,
            restart
        }
    }
}
