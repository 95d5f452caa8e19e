/*
 * End-to-end tests for the item-picking web service. Each test posts a header object, serialized
 * by Site.Header, as headerdata to a service method and checks the reply against seeded rows.
 * Several tests change that data (trays, saved picks, rack choices, settings, printers) and read
 * it back through another method. They therefore depend on the database starting in that seeded
 * state.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Calleria.Tests
{
    public class ItemPickingTests
    {
        private const string Service = "/ObsaRen/ItemPicking/Itempicking.asmx/";

        /// <summary>
        /// Casts the reply to an array. Methods that return a plain string are called through
        /// Site.Call directly instead.
        /// </summary>
        private static JArray Call(string method, object header)
        {
            return (JArray)Site.Call(Service + method, new { headerdata = Site.Header(header) });
        }

        /// <summary>
        /// Reads the lines of one bill on picking screen 11 of TAB01, company 1.
        /// </summary>
        private static JArray Items(int seqno)
        {
            return Call("GetProductDetails", new { screenid = "11", deviceid = "TAB01", seqno = seqno.ToString(), companyid = "1", tranyear = "2024_2025" });
        }

        /// <summary>
        /// The menu has ids 11, 12, 90002, 90003 and 90004 in that order. The first URL gains the
        /// header's user and device. GetProcedureName returns the procedure text for screen 12 with
        /// its #QS_deviceid placeholder left unexpanded.
        /// </summary>
        [Fact]
        public void MenuOfTheDeviceWithUserAndDeviceInTheUrl()
        {
            JArray menu = Call("GetItemPickingMenu", new { screenid = "0", deviceid = "TAB01", userid = "7" });
            Assert.Equal(new[] { 11, 12, 90002, 90003, 90004 }, menu.Select(m => (int)m["bdm_id"]));
            Assert.Equal("ItemPicking/itempicking.aspx?userid=7&screenid=11&deviceid=TAB01", (string)menu[0]["bdm_web_url"]);
            Assert.Equal("usp_picking_tray_list #QS_deviceid", (string)Site.Call(Service + "GetProcedureName", new { headerdata = Site.Header(new { screenid = "12", deviceid = "TAB01" }) }));
        }

        /// <summary>
        /// Bills come back sorted by number, and descending must be the exact reverse of ascending.
        /// Bill 1003, already on tray T-100, must not appear. Filter id 2 with sh_rep_id keeps only
        /// one representative's bills.
        /// </summary>
        [Fact]
        public void BillsWaitingForPickingAreSortedAndFiltered()
        {
            var header = new { screenid = "11", deviceid = "TAB01", userid = "7", filterid = "0", filtervalues = "0", isascending = "1" };
            JArray ascending = Call("GetBillDetails", header);
            JArray descending = Call("GetBillDetails", new { header.screenid, header.deviceid, header.userid, header.filterid, header.filtervalues, isascending = "0" });
            int[] numbers = ascending.Select(b => (int)b["sh_billno"]).ToArray();
            Assert.Equal(numbers.OrderBy(n => n), numbers);
            Assert.Equal(numbers.Reverse(), descending.Select(b => (int)b["sh_billno"]));
            Assert.DoesNotContain(1003, numbers);
            JObject first = (JObject)ascending.First(b => (string)b["sh_billno"] == "1001");
            Assert.Equal("01-06-2024", (string)first["sh_billdate"]);
            Assert.Equal("2", (string)first["itemcount"]);

            JArray suresh = Call("GetBillDetails", new { header.screenid, header.deviceid, header.userid, filterid = "2", filtervalues = "sh_rep_id", header.isascending });
            Assert.NotEmpty(suresh);
            Assert.All(suresh, b => Assert.Equal("Suresh", (string)b["rep_name"]));
        }

        /// <summary>
        /// Tray T-200 assigned to seqno 4 then shows as bill 1004 in the tray list. The same
        /// barcode is refused for another bill with a message.
        /// </summary>
        [Fact]
        public void TrayIsAssignedOnceAndShownInPicking()
        {
            JObject assigned = (JObject)Call("TrayAssign", new { deviceid = "TAB01", userid = "7", seqno = "4", companyid = "1", tranyear = "2024_2025", barcode = "T-200" })[0];
            Assert.Equal("", (string)assigned["errormessage"]);
            JArray trays = Call("GetTrayDetails", new { screenid = "12", deviceid = "TAB01" });
            Assert.Equal("1004", (string)trays.Single(t => (string)t["siph_barcode"] == "T-200")["sh_billno"]);

            JObject refused = (JObject)Call("TrayAssign", new { deviceid = "TAB01", userid = "7", seqno = "2", companyid = "1", tranyear = "2024_2025", barcode = "T-200" })[0];
            Assert.NotEqual("", (string)refused["errormessage"]);
        }

        /// <summary>
        /// Tray T-100 carries bill 1003 with two items and a discrepancy count of 1.
        /// </summary>
        [Fact]
        public void TraysInPickingWithTheirBill()
        {
            JObject tray = (JObject)Call("GetTrayDetails", new { screenid = "12", deviceid = "TAB01" }).Single(t => (string)t["siph_barcode"] == "T-100");
            Assert.Equal("1003", (string)tray["sh_billno"]);
            Assert.Equal("2", (string)tray["itemcount"]);
            Assert.Equal("1", (string)tray["siph_discrepancy_count"]);
            Assert.Equal("Suresh", (string)tray["rep_name"]);
        }

        /// <summary>
        /// Lines keep their order. Expiry is month/year, MRP and quantity have two decimals, and
        /// stock is labelled text. A seqno that is not a plain number returns no rows rather than
        /// matching other bills.
        /// </summary>
        [Fact]
        public void ItemsOfABillWithBatchRackAndStatus()
        {
            JArray items = Items(3);
            Assert.Equal(new[] { "PCM24B", "CS24C" }, items.Select(i => (string)i["sd_bat_batchno"]));
            JObject syrup = (JObject)items[1];
            Assert.Equal("01/26", (string)syrup["sd_bat_expiry"]);
            Assert.Equal("95.75", (string)syrup["sd_bat_mrp"]);
            Assert.Equal("B1", (string)syrup["sd_rack_name"]);
            Assert.Equal("Short Supply", (string)syrup["psids_name"]);
            Assert.Equal("1.00", (string)syrup["sd_modified_qty"]);
            Assert.Equal("STK : 12", (string)syrup["sd_bat_totalstock"]);

            Assert.Empty(Call("GetProductDetails", new { screenid = "11", deviceid = "TAB01", seqno = "3 or 1=1", companyid = "1", tranyear = "2024_2025" }));
        }

        /// <summary>
        /// After the save, each line shows its own status and quantity. A non-numeric quantity is
        /// refused, and the earlier 8.00 stays.
        /// </summary>
        [Fact]
        public void PickedItemsAreSaved()
        {
            // Site.Header's square brackets are trimmed so that two single-line headers join into
            // one array.
            string items = "[" + string.Join(",",
                Site.Header(new { seqno = "1", companyid = "1", tranyear = "2024_2025", sno = "1", psids_id = "2", modified_qty = "8" }).Trim('[', ']'),
                Site.Header(new { seqno = "1", companyid = "1", tranyear = "2024_2025", sno = "2", psids_id = "1", modified_qty = "5" }).Trim('[', ']')) + "]";
            JObject saved = (JObject)((JArray)Site.Call(Service + "SavePickerItems", new { headerdata = items }))[0];
            Assert.Equal("", (string)saved["errormessage"]);

            JArray read = Items(1);
            Assert.Equal(new[] { "Short Supply", "Picked" }, read.Select(i => (string)i["psids_name"]));
            Assert.Equal(new[] { "8.00", "5.00" }, read.Select(i => (string)i["sd_modified_qty"]));

            JObject refused = (JObject)Call("SavePickerItems", new { seqno = "1", companyid = "1", tranyear = "2024_2025", sno = "1", psids_id = "1", modified_qty = "abc" })[0];
            Assert.NotEqual("", (string)refused["errormessage"]);
            Assert.Equal("8.00", (string)Items(1)[0]["sd_modified_qty"]);
        }

        /// <summary>
        /// 0.5 is returned as ".50", with no leading zero. RefreshCheckerItems then restores the
        /// sale quantity 1.00 and the Picked status.
        /// </summary>
        [Fact]
        public void RefreshBringsBackTheSaleQuantity()
        {
            Call("SavePickerItems", new { seqno = "2", companyid = "1", tranyear = "2024_2025", sno = "1", psids_id = "2", modified_qty = "0.5" });
            Assert.Equal(".50", (string)Items(2)[0]["sd_modified_qty"]);

            Site.Call(Service + "RefreshCheckerItems", new { headerdata = Site.Header(new { seqno = "2", companyid = "1", tranyear = "2024_2025" }) });
            JObject item = (JObject)Items(2)[0];
            Assert.Equal("1.00", (string)item["sd_modified_qty"]);
            Assert.Equal("Picked", (string)item["psids_name"]);
        }

        /// <summary>
        /// TAB03 starts mapped to B1 only. Saving "11,12" replaces that mapping, so A1 and A2
        /// become mapped and B1 is cleared.
        /// </summary>
        [Fact]
        public void RacksOfADeviceAndSavingTheChosenRacks()
        {
            JArray racks = Call("GetRackList", new { mtr_id = "TAB03" });
            Assert.Equal(new[] { "A1:False", "A2:False", "B1:True" }, racks.Select(r => (string)r["rack_name"] + ":" + (string)r["mapped"]));

            JObject saved = (JObject)Call("SaveTempRackIDS", new { deviceid = "TAB03", rackids = "11,12" })[0];
            Assert.Equal("", (string)saved["errormessage"]);
            JObject unknown = (JObject)Call("SaveTempRackIDS", new { deviceid = "TAB99", rackids = "11" })[0];
            // Joining with a bar checks both fields in one assertion: the error is set and the
            // success text is empty.
            Assert.Equal("Device Not Found..!|", (string)unknown["errormessage"] + "|" + (string)unknown["successmessage"]);
            racks = Call("GetRackList", new { mtr_id = "TAB03" });
            Assert.Equal(new[] { "A1:True", "A2:True", "B1:False" }, racks.Select(r => (string)r["rack_name"] + ":" + (string)r["mapped"]));
        }

        /// <summary>
        /// The first filter's procedure name, passed to GetFilterValue, gives id:label pairs. A
        /// customer procedure name gives an empty list.
        /// </summary>
        [Fact]
        public void ScreenFiltersAndTheirValues()
        {
            JArray filters = (JArray)Site.Call(Service + "GetScreenFilterSettings");
            Assert.Equal(new[] { "Sales Rep", "Delivery Mode" }, filters.Select(f => (string)f["pdsfs_name"]));

            JArray reps = Call("GetFilterValue", new { mtr_id = "TAB01", procedurename = (string)filters[0]["pdsfs_usp_name"] });
            Assert.Equal(new[] { "1:Ravi", "2:Suresh" }, reps.Select(r => (string)r["id"] + ":" + (string)r["idvalue"]));
            Assert.Empty(Call("GetFilterValue", new { mtr_id = "TAB01", procedurename = "usp_picking_filter_customer @mtr_id" }));
        }

        /// <summary>
        /// Expiry here uses a dash, unlike the slash in the bill lines, and each row carries its
        /// godown.
        /// </summary>
        [Fact]
        public void StockInTheDeviceRacks()
        {
            JArray stock = Call("GetStockList", new { deviceid = "TAB01", screenid = "11" });
            Assert.Equal(new[] { "AMX24B", "PCM24A" }, stock.Select(s => (string)s["sd_bat_batchno"]));
            Assert.Equal("12-25", (string)stock[0]["sd_bat_expiry"]);
            Assert.Equal("200", (string)stock[1]["sd_totalqty"]);
            Assert.Equal("Main Godown", (string)stock[1]["godown_name"]);
        }

        /// <summary>
        /// Expects exactly these three settings, in this order.
        /// </summary>
        [Fact]
        public void ConfigurationOfCompanyZeroRoleOne()
        {
            JArray list = (JArray)Site.Call(Service + "GetConfiguartionList");
            Assert.Equal(new[] { "TrayAssInputNumOnly=1", "BillDistributionStartFrm=0", "CheckerDisableQty=1" },
                list.Select(c => (string)c["conf_name"] + "=" + (string)c["conf_value"]));
        }

        /// <summary>
        /// Inactive statuses are left out. The second status reports sids_allow_batch_qty as the
        /// text True.
        /// </summary>
        [Fact]
        public void OnlyActiveDiscrepancyStatusesComeBack()
        {
            JArray statuses = (JArray)Site.Call(Service + "GetDiscrepancyStatus");
            Assert.Equal(new[] { "Picked", "Short Supply", "Batch Changed" }, statuses.Select(s => (string)s["sids_name"]));
            Assert.Equal("True", (string)statuses[1]["sids_allow_batch_qty"]);
        }

        /// <summary>
        /// Only the device screen 90003 fills device_name. On screen 90002, every device_name is
        /// empty.
        /// </summary>
        [Fact]
        public void RackReportNamesTheDevicesOnlyOnItsDeviceScreen()
        {
            JArray report = Call("GetReportRackList", new { screenid = "90003", deviceid = "TAB01" });
            JObject a1 = (JObject)report.Single(r => (string)r["rack_name"] == "A1");
            Assert.Contains("TAB01", (string)a1["device_name"]);
            Assert.Equal("Yes", (string)a1["device_mapped"]);
            Assert.Equal("1", (string)a1["prod_mapped"]);
            Assert.All(Call("GetReportRackList", new { screenid = "90002", deviceid = "TAB01" }), r => Assert.Equal("", (string)r["device_name"]));
        }

        /// <summary>
        /// TAB01 opens picking with rack selection hidden, and TAB02 opens home. Both URLs carry
        /// userid 0 although user 9 logs in, and user 9 is stored on the device row.
        /// </summary>
        [Fact]
        public void LoginOpensPickingForADeviceWithRacksAndHomeWithout()
        {
            Assert.Equal("ItemPicking/itempicking.aspx?userid=0&screenid=11&deviceid=TAB01&showrackselection=0",
                (string)Site.Call(Service + "GetLoginURL", new { headerdata = Site.Header(new { deviceid = "TAB01", cmpid = "1", userid = "9" }) }));
            Assert.Equal("ItemPicking/home.aspx?userid=0&deviceid=TAB02",
                (string)Site.Call(Service + "GetLoginURL", new { headerdata = Site.Header(new { deviceid = "TAB02", cmpid = "1", userid = "9" }) }));
            Assert.Equal("9", QueryExecuteObject.dataTable("select mtr_login_user_id from mobile_tablet_register where mtr_id='TAB01'").Rows[0][0].ToString());
        }

        /// <summary>
        /// Text values sent to Savesettings come back typed: CompanyID as a number and ShowLogin as
        /// a boolean.
        /// </summary>
        [Fact]
        public void DeviceSettingsAreSavedAndRead()
        {
            JObject saved = (JObject)Call("Savesettings", new { deviceid = "TAB04", cmpid = "2", showlogin = "true" })[0];
            Assert.Equal("", (string)saved["errormessage"]);
            JObject settings = (JObject)Call("GetSettings", new { deviceid = "TAB04" })[0];
            Assert.Equal(2, (int)settings["CompanyID"]);
            Assert.True((bool)settings["ShowLogin"]);
        }

        /// <summary>
        /// Saving a printer returns a fixed success text, and the next device read shows it. An
        /// unknown device gets an error with an empty success text.
        /// </summary>
        [Fact]
        public void PrintersOfDevicesAndSavingOne()
        {
            var header = new { screenid = "90004", deviceid = "TAB01" };
            Assert.Equal("PRN-A", (string)Call("GetDeviceDetails", header).Single(d => (string)d["mtr_id"] == "TAB01")["mtr_printer_system_name"]);
            Assert.Equal(new[] { "PRN-A", "PRN-B" }, ((JArray)Site.Call(Service + "GetPrinterName")).Select(p => (string)p["mtr_name"]));

            JObject saved = (JObject)Call("SavePrinterSettings", new { deviceid = "TAB02", printername = "PRN-B" })[0];
            Assert.Equal("PrinterSettings Configured SuccessFully..!", (string)saved["successmessage"]);
            JObject unknown = (JObject)Call("SavePrinterSettings", new { deviceid = "TAB99", printername = "PRN-B" })[0];
            Assert.Equal("Device Not Found|", (string)unknown["errormessage"] + "|" + (string)unknown["successmessage"]);
            Assert.Equal("PRN-B", (string)Call("GetDeviceDetails", header).Single(d => (string)d["mtr_id"] == "TAB02")["mtr_printer_system_name"]);
        }
    }
}
