namespace ObsaRen.PrescriptionUpload
{
    public partial class Imageupload
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
