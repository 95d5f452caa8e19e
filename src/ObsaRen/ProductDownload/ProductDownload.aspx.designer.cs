namespace ObsaRen.ProductDownload
{
    public partial class ProductDownload
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
