/*
 * Drives the item-picking web service and the prescription report page through Site.Call, checking
 * bill search, prescription image upload, reload and replacement, the report of bills that have
 * images, customer lookup and bill-date formatting. BillValue and Upload are the shared helpers.
 * The value string that a bill search returns is reused as the folder name for every image call,
 * so the search has to run before any upload or load. Images stored by one call stay on the server
 * and are seen by later calls to the same folder.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Calleria.Tests
{
    public class PrescriptionTests
    {
        private const string Service = "/ObsaRen/ItemPicking/Itempicking.asmx/";
        private const string Report = "/ObsaRen/PrescriptionUpload/prescriptionreport.aspx/";

        /// <summary>
        /// Returns the value of the entry that contains φ, then the bill number, then '_1_'. For
        /// 1004 it looks for "φ1004_1_"; the φ prefix keeps a longer number such as 11004 from
        /// matching. First throws if no entry matches.
        /// </summary>
        private static string BillValue(string billno)
        {
            JArray bills = JArray.Parse((string)Site.Call(Service + "GetPrescriptionBillList", new { searchterm = billno }));
            return (string)bills.First(b => ((string)b["value"]).Contains("φ" + billno + "_1_"))["value"];
        }

        /// <summary>
        /// Serialises one object per data URL, each tagged with the same folder, into a JSON array
        /// string sent as headerdata. It returns the first element of the reply, which carries
        /// errormessage.
        /// </summary>
        private static JObject Upload(string billValue, params string[] dataUrls)
        {
            string images = JsonConvert.SerializeObject(dataUrls.Select(d => new { Base64String = d, Foldername = billValue }));
            return (JObject)((JArray)Site.Call(Service + "SavePrescriptionImage", new { headerdata = images }))[0];
        }

        [Fact]
        public void BillSearchByPartOfTheNumber()
        {
            JArray bills = JArray.Parse((string)Site.Call(Service + "GetPrescriptionBillList", new { searchterm = "100" }));
            // A partial search on "100" must return every bill whose label contains it, including
            // two entries labelled 1001. The labels are sorted first because the service's order
            // is not asserted.
            Assert.Equal(new[] { "1001", "1001", "1002", "1003", "1004" }, bills.Select(b => (string)b["label"]).OrderBy(l => l));
            // The value packs the bill's fields, separated by φ. The third field, for example
            // 1004_1_2024_2025, is the folder name used for images.
            string[] value = ((string)bills.First(b => ((string)b["value"]).Contains("1004_1_"))["value"]).Split('φ');
            Assert.Equal(new[] { "Calleria Pharmacy", "2024_2025", "1004_1_2024_2025", "Chitra M", "9840000003", "75.25" }, value);
            // No match yields an empty string rather than an empty JSON array, so it is compared
            // without parsing.
            Assert.Equal("", (string)Site.Call(Service + "GetPrescriptionBillList", new { searchterm = "999" }));
        }

        [Fact]
        public void ImagesAreUploadedLoadedAndReplaced()
        {
            string bill = BillValue("1004");
            // Short byte arrays are enough here, because the assertions check only that the bytes
            // round-trip and that each file's extension follows its data URL's MIME type.
            byte[] png = { 137, 80, 78, 71, 1, 2, 3 }, jpeg = { 255, 216, 255, 4, 5 };
            JObject saved = Upload(bill, "data:image/png;base64," + Convert.ToBase64String(png), "data:image/jpeg;base64," + Convert.ToBase64String(jpeg));
            Assert.Equal("", (string)saved["errormessage"]);

            JArray images = (JArray)Site.Call(Service + "LoadImage", new { headerdata = Site.Header(new { Foldername = bill }) });
            // Files are named folder_position.extension and numbered from 1 in upload order, so
            // the two uploads become _1.png and _2.jpeg.
            Assert.Equal(new[] { "1004_1_2024_2025_1.png", "1004_1_2024_2025_2.jpeg" }, images.Select(i => (string)i["filename"]).OrderBy(n => n));
            Assert.Contains(images, i => (string)i["Base64String"] == "data:image/jpeg;base64," + Convert.ToBase64String(jpeg));

            // A second upload to the same folder replaces the earlier files. Afterwards only one
            // image remains, numbered _1 and given the jpeg extension of its data URL.
            Upload(bill, "data:image/jpeg;base64," + Convert.ToBase64String(png));
            images = (JArray)Site.Call(Service + "LoadImage", new { headerdata = Site.Header(new { Foldername = bill }) });
            Assert.Equal("1004_1_2024_2025_1.jpeg", (string)images.Single()["filename"]);

            // A data URL whose payload is not valid base64 must come back with a non-empty
            // errormessage instead of a thrown fault.
            Assert.NotEqual("", (string)Upload(bill, "data:image/png;base64,not an image")["errormessage"]);
        }

        [Fact]
        public void ReportListsOnlyBillsWithImages()
        {
            byte[] image = { 1, 2, 3, 4 };
            Upload(BillValue("1002"), "data:image/jpg;base64," + Convert.ToBase64String(image));

            // The report lists only bills with uploaded images in the date range. Each entry's
            // imagestring is itself JSON text and needs a second parse.
            JArray bills = JArray.Parse((string)Site.Call(Report + "Get_ReportPrescriptionBillList", new { headerdata = Site.Header(new { fromdate = "2024-06-01", todate = "2024-06-03" }) }));
            Assert.Equal("1002_1_2024_2025", (string)bills.Single()["foldername"]);
            JArray files = JArray.Parse((string)bills[0]["imagestring"]);
            Assert.Equal("data:image/jpg;base64," + Convert.ToBase64String(image), (string)files.Single()["Base64String"]);

            // A range covering only the last day yields an empty string, not an empty array.
            Assert.Equal("", (string)Site.Call(Report + "Get_ReportPrescriptionBillList", new { headerdata = Site.Header(new { fromdate = "2024-06-03", todate = "2024-06-03" }) }));
        }

        [Fact]
        public void CustomerOfAPrescriptionFolder()
        {
            // The middle number of the folder selects between entries that share bill number 1001,
            // and the reply joins the bill number and the customer with ' ~ '.
            Assert.Equal("1001 ~ Anand Kumar", (string)Site.Call(Report + "GetCustomerDetails", new { headerdata = Site.Header(new { f = "1001_1_2024_2025" }) }));
            Assert.Equal("1001 ~ Devi Pharma", (string)Site.Call(Report + "GetCustomerDetails", new { headerdata = Site.Header(new { f = "1001_2_2024_2025" }) }));
        }

        [Fact]
        public void BillDateIsShownDayMonthYear()
        {
            // The input is an ISO date-time and the output is day-month-year with dashes and no
            // time; text that does not parse yields an empty string.
            Assert.Equal("05-03-2024", (string)Site.Call(Report + "BillDateConversion", new { headerdata = "2024-03-05T10:30:00" }));
            Assert.Equal("", (string)Site.Call(Report + "BillDateConversion", new { headerdata = "no date" }));
        }
    }
}
