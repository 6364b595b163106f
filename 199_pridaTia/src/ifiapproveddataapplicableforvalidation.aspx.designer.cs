namespace pridaTia
{

    public partial class IFIApprovedDataApplicableForValidation
    {
        protected global::UserControl_RedirectToLogin ucId;
        protected global::System.Web.UI.WebControls.Button btnGetDistributors;
        protected global::System.Web.UI.WebControls.GridView GridView1;
        protected global::System.Web.UI.WebControls.HiddenField hfDataSaved;
        protected global::System.Web.UI.WebControls.Button btnSave;
        protected global::System.Web.UI.WebControls.Label lblMessage;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
