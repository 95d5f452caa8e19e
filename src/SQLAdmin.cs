/*
 * Runs server-level administration against the master catalog with the SA credentials from
 * WebConfigINI. It reports a release label for the server version, restores a database from a
 * backup file with or without moving its files, and writes full or differential backups. Each
 * method builds its own connection settings pointing at master. It sends its T-SQL as one batch
 * through QueryExecuteObject.WithOutBeginCommit. TakeBackup calls SQLVersion to add the version
 * label to the backup file name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;


public static class SQLAdmin
{
    public static class Database
    {
        /// <summary>
        /// Opens a connection to master and reads its ServerVersion. It maps the major part to a
        /// release label. The connection is closed in finally whether or not this succeeds.
        /// </summary>
        public static int SQLVersion()
        {
            int val = 0;
            SqlConnection con = null;
            try
            {
                WebConfigINI.DatabaseConnetionProperties dbconn = new WebConfigINI.DatabaseConnetionProperties();
                SqlConnectionStringBuilder builder = dbconn.sqlConnectionStringBuilder;
                builder.InitialCatalog = "master";
                builder.UserID = dbconn.SAUserId;
                builder.Password = dbconn.SAPassword;
                con = WEBSQLConnection.open(builder);
                string serverversion = con.ServerVersion;
                string[] ver = serverversion.Split('.');
                // Only the text before the first dot is parsed. A version starting "16." returns
                // 2022, and an unlisted major such as 17 is returned as 17.
                int major = int.Parse(ver[0]);
                switch (major)
                {
                    case 8:
                        val = 2000;
                        break;
                    case 9:
                        val = 2005;
                        break;
                    case 10:
                        val = 2008;
                        break;
                    case 11:
                        val = 2012;
                        break;
                    case 12:
                        val = 2014;
                        break;
                    case 13:
                        val = 2016;
                        break;
                    case 14:
                        val = 2017;
                        break;
                    case 15:
                        val = 2019;
                        break;
                    case 16:
                        val = 2022;
                        break;
                    default:
                        val = major;
                        break;
                }

                return val;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                WEBSQLConnection.close(con);
            }
        }

        /// <summary>
        /// Restores DatabaseName from a backup file and moves the logical files Calleria and
        /// Calleria_log to &lt;environment path&gt;\Database\&lt;name&gt;.mdf and
        /// &lt;name&gt;_log.ldf. Single-user mode with immediate rollback drops other sessions so
        /// that REPLACE can proceed. The last statement lets users connect again.
        /// </summary>
        public static void SetupRestoreDatabase(string DatabaseName, string BackupFileNameWithLocation)
        {
            try
            {
                WebConfigINI.DatabaseConnetionProperties dbconn = new WebConfigINI.DatabaseConnetionProperties();
                SqlConnectionStringBuilder builder = dbconn.sqlConnectionStringBuilder;
                builder.InitialCatalog = "master";
                builder.UserID = dbconn.SAUserId;
                builder.Password = dbconn.SAPassword;

                FileInfo fileInfo = new FileInfo(BackupFileNameWithLocation);

                // The name is escaped two ways. ']' is doubled for the bracketed identifier, so
                // a]b becomes [a]]b]. '\'' is doubled for the N'...' file path literals. A null
                // name becomes empty.
                string dbName = (DatabaseName ?? "").Replace("]", "]]");
                string dbFileName = (DatabaseName ?? "").Replace("'", "''");
                string backupFile = BackupFileNameWithLocation.Replace("'", "''");

                string query = "alter database [" + dbName + "] set single_user with rollback immediate" + Environment.NewLine;
                query += "restore database [" + dbName + "] from disk = N'" + backupFile + "' with file = 1,  move N'Calleria' To N'" + webcommon.getEnvironmentPath() + "\\Database\\" + dbFileName + ".mdf', Move N'Calleria_log' To N'" + webcommon.getEnvironmentPath() + "\\Database\\" + dbFileName + "_log.ldf', nounload,  replace,  stats = 5" + Environment.NewLine;
                query += "alter database [" + dbName + "] set multi_user";


                QueryExecuteObject.WithOutBeginCommit(new List<string>() { query }, builder);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Uses the same single-user, restore, multi-user sequence as SetupRestoreDatabase but
        /// without MOVE. The data and log files are restored to the paths recorded in the backup.
        /// </summary>
        public static void RestoreDatabase(string DatabaseName, string BackupFileNameWithLocation)
        {
            try
            {
                WebConfigINI.DatabaseConnetionProperties dbconn = new WebConfigINI.DatabaseConnetionProperties();
                SqlConnectionStringBuilder builder = dbconn.sqlConnectionStringBuilder;
                builder.InitialCatalog = "master";
                builder.UserID = dbconn.SAUserId;
                builder.Password = dbconn.SAPassword;

                FileInfo fileInfo = new FileInfo(BackupFileNameWithLocation);

                string dbName = (DatabaseName ?? "").Replace("]", "]]");
                string backupFile = BackupFileNameWithLocation.Replace("'", "''");

                string query = "ALTER DATABASE [" + dbName + "] SET SINGLE_USER WITH ROLLBACK IMMEDIATE" + Environment.NewLine;
                query += "RESTORE DATABASE [" + dbName + "] FROM DISK = N'" + backupFile + "' WITH  FILE = 1,  NOUNLOAD,  REPLACE,  STATS = 5" + Environment.NewLine;
                query += "ALTER DATABASE [" + dbName + "] SET MULTI_USER";
                QueryExecuteObject.WithOutBeginCommit(new List<string>() { query }, builder);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Backs up the configured database, either full or differential. It returns the full path
        /// of the file it wrote. The database must appear in sys.databases and must report the
        /// status ONLINE, or the method throws before any file is touched.
        /// </summary>
        public static string TakeBackup(BackupTypeFolder backupTypeFolder, string PrefixBackpFileName, bool IncrementalBackup)
        {
            SqlConnection sqlConnection = null;
            try
            {
                WebConfigINI.DatabaseConnetionProperties dbconn = new WebConfigINI.DatabaseConnetionProperties();
                SqlConnectionStringBuilder builder = dbconn.sqlConnectionStringBuilder;
                builder.InitialCatalog = "master";
                builder.UserID = dbconn.SAUserId;
                builder.Password = dbconn.SAPassword;

                sqlConnection = WEBSQLConnection.open(builder);

                object checkIfDatabaseExist = QueryExecuteObject.ExecuteScalar("select name from sys.databases where name='" + dbconn.Database + "'", builder);

                // A null scalar becomes "" so that the Equals call below cannot fail on null. The
                // match is an exact string comparison.
                checkIfDatabaseExist = checkIfDatabaseExist == null ? "" : checkIfDatabaseExist;

                if (checkIfDatabaseExist.Equals(dbconn.Database))
                {
                    DataTable dtCheckDatabaseCorrupted = QueryExecuteObject.dataTable("select * from " + dbconn.Database + ".sys.tables", builder);

                    object val = QueryExecuteObject.ExecuteScalar("select databasepropertyex('" + dbconn.Database + "', 'Status')databasestatus_databasepropertyex", builder);

                    if (val == null)
                    {
                        throw new Exception("Database " + dbconn.Database + " not found.");
                    }
                    // The status text must equal "ONLINE" exactly. Any other state, for example
                    // OFFLINE, stops the backup with an exception naming that state.
                    if (!val.Equals("ONLINE"))
                    {
                        throw new Exception("Database " + dbconn.Database + " status is " + val + ". Unable to continue backup process.");
                    }
                    int ver = SQLVersion();

                    // The folder is chosen by backup type and the day-of-week abbreviation, for
                    // example ...\DatabaseBackup\ServiceBackup\Mon. Backups taken on the same
                    // weekday therefore reuse one folder.
                    string bkFolder = webcommon.getEnvironmentPath() + "\\DatabaseBackup\\" + (backupTypeFolder == BackupTypeFolder.ServiceBackup ? "ServiceBackup" : "RequestBackup") + "\\" + DateTime.Now.ToString("ddd");

                    // With prefix "pre", database X, label 2019 and IncrementalBackup set, the
                    // file name is pre_X_2019_diff.bak. A blank prefix drops both the prefix and
                    // its underscore.
                    string bkFile = bkFolder + "\\" + (PrefixBackpFileName.Trim().Length > 0 ? PrefixBackpFileName + "_" : "") + dbconn.Database + "_" + ver.ToString() + (IncrementalBackup ? "_diff" : "") + ".bak";

                    // NOINIT appends to an existing backup file. Deleting the file first leaves
                    // only this backup set in it.
                    if (File.Exists(bkFile))
                    {
                        File.Delete(bkFile);
                    }

                    string bkFileSql = bkFile.Replace("'", "''");

                    string query = "BACKUP DATABASE [" + dbconn.Database + "] TO  DISK = N'" + bkFileSql + "' WITH  NOFORMAT, NOINIT,  NAME = N'" + dbconn.Database + "-Full Database Backup', SKIP, NOREWIND, NOUNLOAD,  STATS = 10";

                    if (IncrementalBackup)
                    {
                        // A differential backup keeps the same file path, with "_diff" already
                        // added to the name above.
                        query = "BACKUP DATABASE [" + dbconn.Database + "] TO  DISK = N'" + bkFileSql + "' WITH DIFFERENTIAL, NOFORMAT, NOINIT,  NAME = N'" + dbconn.Database + "-Differential Database Backup', SKIP, NOREWIND, NOUNLOAD,  STATS = 10";
                    }
                    QueryExecuteObject.WithOutBeginCommit(new List<string>() { query }, builder);

                    return bkFile;

                }
                else
                {
                    throw new Exception("Database Name Not Found in Sys.Databases.");
                }
            }
            catch (Exception Ex)
            {
                throw Ex;
            }
            finally
            {
                WEBSQLConnection.close(sqlConnection);
            }
        }

        /// <summary>
        /// Selects the RequestBackup or ServiceBackup subfolder that TakeBackup writes into.
        /// </summary>
        public enum BackupTypeFolder
        {
            RequestBackup,
            ServiceBackup
        }
    }
}
