public partial class OutletTarget
{
    protected global::System.Web.UI.WebControls.DropDownList cmbCustomerGroup;
    protected global::System.Web.UI.WebControls.DropDownList cmbCustomer;
    protected global::System.Web.UI.WebControls.DropDownList cmbYear;
    protected global::System.Web.UI.WebControls.CheckBox ChkGroupOutlet;
    protected global::System.Web.UI.WebControls.Button btnSelectedRecord;
    protected global::Smile.net.DataGridNavigator DataGridNavigator1;
    protected global::Smile.net.DataGridNavigator DataGridNavigator2;
    protected global::Smile.net.DataGridNavigator DataGridNavigator3;
    protected global::System.Web.UI.WebControls.DataGrid dgCustomerTarget;
}
