/*
 * Builds a list-of-values query from a stored definition row, fetched by list id and company. The
 * row's Query text gets its company placeholders and the typed-prefix condition spliced in before
 * it runs. The company and the typed prefix are bound as parameters, and the rows come back as
 * JSON with an optional header line. LovParameters carries the request in, and LovReturnValues
 * carries the single result out.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Calleria.Sales
{
    public class LovParameters
    {
        public string filtertext { get; set; }
        public string lhid { get; set; }
        public string lovfilter { get; set; }
        public string lovqueryreplace { get; set; }
        public bool multicheckbox { get; set; }
        public string paramfiltercolumn { get; set; }
        public string headervisible { get; set; }
        public string cmpid { get; set; }
    }

    public class LovReturnValues
    {
        public string lovdata { get; set; }
        public string lovheader { get; set; }
    }

    public static class clsLOVCommon
    {
        /// <summary>
        /// Runs the list of values that getlovquery defines for lhid, in the company cmpid, keeping the rows
        /// whose paramfiltercolumn begins with filtertext; the rows come back as JSON with the lovfilter columns.
        /// </summary>
        public static List<LovReturnValues> GetLov(LovParameters lov)
        {
            List<LovReturnValues> list = new List<LovReturnValues>();
            DataSet ds = QueryExecuteObject.dataSet("getlovquery", new List<object>() { lov.lhid, lov.cmpid });
            // An unknown lhid, or one with no definition for this company, gives an empty list
            // rather than an exception.
            if (ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
            {
                return list;
            }
            DataRow dr = ds.Tables[0].Rows[0];
            // An empty filtertext adds no like clause, so every row is kept. With filtertext "Ba",
            // @p1 becomes "Ba%" and only rows whose paramfiltercolumn starts with Ba remain.
            string condition = lov.lovqueryreplace + (lov.filtertext != "" ? " and " + lov.paramfiltercolumn + " like @p1" : "");
            // All three company placeholder spellings become @p0. GroupByClm is appended straight
            // after the query text, so it must bring its own leading space.
            string query = "select " + dr["Query"].ToString().Trim()
                .Replace("<<COMPANYCODE>>", "@p0").Replace("<<companyid>>", "@p0").Replace("<<COMPANYID>>", "@p0")
                .Replace("<<defaultcondition>>", condition) + dr["GroupByClm"].ToString();
            if (dr["Orderby"].ToString() != "")
            {
                query += " order by " + dr["Orderby"].ToString().Trim().Replace("<<companyid>>", "@p0");
            }

            // @p0 is the company, @p1 what the rows' paramfiltercolumn begins with.
            DataTable dt = QueryExecuteObject.dataTable(query, lov.cmpid, lov.filtertext + "%");

            // An empty lovfilter gives a null column list, which keeps every column, and the
            // header then lists all column names of the result.
            List<string> columns = lov.lovfilter == "" ? null : lov.lovfilter.Split(',').Select(c => c.Trim()).ToList();
            list.Add(new LovReturnValues
            {
                lovdata = webcommon.DataTableToJson(dt, columns),
                lovheader = lov.headervisible == "true" ? string.Join(",", columns ?? dt.Columns.Cast<DataColumn>().Select(c => c.ColumnName)) : ""
            });
            return list;
        }
    }
}
