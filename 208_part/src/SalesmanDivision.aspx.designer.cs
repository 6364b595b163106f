public partial class SalesmanDivision
{
    protected global::System.Web.UI.WebControls.Label lblCustomer;
    protected global::System.Web.UI.WebControls.TextBox txt_customer;
    protected global::AjaxControlToolkit.AutoCompleteExtender CustAutoCompleteExtender1;
    protected global::System.Web.UI.WebControls.HiddenField hdfCustomerid;
    protected global::System.Web.UI.WebControls.Label lblDivision;
    protected global::System.Web.UI.WebControls.DropDownList cmbDivision;
    protected global::System.Web.UI.WebControls.Label lblSalesman;
    protected global::System.Web.UI.WebControls.DropDownList cmbSalesman;
    protected global::System.Web.UI.WebControls.DropDownList cmbOption;
    protected global::System.Web.UI.WebControls.Button btSearch;
    protected global::System.Web.UI.WebControls.Button btReset;
    protected global::System.Web.UI.WebControls.Button btnSelectedRecord;
    protected global::Smile.net.DataGridNavigator DataGridNavigator1;
    protected global::System.Web.UI.WebControls.DataGrid dgCustomerDivSalesman;
    protected global::Smile.net.DataGridNavigator DataGridNavigator2;
    protected global::Smile.net.DataGridNavigator DataGridNavigator3;
}
