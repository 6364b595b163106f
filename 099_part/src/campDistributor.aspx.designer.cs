using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using AjaxControlToolkit;

public partial class OpeningStockEntry
{
    protected HtmlHead Head1;
    protected ScriptManager ScriptManager1;
    protected Label Label3;
    protected DropDownList ddlDistributor;
    protected Label lblQuarter;
    protected TextBox txtOpeningDate;
    protected CalendarExtender CalendarExtenderO;
    protected UpdatePanel UpdatePanel2;
    protected Button btnOk;
    protected Button btnUpdate;
    protected Label lblMessage;
    protected Label lblSaveMessage;
    protected DataGrid dgDistItemOpeningStock;
    protected HtmlForm Form1;
}
