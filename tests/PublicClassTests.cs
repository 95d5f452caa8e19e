/*
 * Checks shared helpers directly against the test database and machine. The database checks cover
 * the SQL Server version, full and differential backups, and two restore paths, each of which must
 * undo a change made after the backup. The remaining checks cover serialising a data contract to
 * JSON, testing whether a URL answers, and finding a process by name. Rep reads one stored name so
 * the restore checks can compare it before and after.
 */
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using Calleria.Tools.Common;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Calleria.Tests
{
    public class PublicClassTests
    {
        private static string Rep()
        {
            return QueryExecuteObject.dataTable("select rep_name from rep_master where rep_id = 1").Rows[0][0].ToString();
        }

        [Fact]
        public void VersionBackupAndRestoreOfTheDatabase()
        {
            Assert.Equal(2019, SQLAdmin.Database.SQLVersion());
            string rep = Rep();
            // The path of the full backup ends with the given name, the database name and the
            // server version. The later differential must go to a different file and leave this
            // one in place, because both restores below use it.
            string backup = SQLAdmin.Database.TakeBackup(SQLAdmin.Database.BackupTypeFolder.RequestBackup, "test", false);
            Assert.EndsWith("test_calleria_2019.bak", backup);
            Assert.True(File.Exists(backup));
            string differential = SQLAdmin.Database.TakeBackup(SQLAdmin.Database.BackupTypeFolder.RequestBackup, "test", true);
            Assert.NotEqual(backup, differential);
            Assert.True(File.Exists(backup));

            // This change is made after the backup, so each restore must undo it.
            QueryExecuteObject.dataTable("update rep_master set rep_name = 'Changed' where rep_id = 1");
            SQLAdmin.Database.RestoreDatabase("calleria", backup);
            Assert.Equal(rep, Rep());

            QueryExecuteObject.dataTable("update rep_master set rep_name = 'Changed' where rep_id = 1");
            SQLAdmin.Database.SetupRestoreDatabase("calleria", backup);
            Assert.Equal(rep, Rep());

            // A missing backup file surfaces as a SqlException instead of being caught.
            Assert.Throws<SqlException>(() => SQLAdmin.Database.RestoreDatabase("calleria", backup + ".missing"));
        }

        [Fact]
        public void DataContractToJsonWritesTheContractNames()
        {
            // The JSON uses the contract's member names and keeps numeric types, and a member left
            // unset comes out as null.
            string json = new DataContractToJson().Convert(new objVerticalProductType { vpt_vm_id = 2, vpt_id = 1.5f, vpt_name = "Allopathy" }, typeof(objVerticalProductType));
            JObject o = JObject.Parse(json);
            Assert.Equal(2, (int)o["vpt_vm_id"]);
            Assert.Equal(1.5, (double)o["vpt_id"]);
            Assert.Equal("Allopathy", (string)o["vpt_name"]);
            Assert.Equal(JTokenType.Null, o["Message"].Type);
            JObject data = JObject.Parse(new DataContractToJson().Convert(new objVerticalProductMFRData(), typeof(objVerticalProductMFRData)));
            Assert.Equal(JTokenType.Null, data["VerticalProductMFRList"].Type);
        }

        [Fact]
        public void UrlExistsOnlyWhenItAnswers()
        {
            // Another name for the site, so that the limit of one connection to it holds back no other test.
            string page = Site.Url.Replace("127.0.0.1", "localhost") + "/ObsaRen/ItemPicking/ItemPicking.aspx";
            Assert.True(weburl.Exists(page, 1, 5000));
            Assert.True(weburl.Exists(page, 1, 5000));
            // An address with nothing listening must give false rather than throw.
            Assert.False(weburl.Exists("http://127.0.0.1:1/", 500, 30000));
        }

        [Fact]
        public void RunningProcessIsFound()
        {
            // The test runner's own process name must be found, and an unknown name gives false.
            Assert.True(new Task().taskList(Process.GetCurrentProcess().ProcessName));
            Assert.False(new Task().taskList("no-such-process-name"));
        }
    }
}
