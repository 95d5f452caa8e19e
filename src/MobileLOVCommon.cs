/*
 * Runs a list-of-values lookup described by a small JSON request. The request is unwrapped and its
 * fields are read. The stored query and its ordering are then fetched through the getlovquery
 * call, and their placeholders are filled in. The query runs with the params value bound as @p0,
 * and the chosen columns come back as JSON. Any failure is logged and gives an empty string.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Newtonsoft.Json.Linq;
using CalleriaSoft.Common;




public class MobileLOVCommon
{
    /// <summary>
    /// headerdata should hold one JSON object, optionally wrapped in brackets. If a key is missing,
    /// ToString is called on null and throws, and the catch then returns an empty string.
    /// </summary>
    public static string ExecuteLovQuery(string headerdata)
    {
        string returnvalue = string.Empty;

        try
        {
            // TrimStart and TrimEnd remove every leading '[' and trailing ']', so a one-element
            // array such as [{...}] becomes the bare object.
            string data = headerdata.Trim().TrimStart('[').TrimEnd(']');

            string pm_header_lovid = JObject.Parse(data)["lovid"].ToString();

            string headcompany = GlobalVariables.companyCode.ToString();

            string defaultcondition = JObject.Parse(data)["defaultcondition"].ToString();

            string columns = JObject.Parse(data)["columns"].ToString();

            string top = JObject.Parse(data)["top"].ToString();

            string filtertext = JObject.Parse(data)["filtertext"].ToString();

            string searchbycolumns = JObject.Parse(data)["searchbycolumns"].ToString();

            string productcode = JObject.Parse(data)["params"].ToString();

            //filter conditon
            if (filtertext.Length > 0) { defaultcondition += searchbycolumns.Replace("filter@", "'" + filtertext.Replace("'", "''") + "%'"); }

            // An empty columns value passes null to DataTableToJson, not an empty list.
            List<string> returncolumns = columns == "" ? null : columns.Split(',').ToList();

            if (pm_header_lovid != "")
            {
                List<object> lovqueryparams = new List<object>();
                lovqueryparams.Add(pm_header_lovid);
                lovqueryparams.Add("");
                DataSet ds = QueryExecuteObject.dataSet("getlovquery ", lovqueryparams);
                // Only the table count is checked here. An empty first table makes Rows[0] throw,
                // and the catch turns that into an empty result.
                if (ds.Tables.Count > 0)
                {
                    // int.Parse(top) throws on non-numeric text. A top of "10" gives "select top
                    // 10 ...", while "0" gives a plain "select". The company code fills both the
                    // COMPANYCODE and companyid placeholders. PRODUCTCODE becomes @p0, so the
                    // params value is bound as a parameter rather than pasted into the query.
                    string lovquery = @"select " + (int.Parse(top) > 0 ? "top " + top : "") + " " + ds.Tables[0].Rows[0]["Query"].ToString().Trim()
                        .Replace("<<COMPANYCODE>>", headcompany)
                        .Replace("<<defaultcondition>>", defaultcondition)
                        .Replace("<<PRODUCTCODE>>", "@p0")
                        .Replace("<<companyid>>", headcompany).Replace("<<COMPANYID>>", headcompany);

                    string Orderby = string.Empty;

                    string OrderbyQry = ds.Tables[0].Rows[0]["Orderby"].ToString();

                    if (OrderbyQry != "") { Orderby = " order by " + ds.Tables[0].Rows[0]["Orderby"].ToString().Trim().Replace("<<companyid>>", headcompany); }

                    string GroupByClm = ds.Tables[0].Rows[0]["GroupByClm"].ToString();

                    // The group-by text is appended as stored, before the order-by clause. Any
                    // keyword it needs must therefore already be in the stored value.
                    string query = lovquery + GroupByClm + Orderby;

                    DataTable dt = QueryExecuteObject.dataTable(query, productcode);

                    returnvalue = webcommon.DataTableToJson(dt, returncolumns);
                }
            }
        }
        catch (Exception ex)
        {
            WebLog.writeLog(ex, null, null);
        }
        return returnvalue;
    }

}
