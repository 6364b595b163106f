public partial class UserItemClassificationMaster
{
    protected global::System.Web.UI.WebControls.DropDownList ddlUsers;
    protected global::System.Web.UI.WebControls.DropDownList ddlClassification;
    protected global::System.Web.UI.WebControls.Label lblClassificationValue;
    protected global::System.Web.UI.WebControls.DropDownList ddlClassificationValue;
    protected global::System.Web.UI.WebControls.Button btSearch;
    protected global::System.Web.UI.WebControls.Button btReset;
    protected global::System.Web.UI.WebControls.Button Export;
    protected global::System.Web.UI.WebControls.Label lblErrorMsg;
    protected global::Smile.net.DataGridNavigator dgLeftNav;
    protected global::System.Web.UI.WebControls.DataGrid dgUserItemClassification;
    protected global::Smile.net.DataGridNavigator dgCenterNav;
    protected global::Smile.net.DataGridNavigator dgRightNav;
}
