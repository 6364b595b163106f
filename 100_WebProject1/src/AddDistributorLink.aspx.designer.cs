public partial class AddDistributorLink
{
    protected global::System.Web.UI.WebControls.DropDownList cmbDistillery;
    protected global::System.Web.UI.WebControls.DropDownList cmbDistributor;
    protected global::System.Web.UI.WebControls.CheckBoxList CheckBoxList1;
    protected global::System.Web.UI.WebControls.CheckBoxList CheckBoxList2;
    protected global::System.Web.UI.WebControls.Button btSelect;
    protected global::System.Web.UI.WebControls.Button btAdd;
}
