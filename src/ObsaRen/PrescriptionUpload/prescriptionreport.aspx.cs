/*
 * Serves a prescription report page through static page methods that client script calls.
 * Get_ReportPrescriptionBillList asks a stored procedure for the bills in a date range. It then
 * uses ImageList to load each bill's image folder under Database\Prescription, one level above the
 * application root, attaches the images as JSON and keeps only the bills that have images.
 * GetCustomerDetails decodes a folder name into bill number, company and transaction year to look
 * up the customer. BillDateConversion reformats a date for display. IsInsideFolder keeps ImageList
 * from reading outside the prescription folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using System.Data;
using System.Data.SqlClient;
using Calleria.Tools.Common;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Web.Services;
using Calleria;
using Calleria.Sales;
using System.IO;
using ObsaRen.ItemPicking;

namespace ObsaRen.PrescriptionUpload
{
    public partial class prescriptionreport : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }

        [WebMethod]
        public static string Get_ReportPrescriptionBillList(string headerdata)
        {
            string returnvalue = string.Empty;
            string path = new DirectoryInfo(System.Web.Hosting.HostingEnvironment.ApplicationPhysicalPath).Parent.FullName + @"\Database\Prescription";
            try
            {
                string data = headerdata.Replace("[", "").Replace("]", "");
                string FromDate = JObject.Parse(data)["fromdate"].ToString();
                string ToDate = JObject.Parse(data)["todate"].ToString();

                // Both dates are normalised to yyyy-MM-dd before they go into the query. A date
                // that can't be parsed throws and leaves the result empty.
                string strFromdate = Convert.ToDateTime(FromDate).ToString("yyyy-MM-dd");

                string strToDate = Convert.ToDateTime(ToDate).ToString("yyyy-MM-dd");
                
                string strquery = "exec usp_prescription_billno_list '','" + strFromdate + "','" + strToDate + "'";
                DataTable dtbill = QueryExecuteObject.dataTable(strquery);
                DataTable dtnew = new DataTable();
                if(dtbill.Rows.Count > 0)
                {
                    // Added as a string column with no default, so a row whose folder gives no
                    // images keeps a null there and the filter below drops it.
                    dtbill.Columns.Add("imagestring");
                    foreach (DataRow drow in dtbill.Rows)
                    {
                        List<Itempicking.ImageClass> ics = new List<Itempicking.ImageClass>();
                        // An error for one bill is logged and the loop moves on, leaving that row
                        // without images.
                        try
                        {
                            string foldername = drow["foldername"].ToString();
                            ics = ImageList(foldername);
                            if (ics.Count > 0)
                            {
                                string Json = JsonConvert.SerializeObject(ics, Formatting.Indented);
                                drow["imagestring"] = Json;
                                dtbill.AcceptChanges();
                            }
                        }
                        catch(Exception ex)
                        {
                            WebLog.writeLog(ex);
                        }
                    }
                    // If no row has images, CopyToDataTable throws on the empty selection. The
                    // outer catch logs it and the method returns an empty string.
                    dtnew = dtbill.Select("imagestring<>''").CopyToDataTable();
                    if(dtnew.Rows.Count > 0)
                    {
                        // Each surviving row carries its image list as a nested,
                        // already-serialised JSON string in imagestring.
                        returnvalue = JsonConvert.SerializeObject(dtnew, Formatting.Indented);
                    }
                }
            }
            catch (Exception ex)
            {
                WebLog.writeLog(ex);
            }
            return returnvalue;
        }

        [WebMethod]
        public static string GetCustomerDetails(string headerdata)
        {
            string returnvalue = string.Empty;
            try
            {
                string data = headerdata.Replace("[", "").Replace("]", "");
                string foldername = JObject.Parse(data)["f"].ToString();
                // The folder name is read as four underscore-separated parts. For example,
                // B123_2_24_25 gives bill number 123 (digits only), company 2 and transaction year
                // 24_25. A name with fewer than four parts throws, and the method returns an empty
                // string.
                string[] spt = foldername.Split('_');
                if(spt.Length > 0)
                {
                    // Keeps only the digits so the bill number can be compared as a number in the
                    // query.
                    string sBillNo = System.Text.RegularExpressions.Regex.Replace(spt[0], "[^0-9]+", string.Empty);
                    string strtranyear = (spt[2] + "_" + spt[3]).Replace("'", "''");
                    int Company = Convert.ToInt32(spt[1]);
                    string strquery = "select cm.Cus_Name from sales_header sh inner join Customer_Master cm on sh.sh_custcode=cm.Cus_Code where sh.sh_billno=" + sBillNo + " and sh.sh_tranyear='" + strtranyear + "' and sh.sh_CompanyID=" + Company;
                    DataTable dtcus = QueryExecuteObject.dataTable(strquery);
                    // The reply pairs the raw first part with the first matching customer's name,
                    // for example B123 ~ name. When nothing matches, the result stays empty.
                    if(dtcus.Rows.Count > 0)
                        returnvalue = spt[0] + " ~ " + dtcus.Rows[0]["Cus_Name"].ToString();
                }
            }
            catch (Exception ex)
            {
                WebLog.writeLog(ex);
            }
            return returnvalue;
        }

        [WebMethod]
        public static List<Itempicking.ImageClass> ImageList(string foldername)
        {
            List<Itempicking.ImageClass> ics = new List<Itempicking.ImageClass>();
            string path = new DirectoryInfo(System.Web.Hosting.HostingEnvironment.ApplicationPhysicalPath).Parent.FullName + @"\Database\Prescription";
            // The folder name is trimmed and appended to the prescription root. The guard below
            // rejects blank names and names that resolve outside the root.
            string udir = path + "\\" + foldername.Trim();
            try
            {
                // All three conditions must hold. IsInsideFolder catches names containing ..\ that
                // would otherwise climb above the prescription root.
                if (Directory.Exists(udir) && (foldername.Trim()).Length > 0 && IsInsideFolder(path, udir))
                {
                    string[] files = Directory.GetFiles(udir);
                    if (files.Count() > 0)
                    {
                        foreach (var file in files)
                        {
                            FileInfo info = new FileInfo(file);
                            string filename = System.IO.Path.GetFileName(info.FullName);
                            Itempicking.ImageClass ic = new Itempicking.ImageClass();
                            // Every file in the folder is included whatever its extension. Each
                            // becomes one ImageClass holding the text that
                            // Itempicking.ImageToBaseString returns for the file, plus the folder
                            // it came from.
                            ic.Base64String = Itempicking.ImageToBaseString(udir + "\\" + filename, "");
                            ic.Foldername = foldername;
                            ics.Add(ic);
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                WebLog.writeLog(ex);
            }
            return ics;
        }

        internal static bool IsInsideFolder(string basePath, string target)
        {
            // Both paths are made absolute and the base gets exactly one trailing separator, so a
            // sibling folder named like PrescriptionOld does not pass as inside Prescription. The
            // prefix comparison ignores case.
            string baseDir = System.IO.Path.GetFullPath(basePath).TrimEnd(System.IO.Path.DirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
            return System.IO.Path.GetFullPath(target).StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
        }

        [WebMethod]
        public static string BillDateConversion(string headerdata)
        {
            string returValue = "";
            try
            {
                // Accepts any date text that Convert.ToDateTime parses under the server's culture
                // and returns it as day-month-year joined by hyphens. Input that can't be parsed
                // gives an empty string.
                returValue = Convert.ToDateTime(headerdata).ToString("dd-MM-yyyy");
            }
            catch(Exception ex)
            {
                WebLog.writeLog(ex);
            }
            return returValue;
        }

    }
}
