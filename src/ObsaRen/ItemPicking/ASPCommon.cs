using System;
using System.Data.SqlClient;
using CalleriaSoft.UtilityLibrary;
using Newtonsoft.Json.Linq;

namespace ObsaRen
{
    /// <summary>
    /// The saving jobs of the picking tablets; each takes the caller's JSON object, brackets already stripped.
    /// </summary>
    public class ASPCommon
    {
        private const string BillKeys = " where siph_sh_seqno=@p0 and siph_sh_companyid=@p1 and siph_sh_tranyear=@p2";

        /// <summary>
        /// Starts the bill's picking with the tray (barcode), unless another bill holds that tray.
        /// </summary>
        public ErrorMessage SaveTrayAssign(string headerdata)
        {
            JObject o = JObject.Parse(headerdata);
            object[] values = { o["seqno"].ToString(), o["companyid"].ToString(), o["tranyear"].ToString(), o["barcode"].ToString(), o["deviceid"].ToString(), o["userid"].ToString() };
            ErrorMessage message = new ErrorMessage { errormessage = "", successmessage = "" };
            return InTransaction(transaction =>
            {
                if (Convert.ToInt32(Command(transaction, "select count(*) from sales_item_picking_header where siph_barcode=@p3 and not (siph_sh_seqno=@p0 and siph_sh_companyid=@p1 and siph_sh_tranyear=@p2)", values).ExecuteScalar()) > 0)
                {
                    message.errormessage = "Tray " + values[3] + " Is Already Assigned To Another Bill..!";
                    return message;
                }
                Save(transaction, "update sales_item_picking_header set siph_barcode=@p3, siph_mtr_id=@p4, siph_user_id=@p5" + BillKeys,
                    "insert into sales_item_picking_header (siph_sh_seqno, siph_sh_companyid, siph_sh_tranyear, siph_barcode, siph_mtr_id, siph_user_id) values (@p0, @p1, @p2, @p3, @p4, @p5)", values);
                message.successmessage = "Tray Assigned SuccessFully..!";
                return message;
            });
        }

        /// <summary>
        /// Saves the picked quantity and discrepancy status of one or more items of a bill.
        /// </summary>
        public object SavePickerItems(string headerdata)
        {
            return InTransaction(transaction =>
            {
                foreach (JObject o in JArray.Parse("[" + headerdata + "]"))
                {
                    object[] values = { (int)o["seqno"], (int)o["companyid"], o["tranyear"].ToString(), (int)o["sno"], (int)o["psids_id"], (decimal)o["modified_qty"] };
                    Save(transaction, "update sales_item_picking_detail set sipd_psids_id=@p4, sipd_modified_qty=@p5 where sipd_sh_seqno=@p0 and sipd_sh_companyid=@p1 and sipd_sh_tranyear=@p2 and sipd_sd_sno=@p3",
                        "insert into sales_item_picking_detail (sipd_sh_seqno, sipd_sh_companyid, sipd_sh_tranyear, sipd_sd_sno, sipd_psids_id, sipd_modified_qty) values (@p0, @p1, @p2, @p3, @p4, @p5)", values);
                }
                return "Items Saved SuccessFully..!";
            });
        }

        public object SaveTempRackIDs(string headerdata)
        {
            JObject o = JObject.Parse(headerdata);
            return InTransaction(transaction => Command(transaction, "update mobile_tablet_register set mtr_rackids=@p1 where mtr_id=@p0 and mtr_app_id='SIP'", o["deviceid"].ToString(), o["rackids"].ToString()).ExecuteNonQuery() > 0 ? "Racks Saved SuccessFully..!" : throw new Exception("Device Not Found..!"));
        }

        public object SavePrinterSettings(string headerdata)
        {
            JObject o = JObject.Parse(headerdata);
            return InTransaction(transaction => Command(transaction, "update mobile_tablet_register set mtr_printer_system_name=@p1 where mtr_id=@p0 and mtr_app_id='SIP'", o["deviceid"].ToString(), o["printername"].ToString()).ExecuteNonQuery() > 0 ? "Sucess" : throw new Exception("Device Not Found"));
        }

        /// <summary>
        /// A command in the transaction with the values as the parameters @p0, @p1, ...
        /// </summary>
        internal static SqlCommand Command(SqlTransaction transaction, string query, params object[] values)
        {
            SqlCommand cmd = new SqlCommand(query, transaction.Connection, transaction);
            for (int i = 0; i < values.Length; i++)
            {
                cmd.Parameters.AddWithValue("@p" + i, values[i]);
            }
            return cmd;
        }

        /// <summary>
        /// Runs the update and, when it changed no row, the insert, with the same values.
        /// </summary>
        internal static void Save(SqlTransaction transaction, string update, string insert, params object[] values)
        {
            if (Command(transaction, update, values).ExecuteNonQuery() == 0)
            {
                Command(transaction, insert, values).ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Runs the work in one transaction on the main database, rolled back and rethrown on an error.
        /// </summary>
        internal static T InTransaction<T>(Func<SqlTransaction, T> work)
        {
            using (SqlConnection con = new SqlConnection(SQLConnection.getServerConnection(500, "")))
            {
                con.Open();
                SqlTransaction transaction = con.BeginTransaction();
                try
                {
                    T result = work(transaction);
                    transaction.Commit();
                    return result;
                }
                catch
                {
                    transaction.Rollback();
                    throw;
                }
            }
        }
    }
}
