namespace pridaTia
{
    public partial class ShelfAllocationDetails
    {
        protected UserControl_RedirectToLogin ucId;
        protected global::System.Web.UI.WebControls.Label lblMode;
        protected global::System.Web.UI.WebControls.TextBox txtOutletName;
        protected global::System.Web.UI.WebControls.TextBox txtAddress;
        protected global::System.Web.UI.WebControls.TextBox txtSelsalixCode;
        protected global::System.Web.UI.WebControls.TextBox txtOwnerName;
        protected global::System.Web.UI.WebControls.TextBox txtSRName;
        protected global::System.Web.UI.WebControls.TextBox txtEmailOfOutlet;
        protected global::System.Web.UI.WebControls.TextBox txtLetterDt;
        protected global::System.Web.UI.WebControls.TextBox txtFromDt;
        protected global::System.Web.UI.WebControls.TextBox txtToDt;
        protected global::System.Web.UI.WebControls.TextBox txtAmount;
        protected global::System.Web.UI.WebControls.TextBox txtModeOfSet;
        protected global::System.Web.UI.WebControls.TextBox txtTimeForSet;
        protected global::System.Web.UI.WebControls.TextBox txtMailId;
        protected global::System.Web.UI.WebControls.TextBox txtMailToName;
        protected global::System.Web.UI.WebControls.TextBox txtCCMailId;
        protected global::System.Web.UI.WebControls.TextBox txtRemark;
        protected global::System.Web.UI.WebControls.Label lblErrorMsg;
        protected global::System.Web.UI.WebControls.Button btnUpdate;
        protected global::System.Web.UI.WebControls.Button btnDelete;
        protected global::System.Web.UI.WebControls.Button btnCancel;
        protected global::System.Web.UI.WebControls.ListBox lbNodes;
    }
}
