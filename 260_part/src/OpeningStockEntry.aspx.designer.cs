public partial class OpeningStockEntry
{
    protected global::System.Web.UI.HtmlControls.HtmlHead Head1;

    protected global::System.Web.UI.ScriptManager ScriptManager1;

    protected global::System.Web.UI.WebControls.Label Label3;

    protected global::System.Web.UI.WebControls.DropDownList ddlDistributor;

    protected global::System.Web.UI.WebControls.Label lblQuarter;

    protected global::System.Web.UI.WebControls.TextBox txtOpeningDate;

    protected global::AjaxControlToolkit.CalendarExtender CalendarExtenderO;

    protected global::System.Web.UI.UpdatePanel UpdatePanel2;

    protected global::System.Web.UI.WebControls.Button btnOk;

    protected global::System.Web.UI.WebControls.Button btnUpdate;

    protected global::System.Web.UI.WebControls.Label lblMessage;

    protected global::System.Web.UI.WebControls.Label lblSaveMessage;

    protected global::System.Web.UI.WebControls.DataGrid dgDistItemOpeningStock;

    protected global::System.Web.UI.HtmlControls.HtmlForm Form1;
}
