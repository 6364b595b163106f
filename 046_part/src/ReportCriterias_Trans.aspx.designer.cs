public partial class ReportCriterias_Trans
{
    protected System.Web.UI.WebControls.MultiView mvSales;
    protected System.Web.UI.WebControls.Label lblDateMessage;
    protected System.Web.UI.WebControls.TextBox lblFromDt;
    protected System.Web.UI.WebControls.TextBox lblToDt;
    protected System.Web.UI.WebControls.DropDownList cmbOption;
    protected System.Web.UI.WebControls.Label lblNDays;
    protected System.Web.UI.WebControls.TextBox txtNDays;
    protected System.Web.UI.WebControls.ListBox lstGroup;
    protected System.Web.UI.WebControls.ListBox lstRows;
    protected System.Web.UI.WebControls.ListBox lstColumns;
    protected System.Web.UI.WebControls.ListBox lstOrderBy;
    protected System.Web.UI.WebControls.ListBox lstSubTotalBy;
    protected System.Web.UI.WebControls.DropDownList ddlCriteria;
    protected System.Web.UI.WebControls.DropDownList ddlValue;
    protected System.Web.UI.WebControls.TextBox txtAreaName;
    protected System.Web.UI.WebControls.TextBox txtAreaID;
    protected System.Web.UI.WebControls.Button btnGetTree;
    protected System.Web.UI.WebControls.ListBox lstCriteria;
    protected System.Web.UI.WebControls.CheckBox chkOrderBy;
    protected System.Web.UI.WebControls.TextBox txtHaving;
    protected System.Web.UI.WebControls.DropDownList ddlDataClause;
    protected System.Web.UI.WebControls.DropDownList ddlInvTP;
    protected System.Web.UI.WebControls.TextBox TextBox7;
    protected System.Web.UI.WebControls.Panel PanelOutputIn;
    protected System.Web.UI.WebControls.DropDownList ddlValueQty;
}
