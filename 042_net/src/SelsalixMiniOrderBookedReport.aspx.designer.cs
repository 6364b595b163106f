public partial class SelsalixMiniOrderBookedReport
{
    protected global::System.Web.UI.WebControls.Label lblLoginUserName;
    protected global::System.Web.UI.WebControls.Label lblManagerName;
    protected global::System.Web.UI.WebControls.DropDownList ddlReport;
    protected global::System.Web.UI.WebControls.Label lblBranch;
    protected global::System.Web.UI.WebControls.DropDownList ddlBranch;
    protected global::System.Web.UI.WebControls.Label lblExecutive;
    protected global::System.Web.UI.WebControls.DropDownList ddlExecutive;
    protected global::System.Web.UI.WebControls.Label lblRoute;
    protected global::System.Web.UI.WebControls.DropDownList ddlRoute;
    protected global::System.Web.UI.WebControls.Label lblDistributor;
    protected global::System.Web.UI.WebControls.DropDownList ddlDistributor;
    protected global::System.Web.UI.WebControls.TextBox txtFromDate;
    protected global::System.Web.UI.WebControls.TextBox txtToDate;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl SalesDiv1;
    protected global::System.Web.UI.WebControls.Label lblDivision;
    protected global::System.Web.UI.WebControls.DropDownList ddlDivision;
    protected global::System.Web.UI.WebControls.Label lblBrand;
    protected global::System.Web.UI.WebControls.DropDownList ddlBrand;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl SalesDiv2;
    protected global::System.Web.UI.WebControls.Label lblItemGrp;
    protected global::System.Web.UI.WebControls.DropDownList ddlItemGroup;
    protected global::System.Web.UI.WebControls.Label lblQc;
    protected global::System.Web.UI.WebControls.DropDownList ddlQuantityC;
    protected global::System.Web.UI.WebControls.Button btnExcel;
    protected global::System.Web.UI.WebControls.LinkButton lnkBtnFavoutrite;
    protected global::System.Web.UI.WebControls.Label lblError;
    protected global::System.Web.UI.WebControls.DataGrid dgReport;
    protected global::Smile.net.DataGridNavigator dgLeftNav;
    protected global::Smile.net.DataGridNavigator dgCenterNav;
    protected global::Smile.net.DataGridNavigator dgRightNav;
}
