/*
 * Serves the item-picking and prescription-upload screens as an ASP.NET web service whose methods
 * mostly take one JSON text argument, run a SQL Server query or stored procedure, and copy each
 * result row into a transfer object. Most methods strip square brackets from the incoming text,
 * parse it with JObject, and read fields by name. GetProcedureName looks up a per-screen procedure
 * template from the menu procedure. GetBillDetails, GetTrayDetails, GetReportRackList and
 * GetDeviceDetails run that template. Save methods hand the raw text to ASPCommon. The
 * prescription methods keep image files under one shared root folder, path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Data;
using System.IO;
using ObsaRen;
using Calleria.Tools.Common;
using Newtonsoft.Json.Linq;
using System.Web.Script.Services;
using System.Web.Hosting;
using System.Web.Script.Serialization;
using CalleriaSoft.UtilityLibrary;


namespace ObsaRen.ItemPicking
{
    /// <summary>
    /// Script-callable web service. Nearly every method catches its own exceptions, writes the
    /// message to the ItemPicking or PrescriptionUpload log, and returns whatever it had built so
    /// far, so callers see an empty list or empty string rather than a fault. TrayAssign,
    /// RefreshCheckerItems and BaseStringConvertToImage are the ones that let an exception reach
    /// their caller.
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    [ScriptService]
    public class Itempicking : System.Web.Services.WebService
    {
        /// <summary>
        /// One ASPCommon per service instance. TrayAssign, SavePickerItems, SaveTempRackIDs and
        /// SavePrinterSettings hand it the bracket-stripped request text.
        /// </summary>
        ASPCommon aspcommon = new ASPCommon();

        /// <summary>
        /// Doubles every single quote so the value can sit between quotes in a SQL literal: O'Neil
        /// becomes O''Neil. A null input is returned as null, and the concatenation that follows
        /// then adds nothing between the quotes.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? value : value.Replace("'", "''");
        }

        /// <summary>
        /// Checks that a value meant for an unquoted SQL position parses as a decimal under the
        /// invariant culture. The number styles permit only a leading sign, one decimal point and
        /// surrounding spaces, so " -12.5 " passes while "1,000", "1e3" and "" throw
        /// FormatException. The original string is returned unchanged, spaces included, not a
        /// reformatted number.
        /// </summary>
        private static string SqlNumber(string value)
        {
            decimal number;
            if (!decimal.TryParse(value, System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowDecimalPoint | System.Globalization.NumberStyles.AllowLeadingWhite | System.Globalization.NumberStyles.AllowTrailingWhite, System.Globalization.CultureInfo.InvariantCulture, out number))
            {
                throw new FormatException("Invalid numeric value.");
            }
            return value;
        }

        [WebMethod]
        public List<ItemPickingMenu> GetItemPickingMenu(string headerdata)
        {
            List<ItemPickingMenu> objmenulist = new List<ItemPickingMenu>();
            try
            {
                // Removing the brackets turns a one-element JSON array such as [{...}] into a bare
                // object for JObject.Parse. Every bracket anywhere in the text is removed,
                // including any inside field values.
                string viewdata = headerdata.Replace("[", "").Replace("]", "");

                // The text is parsed again for each field. A missing key makes the indexer return
                // null, ToString then throws, and the catch leaves the menu list empty.
                string screenid = JObject.Parse(viewdata)["screenid"].ToString();
                string deviceid = JObject.Parse(viewdata)["deviceid"].ToString();
                string userid = JObject.Parse(viewdata)["userid"].ToString();

                // The device id is the menu procedure's only argument. The screen id and user id
                // play no part in the query.
                string squery = "exec usp_sales_item_picking_menu '" + SqlText(deviceid) + "'";

                DataTable dt = SQLDT.dataTable(squery, SQLConnection.getServerConnection(500, ""), 500);

                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {

                        ItemPickingMenu obj = new ItemPickingMenu();

                        // The int.Parse calls require these columns to hold whole numbers. A NULL
                        // becomes "" and throws, ending the loop, so the list returned keeps only
                        // the rows already added.
                        obj.bdm_id = int.Parse(dr["bdm_id"].ToString());
                        obj.bdm_processorder = int.Parse(dr["bdm_processorder"].ToString());
                        obj.bdm_execute_usp_name = dr["bdm_execute_usp_name"].ToString();
                        obj.bdm_desc = dr["bdm_desc"].ToString();
                        obj.bdm_allow_edit = dr["bdm_allow_edit"].ToString();
                        obj.bdm_active = int.Parse(dr["bdm_active"].ToString());
                        obj.bdm_web_icon_script = dr["bdm_web_icon_script"].ToString();
                        // Fills the URL template's placeholders. With userid 7 and deviceid T1, a
                        // template ending "?u=@userid&d=@mtr_id" becomes "?u=7&d=T1". The values
                        // are inserted as given, without URL encoding.
                        obj.bdm_web_url = dr["bdm_web_url"].ToString().Replace("@userid", userid).Replace("@mtr_id", deviceid);

                        objmenulist.Add(obj);
                    }
                }
            }
            catch (Exception ex)
            {
                new Log().WriteErrorLog(Log.LogFileName.ItemPicking, ex.Message);
            }
            return objmenulist;
        }

        [WebMethod]
        public string GetProcedureName(string headerdata)
        {
            // Stays empty when the screen has no menu row or when anything fails. Callers then
            // build an empty or incomplete command, and that command fails inside their own try
            // blocks.
            string procedurename = string.Empty;
            try
            {
                string viewscreendata = headerdata.Replace("[", "").Replace("]", "");

                string screenid = JObject.Parse(viewscreendata)["screenid"].ToString();
                string deviceid = JObject.Parse(viewscreendata)["deviceid"].ToString();

                // Uses the same menu procedure and device id as GetItemPickingMenu, so a screen
                // resolves only if it appears in that device's menu.
                string squery = "exec usp_sales_item_picking_menu '" + SqlText(deviceid) + "'";
                DataTable dt = SQLDT.dataTable(squery, SQLConnection.getServerConnection(500, ""), 500);

                if (dt.Rows.Count > 0)
                {
                    // DataTable.Select evaluates a filter expression. A screenid of "11" becomes
                    // "bdm_id=11", and a non-numeric screenid makes the expression invalid and
                    // throws.
                    DataRow[] dr = dt.Select("bdm_id=" + screenid + "");

                    if (dr.Length > 0)
                    {
                        // The first matching row wins. The value is a command template that can
                        // hold placeholders such as #QS_deviceid, which the calling methods fill
                        // in.
                        procedurename = dr[0]["bdm_execute_usp_name"].ToString();
                    }

                }
            }
            catch (Exception ex)
            {
                new Log().WriteErrorLog(Log.LogFileName.ItemPicking, ex.Message);
            }
            return procedurename;
        }

        [WebMethod]
        public List<BillDetails> GetBillDetails(string headerdata)
        {
            List<BillDetails> objbill = new List<BillDetails>();
            try
            {
                string viewdata = headerdata.Replace("[", "").Replace("]", "");



                string screenid = JObject.Parse(viewdata)["screenid"].ToString();
                string deviceid = JObject.Parse(viewdata)["deviceid"].ToString();
                string userid = JObject.Parse(viewdata)["userid"].ToString();

                // filterid and filtervalues are read as text. A value of "0" in either one turns
                // the row filter off.
                string filterid = JObject.Parse(viewdata)["filterid"].ToString();
                string filtervalues = JObject.Parse(viewdata)["filtervalues"].ToString();
                string isascending = JObject.Parse(viewdata)["isascending"].ToString();

                // Passes the original headerdata. GetProcedureName strips the brackets again and
                // runs its own query, so each call costs two database round trips.
                string proceduename = GetProcedureName(headerdata);

                // The device id is quoted into the text. #QS_isascending becomes the name @p0, and
                // the isascending value is passed to SQLDT.dataTable as an extra argument instead
                // of being written into the command.
                string sProc = proceduename.Replace("#QS_deviceid", "'" + SqlText(deviceid) + "'").Replace("#QS_isascending", "@p0");

                // When GetProcedureName returns an empty string, the command is just "exec ".
                string squery = "exec " + sProc;
                
                DataTable dt = SQLDT.dataTable(squery, SQLConnection.getServerConnection(500, ""), 500, isascending);

                 

                if (filtervalues != "0" && filterid != "0")
                {

                    // filtervalues names the column and filterid supplies the list. filtervalues
                    // "rep_id" with filterid "3,5" gives "rep_id in(3,5)", which DataTable.Select
                    // evaluates on the rows already loaded, not in SQL.
                    string filterwhere = filtervalues + " in(" + filterid + ")";
                  

                    // CopyToDataTable throws InvalidOperationException when no row matches. The
                    // catch then returns an empty list, which matches what the caller sees for an
                    // empty result.
                    dt = dt.Select(filterwhere).CopyToDataTable();
                }

                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        
                        BillDetails obj = new BillDetails();
                        obj.sh_billno = dr["sh_billno"].ToString();
                        // Convert.ToDateTime throws on a DBNull date, which stops the loop with
                        // only the earlier bills added.
                        obj.sh_billdate = Convert.ToDateTime(dr["sh_billdate"]).ToString("dd-MM-yyyy");
                        obj.itemcount = dr["itemcount"].ToString();
                        obj.cus_name = dr["cus_name"].ToString();
                        // Shortens the address for display. An empty address shows "-", and a
                        // 40-character address keeps its first 35 characters plus "...", 38 in
                        // all. 35 characters or fewer are kept as they are.
                        obj.cus_address = dr["cus_address"].ToString()==""?"-": dr["cus_address"].ToString().Length > 35 ? dr["cus_address"].ToString().Substring(0, 35) + "..." : dr["cus_address"].ToString();
                        obj.sh_companyid = dr["sh_companyid"].ToString();
                        obj.sh_seqno = dr["sh_seqno"].ToString();
                        obj.sh_tranyear = dr["sh_tranyear"].ToString();
                        obj.sh_deliverymode = dr["sh_deliverymode"].ToString();
                        obj.rep_name = dr["rep_name"].ToString();

                        objbill.Add(obj) ;
                    }
                }
            }
            catch(Exception ex)
            {
                new Log().WriteErrorLog(Log.LogFileName.ItemPicking, ex.Message);
            }
            return objbill;
        }


        [WebMethod]
        public List<ErrorMessage> TrayAssign(string headerdata)
        {

            List<ErrorMessage> objerrmsg = new List<ErrorMessage>();
            // No try block here, so a failure inside SaveTrayAssign reaches the web service caller
            // as a fault. When it succeeds, the returned list always has exactly one entry.
            ErrorMessage objmessage = aspcommon.SaveTrayAssign(headerdata.Replace("[", "").Replace("]", ""));
            objerrmsg.Add(objmessage);
            return objerrmsg;
            
        }

        [WebMethod]
        public List < DiscrepancyStatus > GetDiscrepancyStatus()
        {
           
            List <DiscrepancyStatus> objlist = new List<DiscrepancyStatus>();

            try
            {
               // Lists only active statuses. The psids_ columns are copied into properties named
               // with the sids_ prefix.
               string squery = "select * from picking_sales_item_discrepancy_status where psids_active=1";

                DataTable dt = SQLDT.dataTable(squery, SQLConnection.getServerConnection(500, ""), 500);
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        DiscrepancyStatus objdis = new DiscrepancyStatus();
                        objdis.sids_active = dr["psids_active"].ToString();
                        objdis.sids_allow_batch_qty = dr["psids_allow_batch_qty"].ToString();
                        objdis.sids_allow_batch_selection = dr["psids_allow_batch_selection"].ToString();
                        objdis.sids_id= dr["psids_id"].ToString();
                        objdis.sids_name = dr["psids_name"].ToString();
                        objlist.Add(objdis); 
                    }
                }

            }
            catch(Exception ex)
            {
                new Log().WriteErrorLog(Log.LogFileName.ItemPicking, ex.Message);
            }
            

            return objlist;

        }

        [WebMethod]
        public List<BillDetails> GetTrayDetails(string headerdata)
        {
            List<BillDetails> objbill = new List<BillDetails>();

            try
            {
                string viewdata = headerdata.Replace("[", "").Replace("]", "");
                string screenid = JObject.Parse(viewdata)["screenid"].ToString();
                string deviceid = JObject.Parse(viewdata)["deviceid"].ToString();

                // Uses the screen's procedure template like GetBillDetails, but only #QS_deviceid
                // is filled in and no sort argument is passed.
                string proceduename = GetProcedureName(headerdata);

                string sProc = proceduename.Replace("#QS_deviceid", "'" + SqlText(deviceid) + "'");

                string squery = "exec " + sProc;

                DataTable dt = SQLDT.dataTable(squery, SQLConnection.getServerConnection(500, ""), 500);
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        BillDetails objbilldata = new BillDetails();




                        objbilldata.sh_companyid = dr["siph_sh_companyid"].ToString();
                        objbilldata.sh_tranyear = dr["siph_sh_tranyear"].ToString();
                        // Barcodes longer than 20 characters are cut to their first 20 with no
                        // marker added. Shorter ones pass through.
                        objbilldata.siph_barcode = dr["siph_barcode"].ToString().Length > 20 ? dr["siph_barcode"].ToString().Substring(0, 20) : dr["siph_barcode"].ToString();
                        objbilldata.sh_seqno = dr["siph_sh_seqno"].ToString();
                        // The tray rows use siph_-prefixed columns, mapped onto the same
                        // BillDetails fields that GetBillDetails fills, so the client can read
                        // both lists the same way.
                        objbilldata.sh_billno = dr["siph_sh_billserial_billno"].ToString();
                        objbilldata.itemcount = dr["siph_itemcount"].ToString();
                        objbilldata.sh_deliverymode = dr["siph_sh_deliverymode"].ToString();
                        objbilldata.siph_discrepancy_count = dr["siph_discrepancy_count"].ToString();
                        objbilldata.rep_name = dr["rep_name"].ToString();

                        objbill.Add(objbilldata);
                    }
                }

            }
            catch (Exception ex)
            {
                new Log().WriteErrorLog(Log.LogFileName.ItemPicking, ex.Message);
            }

            return objbill;
        }
        [WebMethod]
        public List<BillDetails> GetProductDetails(string headerdata)
        {
            List<BillDetails> objbill = new List<BillDetails>();

            try
            {
                string viewdata = headerdata.Replace("[", "").Replace("]", "");
                
                string screenid = JObject.Parse(viewdata)["screenid"].ToString();
                string deviceid = JObject.Parse(viewdata)["deviceid"].ToString();
                string seqno = JObject.Parse(viewdata)["seqno"].ToString();
                string companyid = JObject.Parse(viewdata)["companyid"].ToString();
                string tranyear = JObject.Parse(viewdata)["tranyear"].ToString();

                // Argument order is device id, sequence number, company id, transaction year and
                // screen id. Only the two numeric ones go unquoted, after SqlNumber has checked
                // them, and a non-numeric seqno or companyid throws before anything is sent.
                string squery = "exec usp_picking_sales_item_list  '" + SqlText(deviceid) + "'," + SqlNumber(seqno) + "," + SqlNumber(companyid) + ",'" + SqlText(tranyear) + "','" + SqlText(screenid) + "'";

                DataTable dt = SQLDT.dataTable(squery, SQLConnection.getServerConnection(500, ""), 500);
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        BillDetails objbilldata = new BillDetails();

                        objbilldata.sh_companyid = dr["sd_companyid"].ToString();
                        objbilldata.sh_tranyear = dr["sd_tranyear"].ToString();
                        objbilldata.sh_seqno = dr["sd_seqno"].ToString();
                        objbilldata.sd_bat_batchno  = dr["sd_bat_batchno"].ToString();
                        // Expiry dates show as month/two-digit year, so 15 March 2026 shows as
                        // 03/26.
                        objbilldata.sd_bat_expiry  = Convert.ToDateTime(dr["sd_bat_expiry"]).ToString("MM/yy");
                        // The custom format "#.00" prints no digit before the point for values
                        // under one: 0.5 shows as ".50" and zero as ".00". GetStockList uses
                        // "#0.00" and prints "0.50".
                        objbilldata.sd_bat_mrp =Convert.ToDecimal(dr["sd_bat_mrp"]).ToString("#.00");
                        objbilldata.sd_batchid = dr["sd_batchid"].ToString();
                        objbilldata.sd_product_code = dr["sd_product_code"].ToString();
                        objbilldata.sd_totalqty = Convert.ToDecimal(dr["sd_totalqty"].ToString()).ToString("#.00");
                        objbilldata.sd_batchid = dr["sd_batchid"].ToString();
                        objbilldata.sd_product_name = dr["sd_product_name"].ToString();
                        objbilldata.sd_rack_name = dr["sd_rack_name"].ToString();
                        objbilldata.sd_rack_id = dr["sd_rack_id"].ToString();
                        objbilldata.sd_sno = dr["sd_sno"].ToString();
                        // An empty discrepancy id, including a NULL, is sent as "0" so the client
                        // always gets a numeric value.
                        objbilldata.psids_id = dr["psids_id"].ToString()==""?"0": dr["psids_id"].ToString();
                        objbilldata.psids_name = dr["psids_name"].ToString();
                        objbilldata.sd_modified_qty = Convert.ToDecimal(dr["sipd_modified_qty"]).ToString("#.00");
                        // The "#" format rounds to a whole number and prints nothing for zero.
                        // 12.6 shows as "STK : 13" and 0 shows as "STK : ".
                        objbilldata.sd_bat_totalstock = "STK : "+Convert.ToDecimal(dr["sd_bat_totalstock"]).ToString("#");
                        objbill.Add(objbilldata);
                    }
                }

            }
            catch (Exception ex)
            {
                new Log().WriteErrorLog(Log.LogFileName.ItemPicking, ex.Message);
            }

            return objbill;
        }


        [WebMethod]
        public List<ErrorMessage> SavePickerItems(string headerdata)
        {

            List<ErrorMessage> objerrmsg = new List<ErrorMessage>();
            ErrorMessage objmessage = new ErrorMessage();
            objmessage.errormessage = "";
            objmessage.successmessage = "";
            

            try
            {
                string sinpara = headerdata.Replace("[", "").Replace("]", "");
                // Hands the whole stripped request to ASPCommon. Whatever it returns becomes the
                // success text, and a null return makes ToString throw, so the null lands in
                // errormessage instead.
                object message = aspcommon.SavePickerItems(sinpara);

     
                objmessage.successmessage = message.ToString();
               
            }
            catch (Exception ex)
            {
                // Failures come back in errormessage with successmessage left empty, inside a
                // one-entry list, so the client can read success and failure from the same shape.
                objmessage.errormessage = ex.Message;
                new Log().WriteErrorLog(Log.LogFileName.ItemPicking, ex.Message);
            }
            objerrmsg.Add(objmessage);
            return objerrmsg;
        }
        [WebMethod]
        public void RefreshCheckerItems(string headerdata)
        {
            

            try
            {
                string sinpara = headerdata.Replace("[", "").Replace("]", "");
                string seqno = JObject.Parse(sinpara)["seqno"].ToString();
                string companyid = JObject.Parse(sinpara)["companyid"].ToString();
                string tranyear = JObject.Parse(sinpara)["tranyear"].ToString();
                
                // The command has no "exec" keyword. SQL Server runs a procedure named at the
                // start of a batch without one. Sequence number and company id go unquoted after
                // numeric checks, and the year is quoted.
                string squery = "usp_refresh_sales_item_picking_detail " + SqlNumber(seqno) + "," + SqlNumber(companyid) + ",'" + SqlText(tranyear) + "'";

                SQLDT.dataTable(squery, SQLConnection.getServerConnection(500, ""), 500);

            }
            catch (Exception ex)
            {
                new Log().WriteErrorLog(Log.LogFileName.ItemPicking, ex.Message);
                // Unlike the list methods, this rethrows after logging, so the caller sees the
                // failure. The method returns nothing on success.
                throw;
            }
           
        }
        [WebMethod]
        public List<objRackList> GetRackList(string headerdata)

        {
            List<objRackList> objrack = new List<objRackList>();

            try
            {

                ServerIIS clist = new ServerIIS();
                string viewdata = headerdata.Replace("[", "").Replace("]", "");

                // This request names the device by the key "mtr_id" rather than "deviceid".
                string deviceid = JObject.Parse(viewdata)["mtr_id"].ToString();
                // The first argument is always "0" here. The device id comes from the request.
                objrack = clist.RackListWithDeviceMappedStatus("0", deviceid);

            }
            catch(Exception ex)
            {
                new Log().WriteErrorLog(Log.LogFileName.ItemPicking, ex.Message);
            }
           


            return objrack;
        }

        [WebMethod]
        public List<Pickingscreenfiltersetting> GetScreenFilterSettings()
        {
            List<Pickingscreenfiltersetting> list = new List<Pickingscreenfiltersetting>();

            try
            {
                // Returns every active filter setting for all screens. pdsfs_bdm_id ties a setting
                // to a menu row's bdm_id.
                string squery = "select * from picking_device_screen_filter_setting where pdsfs_active=1";

                DataTable dt = SQLDT.dataTable(squery, SQLConnection.getServerConnection(500, ""), 500);
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        Pickingscreenfiltersetting objfilt = new Pickingscreenfiltersetting();
                        // bool.Parse accepts only the text true or false in any letter case. A
                        // value such as "1" throws, and the list stops at the rows already read.
                        objfilt.pdsfs_active = bool.Parse(dr["pdsfs_active"].ToString());
                        objfilt.pdsfs_usp_name = dr["pdsfs_usp_name"].ToString();
                        objfilt.pdsfs_name = dr["pdsfs_name"].ToString();
                        objfilt.pdsfs_id = dr["pdsfs_id"].ToString();
                        objfilt.pdsfs_bdm_id = dr["pdsfs_bdm_id"].ToString();
                        objfilt.pdsfs_dest_search_field_name = dr["pdsfs_dest_search_field_name"].ToString();
                        list.Add(objfilt);
                    }
                }

            }
            catch (Exception ex)
            {
                new Log().WriteErrorLog(Log.LogFileName.ItemPicking, ex.Message);
            }



            return list;
        }

        [WebMethod]
        public List<PickingFilterValue> GetFilterValue(string headerdata)
        {
            List<PickingFilterValue> lst = new List<PickingFilterValue>();
            try
            {
              
                string viewdata = headerdata.Replace("[", "").Replace("]", "");

                string mtrid = JObject.Parse(viewdata)["mtr_id"].ToString();
                string procdurename = JObject.Parse(viewdata)["procedurename"].ToString();

                string settingquery = "select pdsfs_usp_name from picking_device_screen_filter_setting where pdsfs_active=1";
                DataTable dtsetting = SQLDT.dataTable(settingquery, SQLConnection.getServerConnection(500, ""), 500);
                // The client-supplied procedure text must exactly match, with ordinal
                // case-sensitive comparison, one active pdsfs_usp_name from
                // GetScreenFilterSettings' table. Only a stored command can be run, and a mismatch
                // throws before anything executes.
                bool configured = dtsetting.Rows.Cast<DataRow>().Any(r => string.Equals(r["pdsfs_usp_name"].ToString(), procdurename, StringComparison.Ordinal));
                if (!configured)
                {
                    // This exception is caught below, so an unknown procedure yields an empty
                    // list, not the "NO RECORD FOUND" entry.
                    throw new ArgumentException("Unknown filter procedure.");
                }

                // The stored command text carries an @mtr_id placeholder. It is replaced by the
                // quoted, escaped device id, and the text then runs as given.
                string procdure = procdurename.Replace("@mtr_id", "'"+SqlText(mtrid)+"'");
                DataTable dt = SQLDT.dataTable(procdure, SQLConnection.getServerConnection(500, ""), 500);
                

                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        PickingFilterValue obj = new PickingFilterValue();
                        obj.id = dr["id"].ToString();
                        obj.idvalue = dr["idvalue"].ToString();
                        obj.message = "";
                        lst.Add(obj);
                    }
                }
                else
                {
                    // An empty result still returns one entry, holding only the message, with id
                    // and idvalue left unset, so the client can tell an empty filter from a failed
                    // call, which returns an empty list.
                    PickingFilterValue obj = new PickingFilterValue();
                    obj.message = "NO RECORD FOUND";
                    lst.Add(obj);
                }
            }
            catch (Exception ex)
            {
                new Log().WriteErrorLog(Log.LogFileName.ItemPicking, ex.Message);
            }
          

            return lst;
        }

        [WebMethod]
        public List<ErrorMessage> SaveTempRackIDS(string headerdata)
        {

            List<ErrorMessage> objerrmsg = new List<ErrorMessage>();
            ErrorMessage objmessage = new ErrorMessage();
            objmessage.errormessage = "";
            objmessage.successmessage = "";

            try
            {
                string sinpara = headerdata.Replace("[", "").Replace("]", "");
                // Same pattern as SavePickerItems. ASPCommon receives the stripped text, and its
                // result or the exception message fills the single returned entry.
                object message = aspcommon.SaveTempRackIDs(sinpara);


                objmessage.successmessage = message.ToString();

            }
            catch (Exception ex)
            {
                objmessage.errormessage = ex.Message;
                new Log().WriteErrorLog(Log.LogFileName.ItemPicking, ex.Message);
            }
            objerrmsg.Add(objmessage);
            return objerrmsg;
        }

        [WebMethod]
        public List<BillDetails> GetStockList(string headerdata)
        {
            List<BillDetails> objbill = new List<BillDetails>();

            try
            {
                string viewdata = headerdata.Replace("[", "").Replace("]", "");
                
                string deviceid = JObject.Parse(viewdata)["deviceid"].ToString();

                // screenid is read but has no part in the stock query. Only the device id is
                // passed.
                string screenid = JObject.Parse(viewdata)["screenid"].ToString();

                 
                string squery = "exec usp_picking_stock_list '" + SqlText(deviceid) + "'";

                DataTable dt = SQLDT.dataTable(squery, SQLConnection.getServerConnection(500, ""), 500);
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        BillDetails objbilldata = new BillDetails();
                        objbilldata.sd_product_name = dr["prod_name"].ToString();
                        // "#0" rounds to a whole number and always prints at least one digit, so 0
                        // shows as "0" and 4.6 as "5".
                        objbilldata.sd_totalqty =Convert.ToDecimal(dr["bat_qty"]).ToString("#0");
                        // Stock expiry uses a hyphen, 03-26, unlike the slash in
                        // GetProductDetails.
                        objbilldata.sd_bat_expiry  = Convert.ToDateTime(dr["bat_expiry"]).ToString("MM-yy");
                        objbilldata.sd_bat_mrp = Convert.ToDecimal(dr["bat_mrp"]).ToString("#0.00");
                        objbilldata.sd_bat_batchno = dr["bat_batchno"].ToString();
                        objbilldata.sd_rack_name= dr["rack_name"].ToString();
                        objbilldata.godown_name = dr["godown_name"].ToString();
                        objbill.Add(objbilldata);
                    }
                }

            }
            catch (Exception ex)
            {
                new Log().WriteErrorLog(Log.LogFileName.ItemPicking, ex.Message);
            }

            return objbill;
        }
      

        [WebMethod]
        public List<ConfigurationList> GetConfiguartionList()
        {
            List<ConfigurationList> objbill = new List<ConfigurationList>();

            try
            {
                // Fetches exactly three named settings, limited to company 0 and role 1. Names not
                // present in the table are simply absent from the result.
                string squery = "select * from configuration where conf_name in('TrayAssInputNumOnly','BillDistributionStartFrm','CheckerDisableQty') and conf_company_id=0 and conf_role_id=1;";

                DataTable dt = SQLDT.dataTable(squery, SQLConnection.getServerConnection(500, ""), 500);
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        ConfigurationList objbilldata = new ConfigurationList();



                        objbilldata.conf_company_id  = dr["conf_company_id"].ToString();
                        objbilldata.conf_name = dr["conf_name"].ToString();
                        objbilldata.conf_role_id  = dr["conf_role_id"].ToString();
                        objbilldata.conf_value  = dr["conf_value"].ToString();

                        objbill.Add(objbilldata);
                    }
                }

            }
            catch (Exception ex)
            {
                new Log().WriteErrorLog(Log.LogFileName.ItemPicking, ex.Message);
            }

            return objbill;
        }
        [WebMethod]
        public List<ReportRackList> GetReportRackList(string headerdata)
        {
            List<ReportRackList> list = new List<ReportRackList>();

            try
            {
                string viewdata = headerdata.Replace("[", "").Replace("]", "");

                string screenid = JObject.Parse(viewdata)["screenid"].ToString();

               // The procedure template runs verbatim, with no placeholder replacement and no
               // "exec" prefix, so the stored text must work as a complete command on its own.
               string proceduename = GetProcedureName(headerdata);
                 
                DataTable dt = SQLDT.dataTable(proceduename, SQLConnection.getServerConnection(500, ""), 500);
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        ReportRackList obj = new ReportRackList();
                        
                        obj.device_mapped = dr["device_mapped"].ToString();
                        obj.prod_mapped = dr["prod_mapped"].ToString();
                        obj.rack_id = dr["rack_id"].ToString();
                        obj.rack_name = dr["rack_name"].ToString();
                        obj.rack_order = dr["rack_order"].ToString();
                        obj.rack_parentrackid = dr["rack_parentrackid"].ToString();
                        // Device names are filled only when screenid is exactly "90003". For every
                        // other screen mtr_id is never read, so their result sets need not include
                        // that column.
                        obj.device_name = screenid == "90003" ? dr["mtr_id"].ToString() : "";
                        list.Add(obj);
                    }
                }
            }
            catch (Exception ex)
            {
                new Log().WriteErrorLog(Log.LogFileName.ItemPicking, ex.Message);
            }
            return list;
        }


        [WebMethod]
        public string GetLoginURL(string headerdata)
        {

            string screenurl = string.Empty;
            try
            {
                string viewdata = headerdata.Replace("[", "").Replace("]", "");

                string deviceid = JObject.Parse(viewdata)["deviceid"].ToString();

                string cmpid = JObject.Parse(viewdata)["cmpid"].ToString();
                string userid = JObject.Parse(viewdata)["userid"].ToString();

               // Looks up the device registration for this company under app id 'SIP'. No matching
               // row leaves the URL empty and skips the update.
               string squery = "select mtr_rackids from mobile_tablet_register where mtr_id='" + SqlText(deviceid) + "' and mtr_companyid=" + SqlNumber(cmpid) + " and mtr_app_id='SIP'";

                DataTable dt = SQLDT.dataTable(squery, SQLConnection.getServerConnection(500, ""), 500);

                if (dt.Rows.Count > 0)
                {
                  // Records the logged-in user against the device before the URL is chosen. The
                  // update matches on device and app id only, not company, and if it throws, the
                  // URL stays empty.
                  string updstr = "update mobile_tablet_register set mtr_login_user_id="+ SqlNumber(userid) +" where mtr_id='" + SqlText(deviceid) + "' and mtr_app_id='SIP'";

                    SQLDT.dataTable(updstr, SQLConnection.getServerConnection(500, ""), 500);
                   
                    string rackid = dt.Rows[0]["mtr_rackids"].ToString();

                    // A device with rack ids assigned goes straight to the picking screen with
                    // fixed query values. With deviceid T1 and no racks the URL is
                    // "ItemPicking/home.aspx?userid=0&deviceid=T1". The device id is appended as
                    // given.
                    if (rackid != "")
                    {
                        screenurl = "ItemPicking/itempicking.aspx?userid=0&screenid=11&deviceid="+deviceid+"&showrackselection=0";
                    }
                    else
                    {
                        screenurl = "ItemPicking/home.aspx?userid=0&deviceid=" + deviceid + "";
                    }
                }

            }
            catch (Exception ex)
            {
                new Log().WriteErrorLog(Log.LogFileName.ItemPicking, ex.Message);
            }

            return screenurl;
        }

        [WebMethod]
        public List<ErrorMessage> Savesettings(string headerdata) 
        {
            List<ErrorMessage> objerr = new List<ErrorMessage>();

            ErrorMessage objerrinfo = new ErrorMessage();


            objerrinfo.errormessage = "";
            objerrinfo.successmessage = "";

            try
            {
                string viewdata = headerdata.Replace("[", "").Replace("]", "");

                string deviceid = JObject.Parse(viewdata)["deviceid"].ToString();

                string cmpid = JObject.Parse(viewdata)["cmpid"].ToString();

                string showlogin = JObject.Parse(viewdata)["showlogin"].ToString();




                 

                // Both updates target the same 'SIP' registration row. The company id is checked
                // as numeric, and the show-login flag is stored as quoted text.
                string updstr = "update mobile_tablet_register set mtr_companyid=" + SqlNumber(cmpid) + " where mtr_id='" + SqlText(deviceid) + "' and mtr_app_id='SIP'";

                // GetSettings reads this column back with bool.Parse, so showlogin must be the
                // text true or false, or later GetSettings calls for this device will throw.
                string updstr1 = "update mobile_tablet_register set mtr_show_login='" + SqlText(showlogin) + "' where mtr_id='" + SqlText(deviceid) + "' and mtr_app_id='SIP'";

                string[] sqlStr = { updstr, updstr1 };

                // Both statements go to SQLCMD.executeQueryBeginCommit in a single call. The
                // success message is set only if that call returns without throwing.
                SQLCMD.executeQueryBeginCommit(sqlStr.ToList(), SQLConnection.getServerConnection(500, ""), 500);

                objerrinfo.successmessage = "Record Updated SuccessFully,Please Reopen The App..!";
            }
            catch (Exception ex)
            {
                objerrinfo.errormessage = ex.Message;
                new Log().WriteErrorLog(Log.LogFileName.ItemPicking, ex.Message);
            }
            objerr.Add(objerrinfo);

            return objerr;
               


        }

        [WebMethod]
        public List<objRegisterDevice> GetSettings(string headerdata)
        {
            List<objRegisterDevice> list = new List<objRegisterDevice>();
            try
            {
                string viewdata = headerdata.Replace("[", "").Replace("]", "");

                string deviceid = JObject.Parse(viewdata)["deviceid"].ToString();
                string squery = "select * from mobile_tablet_register where mtr_id='" + SqlText(deviceid) + "' and mtr_app_id='SIP'";
                DataTable dt = SQLDT.dataTable(squery, SQLConnection.getServerConnection(500, ""), 500);
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        objRegisterDevice obj = new objRegisterDevice();
                        // Needs mtr_show_login to read as true or false text and mtr_companyid as
                        // a whole number. Otherwise the exception is logged and the list returns
                        // empty.
                        obj.ShowLogin = bool.Parse(dr["mtr_show_login"].ToString());
                        obj.CompanyID = int.Parse(dr["mtr_companyid"].ToString());
                        list.Add(obj);
                    }
                }
            }
            catch (Exception ex)
            {
                new Log().WriteErrorLog(Log.LogFileName.ItemPicking, ex.Message);
            }
            return list;
        }

        [WebMethod]
        public List<PrinterList> GetDeviceDetails(string headerdata)
        {
            List<PrinterList> list = new List<PrinterList>();
            try
            {
                // The screen's procedure template runs verbatim, as in GetReportRackList, and the
                // request text is used only to find that template.
                string proceduename = this.GetProcedureName(headerdata);
                DataTable dt = SQLDT.dataTable(proceduename, SQLConnection.getServerConnection(500, ""), 500);
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        PrinterList obj = new PrinterList();
                        obj.mtr_id = dr["mtr_id"].ToString();
                        obj.mtr_name = dr["mtr_name"].ToString();
                        obj.mtr_printer_system_name = dr["mtr_printer_system_name"].ToString();
                        list.Add(obj);
                    }
                }
            }
            catch (Exception ex)
            {
                new Log().WriteErrorLog(Log.LogFileName.ItemPicking, ex.Message);
            }
            return list;
        }
        [WebMethod]
         public List<PrinterList> GetPrinterName()
         {
             List<PrinterList> list = new List<PrinterList>();
             try
             {
 
                 string squery = "exec usp_get_preprint_mapped_system_name";
                 
                 DataTable dt = SQLDT.dataTable(squery, SQLConnection.getServerConnection(500, ""), 500);
                 if (dt.Rows.Count > 0)
                 {
                     foreach (DataRow dr in dt.Rows)
                     {
                         PrinterList obj = new PrinterList();
                         // Only the name is filled from the systemname column. mtr_id and
                         // mtr_printer_system_name stay unset in these entries.
                         obj.mtr_name = dr["systemname"].ToString();
                         list.Add(obj);
                     }
                 }
             }
             catch (Exception ex)
             {
                 new Log().WriteErrorLog(Log.LogFileName.ItemPicking, ex.Message);
             }
             return list;
         }

         [WebMethod]
         public List<ErrorMessage> SavePrinterSettings(string headerdata)
         {
             List<ErrorMessage> objerr = new List<ErrorMessage>();
             ErrorMessage objerrinfo = new ErrorMessage();

             objerrinfo.errormessage = "";
             objerrinfo.successmessage = "";
             try
             {
                 string sinpara = headerdata.Replace("[", "").Replace("]", "");
                 object message = this.aspcommon.SavePrinterSettings(sinpara);
                 // The result is lower-cased before the comparison, so only the exact text
                 // "sucess" in any letter case sets the success message. Any other returned text
                 // leaves both messages empty.
                 string stext = message.ToString().ToLower();

                 if (stext == "sucess")
                 {
                     objerrinfo.successmessage = "PrinterSettings Configured SuccessFully..!";
                 }

             }
             catch (Exception ex)
             {
                 objerrinfo.errormessage = ex.Message;
                 new Log().WriteErrorLog(Log.LogFileName.ItemPicking, ex.Message);
             }
             objerr.Add(objerrinfo);

             return objerr;
         }

         [WebMethod]
         public string GetPrescriptionBillList(string searchterm)
         {
             string result = string.Empty;
             List<Counteruserlist> sreturnservice = new List<Counteruserlist>();
             try
             {


                 // Trims the search term and removes single quotes entirely rather than doubling
                 // them. The two trailing arguments are always empty strings.
                 string squery = "usp_prescription_billno_list '" + searchterm.Trim().Replace("'", "") + "','',''";

                 DataTable dt = SQLDT.dataTable(squery, SQLConnection.getServerConnection(500, ""), 500);

                 if (dt.Rows.Count > 0)
                 {
                     foreach (DataRow dr in dt.Rows)
                     {
                         Counteruserlist objcouter = new Counteruserlist();
                         // Packs six fields into one string separated by 'φ': company, transaction
                         // year, folder name, customer name, mobile and bill amount.
                         // SavePrescriptionImage and LoadImage take the folder name from index 2
                         // of this string.
                         objcouter.value = dr["companyname"].ToString() + "φ" + dr["sh_Tranyear"].ToString() + "φ" + dr["foldername"].ToString() + "φ" + dr["cus_name"].ToString() + "φ" + dr["cus_mobile"].ToString() + "φ" + Convert.ToDecimal(dr["sh_billamount"]).ToString("#.00");
                         objcouter.label = dr["billnumber"].ToString();
                         sreturnservice.Add(objcouter);
                     }
                     JavaScriptSerializer js = new JavaScriptSerializer();
                     // Serialized here so the method returns JSON text. With no matching bills,
                     // result stays the empty string rather than an empty array.
                     result = js.Serialize(sreturnservice);
                 }

             }
             catch (Exception ex)
             {
                 new Log().WriteErrorLog(Log.LogFileName.PrescriptionUpload, ex.Message);
             }
             return result;
         }
         /// <summary>
         /// Root for prescription files, one level above the application's physical folder, in
         /// Database\Prescription. Path.Combine with a single argument returns that string
         /// unchanged. Each bill's files live in a subfolder named by the third 'φ' part of the
         /// client's folder string.
         /// </summary>
         string path = Path.Combine(new DirectoryInfo(HostingEnvironment.ApplicationPhysicalPath).Parent.FullName + @"\Database\Prescription");


         [WebMethod]
         [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
         public List<ErrorMessage> SavePrescriptionImage(string headerdata)
         {
             List<ErrorMessage> objerr = new List<ErrorMessage>();
             ErrorMessage objerrinfo = new ErrorMessage();

             objerrinfo.errormessage = "";
             objerrinfo.successmessage = "";

             try
             {
                 // This request is parsed as a JSON array directly, without the bracket stripping
                 // used elsewhere, and each element supplies one file.
                 JArray a = JArray.Parse(headerdata);
                 int count = 1;
                 foreach (JObject o in a)
                 {
                     string base64String = o["Base64String"].ToString();
                     string Foldername = o["Foldername"].ToString();
                     // Needs at least three 'φ' parts. Fewer throws IndexOutOfRangeException,
                     // which is caught and returned as the error message.
                     string[] folderparts = Foldername.Split('φ');
                     // The target subfolder must pass
                     // PrescriptionUpload.prescriptionreport.IsInsideFolder against the root. When
                     // it returns false, the upload stops before any folder is created or file
                     // written.
                     if (!PrescriptionUpload.prescriptionreport.IsInsideFolder(path, path + @"\" + folderparts[2].Trim()))
                     {
                         throw new Exception("Invalid folder name.");
                     }
                     CreateFolder(folderparts[2].Trim());

                     string productimagepath = path + @"\" + folderparts[2].Trim() + @"\";

                     // Expects a data URL, with the header before the comma and the base64 payload
                     // after it. Text without a comma throws when index 1 is read.
                     string[] arr_str = base64String.Split(',');

                     string fileextension = GetFilextension(arr_str[0]);

                     // Only before the first element is written are the existing files in that
                     // element's folder deleted. The upload therefore replaces the folder's
                     // previous set of files, and later elements add to it.
                     if (count == 1)
                     {
                         DeleteAllImage(productimagepath);

                     }

                     // Files are numbered by position, so the second element for folder P12 with a
                     // PNG header is saved as P12_2.png. A decoding failure there is rethrown, and
                     // earlier files stay on disk.
                     BaseStringConvertToImage(arr_str[1], folderparts[2].Trim() + "_" + count + "." + fileextension + "", productimagepath);
                     count++;
                 }


                 objerrinfo.successmessage = "Image Upload SuccessFully..!";

             }
             catch (Exception ex)
             {
                 objerrinfo.errormessage = ex.Message;
                 new Log().WriteErrorLog(Log.LogFileName.PrescriptionUpload, ex.Message);
             }
             objerr.Add(objerrinfo);

             return objerr;
         }
         /// <summary>
         /// Maps a data-URL header, already stripped of its comma, to a file extension. Any header
         /// not listed, including image/jpg or image/gif, falls back to "jpg".
         /// </summary>
         public static string GetFilextension(string filetype)
         {
             string result = string.Empty;
             try
             {

                 switch (filetype)
                 {
                     case "data:image/jpeg;base64":
                         result = "jpeg";
                         break;
                     case "data:image/png;base64":
                         result = "png";
                         break;
                     case "data:application/pdf;base64":
                         result = "pdf";
                         break;
                     case "data:application/vnd.openxmlformats-officedocument.spreadsheetml.sheet;base64":
                         result = "xlsx";
                         break;
                     case "data:application/vnd.openxmlformats-officedocument.wordprocessingml.document;base64":
                         result = "docx";
                         break;
                     case "data:application/vnd.openxmlformats-officedocument.presentationml.presentation;base64":
                         // The presentation header is saved with the extension "ppt".
                         // GetDecodeFiletype maps "ppt" back to the same header.
                         result = "ppt";
                         break;
                     case "data:text/plain;base64":
                         result = "txt";
                         break;
                     case "data:application/vnd.ms-excel;base64":
                         result = "xls";
                         break;
                     case "data:text/html;base64":
                         result = "html";
                         break;
                     case "data:text/csv;base64":
                         result = "csv";
                         break;
                     case "data:application/msword;base64":
                         result = "doc";
                         break;
                     default:
                         result = "jpg";
                         break;

                 }

             }
             catch (Exception ex)
             {
                 new Log().WriteErrorLog(Log.LogFileName.PrescriptionUpload, ex.Message);
             }
             return result;
         }
         /// <summary>
         /// Reverse of GetFilextension. It turns a stored file's extension back into a data-URL
         /// header that ends in a comma, ready to prepend to base64 text. An unlisted extension,
         /// including "jpg", gets the image/jpg header.
         /// </summary>
         public static string GetDecodeFiletype(string filetype)
         {
             string result = string.Empty;
             try
             {

                 switch (filetype)
                 {
                     case "jpeg":
                         result = "data:image/jpeg;base64,";
                         break;
                     case "png":
                         result = "data:image/png;base64,";
                         break;
                     case "pdf":
                         result = "data:application/pdf;base64,";
                         break;
                     case "xlsx":
                         result = "data:application/vnd.openxmlformats-officedocument.spreadsheetml.sheet;base64,";
                         break;
                     case "docx":
                         result = "data:application/vnd.openxmlformats-officedocument.wordprocessingml.document;base64,";
                         break;
                     case "ppt":
                         result = "data:application/vnd.openxmlformats-officedocument.presentationml.presentation;base64,";
                         break;
                     case "txt":
                         result = "data:text/plain;base64,";
                         break;
                     case "xls":
                         result = "data:application/vnd.ms-excel;base64,";
                         break;
                     case "doc":
                         result = "data:application/msword;base64,";
                         break;
                     case "html":
                         result = "data:text/html;base64,";
                         break;
                     case "csv":
                         result = "data:text/csv;base64,";
                         break;
                     default:
                         result = "data:image/jpg;base64,";
                         break;

                 }
             }
             catch (Exception ex)
             {
                 new Log().WriteErrorLog(Log.LogFileName.PrescriptionUpload, ex.Message);
             }
             return result;
         }

         [WebMethod]
         [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
         public List<ImageClass> LoadImage(string headerdata)
         {
             List<ImageClass> objimginfo = new List<ImageClass>();
             try
             {
                 string viewdata = headerdata.Replace("[", "").Replace("]", "");
                 // Takes the same 'φ'-separated folder string as SavePrescriptionImage, using
                 // index 2 as the subfolder.
                 string Foldername = JObject.Parse(viewdata)["Foldername"].ToString();
                 string[] folderparts = Foldername.Split('φ');

                 // An empty folder part or one rejected by IsInsideFolder returns an empty list
                 // without touching the disk. A valid folder that does not exist makes
                 // Directory.GetFiles throw, which is caught the same way.
                 if (folderparts[2].Trim().Length > 0 && PrescriptionUpload.prescriptionreport.IsInsideFolder(path, path + @"\" + folderparts[2].Trim()))
                 {
                     string productimagepath = path + @"\" + folderparts[2].Trim();

                     string[] files = Directory.GetFiles(productimagepath);

                     if (files.Count() > 0)
                     {
                         foreach (var val in files)
                         {
                             FileInfo f = new FileInfo(val);

                             string fs = Path.GetFileName(f.FullName);


                             ImageClass objimg = new ImageClass();
                             // The extension is the text after the first dot, so P12_1.jpeg gives
                             // "jpeg". A name without a dot throws and ends the list early, and a
                             // name with several dots uses only the second segment.
                             string[] str = fs.Split('.');
                             objimg.Base64String = ImageToBaseString(productimagepath + @"\" + fs, str[1]);
                             // Every entry carries the whole request text, not just the folder
                             // name, so the client can send it back unchanged.
                             objimg.Foldername = headerdata;
                             objimg.filename = fs;
                             objimg.fileextension = str[1];
                             objimg.filepath = productimagepath + @"\" + fs;
                             // Size in megabytes, using 1,048,576 bytes per megabyte and rounded
                             // to two places. A 3,000,000-byte file reports 2.86.
                             decimal filesize = Math.Round((decimal)f.Length / 1048576, 2);
                             objimg.filesize = filesize.ToString();
                             objimginfo.Add(objimg);
                         }
                     }
                 }
             }
             catch (Exception ex)
             {
                 new Log().WriteErrorLog(Log.LogFileName.PrescriptionUpload, ex.Message);
             }
             return objimginfo;


         }



         /// <summary>
         /// Creates the root and then the named subfolder when missing. Failures are only logged,
         /// so the file write that follows in SavePrescriptionImage is where the problem surfaces.
         /// </summary>
         public void CreateFolder(string foldername)
         {
             try
             {
                 if (!Directory.Exists(path))
                 {
                     Directory.CreateDirectory(path);
                 }
                 if (!Directory.Exists(path + @"\" + foldername))
                 {
                     Directory.CreateDirectory(path + @"\" + foldername);
                 }

             }
             catch (Exception ex)
             {
                 new Log().WriteErrorLog(Log.LogFileName.PrescriptionUpload, ex.Message);
             }
         }
         /// <summary>
         /// Shape returned by LoadImage for each stored file. Base64String already includes the
         /// data-URL header, so a browser can display it directly.
         /// </summary>
         public class ImageClass
         {
             public string Base64String { get; set; }
             public string Foldername { get; set; }
             public string fileextension { get; set; }
             public string filename { get; set; }
             public string filepath { get; set; }
             public string filesize { get; set; }


         }
         /// <summary>
         /// Reads the whole file into memory and prefixes the header that GetDecodeFiletype chooses
         /// for the given extension. On any failure it logs and returns null, which LoadImage
         /// passes on as the entry's Base64String.
         /// </summary>
         public static string ImageToBaseString(string imagePath, string filetype = "")
         {
             try
             {
                 byte[] bytes;
                 using (FileStream fileStream = new FileStream(imagePath, FileMode.Open, FileAccess.Read))
                 {
                     bytes = new byte[fileStream.Length];
                     fileStream.Read(bytes, 0, (int)fileStream.Length);
                 }

                 return GetDecodeFiletype(filetype) + Convert.ToBase64String(bytes, 0, bytes.Length);
             }
             catch (Exception ex)
             {
                 new Log().WriteErrorLog(Log.LogFileName.PrescriptionUpload, ex.Message);
             }

             return null;
         }
         /// <summary>
         /// FileName is appended directly to productimagepath, so that path must already end with a
         /// backslash, as SavePrescriptionImage's does. FileMode.Create overwrites a file of the
         /// same name.
         /// </summary>
         public static void BaseStringConvertToImage(string imageData, string FileName, string productimagepath)
         {
             try
             {
                 using (FileStream fs = new FileStream(productimagepath + FileName, FileMode.Create))
                 {
                     using (BinaryWriter bw = new BinaryWriter(fs))
                     {
                         // The payload is trimmed first. Invalid base64 throws FormatException,
                         // which is logged and rethrown so SavePrescriptionImage reports it to the
                         // client.
                         byte[] data = Convert.FromBase64String(imageData.Trim());
                         bw.Write(data);
                         bw.Close();
                     }
                 }
             }
             catch (Exception ex)
             {
                 new Log().WriteErrorLog(Log.LogFileName.PrescriptionUpload, ex.Message);
                 throw;
             }


         }
         /// <summary>
         /// Deletes a single file when it exists. Errors are logged and not rethrown.
         /// </summary>
         public static void DeleteExistingImage(string path)
         {

             try
             {
                 if (File.Exists(path))
                 {
                     File.Delete(path);
                 }
             }
             catch (Exception ex)
             {
                 new Log().WriteErrorLog(Log.LogFileName.PrescriptionUpload, ex.Message);
             }

         }

         /// <summary>
         /// Removes only the files directly inside the folder, leaving subfolders alone. A missing
         /// folder or a failed delete stops the loop, and the error goes to WebLog rather than the
         /// prescription log.
         /// </summary>
         public static void DeleteAllImage(string folder)
         {
             try
             {
                 string[] files = Directory.GetFiles(folder);
                 foreach (string val in files)
                 {

                     FileInfo file = new FileInfo(val);
                     if (file.Exists)
                     {
                         file.Delete();
                     }
                 }
             }
             catch (Exception ex)
             {
                 WebLog.writeLog(ex, null, null);
             }
         }
    }
}
