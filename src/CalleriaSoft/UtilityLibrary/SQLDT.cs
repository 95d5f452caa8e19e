using System.Data;
using System.Data.SqlClient;

namespace CalleriaSoft.UtilityLibrary
{
    public static class SQLDT
    {
        public static DataTable dataTable(string query, string connection, int timeout)
        {
            DataTable dt = new DataTable();
            using (SqlDataAdapter adapter = new SqlDataAdapter(query, connection))
            {
                adapter.SelectCommand.CommandTimeout = timeout;
                adapter.Fill(dt);
            }
            return dt;
        }
    }
}
