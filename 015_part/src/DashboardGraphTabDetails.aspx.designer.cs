public partial class DashboardGraphTabDetails
{
    protected System.Web.UI.WebControls.Label lblMode;
    protected System.Web.UI.WebControls.TextBox txttabName;
    protected System.Web.UI.WebControls.CheckBox chkIsPage;
    protected System.Web.UI.HtmlControls.HtmlGenericControl IsPageDiv;
    protected System.Web.UI.WebControls.Label lblURL;
    protected System.Web.UI.WebControls.TextBox txtURL;
    protected System.Web.UI.WebControls.CheckBox chkIsUOMApplicable;
    protected System.Web.UI.WebControls.Button btnAdd;
    protected System.Web.UI.WebControls.Button btnDelete;
    protected System.Web.UI.WebControls.Label lblMessage;
}
