/*
 * Exposes the database settings from appSettings and builds a SQL Server connection string from
 * them.
 */
using System.Configuration;
using System.Data.SqlClient;

public static class WebConfigINI
{
    /// <summary>
    /// The database settings of Web.config's appSettings.
    /// </summary>
    public class DatabaseConnetionProperties
    {
        /// <summary>
        /// Field initializers read configuration each time an instance is created. A missing key
        /// leaves the field null.
        /// </summary>
        private string Server = ConfigurationManager.AppSettings["DatabaseServer"];
        public string Database = ConfigurationManager.AppSettings["DatabaseName"];
        private string UserId = ConfigurationManager.AppSettings["DatabaseUserId"];
        private string Password = ConfigurationManager.AppSettings["DatabasePassword"];
        public string SAUserId = ConfigurationManager.AppSettings["SAUserId"];
        public string SAPassword = ConfigurationManager.AppSettings["SAPassword"];

        /// <summary>
        /// A new builder for the configured database each time it is read.
        /// </summary>
        public SqlConnectionStringBuilder sqlConnectionStringBuilder
        {
            get
            {
                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
                builder.DataSource = Server;
                builder.InitialCatalog = Database;
                builder.UserID = UserId;
                builder.Password = Password;
                return builder;
            }
        }
    }
}
