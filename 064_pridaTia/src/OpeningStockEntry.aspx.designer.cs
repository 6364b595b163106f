namespace pridaTia
{
    public partial class OpeningStockEntry
    {
        protected global::UserControl_RedirectToLogin ucId;
        protected global::System.Web.UI.WebControls.DropDownList ddlDistributor;
        protected global::System.Web.UI.WebControls.Label lblDivision;
        protected global::System.Web.UI.WebControls.DropDownList ddlDivision;
        protected global::System.Web.UI.WebControls.DropDownList ddlUOM;
        protected global::System.Web.UI.WebControls.DropDownList ddlInvTP;
        protected global::System.Web.UI.WebControls.TextBox txtOpeningDate;
        protected global::System.Web.UI.WebControls.Button btnOk;
        protected global::System.Web.UI.WebControls.Button btnUpdate;
        protected global::System.Web.UI.WebControls.Label lblMessage;
        protected global::System.Web.UI.WebControls.Label lblSaveMessage;
        protected global::System.Web.UI.WebControls.DataGrid dgDistItemOpeningStock;
    }
}
