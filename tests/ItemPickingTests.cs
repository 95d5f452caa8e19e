using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Calleria.Tests
{
    public class ItemPickingTests
    {
        private const string Service = "/ObsaRen/ItemPicking/Itempicking.asmx/";

        [Fact]
        public void OnlyActiveDiscrepancyStatusesComeBack()
        {
            JArray statuses = (JArray)Site.Call(Service + "GetDiscrepancyStatus");
            Assert.Equal(new[] { "Picked", "Short Supply", "Batch Changed" }, statuses.Select(s => (string)s["sids_name"]));
            Assert.Equal("True", (string)statuses[1]["sids_allow_batch_qty"]);
        }

        [Fact]
        public void ConfigurationOfCompanyZeroRoleOne()
        {
            JArray list = (JArray)Site.Call(Service + "GetConfiguartionList");
            Assert.Equal(new[] { "TrayAssInputNumOnly=1", "BillDistributionStartFrm=0", "CheckerDisableQty=1" },
                list.Select(c => (string)c["conf_name"] + "=" + (string)c["conf_value"]));
        }
    }
}
