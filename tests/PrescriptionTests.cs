using Xunit;

namespace Calleria.Tests
{
    public class PrescriptionTests
    {
        private const string Report = "/ObsaRen/PrescriptionUpload/prescriptionreport.aspx/";

        [Fact]
        public void BillDateIsShownDayMonthYear()
        {
            Assert.Equal("05-03-2024", (string)Site.Call(Report + "BillDateConversion", new { headerdata = "2024-03-05T10:30:00" }));
            Assert.Equal("", (string)Site.Call(Report + "BillDateConversion", new { headerdata = "no date" }));
        }
    }
}
