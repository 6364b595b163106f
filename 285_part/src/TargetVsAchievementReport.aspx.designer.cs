public partial class TargetVsAchievementReport
{
    protected global::System.Web.UI.WebControls.TextBox txtFromDt;
    protected global::System.Web.UI.WebControls.TextBox txtToDt;
    protected global::System.Web.UI.WebControls.TextBox txtAreaID;
    protected global::System.Web.UI.WebControls.DropDownList ddlDistributionLevel;
    protected global::System.Web.UI.WebControls.DropDownList ddlTargetOf;
    protected global::System.Web.UI.WebControls.DropDownList ddlClassification;
    protected global::System.Web.UI.WebControls.DropDownList ddlUOM;
    protected global::System.Web.UI.WebControls.DropDownList ddlTargetType;
    protected global::System.Web.UI.WebControls.Label lblUsers;
    protected global::System.Web.UI.WebControls.DropDownList ddlExecutive;
    protected global::System.Web.UI.WebControls.DropDownList ddlExecutiveFilter;
    protected global::System.Web.UI.WebControls.CheckBox chkCummulativeTarget;
    protected global::System.Web.UI.WebControls.Label lblState;
    protected global::System.Web.UI.WebControls.CheckBoxList chkState;
    protected global::System.Web.UI.WebControls.Label lblDistributorStatus;
    protected global::System.Web.UI.WebControls.DropDownList ddlDistributorStatus;
    protected global::System.Web.UI.WebControls.RadioButtonList rdoRowCol;
    protected global::System.Web.UI.WebControls.RadioButtonList rdoSales;
    protected global::System.Web.UI.WebControls.CheckBoxList chkTargetName;
    protected global::System.Web.UI.WebControls.Button btnSelectedRecord;
    protected global::System.Web.UI.WebControls.Button Export;
    protected global::System.Web.UI.WebControls.Button Text;
    protected global::System.Web.UI.WebControls.Label lblMsg;
    protected global::System.Web.UI.WebControls.Label lblError;
    protected global::System.Web.UI.WebControls.Label Label4;
    protected global::Smile.net.DataGridNavigator dgLeftNav;
    protected global::System.Web.UI.WebControls.DataGrid dgReportGrid;
    protected global::Smile.net.DataGridNavigator dgCenterNav;
    protected global::Smile.net.DataGridNavigator dgRightNav;
    protected global::System.Web.UI.WebControls.ListView lvOffices;
    protected global::System.Web.UI.WebControls.ListBox lbNodes;
}
