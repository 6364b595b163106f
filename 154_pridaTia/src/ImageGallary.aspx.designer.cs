namespace pridaTia
{
    public partial class ImageGallary
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected UserControl_RedirectToLogin ucId;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl UlButtons;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divImage;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl ImageDetails;
        protected global::System.Web.UI.HtmlControls.HtmlInputButton SetImage;
    }
}
