using System;
using System.Collections.Generic;
using System.Data;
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
        return new Dictionary<string, object> { { "Rows", webcommon.DataTableRows((DataTable)obj, null) } };
    }

    public override object Deserialize(IDictionary<string, object> dictionary, Type type, JavaScriptSerializer serializer)
    {
        throw new NotSupportedException();
    }
}
