/*
 * Opens a connection from a builder and closes one, ignoring null. The caller owns the open
 * connection until it passes it to close.
 */
using System.Data.SqlClient;

public static class WEBSQLConnection
{
    public static SqlConnection open(SqlConnectionStringBuilder builder)
    {
        SqlConnection con = new SqlConnection(builder.ConnectionString);
        con.Open();
        return con;
    }

    public static void close(SqlConnection con)
    {
        if (con != null)
        {
            con.Close();
        }
    }
}
