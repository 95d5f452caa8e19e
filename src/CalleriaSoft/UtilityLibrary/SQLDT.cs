/*
 * Fills a DataTable from a query, binding values to parameters named by their position.
 */
using System.Data;
using System.Data.SqlClient;

namespace CalleriaSoft.UtilityLibrary
{
    public static class SQLDT
    {
        /// <summary>
        /// The query's rows, with the values as the parameters @p0, @p1, ...
        /// </summary>
        public static DataTable dataTable(string query, string connection, int timeout, params object[] values)
        {
            DataTable dt = new DataTable();
            using (SqlDataAdapter adapter = new SqlDataAdapter(query, connection))
            {
                adapter.SelectCommand.CommandTimeout = timeout;
                for (int i = 0; i < values.Length; i++)
                {
                    // Names follow position: values ("x", 5) become @p0 = "x" and @p1 = 5, so the
                    // query text must use those names.
                    adapter.SelectCommand.Parameters.AddWithValue("@p" + i, values[i]);
                }
                adapter.Fill(dt);
            }
            return dt;
        }
    }
}
