/*
 * Exercises the product download page's methods: product types, manufacturers, and the combined
 * product, category, HSN and drug lists narrowed by a name fragment. It also covers list-of-values
 * lookups and a server-side JSON file that is appended, read, emptied and deleted. Further tests
 * turn that file into a table and save downloaded products into the local tables. AllInfo builds
 * its request JSON by hand, and Scalar reads one database value so that saves can be checked
 * directly. The file tests name the file with a JSON array of type and filename, and each test
 * deletes it first so that earlier runs leave nothing behind.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Calleria.Tests
{
    public class ProductDownloadTests
    {
        private const string Page = "/ObsaRen/ProductDownload/ProductDownload.aspx/";

        /// <summary>
        /// The type is fixed at 1 and the manufacturer at 10. productLike is spliced into the JSON
        /// text without escaping, so it must contain no quote or backslash. An empty string applies
        /// no name filter.
        /// </summary>
        private static JObject AllInfo(string productLike)
        {
            return JObject.Parse((string)Site.Call(Page + "VProductAndCategoryMasterList", new { objdata = "{\"vpt_id\":1,\"vpmm_code\":10,\"ProductLikeString\":\"" + productLike + "\"}" }));
        }

        /// <summary>
        /// Returns the first column of the first row as text; a query that returns no rows throws
        /// at Rows[0].
        /// </summary>
        private static string Scalar(string query)
        {
            return QueryExecuteObject.dataTable(query).Rows[0][0].ToString();
        }

        [Fact]
        public void ProductTypesOfThisInstallationsVertical()
        {
            JArray types = JArray.Parse((string)Site.Call(Page + "VProductType"));
            // The assertion depends on the service's own order of types.
            Assert.Equal(new[] { "Allopathy", "Ayurveda" }, types.Select(t => (string)t["vpt_name"]));
        }

        [Fact]
        public void ManufacturersOfAProductType()
        {
            JObject data = JObject.Parse((string)Site.Call(Page + "VProductMFRMaster", new { objdata = "{\"vpt_id\":2}" }));
            // Manufacturers come wrapped in an object under VerticalProductMFRList, not as a bare
            // array.
            Assert.Equal(new[] { "Cipla", "Dabur" }, data["VerticalProductMFRList"].Select(m => (string)m["vpmm_name"]));
        }

        [Fact]
        public void ProductsWithCategoriesHsnAndDrugsNarrowedByName()
        {
            JObject all = AllInfo("");
            // With no filter, all three products and both drugs come back, in this order.
            Assert.Equal(new[] { 5001, 5002, 5003 }, all["VerticalProductMasterList"].Select(p => (int)p["vpm_code"]));
            Assert.Equal(new[] { "Paracetamol", "Amoxicillin" }, all["VerticalProductDrugList"].Select(d => (string)d["vpdm_name"]));

            // The fragment matches regardless of case, so 'syrup' finds product 5002, whose name
            // contains 'Syrup'. The category and HSN lists shrink to those of the matching
            // product.
            JObject syrup = AllInfo("syrup");
            Assert.Equal(5002, (int)syrup["VerticalProductMasterList"].Single()["vpm_code"]);
            Assert.Equal("Syrups", (string)syrup["VerticalProductCategoryList"].Single()["vpcm_name"]);
            Assert.Equal("3004", (string)syrup["VerticalProductHSNList"].Single()["vphm_code"]);
        }

        [Fact]
        public void MasterTableListOfValues()
        {
            JArray manufacturers = JArray.Parse((string)Site.Call(Page + "Get_MasterTable_LovDetails", new { headerdata = Site.Header(new { lovid = "MFR", cmpid = "2" }) }));
            // Names containing a backslash or a quote must come back intact, so the reply has to
            // escape them as JSON. cmpid picks the company.
            Assert.Equal("Dabur\\India", (string)manufacturers.Single()["name"]);
            JArray company1 = JArray.Parse((string)Site.Call(Page + "Get_MasterTable_LovDetails", new { headerdata = Site.Header(new { lovid = "MFR", cmpid = "1" }) }));
            Assert.Equal("Cipla \"Ltd\"", (string)company1[1]["name"]);
            JArray categories = JArray.Parse((string)Site.Call(Page + "Get_MasterTable_LovDetails", new { headerdata = Site.Header(new { lovid = "CAT", cmpid = "1" }) }));
            // Codes come back as JSON numbers.
            Assert.Equal(new[] { 1, 2 }, categories.Select(c => (int)c["code"]));
            JArray uncoded = JArray.Parse((string)Site.Call(Page + "Get_MasterTable_LovDetails", new { headerdata = Site.Header(new { lovid = "MFR", cmpid = "3" }) }));
            // A row without a code gives JSON null rather than zero or an empty string.
            Assert.Equal(13, (int)uncoded[0]["code"]);
            Assert.Equal(JTokenType.Null, uncoded[1]["code"].Type);
        }

        [Fact]
        public void JsonFileIsSavedFoundReadEmptiedAndDeleted()
        {
            string file = "[{\"type\":\"Test\",\"filename\":\"Products\"}]";
            // Its result is ignored because the file may not exist yet.
            Site.Call(Page + "DeleteJsonFile", new { headerdata = file });
            Assert.False((bool)Site.Call(Page + "CheckExisitingJsonFile", new { headerdata = file }));

            Assert.True((bool)Site.Call(Page + "SaveJsonFile", new { headerdata = "{\"vpm_code\":1}", type = file }));
            // The saved text is a run of comma-separated objects, and a trailing comma is
            // accepted. Each save goes before the existing content, so saving 1 and then 2,3 reads
            // back as 2, 3, 1.
            Assert.True((bool)Site.Call(Page + "SaveJsonFile", new { headerdata = "{\"vpm_code\":2},{\"vpm_code\":3},", type = file }));
            Assert.True((bool)Site.Call(Page + "CheckExisitingJsonFile", new { headerdata = file }));
            JArray saved = JArray.Parse((string)Site.Call(Page + "ReadJsonFile", new { headerdata = file }));
            Assert.Equal(new[] { 2, 3, 1 }, saved.Select(t => (int)t["vpm_code"]));

            // Emptying keeps the file but clears its content, so it reads back as whitespace only,
            // and the delete below still reports true.
            Assert.True((bool)Site.Call(Page + "EmptySaveJsonFile", new { headerdata = "", type = file }));
            Assert.Equal("", ((string)Site.Call(Page + "ReadJsonFile", new { headerdata = file })).Trim());

            // Delete returns true after removing the file, and the existence check then turns
            // false.
            Assert.True((bool)Site.Call(Page + "DeleteJsonFile", new { headerdata = file }));
            Assert.False((bool)Site.Call(Page + "CheckExisitingJsonFile", new { headerdata = file }));
        }

        [Fact]
        public void DownloadedProductFileAsATable()
        {
            // headerdata is empty below, so the table must come from this Pharmacy/ProductDownload
            // file, which is written first.
            string file = "[{\"type\":\"Pharmacy\",\"filename\":\"ProductDownload\"}]";
            Site.Call(Page + "DeleteJsonFile", new { headerdata = file });
            Site.Call(Page + "SaveJsonFile", new { headerdata = "{\"vpm_code\":5001,\"vpm_name\":\"Paracetamol 650mg\"},{\"vpm_code\":5003,\"vpm_name\":\"Amoxicillin 500mg\"}", type = file });

            JToken table = Site.Call(Page + "JSONToDataTable", new { headerdata = "" });
            // Rows keep the saved order, and each column is named after a JSON property.
            Assert.Equal(new[] { "5001:Paracetamol 650mg", "5003:Amoxicillin 500mg" }, table["Rows"].Select(r => (string)r["vpm_code"] + ":" + (string)r["vpm_name"]));
            // Deleted again so that the file is not left for other tests.
            Site.Call(Page + "DeleteJsonFile", new { headerdata = file });
        }

        [Fact]
        public void DownloadedProductsDrugsAndHsnAreSavedOnce()
        {
            JObject all = AllInfo("");
            // Each list is sent back as its JSON text, in the same shape the download call
            // returned.
            var data = new { productjsondata = all["VerticalProductMasterList"].ToString(), drugjsondata = all["VerticalProductDrugList"].ToString(), hsnjsondata = all["VerticalProductHSNList"].ToString() };
            Assert.Equal("Products : 3, Drugs : 2, HSN : 1 Saved SuccessFully..!", (string)Site.Call(Page + "ProductSave", data));
            // Saving the same data twice must give the same message, and the counts below show
            // that no duplicate rows were added.
            Assert.Equal("Products : 3, Drugs : 2, HSN : 1 Saved SuccessFully..!", (string)Site.Call(Page + "ProductSave", data));

            Assert.Equal("3", Scalar("select count(*) from product_master where prod_code in (5001, 5002, 5003)"));
            Assert.Equal("Paracetamol Syrup 60ml", Scalar("select prod_name from product_master where prod_code = 5002"));
            Assert.Equal("1", Scalar("select count(*) from drug_master where drug_id = 1"));
            Assert.Equal("Amoxicillin", Scalar("select drug_name from drug_master where drug_id = 2"));
            // The rate is read back as text and parsed, so a stored value with trailing zeros
            // still equals 12.
            Assert.Equal(12m, decimal.Parse(Scalar("select hsn_taxrate from hsn_master where hsn_id = 1 and hsn_code = '3004'")));

            // Malformed product JSON returns the parser's error message as the reply instead of
            // throwing.
            Assert.StartsWith("Unexpected end while parsing", (string)Site.Call(Page + "ProductSave", new { productjsondata = "[{oops", drugjsondata = "[]", hsnjsondata = "[]" }));
        }
    }
}
