public partial class SelsalixAuditLogReport
{
    protected System.Web.UI.HtmlControls.HtmlForm form1;
    protected System.Web.UI.WebControls.TextBox txtFromDate;
    protected System.Web.UI.WebControls.TextBox txtToDate;
    protected System.Web.UI.WebControls.Label lblSalesman;
    protected System.Web.UI.WebControls.DropDownList ddlSalesman;
    protected System.Web.UI.WebControls.DropDownList ddlModules;
    protected System.Web.UI.WebControls.DropDownList ddlAction;
    protected System.Web.UI.WebControls.RadioButtonList rblReportAs;
    protected System.Web.UI.WebControls.TextBox txtSearchByKeyword;
    protected System.Web.UI.WebControls.Button btSearch;
    protected System.Web.UI.WebControls.Button btReset;
    protected System.Web.UI.WebControls.DropDownList cmbFormat;
    protected System.Web.UI.WebControls.Button btnExcel;
    protected System.Web.UI.WebControls.Label lblErrorMsg;
}
