using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Calleria.Tests
{
    public class ProductDownloadTests
    {
        private const string Page = "/ObsaRen/ProductDownload/ProductDownload.aspx/";

        [Fact]
        public void JsonFileIsSavedFoundReadEmptiedAndDeleted()
        {
            string file = "[{\"type\":\"Test\",\"filename\":\"Products\"}]";
            Site.Call(Page + "DeleteJsonFile", new { headerdata = file });
            Assert.False((bool)Site.Call(Page + "CheckExisitingJsonFile", new { headerdata = file }));

            Assert.True((bool)Site.Call(Page + "SaveJsonFile", new { headerdata = "{\"vpm_code\":1}", type = file }));
            Assert.True((bool)Site.Call(Page + "SaveJsonFile", new { headerdata = "{\"vpm_code\":2}", type = file }));
            Assert.True((bool)Site.Call(Page + "CheckExisitingJsonFile", new { headerdata = file }));
            JArray saved = JArray.Parse((string)Site.Call(Page + "ReadJsonFile", new { headerdata = file }));
            Assert.Equal(new[] { 2, 1 }, saved.Select(t => (int)t["vpm_code"]));

            Assert.True((bool)Site.Call(Page + "EmptySaveJsonFile", new { headerdata = "", type = file }));
            Assert.Equal("", ((string)Site.Call(Page + "ReadJsonFile", new { headerdata = file })).Trim());

            Assert.True((bool)Site.Call(Page + "DeleteJsonFile", new { headerdata = file }));
            Assert.False((bool)Site.Call(Page + "CheckExisitingJsonFile", new { headerdata = file }));
        }
    }
}
