/*
 * Exposes a script-callable web method that turns a JSON request from the browser into
 * LovParameters and returns the list that clsLOVCommon.GetLov builds from them. The request may
 * arrive wrapped in square brackets, which are stripped before each field is read from the parsed
 * object. Any failure is logged and the caller gets an empty list rather than an error response.
 */
using Calleria.Sales;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.Script.Services;
using System.Web.Services;


namespace Calleria
{
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    [System.Web.Script.Services.ScriptService]
    public class LOVCommonService : System.Web.Services.WebService
    {

        [WebMethod]
        public List<LovReturnValues> BindLov(string headerdata)
        {

            List<LovReturnValues> lstreturn = new List<LovReturnValues>();
            try
            {
                // Removes every square bracket, not just the outer pair, so a one-element array
                // such as [{...}] becomes a plain object; a bracket inside a field value is lost
                // as well.
                string data = headerdata.Replace("[", "").Replace("]", "");
                string lvhid = JObject.Parse(data)["lhid"].ToString();
                string filtertext = JObject.Parse(data)["searchparam"].ToString();
                string paramfiltercolumn = JObject.Parse(data)["paramfiltercolumn"].ToString();
                // multicheckbox must read as a boolean string such as true or false. Any other
                // value, or a missing key, throws and leaves the empty list as the result.
                bool multicheckbox = Convert.ToBoolean(JObject.Parse(data)["multicheckbox"].ToString());
                string headervisible = JObject.Parse(data)["headervisible"].ToString();
                string filtervalue = JObject.Parse(data)["filtervalue"].ToString();
                string queryreplace = JObject.Parse(data)["queryreplace"].ToString();
                string cmpid = JObject.Parse(data)["cmpid"].ToString();

                lstreturn = clsLOVCommon.GetLov(new LovParameters
                {
                    filtertext = filtertext,
                    lhid = lvhid,
                    lovfilter = filtervalue,
                    lovqueryreplace = queryreplace,
                    multicheckbox = multicheckbox,
                    paramfiltercolumn = paramfiltercolumn,
                    headervisible = headervisible,
                    cmpid = cmpid
                });
            }
            catch (Exception ex)
            {
                WebLog.writeLog(ex);
            }
            return lstreturn;
        }
    }
}
