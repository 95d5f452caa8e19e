using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.Script.Serialization;

/// <summary>
/// Lets the page methods return a DataTable as JSON: its rows, each an object of column name and value.
/// Registered in Web.config's jsonSerialization converters.
/// </summary>
public class DataTableConverter : JavaScriptConverter
{
    public override IEnumerable<Type> SupportedTypes
    {
        get { return new[] { typeof(DataTable) }; }
    }

    public override IDictionary<string, object> Serialize(object obj, JavaScriptSerializer serializer)
    {
        DataTable dt = (DataTable)obj;
        return new Dictionary<string, object>
        {
            { "Rows", dt.Rows.Cast<DataRow>().Select(dr => dt.Columns.Cast<DataColumn>().ToDictionary(c => c.ColumnName, c => dr.IsNull(c) ? null : dr[c])).ToList() }
        };
    }

    public override object Deserialize(IDictionary<string, object> dictionary, Type type, JavaScriptSerializer serializer)
    {
        throw new NotSupportedException();
    }
}
