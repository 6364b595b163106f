namespace pridaTia
{
    public partial class SupplierDetails
    {
        protected global::UserControl_RedirectToLogin ucId;
        protected global::System.Web.UI.WebControls.Label lblMode;
        protected global::System.Web.UI.WebControls.Label lblArea;
        protected global::System.Web.UI.WebControls.Label lblBranch;
        protected global::System.Web.UI.WebControls.Label lblSupplierGroup;
        protected global::System.Web.UI.WebControls.Label lblSupplierType;
        protected global::System.Web.UI.WebControls.Label lblSupplierClass;
        protected global::System.Web.UI.WebControls.Label lblErrorMsg;
        protected global::System.Web.UI.WebControls.TextBox txtName;
        protected global::System.Web.UI.WebControls.TextBox txtAddress;
        protected global::System.Web.UI.WebControls.TextBox txtPin;
        protected global::System.Web.UI.WebControls.TextBox txtPhone;
        protected global::System.Web.UI.WebControls.TextBox txtFax;
        protected global::System.Web.UI.WebControls.TextBox txtLogin;
        protected global::System.Web.UI.WebControls.TextBox txtPassword;
        protected global::System.Web.UI.WebControls.TextBox txtEmail;
        protected global::System.Web.UI.WebControls.TextBox txtContactPerson;
        protected global::System.Web.UI.WebControls.TextBox txtAlias;
        protected global::System.Web.UI.WebControls.TextBox txtERPCode;
        protected global::System.Web.UI.WebControls.TextBox txtGSTNumber;
        protected global::System.Web.UI.WebControls.TextBox txtAreaName;
        protected global::System.Web.UI.WebControls.TextBox txtAreaID;
        protected global::System.Web.UI.WebControls.CheckBox chkTransfer;
        protected global::System.Web.UI.WebControls.CheckBox chkActive;
        protected global::System.Web.UI.WebControls.DropDownList ddlBranch;
        protected global::System.Web.UI.WebControls.DropDownList ddlSupplierGroup;
        protected global::System.Web.UI.WebControls.DropDownList ddlSupplierType;
        protected global::System.Web.UI.WebControls.DropDownList ddlSupplierClass;
        protected global::System.Web.UI.WebControls.Button btnAddBranch;
        protected global::System.Web.UI.WebControls.Button btnAddSupplierGroup;
        protected global::System.Web.UI.WebControls.Button btnAddSupplierType;
        protected global::System.Web.UI.WebControls.Button btnAddSupplierClass;
        protected global::System.Web.UI.WebControls.Button btnAddArea;
        protected global::System.Web.UI.WebControls.Button btnUpdate;
        protected global::System.Web.UI.WebControls.Button btnDelete;
        protected global::System.Web.UI.WebControls.Button btnCancel;
        protected global::System.Web.UI.WebControls.ListBox lbNodes;
    }
}
