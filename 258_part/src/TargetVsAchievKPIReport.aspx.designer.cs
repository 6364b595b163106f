public partial class TargetVsAchievKPIReport
{
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;

    protected global::System.Web.UI.WebControls.Label lblMsg;

    protected global::System.Web.UI.WebControls.ListBox lbNodes;

    protected global::System.Web.UI.WebControls.TextBox txtFromDt;

    protected global::System.Web.UI.WebControls.TextBox txtToDt;

    protected global::System.Web.UI.WebControls.TextBox txtAreaID;

    protected global::System.Web.UI.WebControls.DropDownList ddlDistributionLevel;

    protected global::System.Web.UI.WebControls.DropDownList ddlTargetOf;

    protected global::System.Web.UI.WebControls.DropDownList ddlClassification;

    protected global::System.Web.UI.WebControls.DropDownList ddlUOM;

    protected global::System.Web.UI.WebControls.DropDownList ddlTargetType;

    protected global::System.Web.UI.WebControls.DropDownList ddlTargetName;

    protected global::System.Web.UI.WebControls.RadioButtonList rdoRowCol;

    protected global::System.Web.UI.WebControls.Button btnGenerate;

    protected global::System.Web.UI.WebControls.Button btnReset;

    protected global::System.Web.UI.WebControls.Button btnSelectedRecord;

    protected global::System.Web.UI.WebControls.Button Export;

    protected global::System.Web.UI.WebControls.Button Text;

    protected global::System.Web.UI.WebControls.LinkButton dgLeftNav;

    protected global::System.Web.UI.WebControls.LinkButton dgCenterNav;

    protected global::System.Web.UI.WebControls.LinkButton dgRightNav;

    protected global::System.Web.UI.WebControls.DataGrid dgReportGrid;

    protected global::System.Web.UI.WebControls.Label Label4;
}
