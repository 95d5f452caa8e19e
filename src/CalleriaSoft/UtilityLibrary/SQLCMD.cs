/*
 * Two helpers that each open their own connection from a connection string and run SQL with the
 * caller's command timeout. The connection is closed on leaving, including on an exception. One
 * returns a single value, and the other runs a list of statements all-or-nothing.
 */
using System.Collections.Generic;
using System.Data.SqlClient;

namespace CalleriaSoft.UtilityLibrary
{
    public static class SQLCMD
    {
        public static object executeScalar(string query, string connection, int timeout)
        {
            using (SqlConnection con = new SqlConnection(connection))
            {
                con.Open();
                SqlCommand cmd = new SqlCommand(query, con);
                cmd.CommandTimeout = timeout;
                // ExecuteScalar returns the first column of the first row, or null when there are
                // no rows. The connection is disposed after the value has been read.
                return cmd.ExecuteScalar();
            }
        }

        /// <summary>
        /// Runs the queries in order in one transaction; on an error it is rolled back and the error rethrown.
        /// </summary>
        public static void executeQueryBeginCommit(List<string> queries, string connection, int timeout)
        {
            using (SqlConnection con = new SqlConnection(connection))
            {
                con.Open();
                SqlTransaction transaction = con.BeginTransaction();
                try
                {
                    foreach (string query in queries)
                    {
                        SqlCommand cmd = new SqlCommand(query, con, transaction);
                        cmd.CommandTimeout = timeout;
                        cmd.ExecuteNonQuery();
                    }
                    transaction.Commit();
                }
                catch
                {
                    transaction.Rollback();
                    throw;
                }
            }
        }
    }
}
