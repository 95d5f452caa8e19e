namespace ObsaRen.PrescriptionUpload
{
    public partial class prescriptionreport
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
