public partial class TargetMaster
{
    protected System.Web.UI.WebControls.Label lblMsg;
    protected System.Web.UI.WebControls.ListBox lbNodes;
    protected System.Web.UI.WebControls.TextBox txtTargetName;
    protected System.Web.UI.WebControls.TextBox txtAreaID;
    protected System.Web.UI.WebControls.TextBox txtFromDt;
    protected System.Web.UI.WebControls.TextBox txtToDt;
    protected System.Web.UI.WebControls.DropDownList ddlDistributionLevel;
    protected System.Web.UI.WebControls.DropDownList ddlTargetOf;
    protected System.Web.UI.WebControls.DropDownList ddlClassification;
    protected System.Web.UI.WebControls.DropDownList ddlUOM;
    protected System.Web.UI.WebControls.DropDownList ddlTargetType;
    protected System.Web.UI.WebControls.Button btnGo;
    protected System.Web.UI.WebControls.Button btnReset;
    protected System.Web.UI.WebControls.Button btnSelectedRecord;
    protected System.Web.UI.WebControls.Button Export;
    protected System.Web.UI.WebControls.Button Text;
    protected System.Web.UI.WebControls.DataGrid dgTarget;
    protected Smile.net.DataGridNavigator dgLeftNav;
    protected Smile.net.DataGridNavigator dgCenterNav;
    protected Smile.net.DataGridNavigator dgRightNav;
}
