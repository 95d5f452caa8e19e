using System.Data.SqlClient;

namespace CalleriaSoft.UtilityLibrary
{
    public static class SQLConnection
    {
        /// <summary>
        /// Connection string from the Web.config settings; database "" keeps the configured one.
        /// </summary>
        public static string getServerConnection(int timeout, string database)
        {
            SqlConnectionStringBuilder builder = new WebConfigINI.DatabaseConnetionProperties().sqlConnectionStringBuilder;
            if (database != "")
            {
                builder.InitialCatalog = database;
            }
            builder.ConnectTimeout = timeout;
            return builder.ConnectionString;
        }
    }
}
