public partial class OrderBooking
{
    protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
    protected global::System.Web.UI.ScriptManager ScriptManager1;
    protected global::System.Web.UI.WebControls.Label lblParty;
    protected global::System.Web.UI.WebControls.DropDownList ddlParty;
    protected global::System.Web.UI.WebControls.Label lblDt;
    protected global::System.Web.UI.WebControls.TextBox lblFromDt;
    protected global::AjaxControlToolkit.CalendarExtender CalendarExtender1;
    protected global::System.Web.UI.WebControls.Button btnInsert;
    protected global::System.Web.UI.WebControls.Button btnUpdate;
    protected global::System.Web.UI.WebControls.GridView GridView1;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl DIV1;
    protected global::System.Web.UI.WebControls.Button btnSave;
    protected global::System.Web.UI.HtmlControls.HtmlForm Form1;
}
