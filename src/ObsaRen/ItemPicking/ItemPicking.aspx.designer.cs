namespace ObsaRen.ItemPicking
{
    public partial class ItemPicking
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
