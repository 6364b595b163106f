public partial class JALTELIOPurchaseSalesReport
{
    protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
    protected global::System.Web.UI.HtmlControls.HtmlForm Form1;
    protected global::System.Web.UI.WebControls.DropDownList ddlRegion;
    protected global::System.Web.UI.WebControls.DropDownList ddlFranchise;
    protected global::System.Web.UI.WebControls.DropDownList ddlDealer;
    protected global::System.Web.UI.WebControls.DropDownList ddlMajor;
    protected global::System.Web.UI.WebControls.DropDownList ddlMinor;
    protected global::System.Web.UI.WebControls.DropDownList ddlSKU;
    protected global::System.Web.UI.WebControls.DropDownList ddlOutputIn;
    protected global::System.Web.UI.WebControls.DropDownList ddlMonth;
    protected global::System.Web.UI.WebControls.DropDownList ddlYear;
    protected global::System.Web.UI.WebControls.Label lblStatus;
    protected global::System.Web.UI.WebControls.DropDownList ddlStatus;
    protected global::System.Web.UI.WebControls.Button btnGenerate;
    protected global::System.Web.UI.WebControls.Button btnReset;
    protected global::System.Web.UI.WebControls.Button btnExportExcel;
    protected global::System.Web.UI.WebControls.Label lblErrormsg;
    protected global::Smile.net.DataGridNavigator dgLeftNav;
    protected global::System.Web.UI.WebControls.DataGrid dgItem;
    protected global::Smile.net.DataGridNavigator dgCenterNav;
    protected global::Smile.net.DataGridNavigator dgRightNav;
}
