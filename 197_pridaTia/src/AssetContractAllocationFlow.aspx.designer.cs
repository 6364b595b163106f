namespace pridaTia
{

    public partial class AssetContractAllocationFlow
    {
        protected global::UserControl_RedirectToLogin ucId;
        protected global::System.Web.UI.WebControls.HiddenField hidtab;
        protected global::System.Web.UI.WebControls.Button btnContract;
        protected global::System.Web.UI.WebControls.Button btnAllocation;
        protected global::System.Web.UI.WebControls.Button btnInstallation;
        protected global::System.Web.UI.WebControls.Button btnDeAllocation;
        protected global::System.Web.UI.WebControls.Label lblTabName;
        protected global::System.Web.UI.WebControls.GridView grdApprovedContracts;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divNDF;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
