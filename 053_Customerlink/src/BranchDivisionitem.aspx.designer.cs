public partial class BranchDivisionItem
{
    protected global::System.Web.UI.WebControls.Label lblBranch;
    protected global::System.Web.UI.WebControls.DropDownList cmbBranch;
    protected global::System.Web.UI.WebControls.Label lblDivision;
    protected global::System.Web.UI.WebControls.DropDownList cmbDivision;
    protected global::System.Web.UI.WebControls.Label lblBrand;
    protected global::System.Web.UI.WebControls.DropDownList cmbBrand;
    protected global::System.Web.UI.WebControls.CheckBox chkOwnItem;
    protected global::System.Web.UI.WebControls.Button btSearch;
    protected global::System.Web.UI.WebControls.Button btReset;
    protected global::System.Web.UI.WebControls.Button btnSelectedRecord;
    protected global::System.Web.UI.WebControls.LinkButton lnkBtnBranchDivItem;
    protected global::Smile.net.DataGridNavigator DataGridNavigator1;
    protected global::System.Web.UI.WebControls.DataGrid dgItem;
    protected global::Smile.net.DataGridNavigator DataGridNavigator2;
    protected global::Smile.net.DataGridNavigator DataGridNavigator3;
}
