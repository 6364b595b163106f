namespace pridaTia
{
    public partial class Comments
    {
        protected UserControl_RedirectToLogin ucId;
        protected global::System.Web.UI.WebControls.GridView grdComments;
        protected global::System.Web.UI.WebControls.Label lblMsg;
        protected global::System.Web.UI.WebControls.Button btnCancel;
    }
}
