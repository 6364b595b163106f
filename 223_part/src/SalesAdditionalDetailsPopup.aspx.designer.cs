public partial class SalesAdditionalDetailsPopup
{
    protected global::System.Web.UI.ScriptManager ScriptManager1;
    protected global::System.Web.UI.WebControls.Label lblMode;
    protected global::System.Web.UI.WebControls.Label lblVoucherNumber;
    protected global::System.Web.UI.WebControls.Label lblVoucherName;
    protected global::System.Web.UI.WebControls.Label Label1;
    protected global::System.Web.UI.WebControls.Label lblCustomerCode;
    protected global::System.Web.UI.WebControls.Label Label2;
    protected global::System.Web.UI.WebControls.Label lblCustomerName;
    protected global::System.Web.UI.WebControls.Label lblHospitalName;
    protected global::System.Web.UI.WebControls.TextBox txtCustomerCode;
    protected global::AjaxControlToolkit.AutoCompleteExtender aceCname;
    protected global::AjaxControlToolkit.TextBoxWatermarkExtender TextBoxWatermarkExtender2;
    protected global::System.Web.UI.WebControls.HiddenField hdfCustomerid;
    protected global::System.Web.UI.WebControls.Label lblSurgeonName;
    protected global::System.Web.UI.WebControls.TextBox txtSurgeoun;
    protected global::AjaxControlToolkit.AutoCompleteExtender AutoCompleteExtender1;
    protected global::AjaxControlToolkit.TextBoxWatermarkExtender TextBoxWatermarkExtender1;
    protected global::System.Web.UI.WebControls.HiddenField hdfSurgeonId;
    protected global::System.Web.UI.WebControls.Label lblSalesRepName;
    protected global::System.Web.UI.WebControls.DropDownList ddlSalesRepName;
    protected global::System.Web.UI.WebControls.Label Label3;
    protected global::System.Web.UI.WebControls.TextBox txtRemark;
    protected global::System.Web.UI.WebControls.RegularExpressionValidator RegularExpressionValidator1;
    protected global::System.Web.UI.WebControls.Label errLabel;
    protected global::System.Web.UI.WebControls.Button btnUpdate;
    protected global::System.Web.UI.WebControls.Button btnCancel;
    protected global::System.Web.UI.WebControls.GridView gvItemDetails;
    protected global::System.Web.UI.WebControls.ValidationSummary ValidationSummary1;
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
}
