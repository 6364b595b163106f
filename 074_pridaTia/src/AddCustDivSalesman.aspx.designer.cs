namespace pridaTia
{
    public partial class AddCustDivSalesman
    {
        protected UserControl_RedirectToLogin ucId;
        protected global::System.Web.UI.WebControls.Label lblDisplay;
        protected global::System.Web.UI.WebControls.Label lblCustomer;
        protected global::System.Web.UI.WebControls.TextBox txt_customer;
        protected global::AjaxControlToolkit.AutoCompleteExtender CustAutoCompleteExtender1;
        protected global::System.Web.UI.WebControls.HiddenField hdfCustomerid;
        protected global::System.Web.UI.WebControls.Label lblDivision;
        protected global::System.Web.UI.WebControls.CheckBox chkAll;
        protected global::System.Web.UI.WebControls.ListBox lbDivision;
        protected global::System.Web.UI.WebControls.Label lblSalesman;
        protected global::System.Web.UI.WebControls.DropDownList cmbSalesman;
        protected global::System.Web.UI.WebControls.Button btAdd;
        protected global::System.Web.UI.WebControls.Button btDelete;
        protected global::System.Web.UI.WebControls.Button btCancel;
        protected global::System.Web.UI.WebControls.Label lblErrorMsg;
        protected global::System.Web.UI.WebControls.Label lblInsertMessage;
    }
}
