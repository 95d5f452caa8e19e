/*
 * Fetches each listed page from the running site and checks that its markup contains form1; an
 * error status makes DownloadString throw, so that case fails before the assertion.
 */
using System.Net;
using Xunit;

namespace Calleria.Tests
{
    public class PageTests
    {
        [Theory]
        [InlineData("/ObsaRen/ItemPicking/ItemPicking.aspx")]
        [InlineData("/ObsaRen/PrescriptionUpload/Imageupload.aspx")]
        [InlineData("/ObsaRen/PrescriptionUpload/prescriptionreport.aspx")]
        [InlineData("/ObsaRen/ProductDownload/ProductDownload.aspx")]
        public void PageOpensWithItsForm(string page)
        {
            string html = new WebClient().DownloadString(Site.Url + page);
            Assert.Contains("id=\"form1\"", html);
        }
    }
}
