public partial class ReportDist
{
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::System.Web.UI.WebControls.DropDownList ddlDistributor;
    protected global::System.Web.UI.WebControls.TextBox txtRecvDate;
    protected global::System.Web.UI.WebControls.Button btnDisplay;
    protected global::System.Web.UI.WebControls.Button btnExcel;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl DistPending;
}
