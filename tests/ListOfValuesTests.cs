/*
 * Tests the list-of-values lookups and the dynamic form builder. BindLov is called through its web
 * service and the mobile lookup through MobileLOVCommon directly. The HTML from BindASPControls is
 * checked for field and tab rows built in memory.
 */
using System;
using System.Data;
using System.Linq;
using Calleria.Sales;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Calleria.Tests
{
    public class ListOfValuesTests
    {
        /// <summary>
        /// Always filters on Cus_Name, shows the header and asks for the code and name columns.
        /// SingleOrDefault turns an empty reply array into null.
        /// </summary>
        private static JObject BindLov(string lhid, string searchparam, string cmpid)
        {
            string header = Site.Header(new { lhid, searchparam, paramfiltercolumn = "Cus_Name", multicheckbox = "false", headervisible = "true", filtervalue = "code,name", queryreplace = "", cmpid });
            return (JObject)((JArray)Site.Call("/Calleria/LOVCommonService.asmx/BindLov", new { headerdata = header })).SingleOrDefault();
        }

        /// <summary>
        /// Passes top and filtertext with a fixed Cus_Name search clause and returns the JSON text
        /// of the lookup.
        /// </summary>
        private static string Mobile(string lovid, string top, string filtertext, string columns = "name", string qparams = "")
        {
            return MobileLOVCommon.ExecuteLovQuery(Site.Header(new { lovid, defaultcondition = "", columns, top, filtertext, searchbycolumns = " and Cus_Name like filter@", @params = qparams }));
        }

        /// <summary>
        /// Only the requested columns come back, so mobile is absent. A typed prefix narrows the
        /// list to one row, company 2 sees its own rows, and an unknown list gives null.
        /// </summary>
        [Fact]
        public void FormFieldListNarrowedByWhatTheUserTypedInItsCompany()
        {
            JObject all = BindLov("CUSTOMER", "", "1");
            Assert.Equal("code,name", (string)all["lovheader"]);
            Assert.Equal(new[] { "Anand Kumar", "Bala Stores", "Chitra M" }, JArray.Parse((string)all["lovdata"]).Select(r => (string)r["name"]));
            Assert.Null(JArray.Parse((string)all["lovdata"])[0]["mobile"]);

            Assert.Equal("Bala Stores", (string)JArray.Parse((string)BindLov("CUSTOMER", "Ba", "1")["lovdata"]).Single()["name"]);
            Assert.Equal(new[] { "Arun Traders", "Devi Pharma" }, JArray.Parse((string)BindLov("CUSTOMER", "", "2")["lovdata"]).Select(r => (string)r["name"]));
            Assert.Null(BindLov("NOSUCHLIST", "", "1"));
        }

        /// <summary>
        /// In these tests, top 2 limits the rows and top 0 limits nothing, while filter text
        /// narrows by prefix. With empty columns, the query's own columns come back, and numbers
        /// come back as JSON numbers.
        /// </summary>
        [Fact]
        public void MobileListWithTopAndFilterText()
        {
            Assert.Equal("[{\"name\":\"Anand Kumar\"},{\"name\":\"Bala Stores\"}]", Mobile("CUSTOMER", "2", ""));
            Assert.Equal("[{\"name\":\"Chitra M\"}]", Mobile("CUSTOMER", "0", "Ch"));
            Assert.Equal("[{\"company\":1,\"customers\":3}]", Mobile("CUSTOMERCOUNT", "0", "", ""));
            Assert.Equal("[{\"batchno\":\"PCM24A\"},{\"batchno\":\"PCM24B\"}]", Mobile("BATCH", "0", "", "batchno", "101"));
        }

        /// <summary>
        /// Builds one mandatory form-field row with a 0.00 format, a code,name display member and
        /// the given type, script, list and caption.
        /// </summary>
        private static DataRow Field(string type, string script, string lov = "", string caption = "Field")
        {
            DataTable dt = new DataTable();
            foreach (string c in "wmfd_readonly,wmfd_type,wmfd_lov_name,wmfd_script,wmfd_format,wmfd_mandatory,wmfd_utytable_column_name,wmfd_lov_checkbox,wmfd_get_value_wmfd_id,wmfd_caption,wmfd_id,wmfd_length,wmfd_lov_display_value_member,wmfd_lov_filter".Split(','))
            {
                dt.Columns.Add(c);
            }
            return dt.Rows.Add("false", type, lov, script, "0.00", "true", "col", "false", "0", caption, "f1", "20", "code,name", "");
        }

        /// <summary>
        /// txt with a list name renders a lookup, and txt with a script gets the script's value.
        /// ddl lists its options, and chk is checked only when the value is 1.
        /// </summary>
        [Fact]
        public void DynamicFormFieldsAndTab()
        {
            Assert.Contains("data-lov='CUSTOMER'", BindASPControls.ADDControls(Field("txt", "", "CUSTOMER")));
            Assert.Contains("value='Anand Kumar'", BindASPControls.ADDControls(Field("txt", "select Cus_Name from Customer_Master where Cus_Code = 1")));
            Assert.Contains("value='450.5'", BindASPControls.ADDControls(Field("num", "select sh_billamount from sales_header where sh_seqno = 1")));
            Assert.Contains("<option value='1'>Delivery</option><option value='2'>Counter</option></select>", BindASPControls.ADDControls(Field("ddl", "select dm_id, dm_name from delivery_mode order by dm_id")));
            Assert.Contains("value='2024-06-01'", BindASPControls.ADDControls(Field("dtp", "select sh_billdate from sales_header where sh_seqno = 1")));
            Assert.Contains(" checked ", BindASPControls.ADDControls(Field("chk", "select 1")));
            Assert.DoesNotContain(" checked ", BindASPControls.ADDControls(Field("chk", "select 0")));

            // A ddl with no script throws, naming the caption in the message.
            Exception empty = Assert.Throws<Exception>(() => BindASPControls.ADDControls(Field("ddl", "", caption: "Delivery Mode")));
            Assert.Equal("Delivery Mode - Datasource Is Empty....!", empty.Message);

            DataTable tabs = new DataTable();
            foreach (string c in new[] { "wmft_isdefault", "wmft_class_name", "wmft_controlid", "wmft_caption" })
            {
                tabs.Columns.Add(c);
            }
            // The default tab gets the active class. With a second argument of 1, the markup
            // carries display:none.
            string tab = BindASPControls.ADDTABControl(tabs.Rows.Add("true", "tabmain", "tab1", "Details"), 2);
            Assert.Contains("<a class='nav-link active tabmain' id='tab1'", tab);
            Assert.Contains("Details", tab);
            Assert.Contains("style='display:none;'", BindASPControls.ADDTABControl(tabs.Rows[0], 1));
        }
    }
}
