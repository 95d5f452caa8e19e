/*
 * Plain data holders for the item-picking screens: menu entries, bills and their lines,
 * discrepancy statuses, racks, screen filters, configuration, devices, printers and counter users.
 * They hold no logic. Most values are strings, even where they look numeric. The tests look up
 * these exact property names in the JSON the service returns, so the names and the reply fields go
 * together.
 */
namespace ObsaRen
{
    /// <summary>
    /// One menu entry. The tests expect bdm_web_url to be a relative page address carrying the
    /// user, screen and device as query values.
    /// </summary>
    public class ItemPickingMenu
    {
        public int bdm_id { get; set; }
        public int bdm_processorder { get; set; }
        public string bdm_execute_usp_name { get; set; }
        public string bdm_desc { get; set; }
        public string bdm_allow_edit { get; set; }
        public int bdm_active { get; set; }
        public string bdm_web_icon_script { get; set; }
        public string bdm_web_url { get; set; }
    }

    /// <summary>
    /// Holds both bill header values (number, date, item count, customer, tray barcode) and line
    /// values (batch, rack, status, quantities). The tests expect quantities with two decimals and
    /// stock as labelled text, which is why these stay strings.
    /// </summary>
    public class BillDetails
    {
        public string sh_billno { get; set; }
        public string sh_billdate { get; set; }
        public string itemcount { get; set; }
        public string cus_name { get; set; }
        public string cus_address { get; set; }
        public string sh_companyid { get; set; }
        public string sh_seqno { get; set; }
        public string sh_tranyear { get; set; }
        public string sh_deliverymode { get; set; }
        public string rep_name { get; set; }
        public string siph_barcode { get; set; }
        public string siph_discrepancy_count { get; set; }
        public string sd_bat_batchno { get; set; }
        public string sd_bat_expiry { get; set; }
        public string sd_bat_mrp { get; set; }
        public string sd_batchid { get; set; }
        public string sd_product_code { get; set; }
        public string sd_totalqty { get; set; }
        public string sd_product_name { get; set; }
        public string sd_rack_name { get; set; }
        public string sd_rack_id { get; set; }
        public string sd_sno { get; set; }
        public string psids_id { get; set; }
        public string psids_name { get; set; }
        public string sd_modified_qty { get; set; }
        public string sd_bat_totalstock { get; set; }
        public string godown_name { get; set; }
    }

    public class DiscrepancyStatus
    {
        public string sids_active { get; set; }
        public string sids_allow_batch_qty { get; set; }
        public string sids_allow_batch_selection { get; set; }
        public string sids_id { get; set; }
        public string sids_name { get; set; }
    }

    /// <summary>
    /// mapped is true when the device's registered rack list contains rack_id, as ServerIIS
    /// computes it.
    /// </summary>
    public class objRackList
    {
        public string rack_id { get; set; }
        public string rack_name { get; set; }
        public bool mapped { get; set; }
    }

    public class Pickingscreenfiltersetting
    {
        public bool pdsfs_active { get; set; }
        public string pdsfs_usp_name { get; set; }
        public string pdsfs_name { get; set; }
        public string pdsfs_id { get; set; }
        public string pdsfs_bdm_id { get; set; }
        public string pdsfs_dest_search_field_name { get; set; }
    }

    /// <summary>
    /// id and idvalue are the key and the label of one filter choice, as the tests pair them.
    /// </summary>
    public class PickingFilterValue
    {
        public string id { get; set; }
        public string idvalue { get; set; }
        public string message { get; set; }
    }

    public class ConfigurationList
    {
        public string conf_company_id { get; set; }
        public string conf_name { get; set; }
        public string conf_role_id { get; set; }
        public string conf_value { get; set; }
    }

    public class ReportRackList
    {
        public string device_mapped { get; set; }
        public string prod_mapped { get; set; }
        public string rack_id { get; set; }
        public string rack_name { get; set; }
        public string rack_order { get; set; }
        public string rack_parentrackid { get; set; }
        public string device_name { get; set; }
    }

    /// <summary>
    /// In the tests, GetSettings returns CompanyID and ShowLogin as Savesettings stored them.
    /// </summary>
    public class objRegisterDevice
    {
        public bool ShowLogin { get; set; }
        public int CompanyID { get; set; }
    }

    public class PrinterList
    {
        public string mtr_id { get; set; }
        public string mtr_name { get; set; }
        public string mtr_printer_system_name { get; set; }
    }

    public class Counteruserlist
    {
        public string value { get; set; }
        public string label { get; set; }
    }
}
