/*
 * Backs a product download page whose client script fetches product data from a remote service,
 * stages it in JSON files under the application's ProductDownload folder, and then imports it. The
 * V* methods forward requests to that service; VProductType first reads the vertical id from
 * registration_master. The file methods share JsonFilePath, which names files type_filename.json
 * and refuses paths outside the folder. SaveJsonFile puts new batches ahead of an existing file's
 * contents, ReadJsonFile returns the text, and EmptySaveJsonFile and DeleteJsonFile clear or
 * remove the file. ProductSave passes three JSON payloads to CalleriaProductImport. Failures are
 * logged and a default value is returned.
 */
using CalleriaSoft.UtilityLibrary;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Calleria.Tools.Common;
using System.Net;

using System.Data;
using System.Data.SqlClient;
using System.Text;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Web.Services;
using System.IO;
using System.Linq;
using System.Web.Script.Serialization;

using System.Web.Script.Services;

namespace ObsaRen.ProductDownload
{
    public partial class ProductDownload : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }

       
    
        /// <summary>
        /// Sends a GET to a fixed collection-report endpoint and returns the response body
        /// unchanged. Any exception is logged and an empty string is returned.
        /// </summary>
        [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
        [WebMethod]
        public static string TestURL()
        {
            string data = string.Empty;
            try
            {
                using (WebClient client = new WebClient())
                {
                    client.Headers["Content-type"] = "application/json";
                    client.Encoding = Encoding.UTF8;

                    // ServicePointManager is process-wide, so setting TLS 1.2 here also governs
                    // every later outgoing connection in the application domain, not just this
                    // request.
                    System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                    string url = "https://collection.example/BCWService.svc/sendcollectionreportmail/";
                    data = client.DownloadString(url);
                }
            }
            catch (Exception ex)
            {
                Log log = new Log();
                log.WriteErrorLog(Log.LogFileName.ProductDownload, ex.Message);
            }
            return data;
        }

        [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
        [WebMethod]
        public static string VProductType()
        {
            string data = string.Empty;
            try
            {
                string verticalidquery = "select rm_vertical_id from registration_master with(nolock)";
                // Takes the first column of the first row and appends it to the service path, so
                // the request asks for the product types of that vertical.
                object verid = SQLCMD.executeScalar(verticalidquery, SQLConnection.getServerConnection(500, ""), 500);

                using (WebClient client = new WebClient())
                {
                    client.Headers["Content-type"] = "application/json";
                    client.Encoding = Encoding.UTF8;
                    string url = "http://crm.example/crmService.svc/VProductType/" + verid.ToString();
                    data = client.DownloadString(url);
                }
            }
            catch (WebException ex)
            {
                Log log = new Log();
                log.WriteErrorLog(Log.LogFileName.ProductDownload, ex.Message);
            }
            return data;
        }


        [WebMethod]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
        public static string VProductMFRMaster(string objdata)
        {
            string data = "";
            try
            {
                using (WebClient client = new WebClient())
                {
                    client.Headers["Content-type"] = "application/json";
                    client.Encoding = Encoding.UTF8;
                    string url = "http://crm.example/crmService.svc/VProductMFRMaster";
                    // Posts objdata verbatim as the request body and returns the reply text, so
                    // the caller must supply JSON that is already serialised.
                    data = client.UploadString(url, "POST", objdata);
                }
            }
            catch (WebException ex)
            {
                Log log = new Log();
                log.WriteErrorLog(Log.LogFileName.ProductDownload, ex.Message);
            }
            return data;
        }


        [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
        [WebMethod]
        public static string VProductAndCategoryMasterList(string objdata)
        {
            string data = "";
            try
            {
                using (WebClient client = new WebClient())
                {
                    client.Headers["Content-type"] = "application/json";
                    client.Encoding = Encoding.UTF8;
                    // Same pattern as VProductMFRMaster, posting to the VProductAllInfoData
                    // operation instead.
                    string url = "http://crm.example/crmService.svc/VProductAllInfoData";
                    data = client.UploadString(url, "POST", objdata);
                }
            }
            catch (WebException ex)
            {
                Log log = new Log();
                log.WriteErrorLog(Log.LogFileName.ProductDownload, ex.Message);
            }
            return data;
        }

        [WebMethod]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
        public static string Get_MasterTable_LovDetails(string headerdata)
        {
            string returnvalue = "";
            try
            {
                string data = headerdata.Replace("[", "").Replace("]", "");
                string lovid = JObject.Parse(data)["lovid"].ToString();
                string cmpid = JObject.Parse(data)["cmpid"].ToString();
                // Single quotes in lovid and cmpid are doubled so each value stays inside its
                // quoted argument to the stored procedure.
                string mastertablequery = "exec usp_Web_DefaProdImpTool_master_table_lov '" + lovid.Replace("'", "''") + "','" + cmpid.Replace("'", "''") + "'";
                DataTable dtmaster = SQLDT.dataTable(mastertablequery, SQLConnection.getServerConnection(500, ""), 500);
                // The rows become a JSON array through DatatableToJsonValues.
                returnvalue = DatatableToJsonValues(dtmaster);
            }
            catch (Exception ex)
            {
                Log log = new Log();
                log.WriteErrorLog(Log.LogFileName.ProductDownload, ex.Message);
            }
            return returnvalue;
        }



        /// <summary>
        /// Builds the JSON by hand as one object per row, keyed by column name. For example, a row
        /// with int Id 5 and string Name A gives [{"Id":5,"Name":"A"}].
        /// </summary>
        public static string DatatableToJsonValues(DataTable dt)
        {
            string Jsonstring = string.Empty;
            try
            {
                // An empty table yields an empty string, not [].
                if (dt.Rows.Count > 0)
                {
                    Jsonstring += "[";
                    foreach (DataRow Row in dt.Rows)
                    {
                        Jsonstring += "{";
                        foreach (DataColumn Col in dt.Columns)
                        {
                            Jsonstring += "\"" + Col.ColumnName + "\"";
                            Jsonstring += ":";

                            // int, long and decimal cells are written as bare numbers through
                            // ToString, or as null when the cell is DBNull.
                            if (Col.DataType == typeof(int) || Col.DataType == typeof(Int64) || Col.DataType == typeof(decimal))
                            {
                                Jsonstring += Row.IsNull(Col) ? "null" : Row[Col.ColumnName].ToString();
                            }
                            else if (Col.DataType == typeof(string))
                            {
                                // JsonConvert.ToString adds the surrounding quotes and escapes
                                // quotes, backslashes and control characters. A DBNull string cell
                                // becomes "" rather than null.
                                Jsonstring += JsonConvert.ToString(Row[Col.ColumnName].ToString());
                            }
                            else
                            {
                                // Any other type, such as dates, booleans or shorter integers, is
                                // handed to Json.NET to serialise on its own.
                                Jsonstring += JsonConvert.SerializeObject(Row[Col.ColumnName]);
                            }

                            Jsonstring += ",";
                        }
                        // Drops the comma left after the row's last field before the object is
                        // closed. The same is done for the last row below.
                        Jsonstring = Jsonstring.TrimEnd(',');
                        Jsonstring += "},";
                    }
                    Jsonstring = Jsonstring.TrimEnd(',');
                    Jsonstring += "]";
                }
            }
            catch (Exception ex)
            {
                Log log = new Log();
                log.WriteErrorLog(Log.LogFileName.ProductDownload, ex.Message);
            }
            return Jsonstring;
        }

        /// <summary>
        /// Resolves filePaths under parentPath\ProductDownload\ and throws ArgumentException if the
        /// result lands outside. For example, Pharmacy_x.json stays inside, while a name containing
        /// ..\..\ resolves higher and is rejected. Each caller's catch turns the throw into its
        /// failure result.
        /// </summary>
        private static string JsonFilePath(string parentPath, string filePaths)
        {
            string baseDir = System.IO.Path.GetFullPath(parentPath + "\\ProductDownload\\");
            string fullPath = System.IO.Path.GetFullPath(baseDir + filePaths);
            // baseDir ends with a separator, so a sibling folder whose name merely begins with
            // ProductDownload does not pass.
            if (!fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
                throw new ArgumentException("Invalid file name.");
            return fullPath;
        }

        [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
        [WebMethod]
        public static bool SaveJsonFile(string headerdata, string type)
        {
            bool brvalue = true;
            try
            {
                // A literal [] means there are no records. Nothing is written and the method still
                // reports success.
                if (headerdata != "[]")
                {
                    // The file's type and filename come from the second argument's JSON;
                    // headerdata carries the records themselves.
                    string data = type.Replace("[", "").Replace("]", "");
                    string typedata = JObject.Parse(data)["type"].ToString();
                    string fileName = JObject.Parse(data)["filename"].ToString();

                    string FilePaths = typedata + "_" + fileName + ".json";

                    string parentPath = System.Web.Hosting.HostingEnvironment.ApplicationPhysicalPath;
                    string FinalPath = JsonFilePath(parentPath, FilePaths);

                    // headerdata is a comma-separated run of JSON objects without brackets. A
                    // trailing comma is dropped before the run is wrapped in [ ].
                    headerdata = headerdata.TrimEnd(',');
                    if (!File.Exists(FinalPath))
                    {
                        using (var fileStream = File.Create(FinalPath))
                        {
                            // UTF8Encoding(true) only affects GetPreamble; GetBytes emits no
                            // byte-order mark, so the new file holds just the bracketed batch.
                            byte[] text = new UTF8Encoding(true).GetBytes("[" + headerdata + "]");

                            fileStream.Write(text, 0, text.Length);
                        }
                    }
                    else
                    {
                        string filevaldata = (File.ReadAllText(FinalPath)).Trim();
                        if (filevaldata != "")
                        {
                            // New records go first, then the existing ones with the file's outer
                            // brackets stripped. For example, existing [{a}] plus batch {b} gives
                            // [{b},{a}]. A blank file is replaced by the batch alone.
                            headerdata = headerdata + "," + filevaldata.TrimStart('[').TrimEnd(']');
                        }

                        // StreamWriter replaces the whole file with the merged array and a line
                        // ending, written as UTF-8 without a byte-order mark.
                        StreamWriter file = new StreamWriter(FinalPath);
                        string value = "[" + headerdata.Trim() + "]";
                        file.WriteLine(value.Trim());
                        file.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                Log log = new Log();
                log.WriteErrorLog(Log.LogFileName.ProductDownload, ex.Message);
                // Any failure, including a path that JsonFilePath rejects, makes the result false.
                brvalue = false;

            }
            return brvalue;
        }


        [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
        [WebMethod]
        public static bool CheckExisitingJsonFile(string headerdata)
        {
            bool brvalue = false;
            try
            {
                string data = headerdata.Replace("[", "").Replace("]", "");
                string type = JObject.Parse(data)["type"].ToString();
                string fileName = JObject.Parse(data)["filename"].ToString();

                string FilePaths = type + "_" + fileName + ".json";

                string parentPath = System.Web.Hosting.HostingEnvironment.ApplicationPhysicalPath;
                string FinalPath = JsonFilePath(parentPath, FilePaths);

                // True only when the resolved file exists. A malformed request or rejected name is
                // logged and reads as false.
                if(File.Exists(FinalPath))
                {
                    brvalue = true;
                }
            }
            catch (Exception ex)
            {
                Log log = new Log();
                log.WriteErrorLog(Log.LogFileName.ProductDownload, ex.Message);
            }
            return brvalue;


        }

        [WebMethod]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
        public static string ReadJsonFile(string headerdata)
        {
            string returnvalue = string.Empty;
            try
            {
                string data = headerdata.Replace("[", "").Replace("]", "");
                string type = JObject.Parse(data)["type"].ToString();
                string fileName = JObject.Parse(data)["filename"].ToString();

                string FilePaths = type + "_" + fileName + ".json";

                string parentPath = System.Web.Hosting.HostingEnvironment.ApplicationPhysicalPath;
                string FinalPath = JsonFilePath(parentPath, FilePaths);
                if(File.Exists(FinalPath))
                {
                    // Returns the stored text as it is, outer brackets included, or an empty
                    // string when the file is absent.
                    returnvalue = File.ReadAllText(FinalPath);
                   
                }
                returnvalue.Replace("[", "").Replace("]", "");
            }
            catch (Exception ex)
            {
                Log log = new Log();
                log.WriteErrorLog(Log.LogFileName.ProductDownload, ex.Message);
            }
            return returnvalue;
        }


        [WebMethod]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
        public static bool EmptySaveJsonFile(string headerdata, string type)
        {
            bool brvalue = true;
            try
            {
                string data = type.Replace("[", "").Replace("]", "");
                string typedata = JObject.Parse(data)["type"].ToString();
                string fileName = JObject.Parse(data)["filename"].ToString();

                string FilePaths = typedata + "_" + fileName + ".json";

                string parentPath = System.Web.Hosting.HostingEnvironment.ApplicationPhysicalPath;
                string FinalPath = JsonFilePath(parentPath, FilePaths);

                // Only an existing file is touched, and it is cut down to a single line ending
                // rather than deleted. CheckExisitingJsonFile therefore still reports it, and a
                // later SaveJsonFile finds blank text and writes its batch alone.
                if (File.Exists(FinalPath))
                {
                    StreamWriter file = new StreamWriter(FinalPath);
                    string value = "";
                    file.WriteLine(value.Trim());
                    file.Close();
                }
            }
            catch (Exception ex)
            {
                Log log = new Log();
                log.WriteErrorLog(Log.LogFileName.ProductDownload, ex.Message);
                brvalue = false;

            }
            return brvalue;
        }


        [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
        [WebMethod]
        public static bool DeleteJsonFile(string headerdata)
        {
            bool brvalue = false;
            try
            {
                string data = headerdata.Replace("[", "").Replace("]", "");
                string type = JObject.Parse(data)["type"].ToString();
                string fileName = JObject.Parse(data)["filename"].ToString();

                string FilePaths = type + "_" + fileName + ".json";

                string parentPath = System.Web.Hosting.HostingEnvironment.ApplicationPhysicalPath;
                string FinalPath = JsonFilePath(parentPath, FilePaths);

                // Returns true only when a file was present and got deleted. A missing file gives
                // false without an error.
                if (File.Exists(FinalPath))
                {
                    File.Delete(FinalPath);
                    brvalue = true;
                }
            }
            catch (Exception ex)
            {
                Log log = new Log();
                log.WriteErrorLog(Log.LogFileName.ProductDownload, ex.Message);
            }
            return brvalue;
        }

        [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
        [WebMethod]
        public static DataTable JSONToDataTable(string headerdata)
        {
            DataTable returnDataTable = new DataTable();
            try
            {

                string FinalString = "";
                string parentPath = System.Web.Hosting.HostingEnvironment.ApplicationPhysicalPath;
                // Reads the fixed file that SaveJsonFile writes for type Pharmacy and filename
                // ProductDownload.
                string FilePaths = "Pharmacy_ProductDownload.json";

                string FinalPath = parentPath + "\\ProductDownload\\" + FilePaths;
                if (File.Exists(FinalPath))
                {
                    FinalString = File.ReadAllText(FinalPath);
                }

                // Json.NET's DataTable converter infers the columns from the properties of the
                // first record.
                returnDataTable = JsonConvert.DeserializeObject<DataTable>(FinalString);
            }
            catch (Exception ex)
            {
                Log log = new Log();
                log.WriteErrorLog(Log.LogFileName.ProductDownload, ex.Message);
            }
            return returnDataTable;
        }


        [WebMethod]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
        public static string ProductSave(string productjsondata, string drugjsondata,string hsnjsondata)
        {
            string returnvalue = string.Empty;
            try
            {
                CalleriaProductImport importdata = new CalleriaProductImport();
                returnvalue = importdata.DataSaveToCalleria(productjsondata, drugjsondata,hsnjsondata);
            }
            catch (Exception ex)
            {
                // The exception message is sent back as the result text. The caller sees either
                // the import's own return value or this message.
                returnvalue = ex.Message;
                Log log = new Log();
                log.WriteErrorLog(Log.LogFileName.ProductDownload, ex.Message);
            }
            return returnvalue;
        }
    }

    /// <summary>
    /// Pairs HSN details with product details, each held as a dictionary from field names to
    /// untyped values.
    /// </summary>
    public class Foot
    {
        public Dictionary<string, object> HSNDetails { get; set; }
        public Dictionary<string, object> ProductDetails { get; set; }
    }
}
