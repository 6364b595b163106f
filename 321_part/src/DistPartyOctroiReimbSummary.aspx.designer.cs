public partial class DistPartyOctroiReimbSummary
{
    protected global::System.Web.UI.ScriptManager ScriptManager1;
    protected global::System.Web.UI.WebControls.Label lblDistributor;
    protected global::System.Web.UI.WebControls.DropDownList cmbDistributor;
    protected global::System.Web.UI.WebControls.Label lblBrand;
    protected global::System.Web.UI.WebControls.DropDownList cmbBrand;
    protected global::System.Web.UI.WebControls.Label lblOZ;
    protected global::System.Web.UI.WebControls.DropDownList cmbOZ;
    protected global::System.Web.UI.WebControls.Label lblCustomer;
    protected global::System.Web.UI.WebControls.TextBox txtCustomerName;
    protected global::System.Web.UI.WebControls.HiddenField hdfCustomerid;
    protected global::AjaxControlToolkit.TextBoxWatermarkExtender twmName;
    protected global::System.Web.UI.WebControls.TextBox txtAreaName;
    protected global::System.Web.UI.WebControls.TextBox txtAreaID;
    protected global::System.Web.UI.WebControls.LinkButton MyLnkButton;
    protected global::System.Web.UI.WebControls.TextBox txtFromDate;
    protected global::System.Web.UI.WebControls.TextBox txtToDate;
    protected global::System.Web.UI.WebControls.Button btnGenerate;
    protected global::System.Web.UI.WebControls.Button btnExcel;
    protected global::System.Web.UI.WebControls.Label Label1;
}
