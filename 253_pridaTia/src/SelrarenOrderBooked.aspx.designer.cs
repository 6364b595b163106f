namespace pridaTia
{
    public partial class SelrarenOrderBooked
    {
        protected global::UserControl_RedirectToLogin ucId;
        protected global::System.Web.UI.WebControls.Label lblExecutive;
        protected global::System.Web.UI.WebControls.DropDownList ddlExecutive;
        protected global::System.Web.UI.WebControls.Label lblRoute;
        protected global::System.Web.UI.WebControls.DropDownList ddlRoute;
        protected global::System.Web.UI.WebControls.Label lblDistributor;
        protected global::System.Web.UI.WebControls.DropDownList ddlDistributor;
        protected global::System.Web.UI.WebControls.DropDownList ddlCollectionType;
        protected global::System.Web.UI.WebControls.DropDownList cmbOption;
        protected global::System.Web.UI.WebControls.Label lblNDays;
        protected global::System.Web.UI.WebControls.TextBox txtNDays;
        protected global::System.Web.UI.WebControls.Label lblDateMessage;
        protected global::System.Web.UI.WebControls.Label lblFromDate;
        protected global::System.Web.UI.WebControls.TextBox txtFrmDate;
        protected global::System.Web.UI.WebControls.TextBox txtToDate;
        protected global::System.Web.UI.WebControls.DropDownList ddlCity;
        protected global::System.Web.UI.WebControls.CheckBox chkIsCSV;
        protected global::System.Web.UI.WebControls.CheckBox chkIsParentIndividual;
        protected global::System.Web.UI.WebControls.Label lblCustomer;
        protected global::System.Web.UI.WebControls.TextBox txtCustomerCode;
        protected global::AjaxControlToolkit.AutoCompleteExtender aceCname;
        protected global::System.Web.UI.WebControls.HiddenField hdfCustomerid;
        protected global::System.Web.UI.WebControls.Button Export;
        protected global::System.Web.UI.WebControls.LinkButton lnkBtnFavoutrite;
        protected global::System.Web.UI.WebControls.Label lblErrorMsg;
        protected global::System.Web.UI.WebControls.DataGrid dgOrderBooked;
    }
}
