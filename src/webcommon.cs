using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Newtonsoft.Json;

public static class webcommon
{
    /// <summary>
    /// The rows as a JSON array of objects with the named columns, or all of them when columns is null.
    /// </summary>
    public static string DataTableToJson(DataTable dt, List<string> columns)
    {
        return JsonConvert.SerializeObject(DataTableRows(dt, columns));
    }

    /// <summary>
    /// Each row as a dictionary of the named columns (all when columns is null), a database null as null.
    /// </summary>
    internal static List<Dictionary<string, object>> DataTableRows(DataTable dt, List<string> columns)
    {
        List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
        foreach (DataRow dr in dt.Rows)
        {
            Dictionary<string, object> row = new Dictionary<string, object>();
            foreach (DataColumn col in dt.Columns)
            {
                if (columns == null || columns.Contains(col.ColumnName))
                {
                    row[col.ColumnName] = dr.IsNull(col) ? null : dr[col];
                }
            }
            rows.Add(row);
        }
        return rows;
    }

    /// <summary>
    /// The installation folder: the parent of the web application's folder.
    /// </summary>
    public static string getEnvironmentPath()
    {
        return new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory).Parent.FullName;
    }
}
