/*
 * Code-behind for the image upload page. Its load handler is empty, so requests only render the
 * form declared in the page.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using System.Data.SqlClient;
using Calleria.Tools.Common;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Web.Services;
using Calleria;
using Calleria.Sales;
using ObsaRen.ItemPicking;

namespace ObsaRen.PrescriptionUpload
{
    public partial class Imageupload : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
