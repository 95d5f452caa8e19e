/*
 * Turns three JSON arrays into rows of the HSN, drug and product master tables. All three are
 * deserialized before the transaction starts, so malformed JSON fails before any write. A JSON
 * null counts as an empty array. HSN codes and drugs are written first, then the products, whose
 * rows carry HSN and drug columns. The returned text reports how many items of each kind were in
 * the input.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ObsaRen.ProductDownload
{
    /// <summary>
    /// Saves the products, drugs and HSN codes downloaded from the CRM service into the main database.
    /// </summary>
    public class CalleriaProductImport
    {
        /// <summary>
        /// Reads the three JSON arrays and, in one transaction, updates each row or inserts it when it is not there yet.
        /// </summary>
        public string DataSaveToCalleria(string productjsondata, string drugjsondata, string hsnjsondata)
        {
            List<objVerticalProductMasterList> products = JsonConvert.DeserializeObject<List<objVerticalProductMasterList>>(productjsondata) ?? new List<objVerticalProductMasterList>();
            List<objVerticalProductDrugList> drugs = JsonConvert.DeserializeObject<List<objVerticalProductDrugList>>(drugjsondata) ?? new List<objVerticalProductDrugList>();
            List<objVerticalProductHSNList> hsns = JsonConvert.DeserializeObject<List<objVerticalProductHSNList>>(hsnjsondata) ?? new List<objVerticalProductHSNList>();

            return ASPCommon.InTransaction(transaction =>
            {
                foreach (objVerticalProductHSNList h in hsns)
                {
                    ASPCommon.Save(transaction, "update hsn_master set hsn_code=@p1, hsn_desc=@p2, hsn_taxrate=@p3 where hsn_id=@p0",
                        "insert into hsn_master (hsn_id, hsn_code, hsn_desc, hsn_taxrate) values (@p0, @p1, @p2, @p3)",
                        h.vphm_id, h.vphm_code, h.vphm_desc, (decimal)h.vphm_taxrate);
                }
                foreach (objVerticalProductDrugList d in drugs)
                {
                    ASPCommon.Save(transaction, "update drug_master set drug_name=@p1, drug_scheduletype=@p2 where drug_id=@p0",
                        "insert into drug_master (drug_id, drug_name, drug_scheduletype) values (@p0, @p1, @p2)",
                        d.vpdm_id, d.vpdm_name, (int)d.vpdm_scheduletype);
                }
                foreach (objVerticalProductMasterList p in products)
                {
                    ASPCommon.Save(transaction, "update product_master set prod_name=@p1, prod_pack=@p2, prod_mfrcode=@p3, prod_catcode=@p4, prod_hsncode=@p5, prod_drugid=@p6 where prod_code=@p0",
                        "insert into product_master (prod_code, prod_name, prod_pack, prod_mfrcode, prod_catcode, prod_hsncode, prod_drugid) values (@p0, @p1, @p2, @p3, @p4, @p5, @p6)",
                        p.vpm_code, p.vpm_name, p.vpm_pack ?? "", p.vpm_mfrcode, p.vpm_catcode, p.vpm_hsncode, p.vpm_drugid ?? "");
                }
                return "Products : " + products.Count + ", Drugs : " + drugs.Count + ", HSN : " + hsns.Count + " Saved SuccessFully..!";
            });
        }
    }
}
