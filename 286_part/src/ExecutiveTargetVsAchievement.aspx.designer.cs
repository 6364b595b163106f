public partial class ExecutiveTargetVsAchievement
{
    protected System.Web.UI.WebControls.Button btnExecutiveTargetVsAchievement;
    protected System.Web.UI.WebControls.Button btnThroughputAnalysis;
    protected System.Web.UI.WebControls.Button btnDistributorPerformance;
    protected System.Web.UI.WebControls.HiddenField hidtab;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divControlFilter;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divUser;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divArea;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divDistributor;
    protected System.Web.UI.WebControls.DropDownList ddlMonthYear;
    protected System.Web.UI.WebControls.CheckBox chkOwnedBrands;
    protected System.Web.UI.WebControls.DropDownList ddlBrand;
    protected System.Web.UI.WebControls.TextBox txtParent;
    protected System.Web.UI.WebControls.TextBox txtUserID;
    protected System.Web.UI.WebControls.TextBox txtAreaName;
    protected System.Web.UI.WebControls.TextBox txtAreaID;
    protected System.Web.UI.WebControls.Button btnGetDistributor;
    protected System.Web.UI.WebControls.DropDownList ddlDistributor;
    protected System.Web.UI.WebControls.Button btnGo;
    protected System.Web.UI.WebControls.Button btnExport;
    protected System.Web.UI.WebControls.Label lblErrorMsg;
    protected System.Web.UI.WebControls.GridView dgTargetVsAchievement;
}
