public partial class SchemeReportDistributorInvoiceWise
{
    protected System.Web.UI.WebControls.MultiView mvScheme;
    protected System.Web.UI.WebControls.DropDownList ddlYear;
    protected System.Web.UI.WebControls.DropDownList ddlScheme;
    protected System.Web.UI.WebControls.LinkButton areaLink;
    protected System.Web.UI.WebControls.TextBox txtAreaName;
    protected System.Web.UI.HtmlControls.HtmlInputHidden txtAreaID;
    protected System.Web.UI.WebControls.Label lblCustomerClassification;
    protected System.Web.UI.WebControls.DropDownList ddlCustClass;
    protected System.Web.UI.WebControls.CheckBox chkAllCustomerClass;
    protected System.Web.UI.WebControls.CheckBoxList chkCustomerClass;
    protected System.Web.UI.WebControls.ListBox lstCustomerClassification;
    protected System.Web.UI.WebControls.Label lblCustomer;
    protected System.Web.UI.WebControls.TextBox txtCustomerName;
    protected AjaxControlToolkit.TextBoxWatermarkExtender txtWaterExtdName;
    protected AjaxControlToolkit.AutoCompleteExtender aceCustomerName;
    protected System.Web.UI.WebControls.HiddenField hdfCustomerid;
    protected System.Web.UI.WebControls.Label lblDistributorClassification;
    protected System.Web.UI.WebControls.DropDownList ddlDistributorClassification;
    protected System.Web.UI.WebControls.CheckBox chkAllDistributorClass;
    protected System.Web.UI.WebControls.CheckBoxList chkDistributorClass;
    protected System.Web.UI.WebControls.ListBox lstdistributorClassification;
    protected System.Web.UI.WebControls.Label lblDistributor;
    protected System.Web.UI.WebControls.CheckBox chkAllDistributor;
    protected System.Web.UI.WebControls.CheckBoxList chkDistributor;
    protected System.Web.UI.WebControls.DropDownList ddlUOM;
    protected System.Web.UI.WebControls.Label lblErrorMsg;
    protected System.Web.UI.WebControls.Label lblView2Error;
    protected System.Web.UI.WebControls.Label Label2;
    protected System.Web.UI.WebControls.Label lblErrorMessage;
    protected System.Web.UI.WebControls.DataGrid dgSchemeData;
}
