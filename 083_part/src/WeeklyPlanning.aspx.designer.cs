public partial class WeeklyPlanning
{
    protected global::System.Web.UI.WebControls.Label lblTSE;
    protected global::System.Web.UI.WebControls.DropDownList ddlTSE;
    protected global::System.Web.UI.WebControls.Label lblBrand;
    protected global::System.Web.UI.WebControls.DropDownList ddlBrand;
    protected global::System.Web.UI.WebControls.DropDownList ddlMonth;
    protected global::System.Web.UI.WebControls.DropDownList ddlYear;
    protected global::System.Web.UI.WebControls.TextBox txtWeek1;
    protected global::System.Web.UI.WebControls.TextBox txtWeek2;
    protected global::System.Web.UI.WebControls.TextBox txtWeek3;
    protected global::System.Web.UI.WebControls.TextBox txtWeek4;
    protected global::System.Web.UI.WebControls.Label lblErrorMessage;
    protected global::System.Web.UI.WebControls.Button btnSave;
    protected global::System.Web.UI.WebControls.Button btnEdit;
    protected global::System.Web.UI.WebControls.Button btnFetch;
    protected global::System.Web.UI.WebControls.Button btnCancel;
    protected global::Smile.net.DataGridNavigator dgLeftNav;
    protected global::System.Web.UI.WebControls.DataGrid dgProjection;
    protected global::Smile.net.DataGridNavigator dgCenterNav;
    protected global::Smile.net.DataGridNavigator dgRightNav;
}
