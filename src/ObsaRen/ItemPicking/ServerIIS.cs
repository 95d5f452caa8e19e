/*
 * Lists the child racks of a parent rack for one device and flags those the device is registered
 * for. Both reads run inside a single ASPCommon.InTransaction call.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace ObsaRen
{
    public class ServerIIS
    {
        /// <summary>
        /// The racks under parentrackid, each marked mapped when its id is in the device's mtr_rackids.
        /// </summary>
        public List<objRackList> RackListWithDeviceMappedStatus(string parentrackid, string deviceid)
        {
            return ASPCommon.InTransaction(transaction =>
            {
                object rackids = ASPCommon.Command(transaction, "select mtr_rackids from mobile_tablet_register where mtr_id=@p0 and mtr_app_id='SIP'", deviceid).ExecuteScalar();
                // A missing device row or an empty value yields an array holding one empty string,
                // which matches no rack. Ids are trimmed, so "11, 12" still matches rack 12.
                string[] mapped = (rackids ?? "").ToString().Split(',').Select(r => r.Trim()).ToArray();
                DataTable dt = new DataTable();
                dt.Load(ASPCommon.Command(transaction, "select rack_id, rack_name from rack_master where rack_parentrackid=@p0 order by rack_order", parentrackid).ExecuteReader());
                return dt.Rows.Cast<DataRow>().Select(dr => new objRackList
                {
                    rack_id = dr["rack_id"].ToString(),
                    rack_name = dr["rack_name"].ToString(),
                    mapped = mapped.Contains(dr["rack_id"].ToString())
                }).ToList();
            });
        }
    }
}
