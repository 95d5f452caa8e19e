using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using CalleriaSoft.UtilityLibrary;

public static class QueryExecuteObject
{
    /// <summary>
    /// The query's rows from the main database, with the values as the parameters @p0, @p1, ...
    /// </summary>
    public static DataTable dataTable(string query, params object[] values)
    {
        return SQLDT.dataTable(query, new WebConfigINI.DatabaseConnetionProperties().sqlConnectionStringBuilder.ConnectionString, 500, values);
    }

    public static DataTable dataTable(string query, SqlConnectionStringBuilder builder)
    {
        return SQLDT.dataTable(query, builder.ConnectionString, 500);
    }

    public static object ExecuteScalar(string query, SqlConnectionStringBuilder builder)
    {
        return SQLCMD.executeScalar(query, builder.ConnectionString, 500);
    }

    /// <summary>
    /// Runs the queries one after another outside a transaction, which BACKUP and RESTORE refuse.
    /// </summary>
    public static void WithOutBeginCommit(List<string> queries, SqlConnectionStringBuilder builder)
    {
        SqlConnection con = WEBSQLConnection.open(builder);
        try
        {
            foreach (string query in queries)
            {
                new SqlCommand(query, con) { CommandTimeout = 500 }.ExecuteNonQuery();
            }
        }
        finally
        {
            WEBSQLConnection.close(con);
        }
    }

    /// <summary>
    /// Runs the procedure with the values as its parameters, in order.
    /// </summary>
    public static DataSet dataSet(string procedure, List<object> values)
    {
        List<string> names = new List<string>();
        SqlCommand cmd = new SqlCommand();
        for (int i = 0; i < values.Count; i++)
        {
            names.Add("@p" + i);
            cmd.Parameters.AddWithValue("@p" + i, values[i]);
        }
        cmd.CommandText = "exec " + procedure.Trim() + " " + string.Join(",", names);
        DataSet ds = new DataSet();
        using (cmd.Connection = new SqlConnection(new WebConfigINI.DatabaseConnetionProperties().sqlConnectionStringBuilder.ConnectionString))
        {
            new SqlDataAdapter(cmd).Fill(ds);
        }
        return ds;
    }
}
